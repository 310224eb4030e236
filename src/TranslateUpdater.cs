/*
 * Keeps translations current: on start it drops cached language data older than defaultVersion,
 * initialises Trl, then downloads a language list from serverUrl. If the list shows a newer
 * version for Trl's current language, that language's text is downloaded and cached in PlayerPrefs
 * under "loc"+id, with its version under "LanVersion"+id, and Trl is refreshed.
 */
using UnityEngine;
using System.Collections;
using System;

[System.Serializable]
public class LanguageVersionData
{
	    public string id;
		public string label;
		public int version;
		
		public LanguageVersionData (){
			id = "EN";
			label ="English";
			version = 1;
		}
		
		public override string ToString (){
			return "id=" + id + ", label=" + label + ", version=" + version;
		}
}

[System.Serializable]
public class TranslateUpdater : MonoBehaviour
{
	    private int defaultVersion = 1102;
	    public string serverUrl = "http://games.example/ZombieDefense";		
	    public static bool changed = false;
	    
		public static  LanguageVersionData[] versions;
		private static string current = string.Empty;		
		
		public IEnumerator Start (){
			DontDestroyOnLoad(gameObject);
			// Runs before Trl.Init, so stale cached keys are already gone when Trl initialises.
			ClearOldVersion();
			
			Trl.Init();			
	        yield return StartCoroutine(LoadLanguageVersions());
		}
		
		public void  ClearOldVersion (){
			if(!PlayerPrefs.HasKey("Language")) return;		
			string id = PlayerPrefs.GetString("Language");
			string key = "LanVersion" + id;
			// For example, a stored version of 1100 is below 1102, so both the version key and the
			// cached text are removed.
			if(PlayerPrefs.HasKey(key) && PlayerPrefs.GetInt(key) < defaultVersion)
			{
				Debug.Log("DeletedKey: " + key);
				PlayerPrefs.DeleteKey(key);
				
				key = "loc" + id;
				if(PlayerPrefs.HasKey(key)) PlayerPrefs.DeleteKey(key);
				
				PlayerPrefs.Save();
			}
		}
		
		public IEnumerator  LoadLanguageVersions (){
			Debug.Log("Download languages from: "+ serverUrl + "/languages.txt");          
        
	        WWW www = new WWW(CloudSave_Utils.GetUrlWithSecureProtocol(serverUrl + "/languages.txt"));
	        yield return www;

			if(!string.IsNullOrEmpty(www.error))
			{
				Debug.Log("Download languages error: " + www.error);
				yield break;
			}
			
			Debug.Log("Download languages succeded: "+ www.text);          
		
			// Expected format is entries split by ';', fields by ','. An entry with fewer than
			// three fields is skipped; a non-numeric version throws and stops the whole load.
			string[] languageList = www.text.Split(";"[0]);
		
			versions = new LanguageVersionData[languageList.Length];
		
			for(int i=0; i<languageList.Length; i+=1) 
			{
				versions[i] = new LanguageVersionData();
				string[] argumentList = languageList[i].Split(","[0]);
				if(argumentList.Length < 3) continue;
				versions[i].id = argumentList[0];
				versions[i].label = argumentList[1];
				versions[i].version = int.Parse(argumentList[2]);
				
				// ASCII encoding with an empty replacement fallback strips every non-ASCII
				// character from the id before it is compared with Trl.ID().
				var encoder = System.Text.Encoding.GetEncoding("us-ascii", new System.Text.EncoderReplacementFallback(string.Empty), new System.Text.DecoderExceptionFallback());
				versions[i].id = encoder.GetString(encoder.GetBytes(versions[i].id));
							
				// An entry with id XX carries a fourth field that is handed to AdManager.
				if(versions[i].id == "XX" && argumentList.Length >= 4)
				{
					AdManager.LoadedConfigFromNet(argumentList[3]);
				}	
			}
				
			
			int currentVersion = defaultVersion;
			string key = "LanVersion" + Trl.ID();
			if(PlayerPrefs.HasKey(key)) currentVersion = PlayerPrefs.GetInt(key);
			Debug.Log("CurrentVersion: " + currentVersion);
		    // The effective version is never below defaultVersion, so a server version must exceed
		    // both the stored and the built-in version to trigger a download.
		    if(currentVersion < defaultVersion) 				
			    currentVersion = defaultVersion;
		    
			// Skipped entries keep the constructor's defaults (version 1), so they never pass the
			// version check; only the first matching entry is downloaded.
			for(int i=0; i<languageList.Length; i+=1) 
			{
				Debug.Log("["+versions[i].id+"] == [" + Trl.ID() +"]    " + versions[i].version + " > " + currentVersion + "  def: " + defaultVersion);
				
				if(versions[i].id == Trl.ID() && versions[i].version > currentVersion) 
				{
					Debug.Log("Call LoadFromServer");	
					yield return StartCoroutine(LoadFromServer(versions[i].id, versions[i].version));
					yield break;
				}
			}
		}
		
		public IEnumerator  LoadFromServer ( string lan ,   int serverVersion  ){
			
			string url = serverUrl + "/loc" + lan + ".txt";
			Debug.Log("Download new version from: "+ url);          
			
			WWW www = new WWW(CloudSave_Utils.GetUrlWithSecureProtocol(url));
			yield return www;
			
			// On an error nothing is stored, so the stored version stays unchanged and the next
			// start tries again.
			if(string.IsNullOrEmpty(www.error))
			{
				PlayerPrefs.SetString("loc" + lan , www.text);
				PlayerPrefs.SetInt("LanVersion" + lan, serverVersion);
				PlayerPrefs.Save();
				Trl.Refresh();
			}
		}
}
