/*
 * Sets this object's audio volume once on Awake from MUI_data.GetFloat(1).
 */
using UnityEngine;

[System.Serializable]
public class VolumeSetup : MonoBehaviour
{	
    	public void Awake(){    	
			audio.volume = MUI_data.GetFloat(1);
    	}

    	public void Update(){
    	
    	}   	
}
