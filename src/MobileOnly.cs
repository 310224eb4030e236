/*
 * On Android or iPhone only this component is removed; elsewhere the whole object is destroyed.
 */
using UnityEngine;

[System.Serializable]
public class MobileOnly  : MonoBehaviour {

	// Use this for initialization
	void Awake () {
		if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer)
			Destroy (this);
		else Destroy (gameObject);
	}

}
