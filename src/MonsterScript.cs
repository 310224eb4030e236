/*
 * Each query rebuilds the live list from tagged objects, keeping those that have a Monster
 * component and positive hp. It then filters that list by distance, kind or a front cone.
 * Nearest-target lookups serve the guns. The area methods hit, burn, freeze or feed every monster
 * inside a radius, and the cone methods do the same for every monster ahead. The chain method
 * passes damage from monster to monster.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Finds monsters (tagged "Monster") for the team's weapons and applies area effects to them.
/// Turrets skip crawlers and dogs; the flamethrower skips only dogs.
/// </summary>
[System.Serializable]
public class MonsterScript : MonoBehaviour
{
	/// <summary>
	/// This is the cosine of the cone's half angle; 0.9 is about 25.8 degrees to either side.
	/// </summary>
	public float frontAngleCos = 0.9f;
	/// <summary>
	/// The most monsters one ElectroChain call can hit, the first target included.
	/// </summary>
	public int chainLength = 5;

	public List<Monster> Monsters()
	{
		List<Monster> list = new List<Monster>();
		foreach (GameObject go in GameObject.FindGameObjectsWithTag("Monster"))
		{
			Monster m = (Monster)go.GetComponent(typeof(Monster));
			if (m && m.hp > 0) list.Add(m);
		}
		return list;
	}

	static bool TowerTarget(Monster m) { return !m.crawler && !m.dog; }

	GameObject Nearest(Vector3 pos, float range, bool towerOnly, bool bossOnly)
	{
		GameObject best = null;
		// Squared distances are compared, so range is squared as well. Because of <=, a later
		// monster at an equal distance wins. The result is null when no monster is within range.
		float dis = range * range;
		foreach (Monster m in Monsters())
		{
			if (towerOnly && !TowerTarget(m)) continue;
			if (bossOnly && !m.boss) continue;
			float d = Vector3.SqrMagnitude(m.transform.position - pos);
			if (d <= dis) { dis = d; best = m.gameObject; }
		}
		return best;
	}

	bool InFront(Monster m, Vector3 pos, Vector3 forward, float range)
	{
		Vector3 v = m.transform.position - pos;
		v.y = 0;
		forward.y = 0;
		if (v.sqrMagnitude > range * range) return false;
		// Both vectors are flattened to the ground plane. A monster within 0.1 units of pos counts
		// as in front, since its direction cannot be found reliably.
		return v.sqrMagnitude < 0.01f || Vector3.Dot(v.normalized, forward.normalized) >= frontAngleCos;
	}

	public GameObject GetZombieInRange(Vector3 pos, float range) { return Nearest(pos, range, false, false); }
	/// <summary>
	/// GetNearestMonsterTower, GetMonsterTower and GetMonsterSentryGun run the same query, which
	/// skips crawlers and dogs.
	/// </summary>
	public GameObject GetNearestMonsterTower(Vector3 pos, float range) { return Nearest(pos, range, true, false); }
	public GameObject GetMonsterTower(Vector3 pos, float range) { return Nearest(pos, range, true, false); }
	public GameObject GetMonsterSentryGun(Vector3 pos, float range) { return Nearest(pos, range, true, false); }
	public GameObject GetNearestBoss(Vector3 pos, float range) { return Nearest(pos, range, false, true); }

	public GameObject GetMonsterInFrontDist(Vector3 pos, Vector3 forward, float range, bool flamethrower)
	{
		GameObject best = null;
		// The range limit comes from InFront. The strict < keeps the first of two monsters at
		// equal distance.
		float dis = float.MaxValue;
		foreach (Monster m in Monsters())
		{
			if (m.dog || (!flamethrower && m.crawler)) continue;
			if (!InFront(m, pos, forward, range)) continue;
			float d = Vector3.SqrMagnitude(m.transform.position - pos);
			if (d < dis) { dis = d; best = m.gameObject; }
		}
		return best;
	}

	List<Monster> Around(Vector3 pos, float range)
	{
		return Monsters().FindAll(m => Vector3.SqrMagnitude(m.transform.position - pos) <= range * range);
	}

	public void HitMonster(Vector3 pos, float range, Vector4 hit)
	{
		foreach (Monster m in Around(pos, range)) m.Hit(hit);
	}

	/// <summary>
	/// Hits every non-crawler, non-dog monster in the cone, not just the nearest one, each for the
	/// full damage.
	/// </summary>
	public void HitMonsterInFrontDist(Vector3 pos, Vector3 forward, float range, float damage)
	{
		foreach (Monster m in Monsters())
			if (TowerTarget(m) && InFront(m, pos, forward, range)) m.Hit(new Vector4(pos.x, 0, pos.z, damage));
	}

	public void SetFireMonster(Vector3 pos, float range, float damage)
	{
		foreach (Monster m in Around(pos, range)) m.SetFire(damage);
	}

	/// <summary>
	/// Fire in the cone also reaches crawlers; only dogs are skipped.
	/// </summary>
	public void SetFireMonsterInFrontDist(Vector3 pos, Vector3 forward, float range, float damage)
	{
		foreach (Monster m in Monsters())
			if (!m.dog && InFront(m, pos, forward, range)) m.SetFire(damage);
	}

	public void FreezeMonster(Vector3 pos, float range, float time)
	{
		foreach (Monster m in Around(pos, range)) m.HitFreeze(time);
	}

	public void FeedMonster(Vector3 pos, float range, float time)
	{
		foreach (Monster m in Around(pos, range)) m.Eat(time);
	}

	/// <summary>
	/// Hits target first, then jumps to the nearest unhit non-crawler, non-dog monster within range
	/// of the monster just hit. It stops when no such monster exists or chainLength monsters have
	/// been hit. With 5 and range 4, that is up to five hits with jumps of at most 4 units each.
	/// The first target is hit whatever its kind. If target has no Monster component, nothing is
	/// hit.
	/// </summary>
	public void ElectroChain(Vector3 pos, GameObject target, float range, GameObject missileFake, float damage)
	{
		List<Monster> hit = new List<Monster>();
		Monster m = (Monster)target.GetComponent(typeof(Monster));
		while (m && hit.Count < chainLength)
		{
			hit.Add(m);
			Vector3 from = m.transform.position;
			m.Hit(new Vector4(pos.x, 0, pos.z, damage));
			// Cleared here so that the loop ends when no next candidate is found.
			m = null;
			float dis = range * range;
			// A monster killed by its hit now has hp at or below 0, so Monsters() leaves it out of
			// later jumps.
			foreach (Monster n in Monsters())
			{
				float d = Vector3.SqrMagnitude(n.transform.position - from);
				if (!hit.Contains(n) && TowerTarget(n) && d <= dis) { dis = d; m = n; }
			}
		}
	}
}
