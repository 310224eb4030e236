/*
 * Builds a complete mission scene for the mission fixtures and gives them Tap and Recruit to act
 * on it. Build makes input and sound, the gun, grenade, soldier, drone and turret prefabs, and 32
 * recruit setups. It then adds the ground, spots, APC, bulldozer and cameras, fills the inactive
 * team object with every reference and activates it last. Tap turns a world point into a click for
 * the top-down camera. Recruit chains Tap with the spawn and confirm messages and reads back the
 * soldier on the spot.
 */
using UnityEngine;

// The mission scene as the engine would load it: the team, its UI, the spots, the crate and the prefabs it loads.
public abstract class MissionScene : Scene
{
	protected TeamManager team;
	protected GameObject[] spots;
	/// <summary>
	/// Both arrays hold 32 entries. sbutton[i] is named s(i + 1), matching the 1-based member
	/// number SpawnMember takes for setups[i].
	/// </summary>
	protected SetupSoldier[] setups = new SetupSoldier[32];
	protected GameObject[] sbutton = new GameObject[32];
	protected Camera cam;
	protected GameObject soldierPrefab, turretPrefab, gunPrefab;
	protected GameObject[] grenades = new GameObject[5];
	protected TextMesh confirmText, uiText, infoText, soldierText, soldierTextData;
	protected SoldierMenu soldierMenu;
	protected GameObject healButton, spawnMenu, spawnMenuButtons, confirmWindow;
	protected RewardManager rewardBox;
	protected APC apc;
	protected Bulldozer bulldozer;

	protected static GameObject Child(GameObject parent, string name, params System.Type[] components)
	{
		GameObject go = Make(name, components);
		go.transform.parent = parent.transform;
		return go;
	}

	/// <summary>
	/// The price label asserted later is read from the SetupText child named Text.
	/// </summary>
	protected static GameObject PriceButton(string name)
	{
		GameObject go = new GameObject(name);
		Child(go, "Text", typeof(TextMesh), typeof(SetupText));
		return go;
	}

	static AudioClip[] Clips() { return new[] { new AudioClip() }; }

	/// <summary>
	/// Accuracy is fixed at 1. A delay of 0.5 s shows in the confirm texts as a rate of 60 / 0.5 =
	/// 120 per minute.
	/// </summary>
	protected static GameObject GunPrefab(string name, float damage, float range, float delay)
	{
		GameObject go = Engine.Prefab(name);
		Gun gun = go.AddComponent<Gun>();
		gun.damage = damage;
		gun.range = range;
		gun.delay = delay;
		gun.accuracy = 1;
		return go;
	}

	void Prefabs()
	{
		// Every setup except the decoy carries the pistol, 50 damage at 10 m, which the recruit
		// confirm text reports as Damage 50 and Range 10m.
		gunPrefab = GunPrefab("Pistol", 50, 10, 0.5f);
		// The five grenade prefabs share a damage range of 3: index 1 sets fire, index 4 freezes,
		// and the soldier prefab receives the whole array.
		for (int i = 0; i < 5; i++)
		{
			grenades[i] = Engine.Prefab("Grenade" + i);
			Grenade g = grenades[i].AddComponent<Grenade>();
			g.upgradeable = new[] { 1, 3, 2, 4, 4 }[i];
			g.setFire = i == 1;
			g.setFreeze = i == 4;
			g.damageRange = 3;
		}
		// The soldier prefab is tagged soldier, has a navigation agent, and has a 1×2×1 box
		// centred 1 up, so its base rests at its origin.
		soldierPrefab = Engine.Prefab("Soldier");
		soldierPrefab.tag = "soldier";
		soldierPrefab.AddComponent<NavMeshAgent>();
		BoxCollider box = soldierPrefab.AddComponent<BoxCollider>();
		box.center = new Vector3(0, 1, 0);
		box.size = new Vector3(1, 2, 1);
		soldierPrefab.AddComponent<Soldier>().grenadePrefabs = grenades;

		Engine.Prefab("range_circle");
		Engine.Prefab("Drone").AddComponent<Drone>();
		// The turret holds a child barrel with its own gun, 40 damage at 12 m, which the turret
		// confirm text reports.
		turretPrefab = Engine.Prefab("Turret");
		turretPrefab.AddComponent<BoxCollider>().size = new Vector3(1, 2, 1);
		SentryGun turret = turretPrefab.AddComponent<SentryGun>();
		GameObject barrel = GunPrefab("TurretGun", 40, 12, 0.5f);
		barrel.transform.parent = turretPrefab.transform;
		turret.barrel = barrel.transform;
		turret.gun = barrel.GetComponent<Gun>();
	}

