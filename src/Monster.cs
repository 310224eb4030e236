/*
 * On each frame a monster first takes any burn damage. Then, unless it is stopped, it walks on its
 * own height toward the nearest team member. Once close enough, it strikes every hitDelay seconds.
 * A hit arrives as a Vector4 whose w is the damage; only the size of w is subtracted, and its sign
 * picks the pay.
 */
using UnityEngine;

/// <summary>
/// A monster walks to the nearest team member and hurts it, unless frozen or eating. A kill pays
/// the team, twice when the hit carried negative damage, the explosives' mark.
/// </summary>
[System.Serializable]
public class Monster : MonoBehaviour
{
	public float hp;
	public bool boss;
	public bool crawler;
	public bool dog;
	public float speed = 2;
	public int damage = 10;
	public float hitRange = 1.5f;
	public float hitDelay = 1;

	private float frozenUntil;
	private float eatingUntil;
	private float burnUntil;
	private float burnDamage;
	private float nextHit;
	private bool dead;

	public void Start()
	{
		// A prefab hp of zero or below takes the current wave's value from MissionManager.
		if (hp <= 0) hp = MissionManager.GetZombieHP();
	}

	public bool IsStopped()
	{
		return Time.time < frozenUntil || Time.time < eatingUntil;
	}

	public void Hit(Vector4 v)
	{
		// Hits after death are ignored, so a kill is paid only once.
		if (dead) return;
		hp -= Mathf.Abs(v.w);
		if (hp <= 0) Die(v.w < 0);
	}

	public void HitFreeze(float time) { frozenUntil = Time.time + time; }
	public void Eat(float time) { eatingUntil = Time.time + time; }

	public void SetFire(float damagePerSecond)
	{
		burnDamage = damagePerSecond;
		// A burn lasts 3 s from the latest SetFire, which replaces any earlier rate.
		burnUntil = Time.time + 3;
	}

	void Die(bool twice)
	{
		dead = true;
		TeamManager team = TeamManager.instance;
		if (team)
		{
			if (boss) team.AddCashZombieBoss(); else team.AddCashZombie();
			if (twice) { if (boss) team.AddCashZombieBoss(); else team.AddCashZombie(); }
		}
		Destroy(gameObject);
	}

	public void Update()
	{
		if (dead) return;
		// Burn damage is the rate times the frame time: 10 per second over a 0.02 s frame removes
		// 0.2 hp.
		if (Time.time < burnUntil) Hit(new Vector4(0, 0, 0, burnDamage * Time.deltaTime));
		TeamManager team = TeamManager.instance;
		// dead is checked again because the burn may have killed the monster just now, and Destroy
		// only takes effect later in the frame.
		if (dead || IsStopped() || !team) return;
		GameObject target = team.GetNearestMember(transform.position);
		if (!target) return;
		Vector3 to = target.transform.position;
		// The target is flattened to the monster's own height, so it neither tilts nor climbs.
		to.y = transform.position.y;
		// The approach stops at 0.8 of hitRange (1.2 for 1.5), which is inside the radius passed
		// to team.Hit.
		if (Vector3.Distance(transform.position, to) > hitRange * 0.8f)
		{
			transform.LookAt(to);
			transform.position = Vector3.MoveTowards(transform.position, to, speed * Time.deltaTime);
		}
		else if (Time.time >= nextHit)
		{
			nextHit = Time.time + hitDelay;
			team.Hit(transform.position, hitRange, damage);
		}
	}
}
