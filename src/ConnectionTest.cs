/*
 * Shows a connection check on this object's TextMesh: it displays the url, downloads it through
 * CloudSave_Utils.GetUrlWithSecureProtocol, then replaces the label with the response text.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class ConnectionTest : MonoBehaviour
{
	    public string url;
	        
	    public void  Start (){
	        StartCoroutine(GetText());
	    }

	    public IEnumerator  GetText (){
	        TextMesh tm = (TextMesh)GetComponent(typeof(TextMesh));
	        tm.text = "Connecting to: "+url;
	    
	        WWW www = new WWW (CloudSave_Utils.GetUrlWithSecureProtocol(url));
	        
	        yield return www;
	        
	        tm.text = www.text;
	    }
}
