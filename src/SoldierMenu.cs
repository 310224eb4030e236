using UnityEngine;

/// <summary>
/// The selected member's buttons: 0 grenade, 1 molotov, 2 dynamite, 3 upgrade. Each shows its
/// count or price on its "Text" child.
/// </summary>
[System.Serializable]
public class SoldierMenu : MonoBehaviour
{
	public GameObject[] button;

	public void SetGrenade(int n) { SetCount(0, n); }
	public void SetMolotov(int n) { SetCount(1, n); }
	public void SetDynamite(int n) { SetCount(2, n); }

	public void SetAccuracy(int price)
	{
		button[3].SetActive(price != -1);
		SetText(3, Format.Cash(price));
	}

	void SetCount(int i, int n)
	{
		button[i].SetActive(n > 0);
		SetText(i, n.ToString());
	}

	void SetText(int i, string text)
	{
		Transform t = button[i].transform.Find("Text");
		if (t) ((TextMesh)t.GetComponent(typeof(TextMesh))).text = text;
	}
}
