using System.Linq;
using UnityEngine;
using Xunit;

public abstract class CombatScene : MissionScene
{
	protected CombatScene()
	{
		MissionManager.mIndexD = 5;
	}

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
		kind(turretPrefab.GetComponent<SentryGun>());
		Tap(spots[1].transform.position);
		team.SendMessage("SpawnMember", 8);
		team.SendMessage("ButtonYes");
		return team.GetSoldierOnSpot(spots[1]).GetComponent<SentryGun>();
	}
}

public class MonsterTests : CombatScene
{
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
		Engine.Step();
		Assert.False(plain || exploded || boss);
	}
}

public class SoldierShootingTests : CombatScene
{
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
}

public class GrenadeTests : CombatScene
{
	Soldier s;
	Monster m;

	public GrenadeTests()
	{
		Build();
		team.cash = 1000;
		s = Recruit(0);
		m = Monster(new Vector3(-6, 0, 18), 1000);
		m.gameObject.AddComponent<Renderer>();
	}

	void Throw(int mode, Vector3 at)
	{
		team.SendMessage("GrenadeOn", mode);
		Tap(at);
	}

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
		Throw(1, new Vector3(-6, 0, 2));
		Throw(1, new Vector3(-6, 0, 21));
		Assert.Equal(2, s.grenades[0]);
	}

	[Fact]
	public void TheExplosivesCommanderRaisesGrenadeDamage()
	{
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
		Assert.True(m.hp < 100000 - 200);
		Assert.Equal(0, (100000 - m.hp) % 200);
	}
}
