/*
 * In Awake, keeps the object active only if at least one enabled show flag matches the current
 * Platform flags; otherwise it deactivates the object and, when destroyIfNotShow is set, destroys
 * it.
 */
using UnityEngine;

/// <summary>
/// Platform condition.
/// </summary>
[System.Serializable]
public class PlatformCondition : MonoBehaviour
{
	public bool showIfGoogle             = true;
	public bool showIfAmazonUnderground  = true;
	public bool showIfAmazonAppstore     = true;
    public bool showIfAndroidOtherNoCommerce = true;
	public bool showIfWindowsPhone       = true;
	public bool showIfWindowsStore       = true;
	public bool showIfWindowsSteam       = true;
	public bool showIfIOS                = true;
	public bool showIfMacOsAppStore      = true;
	public bool showIfMacOsSteam         = true;
	public bool showIfLinuxSteam         = true;
    public bool destroyIfNotShow;

    public void Awake ()
    {
        bool have = false;
        if(showIfGoogle && Platform.google) have = true;
        if(showIfAmazonUnderground && Platform.amazonUnderground) have = true;
        if(showIfAmazonAppstore && Platform.amazonAppstore) have = true;
        // This single flag covers two Platform flags, and either one is enough.
        if(showIfAndroidOtherNoCommerce)
        {
            if(Platform.androidAppsClub || Platform.androidLeTang) have = true;
        }
        if(showIfWindowsPhone && Platform.winPhone) have = true;
        if(showIfWindowsStore && Platform.winStore) have = true;
        // The desktop entries combine an OS flag with the steam flag, and the mac app-store entry
        // requires steam to be false, so the two mac flags never both match.
        if(showIfWindowsSteam && Platform.winStandalone && Platform.steam) have = true;
        if(showIfIOS && Platform.iOS) have = true;
        if(showIfMacOsAppStore && Platform.macOsStandalone && !Platform.steam) have = true;
        if(showIfMacOsSteam && Platform.macOsStandalone && Platform.steam) have = true;
		if(showIfLinuxSteam && Platform.linuxStandalone && Platform.steam) have = true;
        // The checks are OR'ed together, so an object whose show flags are all false is always
        // hidden.
        gameObject.SetActive(have);

        // activeSelf was just set from have, so destruction happens exactly when have is false and
        // the option is on.
        if(!gameObject.activeSelf && destroyIfNotShow) Destroy(gameObject);
	}
}
