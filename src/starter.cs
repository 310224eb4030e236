/*
 * Initializes translations, waits 0.3 seconds, then activates the assigned object so it starts
 * with text ready.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class starter : MonoBehaviour {

    public GameObject objtostart;
    
    // Use this for initialization
    public IEnumerator Start ()
    {
        Trl.Init();
        yield return new WaitForSeconds (0.3f);
        objtostart.SetActive (true);
	}
}
