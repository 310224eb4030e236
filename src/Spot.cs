/*
 * Stores a map spot's upgrade level, protection and moved flags; soldiers read upgrade and protect
 * for their damage.
 */
using UnityEngine;

[System.Serializable]
public class Spot : MonoBehaviour
{
	public int upgrade;
	public int protect;
	public int moved;

	public void SetUpgrade(int u) { upgrade = u; }
	public void Upgrade() { upgrade++; }
	public void Protect() { protect = 1; }

	public void Move(Vector3 pos)
	{
		transform.position = pos;
		moved = 1;
	}
}
