/*
 * Drives the main menu scene. On start it fades in, shows a banner ad unless banners are switched
 * off, and starts a coroutine that grants items restored from cloud save. That coroutine waits
 * until the session is logged in and the main screen is visible. Button handlers either act in
 * place (language, settings, external links) or start a scene change, most of them fading out for
 * 0.3 seconds first. A shared loading flag lets the first transition win and ignores later
 * presses. A static instance lets other code ask whether the main screen is showing.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Collections;

[Serializable]
public class MainMenu : MonoBehaviour 
{
	public GameObject mainScreen;
	
	public GameObject messageScreen;
	public TextMesh messageText;
	
	/// <summary>
	/// Holds the last MainMenu to wake. OnDestroy clears it only if it still points to this object,
	/// so destroying an older menu does not unset a newer one.
	/// </summary>
	protected static MainMenu instance;
	
	/// <summary>
	/// Every scene-changing handler sets this before loading, and all of them return at once while
	/// it is true, so repeated taps during the fade cannot queue a second load.
	/// </summary>
	private bool loading;
#region Monobehavior methods
	public virtual void Awake()
	{
		AntiCheat.Initialize();
		// Initialize the singleton
		instance = this; 
	}
	
	public virtual void OnDestroy ()
	{		
		if (instance == this)
			instance = null;
	}
	
	public virtual void Start()
	{
		Screen.sleepTimeout = SleepTimeout.NeverSleep; 
		Application.targetFrameRate = 30;

		// FadeIn goes to every component on this object. With the default SendMessage options,
		// Unity logs an error if no component handles it.
		gameObject.SendMessage("FadeIn", 0.3f);
		
		if(!AdManager.CheckBannerOff())
			AdManager.ShowBanner();  
		
		// while returning from cloud screen
		StartCoroutine(CheckAddItemsFromCloud());
	}
#endregion
#region Other methods
	
	public static bool IsMainScreenDisplayed()
	{
		// Unity's bool conversion treats destroyed objects as false. So this returns false before
		// any menu exists, after it is destroyed, or while mainScreen is unset or inactive.
		return instance && instance.mainScreen && instance.mainScreen.activeSelf;
	}

 
	public virtual void SaveSettings() 
	{
		MUI_data.Save();
	}

	
	public virtual void SetLanguage(int i)
	{
		// English is set first as the fallback, so 0 or any index outside 1 to 8 leaves English
		// active.
		Trl.SetLanguage("EN");				
		
		switch(i)
		{
			case 1: Trl.SetLanguage("PL"); break;
			case 2: Trl.SetLanguage("RU"); break;
			case 3: Trl.SetLanguage("ES"); break;
			case 4: Trl.SetLanguage("GE"); break;
			case 5: Trl.SetLanguage("FR"); break;
			case 6: Trl.SetLanguage("TR"); break;
			case 7: Trl.SetLanguage("PT"); break;
			case 8: Trl.SetLanguage("IT"); break;
		}
		
		
		// FindObjectsOfTypeAll also returns inactive objects, so text on hidden screens is
		// retranslated too.
		Trl[] all_trls = (Trl[])Resources.FindObjectsOfTypeAll(typeof(Trl));
		foreach(Trl trl in all_trls)
			trl.Translate();
	
		
		// Text areas are refreshed only after every Trl has translated, so they see the new
		// strings.
		MUI_setup_TextArea[] all_txa = (MUI_setup_TextArea[]) Resources.FindObjectsOfTypeAll(typeof(MUI_setup_TextArea));
		foreach(MUI_setup_TextArea txa in all_txa)
			txa.TextChanged();
	}

	public virtual void OpenBookLink()
	{
		Application.OpenURL("https://books.example/details?id=book-placeholder");
	}
	
	public virtual void StartMainMenu()
	{
		if(loading) return;
		loading = true;
		Application.LoadLevel ("mainmenu");
	}	

	public virtual void StartSettings()
	{
		if(loading) return;
		loading = true;
		Application.LoadLevel ("languageSelect");
	}

	public virtual void Leaderboards()
	{
		if(loading) return;
		loading = true;
		Application.LoadLevel ("leaderboards");
	}

	/// <summary>
	/// While cloud save is enabled and still logging in, the press is ignored. The banner hidden
	/// above is shown again, and loading stays false, so the button works later.
	/// </summary>
	public virtual IEnumerator Cloud()
	{		
		AdManager.HideBanner();
		
		// pressed soon after screen is loaded...
		if(CloudSave_Game.IsCloudEnabled() &&
			CloudSave_Controller.Instance.IsLoggingIn())
		{
			if(!AdManager.CheckBannerOff())
				AdManager.ShowBanner();
			yield break;
		}
		
		if(loading) yield break;		
		
		loading = true;		
		gameObject.SendMessage("FadeOut", 0.35f);
		
		// Waits 0.3 s, slightly less than the 0.35 s fade, before loading.
		yield return new WaitForSeconds(0.3f);
		
		// Goes to the configured cloud save scene when cloud save is enabled, otherwise to the
		// import/export scene.
		if(CloudSave_Game.IsCloudEnabled())
			Application.LoadLevel( CloudSave_Config.cloudSaveSceneName );
		else
			Application.LoadLevel ("ImportExport");
	}
	
	public virtual IEnumerator StartGetMoney()
	{
		if(loading) yield break;
		
		loading = true;		
		gameObject.SendMessage("FadeOut", 0.35f);
		
		yield return new WaitForSeconds(0.3f);
		Application.LoadLevel ("getMoney");
	}
	
	public virtual IEnumerator LoadSetLanguage()
	{
		if(loading) yield break;
		
		loading = true;		
		gameObject.SendMessage("FadeOut", 0.35f);
		
		yield return new WaitForSeconds(0.3f);
		Application.LoadLevel ("languageSelect");
	}
	
	
	public virtual IEnumerator StartGame(int dif)
	{
		// pressed soon after screen is loaded...
		if(CloudSave_Game.IsCloudEnabled() &&
			CloudSave_Controller.Instance.IsLoggingIn())
			yield break;		
		
		if(loading) yield break;	
		
		// The chosen difficulty is stored in the static MissionManager.difficulty before the load,
		// so the next scene can read it.
		MissionManager.difficulty = dif;
		loading = true;		
		gameObject.SendMessage("FadeOut", 0.35f);

		yield return new WaitForSeconds(0.3f);
		Application.LoadLevel ("missions");
	}
	
	public virtual IEnumerator Upgrades(int dif)
	{
		// pressed soon after screen is loaded...
		if(CloudSave_Game.IsCloudEnabled() &&
			CloudSave_Controller.Instance.IsLoggingIn())
			yield break;	
		
		if(loading) yield break;		
		
		MissionManager.difficulty = dif;
		loading = true;		
		gameObject.SendMessage("FadeOut", 0.35f);
		
		yield return new WaitForSeconds(0.3f);		
		// Any positive difficulty opens the gold upgrade scene; zero or negative opens the plain
		// one.
		if(dif > 0) Application.LoadLevel ("menuGold");	
		else Application.LoadLevel ("menu");	
	}

	public virtual IEnumerator Shop()
	{
		if(loading) yield break;
		
		loading = true;		
		// The shop always runs with difficulty 2, whatever was chosen before.
		MissionManager.difficulty = 2;
		gameObject.SendMessage("FadeOut", 0.35f);
		yield return new WaitForSeconds(0.3f);		
		Application.LoadLevel ("shop");
	}

	public virtual IEnumerator Exit()
	{
		if(loading) yield break;		
		loading = true;
		
		AdManager.HideBanner();		
		
		gameObject.SendMessage("FadeOut", 0.35f);
		yield return new WaitForSeconds(0.3f);		
		Application.Quit();
	}
	
	public virtual IEnumerator CheckAddItemsFromCloud()
	{
		// used only on multigame variations...
		if(!CloudSave_GameInterface.instance) yield break;
		
		// give some more time to CloudSave to complete action... 
		while(!CloudSave_UserSession.IsLoggedIn())
			yield return new WaitForSeconds(0.2f);
			
		// An empty pending list means nothing to restore, and no message screen appears.
		if(CloudSave_UserSession.add_sku_items.Length == 0) 
			yield break;
		
		// wait until main screen is displayed...
		while(!IsMainScreenDisplayed())
			yield return new WaitForSeconds(1);
				
		// Example: "a; b" splits into "a" and " b". Trimming gives "a" and "b", and each is added
		// to the message on its own line and granted through AddItemFromCloud.
		string[] skuItems = CloudSave_UserSession.add_sku_items.Split(';');
		string msg = Trl.Get("tInfoRestoredSkuItemsFromCloud");
		for(int idx = 0; idx < skuItems.Length; idx++)
		{
			skuItems[idx] = skuItems[idx].Trim();			
			msg += "\n" + ShopManagerBase.GetSkuName(skuItems[idx]);
			ShopManagerBase.AddItemFromCloud(skuItems[idx]);
		}

		// The pending list is emptied after the items are granted, so a later run of this
		// coroutine finds nothing and does not grant them again.
		CloudSave_UserSession.add_sku_items = string.Empty;
		ServerWWW.ResetAddSkuItems();
		// Waits one frame before swapping the main screen for the message screen.
		yield return null;
		
		mainScreen.SetActive(false);
		messageScreen.SetActive(true);

		messageText.text = msg;
		// DontRequireReceiver means a text object without a TextChanged handler causes no error.
		messageText.gameObject.SendMessage("TextChanged", SendMessageOptions.DontRequireReceiver);
	}
	
	
	
	/// <summary>
	/// Sets result to true only when a SteamAppId pref exists and is positive; otherwise result
	/// keeps whatever value it already had.
	/// </summary>
	public virtual void  GameCondition_CanShowSteamAppButton( GameConditionResult result ) 
	{
		if(PlayerPrefs.HasKey("SteamAppId"))
		{
			int SteamAppId = PlayerPrefs.GetInt("SteamAppId");
			if( SteamAppId > 0 )
				result.result = true;
		}
	}
	
	public virtual void  GameCondition_CanShowHelpOnSteamButton( GameConditionResult result ) 
	{
		// True only when no SteamAppId key is stored. A stored value of zero or less makes neither
		// condition set result.
		if(!PlayerPrefs.HasKey("SteamAppId"))
			result.result = true;
	}	
	
	public virtual void OnClickShowSteamApp()
	{
		if(PlayerPrefs.HasKey("SteamAppId") &&
			PlayerPrefs.GetInt("SteamAppId") > 0 )		
		{
			// Appends the stored id to the Steam store app path. Nothing opens when the key is
			// missing or not positive.
			string link = "http://store.steampowered.com/app/" + 
				PlayerPrefs.GetInt("SteamAppId");
			Application.OpenURL( link );
		}
	}
	
#endregion
}
