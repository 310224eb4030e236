using UnityEngine;
using System.Collections;

/// <summary>
/// A banner on the map that pays its reward when tapped, then hides until it is ready again.
/// </summary>
[System.Serializable]
public class ActiveBanner : MonoBehaviour
{
	public int reward = 500;
	public float delay = 60;
	private bool ready = true;

	public bool IsReady() { return ready; }
	public int GetReward() { return reward; }

	public IEnumerator Off()
	{
		ready = false;
		if (renderer) renderer.enabled = false;
		yield return new WaitForSeconds(delay);
		if (renderer) renderer.enabled = true;
		ready = true;
	}
}
