/*
 * Downloads an offer list as text, splits it into entries on '@' and each entry into lines, and
 * builds one Offer per entry whose ID has no PlayerPrefs key yet. Each offer's icon is then
 * downloaded, and the offer is placed in the first free slot of the singleton's array. Awake must
 * set instance before the static helpers are used. Those helpers read offers by index, report
 * unclaimed ones and pay out a ready reward. Paying out adds to saved cash and writes a
 * PlayerPrefs flag under the offer ID, so later loads skip that offer.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// Данные.
/// id, icon, url, reward, collected
/// </summary>
[System.Serializable]
public class OfferWall : MonoBehaviour
{
	/// <summary>
	/// Reallocated to one slot per parsed entry and then filled in order by AddOffer, so slots for
	/// skipped entries stay null at the end of the array.
	/// </summary>
	public Offer[] offer;

	/// <summary>
	/// Upper bound used by GetOffer: it is 6 until the list is parsed, then the number of '@'
	/// entries, counting skipped ones.
	/// </summary>
	static public int offersCount = 6;

	public static OfferWall instance;

	public void Awake () { instance = this; }

	// Use this for initialization
	public void Start ()
	{
		DontDestroyOnLoad (gameObject);
		StartCoroutine(LoadDataFromNet());
	}

	IEnumerator LoadDataFromNet()
	{
		var lwww = new WWW(CloudSave_Utils.GetUrlWithSecureProtocol("http://offers.example/ZombieDefense/Offer_Data.txt"));
		yield return lwww;

		// Если ошибка
		if(!string.IsNullOrEmpty(lwww.error))
		{
			if (Debug.isDebugBuild) Debug.Log("Offer_Data.txt  " + lwww.error);
			yield break;
		}


		if (Debug.isDebugBuild) Debug.Log("Offer: " + lwww.text);

		// For example, the text "A@B@" gives three entries, and the last one is empty and fails
		// the length check below.
		string[] offerData = lwww.text.Split( "@"[0] );

		char[] charsToTrim = new char[] { ' ', '\r', ',' }; // На случай, если пользователи по ошибке проставят запятые после названия параметра. Часто бывает когда пишем в excel.

		offersCount = offerData.Length;
		offer = new Offer[offersCount];

		if (Debug.isDebugBuild) Debug.Log("Offercount: " + offersCount);
		for(int i = 0; i < offersCount; i++)
		{
			string[] data = offerData[i].Split( "\n"[0] );
			if(data.Length < 6) continue;
			// Strips trailing spaces, '\r' and commas from each line, so "500,\r" becomes "500"
			// before parsing.
			for(int j = 0; j < data.Length; j++) data[j] = data[j].TrimEnd(charsToTrim);

			Offer newOffer = new Offer();
			newOffer.ID = data[4];
			// The ID is the key that CloseOffer writes, so an offer that was already claimed is
			// never rebuilt.
			if (PlayerPrefs.HasKey(newOffer.ID)) continue;
            
            newOffer.name = data[1];
			if (Debug.isDebugBuild) Debug.Log("parse [" + data[2] + "]");
			// int.Parse throws on a reward it cannot read, which ends the coroutine, and no later
			// entries are loaded.
			newOffer.reward = int.Parse(data[2]);
			newOffer.url = data[5];
			newOffer.type = OfferType.install;
			newOffer.state = OfferState.open;

			if(data.Length >= 8)
			{
				newOffer.steamAppId = int.Parse(data[6]);
				newOffer.url = data[7];
			}

			// The icon file name is appended to the base address, and if that download fails the
			// offer is dropped.
			lwww = new WWW( CloudSave_Utils.GetUrlWithSecureProtocol("http://offers.example/ZombieDefense/"+data[3]) );
			yield return lwww;

			// Если ошибка
			if(!string.IsNullOrEmpty(lwww.error))
			{
				if (Debug.isDebugBuild) Debug.LogError( "[" + data[2] + "]  " + lwww.error );
				continue;
			}
			newOffer.icon = lwww.texture;

			AddOffer(newOffer);
		}
	}

	static public void AddOffer(Offer o)
	{
		if(!instance) return;

		Offer[] offers = instance.offer;
		// A slot is free if it is null or of type none; if no slot is free the offer is silently
		// discarded.
		for(int i = 0; i < offers.Length; i++) if(offers[i] == null || offers[i].type == OfferType.none)
		{
			offers[i] = o;
			Debug.Log("Offer Added " + o.ID);
			break;
		}
	}

	static public void CloseOffer(Offer o)
	{
		// Matches by reference and pays only when the state is rewardReady, so calling it twice
		// pays once.
		foreach(Offer i in instance.offer) if(i == o && i.state == OfferState.rewardReady)
		{
			Debug.Log(i.ID + " closed delivered  $" + i.reward);
			SaveWrapper.SetInt("Cash", SaveWrapper.GetInt("Cash") + i.reward);
			i.state = OfferState.closed;
            PlayerPrefs.SetInt(i.ID, 1);
			break;
		}
	}

	static public Offer GetOffer(int i)
	{
		// Checks the index against offersCount, not the array's length.
		if(!instance || i < 0 || i >= offersCount) return null;
		return instance.offer[i];
	}

	static public bool HasOffer()
	{
		if(!instance) return false;
		// Open offers count as well as ready ones; only closed and empty slots are ignored.
		foreach(Offer i in instance.offer) if(i != null)
		if(i.state != OfferState.closed)
		{
			return true;
		}
		return false;
	}

	static public int GetActiveOffersCount()
	{
		int res = 0;
		foreach(Offer i in instance.offer) if(i != null)
		if(i.state != OfferState.closed) res++;
		return res;
	}
}
