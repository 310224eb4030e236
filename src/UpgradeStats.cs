/*
 * Once at start, writes the upgrade count over the total for the set difficulty into this object's
 * TextMesh.
 */
using UnityEngine;

[System.Serializable]
public class UpgradeStats : MonoBehaviour {

	public int difficulty;

	public void Start () {
		int i = UpgradeManager.GetUpgradesCount(difficulty);
		int all = UpgradeManager.GetAllUpgradesCount(difficulty);
		// Caps the count at the total.
		if (i > all) i = all;
		((TextMesh)GetComponent(typeof(TextMesh))).text = i+" / "+all;

	}
}
