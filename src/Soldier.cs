/*
 * Holds one team member's stats, derived from its SetupSoldier and level. On each frame it runs
 * its fire loop: refill on crate pickup, reload when empty, pick a target, apply the gun's damage
 * mode, and schedule the next shot. Upgrades, heals and hits change hp and maxHP together. The
 * member menu and text labels show the results when they are set.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// A team member on a spot. It shoots the nearest monster in its gun's range as its gun's kind
/// says, throws its grenades where the player taps, and picks up the crate when it reaches it.
/// </summary>
[System.Serializable]
public class Soldier : MonoBehaviour
{
	public int type;
	public int level;
	public int maxLevel = 3;
	/// <summary>
	/// Index order is 0 grenade, 1 molotov, 2 dynamite, 3 acid, 4 freeze; RefillGrenades writes and
	/// Throw reads in the same order.
	/// </summary>
	public int[] grenades = new int[5];
	public GameObject[] grenadePrefabs = new GameObject[5];
	public GameObject spot;
	public float hp = 100;
	public float maxHP = 100;
	public Gun gun;
	public CommanderType commander;

	private SetupSoldier setup;
	private TextMesh soldierText;
	private TextMesh soldierTextData;
	private SoldierMenu soldierMenu;
	private float nextShot;

	/// <summary>
	/// Each level adds 25% to hp and damage and takes 10% off the shot delay, so level 2 gives 1.5x
	/// hp and 0.8x delay.
	/// </summary>
	public static float GetHPMul(int level) { return 1 + level * 0.25f; }
	public static float GetDamageMul(int level) { return 1 + level * 0.25f; }
	public static float GetRatioMul(int level) { return 1 - level * 0.1f; }

	/// <summary>
	/// Must run before any method that reads setup, such as RefillGrenades, the prices, Upgrade or
	/// PrintStats.
	/// </summary>
	public void SetupSoldier(int t, int l, SetupSoldier s)
	{
		type = t;
		level = l;
		setup = s;
		commander = s.commander;
		maxHP = s.GetHP() * GetHPMul(level);
		hp = maxHP;
		RefillGrenades();
		if (s.gun)
		{
			// The gun prefab is instantiated as a child, so it moves and turns with the soldier.
			GameObject go = (GameObject)Instantiate(s.gun, transform.position, transform.rotation);
			go.transform.parent = transform;
			gun = (Gun)go.GetComponent(typeof(Gun));
		}
		if (GetAgent()) GetAgent().speed = s.speed;
	}

	public void RefillGrenades()
	{
		// Resets the counts to the setup's full stock rather than adding to what remains.
		grenades = new int[] { setup.grenades, setup.molotov, setup.dynamite, setup.acidGrenades, setup.freezeGrenades };
	}

	public int GetSoldierType() { return type; }
	public int GetLevel() { return level; }
	public bool IsDecoy() { return setup && setup.decoy; }
	public bool IsCivil() { return setup && setup.civil; }
	public NavMeshAgent GetAgent() { return (NavMeshAgent)GetComponent(typeof(NavMeshAgent)); }

	/// <summary>
	/// Upgrades cost half once the shopCheapUpgrades key exists, whatever its value.
	/// </summary>
	public int GetUpgradePriceMul() { return SaveWrapper.HasKey("shopCheapUpgrades") ? 50 : 100; }
	/// <summary>
	/// A price of 200 at level 1 costs 400 to reach level 2, or 200 with cheap upgrades.
	/// </summary>
	public int GetUpgradeFullPrice() { return setup.price * (level + 1); }

	public int GetUpgradePrice()
	{
		// -1 means no further upgrade, and SoldierMenu hides the upgrade button for it.
		if (level >= maxLevel) return -1;
		return GetUpgradeFullPrice() * GetUpgradePriceMul() / 100;
	}

	public void Upgrade()
	{
		if (level >= maxLevel) return;
		level++;
		// maxHP rises to the new level's value and hp rises by the same amount, so damage taken is
		// kept. With setup HP 100, a member at 90/125 on level 1 becomes 115/150 on level 2.
		float add = setup.GetHP() * GetHPMul(level) - maxHP;
		maxHP += add;
		hp += add;
		Select(true);
	}

	public int GetSellPrice()
	{
		// A sale on the last wave returns only 20; otherwise it returns half the base price.
		if (MissionManager.LastWave()) return 20;
		return setup.price / 2;
	}

	public bool NeedHeal() { return hp < maxHP; }
	/// <summary>
	/// Costs 1 cash per missing hp point, with a minimum of 1, so a fraction such as 0.4 still
	/// costs 1.
	/// </summary>
	public int GetHealPrice() { return Mathf.Max(1, (int)(maxHP - hp)); }
	public void Heal() { hp = maxHP; PrintStats(); }
	public void Restart() { hp = maxHP; }

	public void Hit(Vector4 v)
	{
		float damage = v.w;
		// A spot with protect set halves the incoming damage.
		if (spot && ((Spot)spot.GetComponent(typeof(Spot))).protect > 0) damage *= 0.5f;
		hp -= damage;
		if (hp > 0) return;
		// The team is told before the object is destroyed.
		if (TeamManager.instance) TeamManager.instance.RemoveMember(gameObject);
		Destroy(gameObject);
	}

	public void SetSoldierMenu(GameObject go) { soldierMenu = (SoldierMenu)go.GetComponent(typeof(SoldierMenu)); }
	public void SetSoldierText(TextMesh t) { soldierText = t; }
	public void SetSoldierTextData(TextMesh t) { soldierTextData = t; }
	public void SetSpot(GameObject s) { spot = s; PrintStats(); }
	public void SetTarget(Vector3 t) { if (GetAgent()) GetAgent().SetDestination(t); }
	public void GrenadeRange(bool v) { }
	public void Sell() { }

	public void UpdateInfo()
	{
		// Refreshes the text only while the member menu is showing.
		if (soldierMenu && soldierMenu.gameObject.activeSelf) PrintStats();
	}

	public void Select(bool v)
	{
		// Select(false) does nothing; only a selection fills the menu.
		if (!v || !soldierMenu) return;
		soldierMenu.SetGrenade(grenades[0]);
		soldierMenu.SetMolotov(grenades[1]);
		soldierMenu.SetDynamite(grenades[2]);
		soldierMenu.SetAccuracy(GetUpgradePrice());
		PrintStats();
	}

	public float GetSpotMul()
	{
		// A spot upgrade of 0 gives 1x, 1 gives 1.5x, and 2 or more gives the upgrade value
		// itself, e.g. 3x.
		int u = spot ? ((Spot)spot.GetComponent(typeof(Spot))).upgrade : 0;
		if (u == 0) return 1;
		if (u == 1) return 1.5f;
		return u;
	}

	/// <summary>
	/// Gun damage 20 at level 2 on a spot with upgrade 1 gives 20*1.5*1.5 = 45.
	/// </summary>
	public float GetDamage() { return gun ? gun.damage * GetDamageMul(level) * GetSpotMul() : 0; }

	public void PrintStats()
	{
		if (!soldierText) return;
		soldierText.text = Trl.Get(setup.myName) + "\n" + Trl.Get("tHP") + "\n" + Trl.Get("tDamage") + "\n" + Trl.Get("tRatio") + "\n" + Trl.Get("tRange");
		if (!soldierTextData) return;
		soldierTextData.text = (int)hp + " / " + (int)maxHP;
		// Shots per minute come from the effective delay: a delay of 1.5 at level 1 gives
		// 60/(1.5*0.9), which is about 44/min.
		if (gun) soldierTextData.text += "\n" + (int)GetDamage() + "\n" + (int)(60 / (gun.delay * GetRatioMul(level))) + "/min\n" + (int)gun.range + "m";
	}

	public void ThrowGrenade(Vector3 t) { Throw(0, t); }
	public void ThrowMolotov(Vector3 t) { Throw(1, t); }
	public void ThrowDynamite(Vector3 t) { Throw(2, t); }
	public void ThrowAcidGrenade(Vector3 t) { Throw(3, t); }
	public void ThrowFreezeGrenade(Vector3 t) { Throw(4, t); }

	public void Throw(int i, Vector3 t)
	{
		// Does nothing when none are left or there is no prefab for that kind.
		if (grenades[i] <= 0 || !grenadePrefabs[i]) return;
		grenades[i]--;
		GameObject go = (GameObject)Instantiate(grenadePrefabs[i], transform.position + Vector3.up, Quaternion.identity);
		// TeamManager.instance must exist, because its MonsterScript is sent to the thrown object.
		go.SendMessage("SetLevel", level);
		go.SendMessage("SetMonsterScript", TeamManager.instance.GetComponent(typeof(MonsterScript)));
		go.SendMessage("SetTarget", t);
		Select(true);
	}

	public void Update()
	{
		// A crate counts as reached within 1 unit (squared distance below 1); decoys cannot pick
		// it up.
		if (RewardManager.alive && Vector3.SqrMagnitude(transform.position - RewardManager.myPos) < 1 && !IsDecoy())
		{
			RewardManager.Found();
			RefillGrenades();
			// The menu is refreshed only if it is open.
			Select(soldierMenu && soldierMenu.gameObject.activeSelf);
		}
		if (!gun || Time.time < nextShot) return;
		if (!TeamManager.instance) return;
		// A gun with a magazine (maxRounds > 0) reloads when empty, then waits 2 seconds before it
		// checks again.
		if (gun.maxRounds > 0 && gun.rounds == 0)
		{
			gun.Reload();
			nextShot = Time.time + 2;
			return;
		}
		MonsterScript monsters = (MonsterScript)TeamManager.instance.GetComponent(typeof(MonsterScript));
		// Boss-first guns try the nearest boss in range, then fall back to any monster in range.
		GameObject target = gun.bossFirst ? monsters.GetNearestBoss(transform.position, gun.range) : null;
		if (!target) target = monsters.GetZombieInRange(transform.position, gun.range);
		if (!target) return;
		transform.LookAt(new Vector3(target.transform.position.x, transform.position.y, target.transform.position.z));
		float dmg = GetDamage();
		// Accuracy below 1 scales the damage by a random factor between accuracy and 1, so 0.6
		// gives 60 to 100%.
		if (gun.accuracy < 1) dmg *= Random.Range(gun.accuracy, 1);
		// Exactly one mode applies per shot: napalm sets fire, electro chains with 4-unit jumps
		// and the commander bonus, piercing hits everything in the front cone, and otherwise one
		// hit lands.
		if (gun.napalm) target.SendMessage("SetFire", dmg * Gun.DamMulFlamethrower());
		else if (gun.electro) monsters.ElectroChain(transform.position, target, 4f, gun.missileFake, dmg * Commander.ElectricMul());
		else if (gun.piercing || setup.piercing) monsters.HitMonsterInFrontDist(transform.position, transform.forward, gun.range, dmg);
		else target.SendMessage("Hit", new Vector4(transform.position.x, 0, transform.position.z, dmg));
		StartCoroutine(gun.Shoot());
		// The delay is shortened by level: 1 s at level 3 becomes 0.7 s.
		nextShot = Time.time + gun.delay * GetRatioMul(level);
	}
}
