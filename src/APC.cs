using UnityEngine;
using System.Collections;

/// <summary>
/// An armoured car on the map; once activated its gun fires at monsters in range.
/// </summary>
[System.Serializable]
public class APC : MonoBehaviour
{
	public Gun gun;
	public bool isActivated;
	private float nextShot;

	public void ActivateAPC()
	{
		isActivated = true;
	}

	public void Update()
	{
		if (!isActivated || !gun || Time.time < nextShot) return;
		if (!TeamManager.instance) return;
		GameObject target = ((MonsterScript)TeamManager.instance.GetComponent(typeof(MonsterScript))).GetZombieInRange(transform.position, gun.range);
		if (!target) return;
		target.SendMessage("Hit", new Vector4(transform.position.x, 0, transform.position.z, gun.damage));
		StartCoroutine(gun.Shoot());
		nextShot = Time.time + gun.delay;
	}
}
