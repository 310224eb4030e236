/*
 * Plays missions built by MissionScene through taps, sent messages, key presses and timed frame
 * runs, and checks cash, prices, texts, time scale, camera and saved state. Each fixture sets
 * MissionManager values and saved keys before Build, because the team reads them when it starts.
 * Messages sent with SendMessage stand for UI buttons, and ButtonYes or ButtonNo answers the
 * confirm window they open. Costs trace back to the setup prices: in mission 5 a basic recruit
 * costs 100 out of a start of 200.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class MissionStartTests : MissionScene
{
	[Fact]
	public void StartsWithCashPricesAndLimitsFromUpgrades()
	{
		// With seven upgrade keys set for mission 5, GetCash reads 1600 and Cash 2600. The first
		// recruit button shows $100, the drone shows $4,000, and moving spots is available.
		MissionManager.mIndexD = 5;
		foreach (int u in new[] { 3, 219, 5, 203, 200, 201, 92 }) SaveWrapper.SetInt("Upgrade" + u, 1);
		Build();
		Assert.Equal(1600, team.GetCash());
		Assert.Equal(2600, team.Cash());
		Assert.Equal("$100", sbutton[0].transform.Find("Text").GetComponent<TextMesh>().text);
		Assert.Equal("$4,000", team.droneButton.transform.Find("Text").GetComponent<TextMesh>().text);
		Assert.True(team.moveSpotAvailable);
		team.SetTime(4);
		Assert.Equal(4, Time.timeScale);
		Assert.False(team.IsTutorial());

		// Cash is refilled before each recruit so only the team limit matters. Four recruits fill
		// spots 0–3, and tapping a taken spot adds no one.
		for (int i = 0; i < 4; i++) { team.cash = 10000; Recruit(i); }
		Tap(spots[3].transform.position);
		Assert.Equal(4, team.Count());
	}

	[Theory]
	[InlineData(230, 19)]
	[InlineData(231, 20)]
	public void EachRecruitUpgradeShowsItsOwnButton(int upgrade, int button)
	{
		MissionManager.mIndexD = 5;
		SaveWrapper.SetInt("Upgrade" + upgrade, 1);
		Build();
		// Filtering indices 0–31 by activeSelf lists the shown recruit buttons: 0, 18, and the one
		// the upgrade unlocks.
		Assert.Equal(new[] { 0, 18, button }, Enumerable.Range(0, 32).Where(i => sbutton[i].activeSelf));
	}

	[Fact]
	public void TheOneSoldierModePlacesItsSoldierOnTheFirstSpotAndOffersOnlyIt()
	{
		// Difficulty 3 with id 3005 places a type 18 soldier on spot 0 during Build and leaves
		// only its button shown.
		MissionManager.difficulty = 3;
		MissionManager.mIndexD = 3005;
		Build();
		Assert.Equal(18, team.GetSoldierOnSpot(spots[0]).GetComponent<Soldier>().type);
		Assert.Equal(new[] { 18 }, Enumerable.Range(0, 32).Where(i => sbutton[i].activeSelf));
	}

	[Fact]
	public void TheTutorialStartsOnTheFirstMissionWithAnEmptySave()
	{
		// No mission id or save is set. After 1.1 s the tutorial greeting shows and only the basic
		// recruit is offered.
		Build();
		Engine.Run(1.1f);
		Assert.True(team.IsTutorial());
		Assert.Equal(new[] { 0 }, Enumerable.Range(0, 32).Where(i => sbutton[i].activeSelf));
		Assert.Equal("Welcome, commander.", infoText.text);
	}
}

public class RecruitingTests : MissionScene
{
	public RecruitingTests()
	{
		MissionManager.mIndexD = 5;
		Build();
	}

	[Fact]
	public void TappingAnEmptySpotSelectsItAndOpensTheRecruitMenu()
	{
		// The selection marker moves onto the tapped spot, and the team-size label counts 0 of 3.
		Tap(spots[1].transform.position);
		Assert.Equal(spots[1].transform.position, team.spotSelect.transform.position);
		Assert.True(spawnMenuButtons.activeSelf);
		Assert.Equal("Recruit  [ 0 / 3 ]", team.UI_TeamSizeText.text);
	}

	[Fact]
	public void ConfirmingARecruitPlacesItOnTheSpotForItsPrice()
	{
		// The confirm text shows the pistol's 100 HP, 10 m, 50 damage and 120/min, plus the $100
		// price of setups[0]. Time stops while the window is open and returns to 1 on yes, and 200
		// - 100 leaves 100.
		Tap(spots[1].transform.position);
		team.SendMessage("SpawnMember", 1);
		Assert.True(confirmWindow.activeSelf);
		Assert.Equal(0, Time.timeScale);
		Assert.Equal("Recruit tSoldier0\n\nHP 100     Range 10m\nDamage 50     Rate 120/min\n\nCost: $100", confirmText.text);
		team.SendMessage("ButtonYes");
		Assert.False(confirmWindow.activeSelf);
		Assert.Equal(1, Time.timeScale);
		Assert.Equal(100, team.GetCash());
		Soldier s = team.GetSoldierOnSpot(spots[1]).GetComponent<Soldier>();
		Assert.Equal(spots[1].transform.position, s.transform.position);
		Assert.Equal(100, s.hp);
	}

	[Theory]
	[InlineData(7, "Build Turret\nRange 12m\nDamage 40\nRate 120/min\nDoes not shoot crawlers and dogs.\n\nCost: $300")]
	[InlineData(17, "Place a decoy?\nHP 100\n\nCost: $260")]
	[InlineData(26, "Commander: explosives\n\nCost: $350")]
	[InlineData(30, "Hero 2\n\nCost: $390")]
	public void TheConfirmWindowDescribesEachKindOfUnit(int member, string text)
	{
		// Member numbers are 1-based. 7 is the $300 turret setups[6], and 17 the decoy setups[16]
		// at 100 + 160 = 260. 26 is setups[25] with commander 2 at 350, and 30 the hero setups[29]
		// at 390.
		team.cash = 1000;
		Tap(spots[1].transform.position);
		team.SendMessage("SpawnMember", member);
		Assert.Equal(text, confirmText.text);
	}

	[Fact]
	public void TooLittleCashPlaysTheNoCashSoundAndPlacesNothing()
	{
		// 50 is below the 100 price, so no window opens, the no-cash clip is set on the team's
		// audio source, and nobody joins.
		team.cash = 50;
		Tap(spots[1].transform.position);
		team.SendMessage("SpawnMember", 1);
		Assert.False(confirmWindow.activeSelf);
		Assert.Same(team.sfxNoCash, team.audio.clip);
		Assert.Equal(0, team.Count());
	}

	[Fact]
	public void WithConfirmDialogsOffTheRecruitIsPlacedAtOnce()
	{
		// Setting 6 at 0 turns confirm dialogs off, so SpawnMember places the soldier directly.
		PlayerPrefs.SetInt("MUI_data6", 0);
		Tap(spots[1].transform.position);
		team.SendMessage("SpawnMember", 1);
		Assert.False(confirmWindow.activeSelf);
		Assert.True(team.GetSoldierOnSpot(spots[1]));
	}
}

public class MemberTests : MissionScene
{
	public MemberTests()
	{
		MissionManager.mIndexD = 5;
		Build();
		team.cash = 1000;
	}

	[Fact]
	public void TappingAMemberSelectsItAndShowsItsMenu()
	{
		// The second recruit is type 1 on spot 1. Tapping the first soldier shows its menu and
		// moves the marker to spot 0, and its first and last menu buttons read 2 and $100.
		Soldier first = Recruit(0);
		Recruit(1, 1);
		Tap(first.transform.position);
		Assert.True(soldierMenu.gameObject.activeSelf);
		Assert.Equal(spots[0].transform.position, team.spotSelect.transform.position);
		Assert.StartsWith("tSoldier0\nHP", soldierText.text);
		Assert.Equal("2", soldierMenu.button[0].transform.Find("Text").GetComponent<TextMesh>().text);
		Assert.Equal("$100", soldierMenu.button[3].transform.Find("Text").GetComponent<TextMesh>().text);
	}

	[Fact]
	public void TappingTheSelectedEmptySpotAgainWalksTheSoldierThere()
	{
		// The first tap on the empty spot selects it and the second sends the selected soldier
		// there. After 2 s the soldier stands on it and its spot field points to it.
		Soldier s = Recruit(0);
		Tap(spots[1].transform.position);
		Tap(spots[1].transform.position);
		Engine.Run(2);
		Assert.Equal(spots[1].transform.position, s.transform.position);
		Assert.Same(spots[1], s.spot);
	}

	[Theory]
	[InlineData(0, 0, 950, 1)]
	[InlineData(16, 0, 740, 1)]
	[InlineData(0, 15, 920, 1)]
	[InlineData(0, 0, 950, 0)]
	public void SellingRefundsHalfADecoyNothingAndTwentyInTheLastWave(int type, int wave, int cash, int confirm)
	{
		// From 1000, a basic soldier costs 100 and sells back 50, leaving 950. The $260 decoy
		// sells for nothing, leaving 740, and in wave 15 the refund is 20, leaving 920. With
		// confirm 0 the sale needs no ButtonYes. The count drops at once, but the object is gone
		// only after the next frame.
		MissionManager.wave = wave;
		PlayerPrefs.SetInt("MUI_data6", confirm);
		Recruit(0, type);
		team.SendMessage("SellMember");
		if (confirm == 1) team.SendMessage("ButtonYes");
		Assert.Equal(cash, team.GetCash());
		Assert.Equal(0, team.Count());
		Engine.Step();
		Assert.False(team.GetSoldierOnSpot(spots[0]));
	}

	[Theory]
	[InlineData(false, 800)]
	[InlineData(true, 850)]
	public void UpgradingRaisesTheLevelForItsPrice(bool cheap, int cash)
	{
		// The upgrade costs 200 (1000 - 100 - 200 = 800), or 150 when the cheap-upgrades key holds
		// 173. Level 1 raises max HP from 100 to 125.
		if (cheap) SaveWrapper.SetInt("shopCheapUpgrades", 173);
		Soldier s = Recruit(0);
		team.SendMessage("UpgradeMember");
		Assert.Contains("HP 100%  ->  125%", confirmText.text);
		team.SendMessage("ButtonYes");
		Assert.Equal(1, s.level);
		Assert.Equal(125, s.maxHP);
		Assert.Equal(cash, team.GetCash());
	}

	[Fact]
	public void AHurtSoldierCanBeHealedForItsPrice()
	{
		Soldier s = Recruit(0);
		// The heal button stays hidden at full health. After a 30-point hit and a 0.4 s refresh it
		// shows $30, and healing restores 100 HP, leaving 1000 - 100 - 30 = 870.
		Engine.Run(0.4f);
		Assert.False(healButton.activeSelf);
		team.Hit(s.transform.position, 1, 30);
		Engine.Run(0.4f);
		Assert.True(healButton.activeSelf);
		Assert.Equal("$30", team.healButtonText.GetComponent<TextMesh>().text);
		team.SendMessage("HealMember");
		Assert.Equal(100, s.hp);
		Assert.Equal(870, team.GetCash());
	}

	[Fact]
	public void ASoldierProtectedSpotHalvesHitsAndAKilledSoldierLeavesTheTeam()
	{
		Soldier s = Recruit(0);
		// Protection halves a 100 hit to 50, and the second hit kills. The soldier leaves the
		// count at once, and its object is destroyed after a frame.
		spots[0].GetComponent<Spot>().Protect();
		team.Hit(s.transform.position, 1, 100);
		Assert.Equal(50, s.hp);
		team.Hit(s.transform.position, 1, 100);
		Assert.Equal(0, team.Count());
		Engine.Step();
		Assert.False(s);
	}
}

public class SpotTests : MissionScene
{
	public SpotTests()
	{
		MissionManager.mIndexD = 5;
		SaveWrapper.SetInt("Upgrade147", 1);
		SaveWrapper.SetInt("Upgrade30", 1);
		SaveWrapper.SetInt("Upgrade200", 1);
		Build();
		team.cash = 10000;
	}

	[Fact]
	public void SpotUpgradesAndProtectionAreBoughtAndTheSoldierIsTold()
	{
		// Buying the four spot buttons in turn costs 500, 1500, 3000 and 1000 on top of the 100
		// recruit, leaving 3900. The spot ends at upgrade 3 with protection 1, and the soldier's
		// damage triples.
		Soldier s = Recruit(0);
		float damage = s.GetDamage();
		Spot spot = spots[0].GetComponent<Spot>();
		foreach (string b in new[] { "SlotU1", "SlotU2", "SlotU3", "SlotP" })
		{
			Assert.True(GameObject.Find(b).activeSelf);
			team.SendMessage(b);
			team.SendMessage("ButtonYes");
		}
		Assert.Equal(3, spot.upgrade);
		Assert.Equal(1, spot.protect);
		Assert.Equal(10000 - 100 - 500 - 1500 - 3000 - 1000, team.GetCash());
		Assert.Equal(damage * 3, s.GetDamage());
	}

	[Fact]
	public void MoveSpotPutsTheSpotAtTheTappedPointOrSaysWhyNot()
	{
		// With spot 1 selected, MoveSpot waits for a tap. A point 1 unit from spot 1 is rejected
		// as too close, and the reason is added under the hint. (-2, 0, 6) is accepted: the spot
		// lands at y 0.2, moved counts 1, and 1000 is charged (10000 - 100 - 1000).
		Recruit(0);
		Tap(spots[1].transform.position);
		team.SendMessage("MoveSpot");
		Tap(spots[1].transform.position + new Vector3(1, 0, 0));
		Assert.Equal("Tap where the spot should go.\nToo close to another spot.", infoText.text);
		Tap(new Vector3(-2, 0, 6));
		Assert.Equal(new Vector3(-2, 0.2f, 6), spots[1].transform.position);
		Assert.Equal(1, spots[1].GetComponent<Spot>().moved);
		Assert.Equal(10000 - 100 - 1000, team.GetCash());
	}
}

public class SaveLoadMissionTests : MissionScene
{
	[Fact]
	public void ASavedMissionLoadsBackInAFreshScene()
	{
		// Mission 1007 gets an upgraded soldier, an upgraded turret turned 90°, an upgraded and
		// protected spot 1, a moved spot 3, a drone and the APC. Save plus PlayerPrefs.Save writes
		// it all, Engine.Reset drops the scene, and Build loads it again.
		MissionManager.mIndexD = 1007;
		Build();
		team.cash = 10000;
		Soldier s = Recruit(0);
		s.grenades[0] = 1;
		s.Upgrade();
		Tap(spots[2].transform.position);
		// Member 8 is the turret setups[7], which is why the loaded gun type reads 7.
		team.SendMessage("SpawnMember", 8);
		team.SendMessage("ButtonYes");
		SentryGun turret = team.GetSoldierOnSpot(spots[2]).GetComponent<SentryGun>();
		turret.SetAngle(90);
		turret.Upgrade();
		spots[1].GetComponent<Spot>().SetUpgrade(2);
		spots[1].GetComponent<Spot>().Protect();
		spots[3].GetComponent<Spot>().Move(new Vector3(6, 0, 6));
		team.SpawnDrone(false);
		apc.ActivateAPC();
		int cash = team.GetCash();
		team.Save(1007);
		PlayerPrefs.Save();

		Engine.Reset();
		Build();
		Assert.Equal(cash, team.GetCash());
		// Only the soldier and the turret count toward the team, while the drone and APC are
		// checked separately. The soldier's grenades come back as 1 in each of five slots.
		Assert.Equal(2, team.Count());
		Soldier back = team.GetSoldierOnSpot(spots[0]).GetComponent<Soldier>();
		Assert.Equal(0, back.type);
		Assert.Equal(1, back.level);
		Assert.Equal(new[] { 1, 1, 1, 1, 1 }, back.grenades);
		SentryGun gun = team.GetSoldierOnSpot(spots[2]).GetComponent<SentryGun>();
		Assert.Equal(90, gun.GetAngle(), 2);
		Assert.Equal(1, gun.GetUpgrade());
		Assert.Equal(7, gun.GetGunType());
		Assert.Equal(2, spots[1].GetComponent<Spot>().upgrade);
		Assert.Equal(1, spots[1].GetComponent<Spot>().protect);
		Assert.Equal(new Vector3(6, 0, 6), spots[3].transform.position);
		Assert.Single(Resources.FindObjectsOfTypeAll(typeof(Drone)));
		Assert.True(apc.isActivated);
		Assert.False(bulldozer.isActivated);
	}

	[Fact]
	public void AMissionNeverSavedLoadsNothing()
	{
		// A cash key exists for 1008 but nothing was saved, so the start cash stays 200 and no one
		// is placed.
		MissionManager.mIndexD = 1008;
		SaveWrapper.SetInt("MCash1008", 5000);
		Build();
		Assert.Equal(200, team.GetCash());
		Assert.Equal(0, team.Count());
	}
}

public class CashTests : MissionScene
{
	public CashTests()
	{
		MissionManager.mIndexD = 5;
	}

	[Fact]
	public void TheKillRewardFallsInBandsAsCashRises()
	{
		Build();
		// Each cash value is paired with its kill reward: 30000 → 1, 20000 → 2, 10000 → 3, 1000 →
		// 15, 2000 → 14, 5500 → 8, 8000 → 2.
		int[] cash = { 30000, 20000, 10000, 1000, 2000, 5500, 8000 };
		float[] reward = { 1, 2, 3, 15, 14, 8, 2 };
		for (int i = 0; i < cash.Length; i++)
		{
			team.cash = cash[i];
			Assert.Equal(reward[i], team.GetCashZombie());
		}
	}

	[Fact]
	public void KillRewardFractionsAreCarriedOver()
	{
		// With the upgrade at 30000 cash, two kills add 2 in total and a third brings the total to
		// 4. A fixed whole reward per kill cannot give that, so the fractions build up across
		// kills.
		SaveWrapper.SetInt("Upgrade23", 1);
		Build();
		team.cash = 30000;
		team.AddCashZombie();
		team.AddCashZombie();
		Assert.Equal(30002, team.GetCash());
		team.AddCashZombie();
		Assert.Equal(30004, team.GetCash());
	}

	[Theory]
	[InlineData(0, 6000)]
	[InlineData(4, 5050)]
	public void TheBossRewardIsCutOnDifficulty4(int difficulty, int cash)
	{
		// From 5000, a boss adds 1000 at difficulty 0 but only 50 at difficulty 4.
		MissionManager.difficulty = difficulty;
		Build();
		team.cash = 5000;
		team.AddCashZombieBoss();
		Assert.Equal(cash, team.GetCash());
	}

	[Fact]
	public void VictoryAddsTheMissionCashToTheSaveAndKeepsTheBest()
	{
		Build();
		// Each victory adds the mission's cash to the saved cash, 500 + 1000 + 800 = 2300, while
		// Mission5 keeps the better result, 1000 over 800.
		SaveWrapper.SetInt("Cash", 500);
		team.cash = 1000;
		team.Victory();
		team.cash = 800;
		team.Victory();
		Assert.Equal(2300, SaveWrapper.GetInt("Cash"));
		Assert.Equal(1000, SaveWrapper.GetInt("Mission5"));
	}

	[Fact]
	public void TheUILineShowsCashWaveKillRewardAndZombieHP()
	{
		// At wave 3 with 200 cash, the line shows the cash, the wave text, the $15 kill reward and
		// 250 zombie HP.
		MissionManager.wave = 3;
		Build();
		team.SetWave("Wave 3/15");
		Assert.Equal("$200    Wave 3/15  ($15 HP: 250)", uiText.text);
	}

	[Fact]
	public void TheHeroButtonHidesWhileTheTeamHasItsHero()
	{
		Build();
		team.cash = 1000;
		// The button is inactive while its team is set, then activated so it starts with that
		// reference. Deactivating and reactivating it after recruiting hero setups[29] makes it
		// check again, and its renderer, collider and text renderer all turn off.
		GameObject go = Make("HeroButton", typeof(Renderer), typeof(BoxCollider));
		Child(go, "Text", typeof(TextMesh));
		go.SetActive(false);
		HeroButton hero = go.AddComponent<HeroButton>();
		hero.team = team;
		go.SetActive(true);
		Assert.True(go.renderer.enabled);
		Recruit(0, 29);
		go.SetActive(false);
		go.SetActive(true);
		Assert.False(go.renderer.enabled);
		Assert.False(go.GetComponent<BoxCollider>().enabled);
		Assert.False(go.transform.Find("Text").renderer.enabled);
	}
}

public class TimeAndWindowTests : MissionScene
{
	public TimeAndWindowTests()
	{
		MissionManager.mIndexD = 5;
		SaveWrapper.SetInt("Upgrade201", 1);
		Build();
	}

	[Fact]
	public void SpeedChangesStayWithinTheUnlockedSpeeds()
	{
		// Five speed-ups stop at 4, and a -4 step lands at 0.5. SetTime(3) gives scale 2, while
		// SetTime(4) in the start check gives 4.
		team.TimePause();
		Assert.Equal(0, Time.timeScale);
		team.TimePlay();
		Assert.Equal(1, Time.timeScale);
		for (int i = 0; i < 5; i++) team.ChangeTimeScale(1);
		Assert.Equal(4, Time.timeScale);
		team.ChangeTimeScale(-4);
		Assert.Equal(0.5f, Time.timeScale);
		team.SetTime(3);
		Assert.Equal(2, Time.timeScale);
	}

	[Theory]
	[InlineData("ButtonYes")]
	[InlineData("ButtonNo")]
	public void TheConfirmWindowPausesAndRestoresTheChosenSpeed(string answer)
	{
		// BuyDrone with 5000 cash opens the confirm window and pauses. Either answer closes it and
		// restores the scale 2 that SetTime(3) chose.
		team.cash = 5000;
		team.SetTime(3);
		team.SendMessage("BuyDrone");
		Assert.Equal(0, Time.timeScale);
		team.SendMessage(answer);
		Assert.Equal(2, Time.timeScale);
		Assert.False(confirmWindow.activeSelf);
	}

	[Fact]
	public void ExitAsksAndYesEndsTheMission()
	{
		// Yes loads the missions level within one frame.
		team.SendMessage("ExitGame");
		Assert.Equal("Abort the mission?", confirmText.text);
		team.SendMessage("ButtonYes");
		Engine.Step();
		Assert.Equal("missions", Application.loadedLevelName);
	}
}

public class KeyAndCameraTests : MissionScene
{
	/// <summary>
	/// Holds the key for exactly one frame, and the release is seen by whatever frame runs next.
	/// </summary>
	void Press(KbdShortcut key)
	{
		Input.PressKey(KeyboardShortcuts.GetKeyCode(key));
		Engine.Step();
		Input.ReleaseKey(KeyboardShortcuts.GetKeyCode(key));
	}

	[Fact]
	public void AfterTheStartTheBackKeyClosesWhatIsOpenOrAsksToAbort()
	{
		MissionManager.mIndexD = 5;
		Build();
		// Right after Build, the back key opens nothing. After 2 s it first closes the open
		// recruit menu, then asks to abort, then closes that question.
		Press(KbdShortcut.Back);
		Assert.False(confirmWindow.activeSelf);
		Engine.Run(2);
		Tap(spots[0].transform.position);
		Assert.True(spawnMenuButtons.activeSelf);
		Press(KbdShortcut.Back);
		Assert.False(spawnMenuButtons.activeSelf);
		Press(KbdShortcut.Back);
		Assert.Equal("Abort the mission?", confirmText.text);
		Press(KbdShortcut.Back);
		Assert.False(confirmWindow.activeSelf);
	}

	[Fact]
	public void ShortcutKeysDoTheirActions()
	{
		MissionManager.mIndexD = 5;
		Build();
		team.cash = 1000;
		// Keys are used after 2 s, as in the back-key check. Speed-up gives 2, speed-down then
		// pause gives 0, and pause again gives 1.
		Engine.Run(2);
		Press(KbdShortcut.SpeedUp);
		Assert.Equal(2, Time.timeScale);
		Press(KbdShortcut.SpeedDown);
		Press(KbdShortcut.Pause);
		Assert.Equal(0, Time.timeScale);
		Press(KbdShortcut.Pause);
		Assert.Equal(1, Time.timeScale);
		bool panel = team.sideMenu.activeSelf;
		Press(KbdShortcut.ShowHidePanel);
		Assert.NotEqual(panel, team.sideMenu.activeSelf);

		Soldier s = Recruit(0);
		// With the new soldier selected, the grenade key cycles from grenade to molotov, and back
		// hides the throw range. The heal and upgrade keys then act on that soldier.
		Press(KbdShortcut.SwitchGrenade);
		Assert.StartsWith("Tap where to throw the grenade.", infoText.text);
		Press(KbdShortcut.SwitchGrenade);
		Assert.StartsWith("Tap where to throw the molotov.", infoText.text);
		Press(KbdShortcut.Back);
		Assert.False(team.grenadeRangeMax.activeSelf);
		team.Hit(s.transform.position, 1, 10);
		Engine.Run(0.4f);
		Press(KbdShortcut.Heal);
		Assert.Equal(100, s.hp);
		Press(KbdShortcut.Upgrade);
		Assert.StartsWith("Upgrade the soldier?", confirmText.text);
		team.SendMessage("ButtonNo");

		// The spawn-menu key opens the recruit menu for the selected spot. The help key opens the
		// keyboard window and marks it as opened by shortcut.
		Tap(spots[1].transform.position);
		Press(KbdShortcut.SpawnMenu);
		Assert.True(spawnMenuButtons.activeSelf);
		Press(KbdShortcut.SpawnMenu);
		Press(KbdShortcut.KeyboardHelp);
		Assert.True(team.keyboardCustomizationWindow.activeSelf);
		Assert.True(Window_KeyboardCustomization.openedFromShortcut);
	}

	[Fact]
	public void DragWheelEdgeAndKeysMoveTheCameraWithinTheMapMarkers()
	{
		MissionManager.mIndexD = 5;
		// The markers are made before Build so the team can find them, at +5 and -5 on x and z.
		GameObject data = new GameObject("Data");
		Child(data, "CameraMin").transform.position = new Vector3(5, 0, 5);
		Child(data, "CameraMax").transform.position = new Vector3(-5, 0, -5);
		Build();
		Transform rig = team.transform;

		// Dragging 260 pixels down from the centre moves the rig x by -260 × 24 / 1280 = -4.875,
		// and a huge drag clamps x at 9. Resting the mouse at the left edge for 1 s drives z to
		// -13. One frame of the scroll-right key adds 1.3, and a wheel value of -1 tilts the view
		// camera to 63.2°.
		Input.PressMouse(0, new Vector3(640, 360));
		Engine.Step();
		Input.mousePosition = new Vector3(640, 100);
		Engine.Step();
		Assert.Equal(-260 * 24f / 1280, rig.position.x, 3);
		Input.mousePosition = new Vector3(640, 10000);
		Engine.Step();
		Input.ReleaseMouse(0);
		Engine.Step();
		Assert.Equal(9, rig.position.x, 3);

		Input.mousePosition = new Vector3(0, 360);
		Engine.Run(1);
		Assert.Equal(-13, rig.position.z, 3);
		Input.mousePosition = new Vector3(640, 360);
		Input.PressKey(KeyboardShortcuts.GetKeyCode(KbdShortcut.ScrollRight));
		Engine.Step();
		Assert.Equal(-13 + 1.3f, rig.position.z, 3);

		Input.scrollWheel = -1;
		Engine.Step();
		Assert.Equal(63.2f, team.pCamera.localEulerAngles.x, 3);
	}

	[Fact]
	public void WithoutMarkersTheMissionBoundsHoldAndTheCameraCentresOnTheSoldier()
	{
		MissionManager.mIndexD = 5;
		Build();
		Soldier s = Recruit(3);
		// With no markers, the rig clamps from (100, 0, -100) to (20, 0, -20). Centering on the
		// spot 3 soldier, at x = 6, puts the rig at (12, 0, 0).
		team.transform.position = new Vector3(100, 0, -100);
		team.ClampCamera();
		Assert.Equal(new Vector3(20, 0, -20), team.transform.position);
		team.CenterCameraOnSoldier();
		Assert.Equal(new Vector3(12, 0, 0), team.transform.position);
	}
}

public class TutorialTests : MissionScene
{
	[Fact]
	public void TheHintsFollowThePlayerThroughTheTutorial()
	{
		// Timings add up along one tutorial run: the first hint by 5.2 s, 0.6 s for each reaction
		// and 2.6 s per hint change. Cash goes from 200 to 100 for the first recruit. The second
		// recruit drops it to 0, and 1.1 s later it is back at 100. After 6.5 s more the tutorial
		// is over and button 18 is offered.
		Build();
		Engine.Run(5.2f);
		Assert.Equal("Tap a spot.", infoText.text);
		Tap(spots[0].transform.position);
		Engine.Run(0.6f);
		Assert.True(spawnMenuButtons.activeSelf);
		Assert.False(infoText.gameObject.activeSelf);
		team.SendMessage("SpawnMember", 1);
		team.SendMessage("ButtonYes");
		Engine.Run(0.6f);
		Assert.Equal("Well done.", infoText.text);
		Engine.Run(2.6f);
		Assert.Equal("Tap another spot to move the soldier.", infoText.text);
		Engine.Run(1);
		Assert.Equal(100, team.GetCash());
		Tap(spots[1].transform.position);
		Tap(spots[1].transform.position);
		Engine.Run(2);
		Assert.Equal("Good.", infoText.text);
		Engine.Run(2.6f);
		Assert.Equal("Tap an empty spot.", infoText.text);
		Tap(spots[2].transform.position);
		Engine.Run(0.6f);
		Assert.Equal("Open the recruit menu.\nKey R opens it, key F1 lists all keys.", infoText.text);
		team.OpenCloseSpawnMenuButtons();
		team.SendMessage("SpawnMember", 1);
		team.SendMessage("ButtonYes");
		Assert.Equal(0, team.GetCash());
		Engine.Run(1.1f);
		Assert.Equal(100, team.GetCash());
		Assert.Equal("Your team grows.", infoText.text);
		Engine.Run(6.5f);
		Assert.False(team.IsTutorial());
		Assert.True(sbutton[18].activeSelf);
	}
}
