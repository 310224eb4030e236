/*
 * Once at Start, asks the Android package manager through Java interop for a launch intent for the
 * package named by the offer's ID, and marks the offer rewardReady if one is found.
 */
using UnityEngine;

/// <summary>
/// Offer wall chelk install.
/// Android only!!!
/// </summary>
[System.Serializable]
public class OfferWall_ChelkInstall : MonoBehaviour
{
	public int offerIndex;

	// Use this for initialization
	public void Start ()
	{
		Offer offer = OfferWall.GetOffer(offerIndex);
		// Only install offers that are still open are checked.
		if(offer == null || offer.type != OfferType.install  || offer.state != OfferState.open) return;

		AndroidJavaClass unityPlayer;
		AndroidJavaObject currentActivity, packageManager, Intent;
		unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
		currentActivity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
		packageManager = currentActivity.Call<AndroidJavaObject>("getPackageManager");
		Intent = null;

		// getLaunchIntentForPackage returns null for a package that is not installed, and any
		// exception is swallowed, so in both cases the offer stays open.
		try{ Intent = packageManager.Call<AndroidJavaObject>("getLaunchIntentForPackage", offer.ID); }
		catch(System.Exception){}

		if(Intent != null)
		{
			offer.state = OfferState.rewardReady;
		}
	}
}
