using UnityEngine;
using System.Collections;
 
/// <summary>
/// OfferWall builder.
/// </summary>
[System.Serializable]
public class OfferWallBuilder : MonoBehaviour
{
	public Transform anchor;
	public GameObject buttonPrefab;
	public TextMesh debug;
	GameObject[] button;
	bool ending;

	// Use this for initialization
	public IEnumerator Start ()
	{
		debug.text = "start";
		gameObject.SendMessage("FadeIn", 1.0f);
		anchor.localScale = new Vector3(1, 1, 1);
		button = new GameObject[OfferWall.offersCount];

		float step = 5.5f;
		int offsetY = 0;

		#if UNITY_WEBPLAYER
		yield break;
		#endif

		Button butt;
		Transform temp;

		// Wait for initialization
		yield return new WaitForSeconds(0.1f);
		for(int i = 0; i < button.Length; i++)
		{
			Offer offer = OfferWall.GetOffer(i);
			debug.text += "\n GetOffer: "+i;
			if(offer != null && !string.IsNullOrEmpty(offer.ID)) debug.text += "    [" + offer.ID + "]  " + offer.ID.Length;
			if(offer == null || offer.state == OfferState.closed) continue;



			// Создаем кнопку виджета
			button[i] = (GameObject)Instantiate(buttonPrefab, new Vector3(anchor.position.x, anchor.position.y-offsetY, 0), Quaternion.identity);
			offsetY += (int)step;

			temp = button[i].transform.Find("Button");
			butt = (Button)temp.GetComponent( typeof(Button) );


			temp = button[i].transform.Find("Description");
			((TextMesh)temp.GetComponent( typeof(TextMesh) )).text = offer.name;
			if(offer.state == OfferState.open)
			{
				((TextMesh)temp.GetComponent( typeof(TextMesh) )).text+= "\n\n" + Trl.Get("tInstallAndGet") + " " + Format.Cash(offer.reward);
				butt.SetParentFunParam(gameObject, "Install", i);
				butt.SetText( Trl.Get("tInstall") );
				butt.gameObject.SendMessage("StopPulse");
			}
			else
			{
				((TextMesh)temp.GetComponent( typeof(TextMesh) )).text+= "\n\n" + Format.Cash(offer.reward) + " " + Trl.Get("tReadyToGet");
				butt.SetParentFunParam(gameObject, "GetReward", i);
				butt.SetText( Trl.Get("tGetReward") );
				butt.gameObject.SendMessage("StartPulse");
			}


			// Иконка
			temp = button[i].transform.Find("Icon");
			if(temp) temp.renderer.material.mainTexture = offer.icon;

			// Parent
			button[i].transform.parent = anchor;

		}
		anchor.gameObject.SendMessage("UpdateScale");
	}

	public IEnumerator GetReward(int i)
	{
		Offer offer = OfferWall.GetOffer(i);
		if(offer == null || offer.state != OfferState.rewardReady) yield break;

		OfferWall.CloseOffer(offer);

		// Wait for message delete
		yield return new WaitForSeconds(0.5f);
		Application.LoadLevel("OfferWall");
	}

	public IEnumerator Install(int i)
	{
		Offer offer = OfferWall.GetOffer(i);
		if(offer == null || offer.state != OfferState.open) yield break;

		if(!(Platform.linuxStandalone && Platform.steam)) Application.OpenURL(offer.url);

		// Wait for message delete
		yield return new WaitForSeconds(0.5f);
		Application.LoadLevel("OfferWall");
	}

	public void Update()
	{
		if (Input.GetKey (MUI_Input.backKeyCode)) StartCoroutine (End());
	}

	public IEnumerator End()
	{
		if(ending) yield break;
		ending = true;

		gameObject.SendMessage("FadeOut", 0.55f);
		yield return new WaitForSeconds(0.5f);
		if(MissionManager.difficulty > 0) Application.LoadLevel("menuGold");
		else Application.LoadLevel("menu");
	}
}
