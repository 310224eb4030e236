/*
 * Holds per-upgrade settings set in the inspector and has no behaviour.
 */
using UnityEngine;

[System.Serializable]
public class UpgradeSetup : MonoBehaviour {

	public int uIndex;
	public string uName = "name";
	public int uPrice = 1000;
	public int uPrev;
	public string premium_sku = string.Empty;

}
