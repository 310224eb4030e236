/*
 * Exercises combat end to end: monsters, soldier guns, grenades, airstrikes, missiles, drones,
 * turrets, crates and support vehicles, each test driving a built mission through simulated time
 * with Engine.Run or Step. CombatScene adds two helpers on top of the mission scene: Monster
 * places a tagged enemy with set health and speed, and Turret configures the turret prefab before
 * spawning one on spots[1]. Most tests follow the same order: set upgrade flags in SaveWrapper,
 * call Build, give the team cash, recruit or spawn units, then advance time and check health, cash
 * or positions. Expected damage values are products of base damage and multipliers, traced in the
 * comments below.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public abstract class CombatScene : MissionScene
{
	/// <summary>
	/// xUnit makes a new instance for every test, so this value is set again before each test's
	/// Build.
	/// </summary>
	protected CombatScene()
	{
		MissionManager.mIndexD = 5;
	}

	/// <summary>
	/// Speed defaults to 0, so a monster stays where it is placed unless a test gives it a speed.
	/// </summary>
	protected static Monster Monster(Vector3 pos, float hp, float speed = 0)
	{
		GameObject go = Make("Zombie", typeof(Monster));
		go.tag = "Monster";
		go.transform.position = pos;
		Monster m = go.GetComponent<Monster>();
		m.hp = hp;
		m.speed = speed;
		return m;
	}

	protected SentryGun Turret(System.Action<SentryGun> kind)
	{
		// The prefab is changed before the spawn, so the cloned turret carries whatever flags kind
		// sets.
		kind(turretPrefab.GetComponent<SentryGun>());
		// Tapping spots[1] selects it; the spawn and its confirmation then act on that spot.
		Tap(spots[1].transform.position);
		team.SendMessage("SpawnMember", 8);
		team.SendMessage("ButtonYes");
		return team.GetSoldierOnSpot(spots[1]).GetComponent<SentryGun>();
	}
}

public class MonsterTests : CombatScene
{
	/// <summary>
	/// A monster at z 10 moving at 2 per second covers about 6 units in 3 s and stops near z 4
	/// without having hurt the decoy yet; 3 s later the decoy has lost 20 health.
	/// </summary>
	[Fact]
	public void AMonsterWalksToTheNearestMemberAndHurtsIt()
	{
		Build();
		team.cash = 1000;
		Soldier decoy = Recruit(0, 16);
		Monster m = Monster(new Vector3(-6, 0, 10), 100, 2);
		Engine.Run(3);
		Assert.Equal(100, decoy.hp);
		Assert.InRange(m.transform.position.z, 3.5f, 4.5f);
		Engine.Run(3);
		Assert.Equal(80, decoy.hp);
	}

	/// <summary>
	/// HitFreeze(2) and Eat(2) each hold a monster for 2 s, so neither has moved at 1.5 s, while at
	/// 2.5 s the frozen one has started walking.
	/// </summary>
	[Fact]
	public void AFrozenOrEatingMonsterStandsStill()
	{
		Build();
		team.cash = 1000;
		Recruit(0, 16);
		Monster frozen = Monster(new Vector3(-6, 0, 10), 100, 2);
		Monster eating = Monster(new Vector3(-6, 0, -10), 100, 2);
		frozen.HitFreeze(2);
		eating.Eat(2);
		Engine.Run(1.5f);
		Assert.Equal(10, frozen.transform.position.z);
		Assert.Equal(-10, eating.transform.position.z);
		Engine.Run(1);
		Assert.True(frozen.transform.position.z < 10);
	}

	/// <summary>
	/// Build leaves the team with 200 cash. A 99 hit leaves plain alive at 1 health and pays
	/// nothing. The three kills then pay 15, 30 and 800, so cash ends at 1045.
	/// </summary>
	[Fact]
	public void AKilledMonsterPaysItsRewardAndIsRemoved()
	{
		Build();
		Monster plain = Monster(new Vector3(0, 0, 20), 100);
		Monster exploded = Monster(new Vector3(2, 0, 20), 100);
		Monster boss = Monster(new Vector3(4, 0, 20), 100);
		boss.boss = true;
		plain.Hit(new Vector4(0, 0, 0, 99));
		Assert.Equal(200, team.GetCash());
		plain.Hit(new Vector4(0, 0, 0, 1));
		exploded.Hit(new Vector4(0, 0, 0, -100));
		boss.Hit(new Vector4(0, 0, 0, 100));
		Assert.Equal(200 + 15 + 30 + 800, team.GetCash());
		// Object.Destroy takes effect at the end of a frame, so one Step is needed before the
		// removed monsters compare false.
		Engine.Step();
		Assert.False(plain || exploded || boss);
	}
}

public class SoldierShootingTests : CombatScene
{
	/// <summary>
	/// The two multipliers give 50 × 1.25 × 1.5 = 93.75 damage per shot, shown as 93 in the stats.
	/// The first Step leaves near at 106.25, and 0.5 s later at 12.5. The third shot removes it,
	/// while far at z 11 is never hit.
	/// </summary>
	[Fact]
	public void ASoldierShootsTheNearestMonsterInRangeByItsLevelAndSpot()
	{
		SaveWrapper.SetInt("shopCheapUpgrades", 1);
		Build();
		team.cash = 1000;
		Soldier s = Recruit(0);
		team.SendMessage("UpgradeMember");
		team.SendMessage("ButtonYes");
		team.SendMessage("SlotU1");
		team.SendMessage("ButtonYes");
		Assert.Contains("\n93\n", soldierTextData.text);
		Monster near = Monster(new Vector3(-6, 0, 5), 200);
		Monster far = Monster(new Vector3(-6, 0, 11), 200);
		Engine.Step();
		Assert.Equal(200 - 50 * 1.25f * 1.5f, near.hp);
		Engine.Run(0.5f);
		Assert.Equal(200 - 2 * 93.75f, near.hp, 2);
		Engine.Run(0.5f);
		Assert.False(near);
		Assert.Equal(200, far.hp);
	}

	/// <summary>
	/// The gun prefab is changed before Recruit, so the recruited soldier's gun is built with the
	/// setting.
	/// </summary>
	void Armed(System.Action<Gun> kind)
	{
		Build();
		team.cash = 1000;
		kind(gunPrefab.GetComponent<Gun>());
		Recruit(0);
	}

	[Fact]
	public void ANapalmGunSetsItsTargetOnFireByTheFlamethrowerUpgrade()
	{
		SaveWrapper.SetInt("Upgrade153", 1);
		Armed(g => g.napalm = true);
		Monster m = Monster(new Vector3(-6, 0, 5), 1000);
		Engine.Run(1);
		// A range is used because burning damage depends on how many ticks fall inside the second.
		Assert.InRange(m.hp, 790, 810);
	}

	[Theory]
	[InlineData(true)]
	[InlineData(false)]
	public void AnElectroGunChainsAndAPiercingSoldierShootsThroughToTheNextMonster(bool electro)
	{
		// Both cases run the same check: a plain shot of 50 must reach next at z 8 as well as
		// first, through chaining in one case and piercing in the other.
		Armed(g => { g.electro = electro; setups[0].piercing = !electro; });
		Monster first = Monster(new Vector3(-6, 0, 5), 200);
		Monster next = Monster(new Vector3(-6, 0, 8), 200);
		Engine.Step();
		Assert.Equal(150, first.hp);
		Assert.Equal(150, next.hp);
	}

	[Fact]
	public void AnInaccurateGunDoesBetweenItsAccuracyAndFullDamage()
	{
		Armed(g => g.accuracy = 0.5f);
		Monster m = Monster(new Vector3(-6, 0, 5), 1000);
		Engine.Run(1.9f);
		// Shots at 0, 0.5, 1.0 and 1.5 s make four hits of 25 to 50 each. An upper bound of 199
		// requires at least one of them to fall short of full damage.
		Assert.InRange(1000 - m.hp, 4 * 25, 4 * 50 - 1);
	}

	[Fact]
	public void ABossFirstGunShootsTheBossBeforeANearerMonster()
	{
		Armed(g => g.bossFirst = true);
		Monster near = Monster(new Vector3(-6, 0, 3), 200);
		Monster boss = Monster(new Vector3(-6, 0, 8), 200);
		boss.boss = true;
		Engine.Step();
		Assert.Equal(200, near.hp);
		Assert.Equal(150, boss.hp);
	}

	[Fact]
	public void AnEmptyMagazineStopsTheSoldierForTwoSecondsThenReloads()
	{
		// Two rounds of 50 leave 900, and the reload pause holds it there through 2.5 s. The next
		// shot, by 3.2 s, brings it to 850.
		Armed(g => g.maxRounds = 2);
		Monster m = Monster(new Vector3(-6, 0, 5), 1000);
		Engine.Run(2.5f);
		Assert.Equal(900, m.hp);
		Engine.Run(0.7f);
		Assert.Equal(850, m.hp);
	}
}

public class GrenadeTests : CombatScene
{
	Soldier s;
	Monster m;

	/// <summary>
	/// xUnit runs this before each grenade test, so each starts with a fresh soldier and a monster
	/// at (-6, 0, 18).
	/// </summary>
	public GrenadeTests()
	{
		Build();
		team.cash = 1000;
		s = Recruit(0);
		m = Monster(new Vector3(-6, 0, 18), 1000);
		m.gameObject.AddComponent<Renderer>();
	}

	/// <summary>
	/// The mode chooses the grenade kind, and mode n spends from grenades[n - 1], as the counts
	/// checked below show.
	/// </summary>
	void Throw(int mode, Vector3 at)
	{
		team.SendMessage("GrenadeOn", mode);
		Tap(at);
	}

	/// <summary>
	/// The soldier starts with 2 of the first kind and the button shows the count left. The blast
	/// lands between 2 and 3 s after the throw, dealing 200.
	/// </summary>
	[Fact]
	public void AGrenadeIsThrownAtTheTappedPointAndHitsMonstersThere()
	{
		Throw(1, new Vector3(-6, 0, 18));
		Assert.Equal(1, s.grenades[0]);
		Assert.Equal("1", soldierMenu.button[0].transform.Find("Text").GetComponent<TextMesh>().text);
		Engine.Run(2);
		Assert.Equal(1000, m.hp);
		Engine.Run(1);
		Assert.Equal(800, m.hp);
	}

	[Fact]
	public void ThrowsTooNearASoldierOrBeyondTwentyMetresAreRefused()
	{
		// Both throws are refused, so the count of the first kind stays at 2.
		Throw(1, new Vector3(-6, 0, 2));
		Throw(1, new Vector3(-6, 0, 21));
		Assert.Equal(2, s.grenades[0]);
	}

	[Fact]
	public void TheExplosivesCommanderRaisesGrenadeDamage()
	{
		// Recruiting the commander changes the selection, so tapping s selects it again before it
		// throws. 300 × 1.5 = 450 damage leaves 550.
		Recruit(3, 25);
		Tap(s.transform.position);
		Throw(3, new Vector3(-6, 0, 18));
		Engine.Run(3);
		Assert.Equal(1000 - 300 * 1.5f, m.hp);
	}

	[Fact]
	public void MolotovsBurnAndFreezeGrenadesFreeze()
	{
		Throw(2, new Vector3(-6, 0, 18));
		Throw(5, new Vector3(-6, 0, 18));
		Engine.Run(3);
		Assert.InRange(m.hp, 940, 969);
		// With speed 2 the monster would have moved 4 units in 2 s, so an unchanged position shows
		// it is frozen.
		m.speed = 2;
		Engine.Run(2);
		Assert.Equal(new Vector3(-6, 0, 18), m.transform.position);
		Assert.Equal(0, s.grenades[1]);
		Assert.Equal(0, s.grenades[4]);
	}
}

public class AirstrikeTests : CombatScene
{
	[Fact]
	public void AnAirstrikeBoughtByItsUpgradeDropsFifteenBombsAroundTheTappedPoint()
	{
		// The upgrade makes the airstrike button visible. Calling in the strike costs 500 of the
		// 1000.
		SaveWrapper.SetInt("Upgrade101", 1);
		Build();
		team.cash = 1000;
		Assert.True(team.airstrikeButton.activeSelf);
		Monster m = Monster(new Vector3(0, 0, 10), 100000);
		team.SendMessage("StartAirstrike");
		Tap(new Vector3(0, 0, 10));
		Assert.Equal(500, team.GetCash());
		Engine.Run(8);
		Assert.Equal(15, Resources.FindObjectsOfTypeAll(typeof(Grenade)).Length);
		Engine.Run(10);
		Assert.Empty(Resources.FindObjectsOfTypeAll(typeof(Grenade)));
		// Each bomb deals 200, so the loss must be a multiple of 200, and more than 200 means at
		// least two bombs hit.
		Assert.True(m.hp < 100000 - 200);
		Assert.Equal(0, (100000 - m.hp) % 200);
	}
}

public class MissileAndDroneTests : CombatScene
{
	[Theory]
	[InlineData(false, false)]
	[InlineData(true, false)]
	[InlineData(false, true)]
	public void AMissileFliesToItsTargetAndActsOnLanding(bool meat, bool fire)
	{
		Build();
		Monster m = Monster(new Vector3(30, 0, 0), 1000, 2);
		GameObject go = Make("Missile", typeof(Renderer));
		Missile missile = go.AddComponent<Missile>();
		missile.meat = meat;
		missile.fire = fire;
		// SetData gives the landing point, the team's MonsterScript and 100, and a plain landing
		// takes exactly 100 from the monster.
		missile.SetData(m.transform.position, team.GetComponent<MonsterScript>(), 100);
		Engine.Run(0.4f);
		// A hidden renderer marks the landing; the object itself is gone within the following 2 s.
		Assert.False(go.renderer.enabled);
		if (meat) Assert.True(m.IsStopped());
		else if (fire) Assert.InRange(m.hp, 980, 999);
		else Assert.Equal(900, m.hp);
		Engine.Run(2);
		Assert.False(go);
	}

	[Fact]
	public void ADroneIsBoughtUpToItsLimitFiresWithinItsBoundsAndReturnsHome()
	{
		// These upgrade flags are read during Build, so they are set first.
		foreach (int u in new[] { 203, 210, 213 }) SaveWrapper.SetInt("Upgrade" + u, 1);
		Build();
		// The loaded prefab is fitted with audio, barrel, muzzle flash and rocket parts before
		// purchase, so the spawned drone has them.
		GameObject drone = (GameObject)Resources.Load("Drone");
		drone.AddComponent<AudioSource>();
		Drone d = drone.GetComponent<Drone>();
		d.firePrefab = Engine.Prefab("Flash");
		d.barrel = new[] { drone.transform };
		d.rocketPrefab = Engine.Prefab("Rocket");
		d.rocketPrefab.AddComponent<Renderer>();
		d.rocketPrefab.AddComponent<Missile>();
		team.cash = 5000;
		team.SendMessage("BuyDrone");
		team.SendMessage("ButtonYes");
		// The drone costs 4000 of the 5000. Its button hides once the purchase limit is reached.
		Assert.Equal(1000, team.GetCash());
		Assert.False(team.droneButton.activeSelf);
		Monster m = Monster(new Vector3(4, 0, 3), 100000);
		Engine.Run(3);
		// Every drone hit deals 1500, so the total loss is a multiple of it.
		Assert.Equal(0, (100000 - m.hp) % 1500);
		Assert.True(m.hp < 100000);
		RunUntil(() => Resources.FindObjectsOfTypeAll(typeof(Missile)).Length > 0, 10);
		Assert.NotEmpty(Resources.FindObjectsOfTypeAll(typeof(Missile)));
		Object.Destroy(m.gameObject);
		Engine.Run(15);
		// With the monster destroyed, 15 s is enough for the drone to return near (0, 0, -4.5).
		Transform t = GameObject.Find("Drone(Clone)").transform;
		Assert.InRange(t.position.x, -1, 1);
		Assert.InRange(t.position.z, -5, -4);
	}
}

public class GunTests : CombatScene
{
	[Fact]
	public void UpgradesSetDamageRangeAndRoundsAndAShotSpendsARound()
	{
		// With these upgrades, the prefab's 50 and 10 become damage 60 (×1.2) and range 12 on the
		// instantiated gun, and it holds 8 rounds.
		foreach (int u in new[] { 52, 62, 226 }) SaveWrapper.SetInt("Upgrade" + u, 1);
		Build();
		GameObject prefab = GunPrefab("Rifle", 50, 10, 1);
		prefab.AddComponent<AudioSource>();
		GameObject fake = new GameObject("FakeMissile");
		fake.transform.parent = prefab.transform;
		prefab.GetComponent<Gun>().missileFake = fake;
		Gun gun = ((GameObject)Object.Instantiate(prefab, Vector3.zero, Quaternion.identity)).GetComponent<Gun>();
		Assert.Equal(60, gun.damage, 3);
		Assert.Equal(12, gun.range);
		Assert.Equal(8, gun.rounds);
		gun.StartCoroutine(gun.Shoot());
		Assert.Equal(7, gun.rounds);
		Assert.True(gun.audio.isPlaying);
		// The fake missile is hidden while firing and shown again about 2 s later.
		Assert.False(gun.missileFake.activeSelf);
		Engine.Run(2.1f);
		Assert.True(gun.missileFake.activeSelf);
		gun.audio.Stop();
		// With MUI_data1 at 0, a shot plays no sound.
		PlayerPrefs.SetInt("MUI_data1", 0);
		gun.StartCoroutine(gun.Shoot());
		Assert.False(gun.audio.isPlaying);
	}

	[Fact]
	public void AChainsawWindsDownAfterItsLastCut()
	{
		Build();
		Gun saw = Make("Chainsaw", typeof(AudioSource), typeof(Gun)).GetComponent<Gun>();
		saw.chainsaw = true;
		saw.StartCoroutine(saw.Shoot());
		Engine.Run(0.5f);
		// At 0.5 s the pitch sits between 1 and 1.1. By 1.7 s the sound has stopped.
		Assert.InRange(saw.audio.pitch, 1, 1.1f);
		Assert.True(saw.audio.isPlaying);
		Engine.Run(1.2f);
		Assert.False(saw.audio.isPlaying);
	}
}

public class SentryGunTests : CombatScene
{
	public SentryGunTests()
	{
		// xUnit runs this before each turret test: Upgrade38 is set before Build, and 5000 cash
		// covers the turret and any extras.
		SaveWrapper.SetInt("Upgrade38", 1);
		Build();
		team.cash = 5000;
	}

	[Fact]
	public void ATurretTurnsToAPointTappedTwiceAndShootsTheMonsterThere()
	{
		SentryGun gun = Turret(g => { });
		Monster m = Monster(new Vector3(-2, 0, -8), 1000);
		// One tap does not aim the turret, so the monster is untouched after 1 s. A second tap
		// turns the barrel towards -z and shooting starts, 40 per hit.
		Tap(new Vector3(-2, 0, -8));
		Engine.Run(1);
		Assert.Equal(1000, m.hp);
		Tap(new Vector3(-2, 0, -8));
		Engine.Run(3);
		Assert.True(gun.barrel.forward.z < -0.99f);
		Assert.True(m.hp < 1000);
		Assert.Equal(0, (1000 - m.hp) % 40);
	}

	[Theory]
	[InlineData(false, 1000)]
	[InlineData(true, 960)]
	public void OnlyAPiercingTurretHitsTheMonstersBehindTheFirst(bool piercing, float behind)
	{
		if (piercing) SaveWrapper.SetInt("Upgrade85", 1);
		// The monsters exist before the turret, so its first shot within 0.1 s deals 40 to first,
		// and reaches second only when piercing.
		Monster first = Monster(new Vector3(-2, 0, 4), 1000);
		Monster second = Monster(new Vector3(-2, 0, 8), 1000);
		Turret(g => { });
		Engine.Run(0.1f);
		Assert.Equal(960, first.hp);
		Assert.Equal(behind, second.hp);
	}

	[Theory]
	[InlineData(false)]
	[InlineData(true)]
	public void TurretsSkipCrawlersAndDogsButTheFlamethrowerBurnsCrawlers(bool flamethrower)
	{
		// dog is never hit; crawler is hit only when flamethrower is set.
		Turret(g => g.flamethrower = flamethrower);
		Monster crawler = Monster(new Vector3(-2, 0, 4), 1000);
		crawler.crawler = true;
		Monster dog = Monster(new Vector3(-2, 0, 6), 1000);
		dog.dog = true;
		Engine.Run(1);
		Assert.Equal(flamethrower, crawler.hp < 1000);
		Assert.Equal(1000, dog.hp);
	}

	[Fact]
	public void AFreezerFreezesAroundItsTargetForItsUpgradedTime()
	{
		SaveWrapper.SetInt("Upgrade233", 1);
		SaveWrapper.SetInt("Upgrade236", 1);
		Monster first = Monster(new Vector3(-2, 0, 6), 1000);
		// near is 1.5 units to the side of first, so both stopping shows the freeze spreads around
		// the target.
		Monster near = Monster(new Vector3(-0.5f, 0, 6), 1000);
		Turret(g => { g.freezer = true; g.gun.freeze = true; });
		Engine.Run(0.1f);
		Assert.Equal("2m 7s\n120/min\n12m", soldierTextData.text);
		Assert.True(first.IsStopped() && near.IsStopped());
	}

	[Fact]
	public void ATeslaChainsToNearbyMonstersStrongerWithTheElectricCommander()
	{
		setups[26].gun = null;
		// Recruiting the commander makes tesla hits deal 60 instead of the plain 40. The monster
		// at x 8 is too far from the chain to be hit.
		Recruit(3, 26);
		Monster first = Monster(new Vector3(-2, 0, 5), 1000);
		Monster chained = Monster(new Vector3(-2, 0, 8), 1000);
		Monster apart = Monster(new Vector3(8, 0, 5), 1000);
		Turret(g => g.tesla = true);
		Engine.Run(0.1f);
		Assert.Equal(940, first.hp);
		Assert.Equal(940, chained.hp);
		Assert.Equal(1000, apart.hp);
	}

	[Fact]
	public void ALaserShootsOnlyBosses()
	{
		Monster plain = Monster(new Vector3(-2, 0, 3), 1000);
		// The boss is farther than plain, yet only the boss loses 40.
		Monster boss = Monster(new Vector3(-6, 0, 8), 1000);
		boss.boss = true;
		Turret(g => g.laser = true);
		Engine.Run(0.1f);
		Assert.Equal(1000, plain.hp);
		Assert.Equal(960, boss.hp);
	}

	[Fact]
	public void BoughtAutoAimFindsTargetsItself()
	{
		Turret(g => { });
		Monster m = Monster(new Vector3(-2, 0, -8), 1000);
		team.SendMessage("UpgradeMember");
		Assert.Equal("Buy auto-aiming?\nCost: $1,000", confirmText.text);
		team.SendMessage("ButtonYes");
		// The turret cost 300 and auto-aim costs 1000, leaving 3700. The monster behind at z -8 is
		// then hit without any taps.
		Assert.Equal(5000 - 300 - 1000, team.GetCash());
		Engine.Run(4);
		Assert.True(m.hp < 1000);
	}

	[Fact]
	public void ItsStatsAndSellPriceAreShown()
	{
		Turret(g => { });
		Assert.Equal("Turret\n\nDamage\nRate\nRange", soldierText.text);
		Assert.Equal("\n40\n120/min\n12m", soldierTextData.text);
		team.SendMessage("SellMember");
		// The 150 sell price is half of the 300 the turret cost.
		Assert.Equal("Sell the turret for  $150", confirmText.text);
	}
}

public class HelicopterTests : Scene
{
	[Fact]
	public void FromATargetItSpinsUpClimbsFliesLandsAndSpinsDown()
	{
		// The object is inactive while the component is added, so rotor is set before Unity runs
		// its start-up callbacks on activation.
		GameObject go = new GameObject("Helicopter");
		go.SetActive(false);
		Helicopter heli = go.AddComponent<Helicopter>();
		heli.rotor = new GameObject("Rotor").transform;
		go.SetActive(true);
		heli.SetTarget(new Vector3(30, 0, 0), false);
		// Only changes of state are recorded. The loop stops at state 0, or after 1800 steps if it
		// never gets there.
		System.Collections.Generic.List<int> states = new System.Collections.Generic.List<int> { heli.state };
		for (int i = 0; i < 1800 && heli.state != 0; i++)
		{
			Engine.Step();
			if (states.Last() != heli.state) states.Add(heli.state);
		}
		Assert.Equal(new[] { 2, 3, 4, 1, 0 }, states);
		Assert.InRange(go.transform.position.x, 27, 33);
		Assert.Equal(0, go.transform.position.y);
	}
}

public class CrateTests : CombatScene
{
	[Theory]
	[InlineData(0, 240)]
	[InlineData(71, 180)]
	[InlineData(72, 120)]
	public void ACrateComesOnAFreeSpotAndASoldierPicksItUp(int upgrade, float next)
	{
		// The crate interval is 240 s without an upgrade, 180 s with Upgrade71 and 120 s with
		// Upgrade72. The first crate appears between 119 and 122 s, on a spot other than the
		// soldier's spots[0].
		SaveWrapper.SetInt("Upgrade" + upgrade, 1);
		Build();
		team.cash = 1000;
		Soldier s = Recruit(0);
		s.grenades[0] = 0;
		Engine.Run(119, 0.5f);
		Assert.False(RewardManager.alive);
		Engine.Run(3, 0.5f);
		Assert.True(RewardManager.alive);
		GameObject crate = spots.First(g => g.transform.position == RewardManager.myPos);
		Assert.NotSame(spots[0], crate);
		// Tapping the soldier selects it, and the two taps on the crate send it there. Picking up
		// the crate raises the grenade count from 0 to 2.
		Tap(s.transform.position);
		Tap(crate.transform.position);
		Tap(crate.transform.position);
		RunUntil(() => !RewardManager.alive);
		Assert.Equal(2, s.grenades[0]);
		Engine.Run(next - 1, 0.5f);
		Assert.False(RewardManager.alive);
		Engine.Run(4, 0.5f);
		Assert.True(RewardManager.alive);
	}

	[Fact]
	public void ABoughtAmmoBoxAppearsAtTheSelectedSpot()
	{
		Build();
		team.cash = 1000;
		Recruit(0);
		// Selecting spots[2] shows the ammo box button. The box costs 300 and appears on that
		// spot.
		Tap(spots[2].transform.position);
		Assert.True(team.ammoBoxButton.activeSelf);
		team.SendMessage("BuyAmmo");
		team.SendMessage("ButtonYes");
		Assert.True(RewardManager.alive);
		Assert.Equal(spots[2].transform.position, RewardManager.myPos);
		Assert.Equal(700, team.GetCash());
	}
}

public class SupportTests : CombatScene
{
	[Fact]
	public void AnAPCIsOfferedWithItsUpgradeAndFiresOnceActivated()
	{
		Build();
		team.cash = 3000;
		// Without Upgrade140 no confirm window opens. The flag is read at tap time, so setting it
		// after Build still works. The APC costs 2000 of the 3000, and its first shot deals 100.
		Tap(apc.transform.position);
		Assert.False(confirmWindow.activeSelf);
		SaveWrapper.SetInt("Upgrade140", 1);
		Tap(apc.transform.position);
		Assert.Equal("Activate the APC?\nCost: $2,000", confirmText.text);
		team.SendMessage("ButtonYes");
		Assert.True(apc.isActivated);
		Assert.Equal(1000, team.GetCash());
		Monster m = Monster(new Vector3(0, 0, -4), 1000);
		Engine.Step();
		Assert.Equal(900, m.hp);
	}

	[Fact]
	public void AnActiveBulldozerDrivesThroughTheMonstersAheadAndBack()
	{
		SaveWrapper.SetInt("Upgrade111", 1);
		Build();
		team.cash = 3000;
		Tap(bulldozer.transform.position);
		team.SendMessage("ButtonYes");
		Assert.True(bulldozer.isActivated);
		Monster m = Monster(new Vector3(0, 0, 16), 5000);
		// Tapping an active bulldozer starts its run. It removes the 5000-health monster within 3
		// s and is back at (0, 0, 8) after 9 s.
		Tap(bulldozer.transform.position);
		Engine.Run(3);
		Assert.False(m);
		Engine.Run(6);
		Assert.Equal(new Vector3(0, 0, 8), bulldozer.transform.position);
	}

	[Fact]
	public void AReadyBannerPaysOnceUntilItIsReadyAgain()
	{
		Build();
		GameObject go = Make("Banner", typeof(BoxCollider), typeof(ActiveBanner));
		go.tag = "Banner";
		go.transform.position = new Vector3(6, 0, 6);
		go.GetComponent<ActiveBanner>().delay = 5;
		// The first ready tap adds 500 to the starting 200, making 700, and a second tap pays
		// nothing. After the 5 s delay another tap pays 500 again, making 1200.
		Tap(go.transform.position);
		Tap(go.transform.position);
		Assert.Equal(700, team.GetCash());
		Engine.Run(5);
		Tap(go.transform.position);
		Assert.Equal(1200, team.GetCash());
	}
}
