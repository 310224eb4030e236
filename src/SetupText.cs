using UnityEngine;

/// <summary>
/// A price label: shows the price, red while the team cannot pay it.
/// </summary>
[System.Serializable]
public class SetupText : MonoBehaviour
{
	public int price;
	private TeamManager team;

	public void SetPrice(int p)
	{
		price = p;
		UpdateText();
	}

	public void SetTeam(TeamManager t)
	{
		team = t;
		UpdateText();
	}

	public void Update()
	{
		UpdateText();
	}

	void UpdateText()
	{
		TextMesh tm = (TextMesh)GetComponent(typeof(TextMesh));
		tm.text = Format.Cash(price);
		tm.color = team && team.Cash() < price ? Color.red : Color.white;
	}
}
