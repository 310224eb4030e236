/*
 * Drives a bulldozer forward along its facing for distance units at speed, hitting every monster
 * within width of it on each frame. It then drives back to its start without dealing damage. The
 * driving flag stops a second Go from starting another drive while one is still running.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// A bulldozer on the map; once activated, each tap drives it through the monsters ahead and back.
/// </summary>
[System.Serializable]
public class Bulldozer : MonoBehaviour
{
	public bool isActivated;
	public float distance = 20;
	public float speed = 5;
	public float width = 2;
	public float damage = 10000;
	private bool driving;

	public void ActivateBulldozer()
	{
		isActivated = true;
	}

	public void Go()
	{
		if (!driving) StartCoroutine(Drive());
	}

	public IEnumerator Drive()
	{
		driving = true;
		Vector3 start = transform.position;
		Vector3 end = start + transform.forward * distance;
		// TeamManager.instance must be set when Drive starts, because it is dereferenced here.
		MonsterScript monsters = (MonsterScript)TeamManager.instance.GetComponent(typeof(MonsterScript));
		// Loops until MoveTowards lands exactly on end. For example, distance 20 at speed 5 takes
		// about 4 seconds each way.
		while (transform.position != end)
		{
			transform.position = Vector3.MoveTowards(transform.position, end, speed * Time.deltaTime);
			// The damage goes in w, with the bulldozer's x and z as the origin, which is the
			// Vector4 layout Monster.Hit reads.
			monsters.HitMonster(transform.position, width, new Vector4(transform.position.x, 0, transform.position.z, damage));
			yield return null;
		}
		while (transform.position != start)
		{
			transform.position = Vector3.MoveTowards(transform.position, start, speed * Time.deltaTime);
			yield return null;
		}
		driving = false;
	}
}