	/// <summary>
	/// Every setup starts as a pistol soldier priced 100 + 10 × i, so setups[16] costs 260 and
	/// setups[25] costs 350. Ranges are then overridden: 6–8 and 11–15 become $300 turrets, 16 a
	/// decoy without a gun and 17 civil. 24–27 become commanders 1 to 4 through i - 23, and 28–31
	/// heroes priced by the formula, setups[29] at 390.
	/// </summary>
	void Setups()
	{
		GameObject holder = new GameObject("Setups");
		for (int i = 0; i < setups.Length; i++)
		{
			SetupSoldier s = Child(holder, "Setup" + i, typeof(SetupSoldier)).GetComponent<SetupSoldier>();
			s.myName = "tSoldier" + i;
			s.price = 100 + i * 10;
			s.gun = gunPrefab;
			s.grenades = 2;
			s.molotov = 1;
			s.dynamite = 1;
			s.acidGrenades = 1;
			s.freezeGrenades = 1;
			setups[i] = s;
		}
		foreach (int i in new[] { 6, 7, 8, 11, 12, 13, 14, 15 }) { setups[i].sentryGun = true; setups[i].sentryGunPrefab = turretPrefab; setups[i].price = 300; }
		setups[16].decoy = true;
		setups[16].gun = null;
		setups[17].civil = true;
		for (int i = 24; i < 28; i++) setups[i].commander = (CommanderType)(i - 23);
		for (int i = 28; i < 32; i++) setups[i].hero = true;
	}

	/// <summary>
	/// spotCount sets how many spots are placed. The default 4 puts them at x = -6, -2, 2 and 6, 4
	/// units apart with 2×2 colliders.
	/// </summary>
	protected void Build(int spotCount = 4)
	{
		Make("Input", typeof(MUI_Input));
		// The mouse starts in the middle of the screen.
		Input.mousePosition = new Vector3(Screen.width / 2, Screen.height / 2);
		Make("Sound", typeof(AudioSource), typeof(MUI_Sound)).GetComponent<MUI_Sound>().clips = Clips();
		Prefabs();
		Setups();

		// The ground box is 0.2 high centred at y -0.1, so its top face lies at y = 0, the height
		// Tap projects from.
		GameObject ground = Make("Ground", typeof(BoxCollider));
		ground.transform.position = new Vector3(0, -0.1f, 0);
		ground.GetComponent<BoxCollider>().size = new Vector3(200, 0.2f, 200);
		spots = new GameObject[spotCount];
		for (int i = 0; i < spotCount; i++)
		{
			spots[i] = Make("Spot" + i, typeof(Spot), typeof(BoxCollider));
			spots[i].tag = "Spot";
			spots[i].transform.position = new Vector3(-6 + i * 4, 0, 0);
			spots[i].GetComponent<BoxCollider>().size = new Vector3(2, 0.2f, 2);
		}

		apc = Make("APC", typeof(APC), typeof(BoxCollider)).GetComponent<APC>();
		apc.tag = "Apc";
		apc.transform.position = new Vector3(0, 0, -8);
		apc.gun = GunPrefab("APCGun", 100, 10, 0.5f).GetComponent<Gun>();
		bulldozer = Make("Bulldozer", typeof(Bulldozer), typeof(BoxCollider)).GetComponent<Bulldozer>();
		bulldozer.tag = "Bulldozer";
		bulldozer.transform.position = new Vector3(0, 0, 8);

		// Both cameras look straight down. Tap's projection uses the main camera's position, here
		// 30 above the origin.
		cam = Make("Camera", typeof(Camera)).GetComponent<Camera>();
		cam.transform.position = new Vector3(0, 30, 0);
		cam.transform.eulerAngles = new Vector3(90, 0, 0);
		Camera camUI = Make("UICamera", typeof(Camera)).GetComponent<Camera>();
		camUI.transform.position = new Vector3(0, 1000, 0);
		camUI.transform.eulerAngles = new Vector3(90, 0, 0);

		// The team object stays inactive while every reference is assigned and is activated only
		// at the end, so its start-up code runs with all of them in place.
		GameObject go = new GameObject("Team");
		go.SetActive(false);
		go.AddComponent<AudioSource>();
		go.AddComponent<MonsterScript>();
		team = go.AddComponent<TeamManager>();
		team.cam = cam;
		team.camUI = camUI;
		team.pCamera = new GameObject("Main Camera").transform;
		team.setupSoldier = setups;
		GameObject recruit = new GameObject("Recruit");
		// The recruit buttons s1 to s32 are parented under one Recruit object and handed to the
		// team in index order.
		for (int i = 0; i < sbutton.Length; i++)
		{
			sbutton[i] = PriceButton("s" + (i + 1));
			sbutton[i].transform.parent = recruit.transform;
		}
		team.sbutton = sbutton;
		team.emptyButton = new GameObject("Empty");
		team.grenadeRangeMax = new GameObject("GrenadeRange");
		team.grenadeTutorialText = new GameObject("GrenadeTutorial");
		team.spotSelect = new GameObject("SpotSelect");
		team.UI_TeamSizeText = Make("TeamSize", typeof(TextMesh)).GetComponent<TextMesh>();
		uiText = team.UI_Text = Make("UIText", typeof(TextMesh), typeof(MUI_setup_TextArea)).GetComponent<TextMesh>();
		uiText.GetComponent<MUI_setup_TextArea>().lineLength = 200;
		infoText = team.UI_InfoText = Make("Info", typeof(TextMesh), typeof(Pulse)).GetComponent<TextMesh>();
		team.UI_InfoText_darken = new GameObject("InfoDarken");
		soldierText = team.soldierText = Make("SoldierText", typeof(TextMesh)).GetComponent<TextMesh>();
		soldierTextData = team.soldierTextData = Make("SoldierTextData", typeof(TextMesh)).GetComponent<TextMesh>();
		team.UI = new GameObject("UI");
		spawnMenu = team.spawnMenu = new GameObject("SpawnMenu");
		spawnMenuButtons = team.spawnMenuButtons = new GameObject("SpawnMenuButtons");
		GameObject menu = new GameObject("SoldierMenu");
		soldierMenu = menu.AddComponent<SoldierMenu>();
		soldierMenu.button = new GameObject[4];
		// The soldier menu has four buttons, each with a Text child that the member checks read.
		for (int i = 0; i < 4; i++) soldierMenu.button[i] = Child(menu, "Button" + i);
		for (int i = 0; i < 4; i++) Child(soldierMenu.button[i], "Text", typeof(TextMesh));
		team.soldierMenu = menu;
		team.sideMenu = new GameObject("SideMenu");
		team.sellButton = new GameObject("Sell");
		healButton = team.healButton = new GameObject("Heal");
		team.healButtonText = Make("HealText", typeof(TextMesh), typeof(SetupText));
		team.scripts = Make("scripts", typeof(WaveManager));
		team.settingsWindows = new GameObject[0];
		team.keyboardCustomizationWindow = new GameObject("Keyboard");
		team.keyboardCustomizationWindow.SetActive(false);
		confirmWindow = team.confirmWindow = Make("Confirm", typeof(TextMesh));
		confirmText = confirmWindow.GetComponent<TextMesh>();
		team.ammoBoxButton = PriceButton("Ammo");
		team.upgradeSpotButton = PriceButton("SlotU1");
		team.upgradeSpot2Button = PriceButton("SlotU2");
		team.upgradeSpot3Button = PriceButton("SlotU3");
		team.upgradeSpotProtectButton = PriceButton("SlotP");
		team.moveSpotButton = PriceButton("MoveSpot");
		team.airstrikeButton = PriceButton("Airstrike");
		team.droneButton = PriceButton("Drone");
		team.airstrikeBomb = grenades[0];
		// The ordinary sound slots share one clip array, while sfxNoCash is a separate clip, so a
		// check can pick it out by reference.
		team.sfxAvailable = team.sfxUpgrade = team.sfxReady = team.sfxYes = team.sfxGrenade = team.sfxManDown = Clips();
		team.sfxNoCash = new AudioClip();

		GameObject box = Make("RewardBox", typeof(AudioSource));
		rewardBox = box.AddComponent<RewardManager>();
		rewardBox.sfxAvailable = rewardBox.sfxCollected = Clips();
		rewardBox.select = Child(box, "Select").transform;
		rewardBox.boxT = Child(box, "Box").transform;

		// Activation starts the team, and two frames pass before any fixture acts.
		go.SetActive(true);
		Engine.Step();
		Engine.Step();
	}

