/*
 * After a random delay of 0 to 2 s, spawns the PoliceLights resource at this transform and then
 * removes only this component.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// Police_StartLights
/// </summary>
[System.Serializable]
public class Police_StartLights : MonoBehaviour
{
	// Use this for initialization
	public IEnumerator Start ()
	{
		yield return new WaitForSeconds(Random.Range(0, 2f));

		Instantiate(Resources.Load("PoliceLights"), transform.position, transform.rotation);
		Object.Destroy(this);
	}
}
