/*
 * A serializable data record for one offer: its ids, name, link, reward, kind, state and icon.
 */
using UnityEngine;

[System.Serializable]
public class Offer
{
	public string ID;
	public string name;
	public string url;
	public int reward;
	public int steamAppId;
	public OfferType type;
	public OfferState state;
	public Texture2D icon;
}
