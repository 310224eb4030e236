/*
 * Destroys its GameObject time seconds after Start, 10 by default.
 */
using UnityEngine;

[System.Serializable]
public class Fire : MonoBehaviour {

    public float time = 10;

    public void Start () 
    {
	    Destroy(gameObject,time);
    }
}
