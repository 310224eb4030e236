using UnityEngine;
using System.Collections;

/// <summary>
/// Offer wall show hide.
/// </summary>
[System.Serializable]
public class OfferWall_ShowHide : MonoBehaviour
{
	public GameObject @object; // @ чтобы не конфликтовал в именем класса

	// Use this for initialization
	public void Start ()
	{
		StartCoroutine(Idle());
	}

	public IEnumerator Idle ()
	{
		while(true)
		{
			// Polled once a second because offers arrive from the net after the scene starts.
			if(@object) @object.SetActive( OfferWall.HasOffer() );
			yield return new WaitForSeconds(1);
		}
	}
}
