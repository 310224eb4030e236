// Stand-in for the maker's cloud-save service: off in this build, which uses the import/export screen instead.
using UnityEngine;

public static class CloudSave_Game
{
	public static bool IsCloudEnabled() { return false; }
}

public class CloudSave_Controller
{
	public static CloudSave_Controller Instance = new CloudSave_Controller();
	public bool IsLoggingIn() { return false; }
}

public static class CloudSave_Config
{
	public static string cloudSaveSceneName = "CloudSave";
}

public class CloudSave_GameInterface : MonoBehaviour
{
	public static CloudSave_GameInterface instance;
	void Awake() { instance = this; }
	void OnDestroy() { if (instance == this) instance = null; }
}

public static class CloudSave_UserSession
{
	public static bool loggedIn;
	public static string add_sku_items = "";
	public static bool IsLoggedIn() { return loggedIn; }
}

public static class ServerWWW
{
	public static string pendingSkuItems = "";
	public static void ResetAddSkuItems() { pendingSkuItems = ""; }
}

public static class CloudSave_Utils
{
	public static string GetUrlWithSecureProtocol(string url)
	{
		if (Application.platform == RuntimePlatform.IPhonePlayer && url.StartsWith("http://")) return "https://" + url.Substring(7);
		return url;
	}
}