	/// <summary>
	/// Projects a world point to a screen point for the downward camera, using tan 30° of the
	/// height vertically and that times the aspect horizontally. It then presses for one frame and
	/// releases for another. For example, on a 1280×720 screen, spot 0 at (-6, 0, 0) with h = 30
	/// gives x = (-6 / (0.577 × 1.778 × 30) + 1) / 2 × 1280 ≈ 515 and y = 360.
	/// </summary>
	protected void Tap(Vector3 world)
	{
		Vector3 c = cam.transform.position;
		float h = c.y - world.y, tan = (float)System.Math.Tan(30 * Mathf.Deg2Rad), aspect = (float)Screen.width / Screen.height;
		float x = ((world.x - c.x) / (tan * aspect * h) + 1) / 2 * Screen.width;
		float y = ((world.z - c.z) / (tan * h) + 1) / 2 * Screen.height;
		Input.PressMouse(0, new Vector3(x, y));
		Engine.Step();
		Input.ReleaseMouse(0);
		Engine.Step();
	}

	/// <summary>
	/// type is the 0-based setup index, while SpawnMember takes it 1-based. The caller must leave
	/// enough cash for the price, and fixtures top it up first.
	/// </summary>
	protected Soldier Recruit(int spot, int type = 0)
	{
		Tap(spots[spot].transform.position);
		team.SendMessage("SpawnMember", type + 1);
		team.SendMessage("ButtonYes");
		return team.GetSoldierOnSpot(spots[spot]).GetComponent<Soldier>();
	}
}
