/*
 * Editor context-menu action that writes the chosen language code into the "Language" player
 * preference and saves it at once.
 */
using UnityEngine;

[System.Serializable]
public class ForceLanguage : MonoBehaviour
{	
	    public string language;
	    
	    public ForceLanguage (){
	    	language = "EN";
	    }
	    
	    [ContextMenu("Force")]
	    public void  Force (){
	        PlayerPrefs.SetString("Language", language);
	        PlayerPrefs.Save();
	    }
}
