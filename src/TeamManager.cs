/*
 * Runs the player's side of a mission: it holds the cash balance and a fixed-size array of team
 * members (soldiers and sentry guns bound to tagged spots), turns clicks and key presses into
 * selections, purchases, grenade throws and camera moves, and writes or restores the team through
 * SaveWrapper keys. Start reads unlock keys to set prices and limits, calls Load, and one frame
 * later labels the buttons and may start the tutorial coroutine. Most purchases go through
 * StartConfirmWindow, which checks Cash() and pauses time, and then ProcessConfirmAction, which
 * spends the money and spawns or upgrades; when MUI_data.Get(6) is false the second step runs at
 * once. member, aliveMember, memberCount, activeMember, activeSpot and the
 * soldierScript/sentryGunScript pair are shared state that ActivateMember keeps in step, and Print
 * redraws the cash line and hint text after most changes.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[System.Serializable]
public class TeamManager : MonoBehaviour {
	/// <summary>
	/// Set in Awake and cleared in OnDestroy, so it is null before the manager wakes and after it
	/// is destroyed.
	/// </summary>
	[System.NonSerializedAttribute]
	public static TeamManager instance;
	/// <summary>
	/// While true, Update returns at once and StartTutorial waits before its first step.
	/// </summary>
	private bool locked = false;
	public virtual void Lock() {locked = true; }
	public virtual void Unlock() {locked = false;}
	
	/// <summary>
	/// When true, every outside-tutorial call of ActivateRecruitButtons shows all recruit buttons
	/// and overwrites cash with 5000 and maxTeamSize with 32.
	/// </summary>
	public bool availableAll = false;
	
	public AudioClip[] sfxAvailable;
	public AudioClip[] sfxUpgrade;
	public AudioClip sfxReadySG;
	public AudioClip[] sfxReady;
	public AudioClip[] sfxYes;
	public AudioClip sfxMedic;
	public AudioClip sfxNoCash;
	public AudioClip[] sfxGrenade;
	public AudioClip[] sfxManDown;
	public AudioClip sfxAirstike;
	public GameObject grenadeTutorialText;
	
	public Camera cam;
	public Camera camUI;
	
	public WaveManager waveManager;
	
	/// <summary>
	/// Loaded in Awake; every soldier comes from this one prefab and gets its type in SetupSoldier,
	/// while sentry guns use the prefab in their setupSoldier entry.
	/// </summary>
	private GameObject soldierPrefab;
	/// <summary>
	/// Set together by ActivateMember from the object passed in and cleared together when it is
	/// null; the heal poll, Upgrade, Print and StartConfirmWindow read them to tell a chosen
	/// soldier from a chosen sentry gun.
	/// </summary>
	private Soldier soldierScript;
	private SentryGun sentryGunScript;
	
	/// <summary>
	/// Indexed by member type: the same index picks the button in sbutton, the confirm action "s" +
	/// (index + 1), and the type code written by Save.
	/// </summary>
	public SetupSoldier[] setupSoldier;
	
	public Transform pCamera;
	
	public GameObject emptyButton;
	public GameObject[] sbutton;
	public GameObject grenadeRangeMax;

	public GameObject spotSelect;

	public TextMesh UI_TeamSizeText;
	public TextMesh UI_Text;
	public TextMesh UI_InfoText;
	public GameObject UI_InfoText_darken;
	public TextMesh soldierText;
	public TextMesh soldierTextData;
	public GameObject UI;
	public GameObject spawnMenu;
	public GameObject spawnMenuButtons;
	public GameObject soldierMenu;
	public GameObject sideMenu;
	public GameObject sellButton;
	public GameObject healButton;
	public GameObject healButtonText;
	public GameObject scripts;

	/// <summary>
	/// Raw balance shown to the player; Start replaces the inspector value, and spending checks
	/// compare prices with Cash(), which adds overdraft.
	/// </summary>
	public int cash = 2000;
	/// <summary>
	/// Error text from the last failed spot move, set by CheckSlotPlacement and appended by Print
	/// while move mode (grenade 100) is on.
	/// </summary>
	private string moveSpotResultText = string.Empty;
	
	public GameObject[] settingsWindows;
	public GameObject keyboardCustomizationWindow;

	public GameObject confirmWindow;
	public string confirmAction = string.Empty;
	
	private Bulldozer bulldozer;
	private APC apc;
	
	/// <summary>
	/// Extra amount that Cash() adds to the balance for spending checks; Start sets it from unlock
	/// keys.
	/// </summary>
	private int overdraft = 0;
	
	/// <summary>
	/// Squared versions of these bound CheckGrenadeRanges: a target closer than gRangeMin to any
	/// living non-decoy soldier is refused, and for a throw the thrower must be within gRangeMax.
	/// </summary>
	private float gRangeMin = 2.5f;
	private float gRangeMax = 20.0f;
	
	/// <summary>
	/// Slots are reused: FindEmptyIndex returns the first null slot and RemoveMember clears one, so
	/// living members can sit in scattered slots. Loops test aliveMember[i] before touching
	/// member[i].
	/// </summary>
	private GameObject[] member;
	private bool[] aliveMember;
	private GameObject[] survivor;
	
	private GameObject activeMember;
	
	private float direction = 270.0f;
	/// <summary>
	/// Target camera height, kept within 8..20 by Zoom; Update eases the camera toward it and sets
	/// the camera pitch from it.
	/// </summary>
	private float zoom = 11.0f;
	
	/// <summary>
	/// Bounds of the keyboard and screen-edge scroll speed; ProcessMouseScroll blends between them
	/// with MUI_data.GetFloat(8).
	/// </summary>
	[System.NonSerializedAttribute]
	public static float scrollMinSpeed = 0.2f;
	[System.NonSerializedAttribute]
	public static float scrollMaxSpeed = 1.3f;

	/// <summary>
	/// mouseDown marks a press that started a click; mouseDrag is set once that press moves, so the
	/// release then does not cast a selection ray.
	/// </summary>
	private bool mouseDown = false;
	private bool mouseDrag = false;
	
	private Vector3 screenCenter = new Vector3(200,200,0);
	/// <summary>
	/// Targeting mode: 0 none, 1 to 5 a throwable, 10 airstrike, 100 spot move. While it is nonzero
	/// the next world click goes to CommandGrenade instead of selection.
	/// </summary>
	private int grenade = 0;
	
	/// <summary>
	/// False until the first member is spawned; GetNearestMember and Hit return at once until then.
	/// </summary>
	private bool spawned = false;
	
	/// <summary>
	/// Camera drag factor, recomputed in Start from screen width so a drag moves the camera by the
	/// same share of the screen at any resolution.
	/// </summary>
	private float dragSpeed = 0.03f;
	
	/// <summary>
	/// Raised by each spawn and lowered by RemoveMember and SellSoldier; TeamCount instead counts
	/// aliveMember flags.
	/// </summary>
	private int memberCount = 0;
	
	/// <summary>
	/// Spot currently selected; recruits, spot upgrades, ammo boxes and spot moves all act on it,
	/// and spotSelect is placed over it.
	/// </summary>
	private GameObject activeSpot = null;
	
	private string wave = string.Empty;
	
	/// <summary>
	/// Recruits are offered only while TeamCount() is below this.
	/// </summary>
	private int maxTeamSize = 3;
	/// <summary>
	/// Multiplier for cash per zombie kill; 1.0 unless an unlock key raises it in Start.
	/// </summary>
	private float zombieCashMul = 1.0f;
	
	private int dronePrice = 4000;
	private int airstrikePrice = 500;
	private int spotUpgradePrice = 500;
	private int spotUpgrade2Price = 1500;
	private int spotUpgrade3Price = 3000;
	private int spotUpgradeProtectPrice = 1000;
	private int moveSpotPrice = 1000;
	private int ammoBoxPrice = 200;
	/// <summary>
	/// Highest spot upgrade tier the player may buy (1 to 3); ShowUpgradeSpotButtons and
	/// ProcessConfirmAction offer the next tier only up to it.
	/// </summary>
	private int spotUpgradeLevel = 1;
	/// <summary>
	/// When true, unprotected spots show the protect button.
	/// </summary>
	private bool spotUpgradeProtect = false;
	
	private RewardManager ammoBox;
	
	public GameObject ammoBoxButton;
	public GameObject upgradeSpotButton;
	public GameObject upgradeSpot2Button;
	public GameObject upgradeSpot3Button;
	public GameObject upgradeSpotProtectButton;
	public GameObject moveSpotButton;
	public GameObject airstrikeButton;
	public GameObject droneButton;
	
	/// <summary>
	/// Set in Start from an unlock key; ProcessSpot shows the move-spot button on empty spots only
	/// when it is true.
	/// </summary>
	public bool moveSpotAvailable = false;
	
	/// <summary>
	/// Size of the member and aliveMember arrays; a spawn with no free slot returns without
	/// creating a member.
	/// </summary>
	public int maxMembers = 128;
	
	public GameObject timeFrame;
	public GameObject[] timeItems;
	
	/// <summary>
	/// True while Start loads the saved team, so loaded members do not play ready sounds.
	/// </summary>
	public bool dontPlayReady = true;
	
	/// <summary>
	/// droneNum counts bought and loaded drones; the drone button is hidden once it reaches
	/// maxDroneNum.
	/// </summary>
	private int maxDroneNum = 1;
	private int droneNum = 0;
	
	/// <summary>
	/// Placeholders for hidden recruit buttons are made only while this is true; the first
	/// outside-tutorial ActivateRecruitButtons call clears it.
	/// </summary>
	public bool createEmptyButtons = true;
	
	/// <summary>
	/// 0 outside the tutorial; 1 to 12 pick the tutorial hint shown by Print and block some actions
	/// in StartConfirmWindow, StartAirstrike and ActivateRecruitButtons.
	/// </summary>
	private int tutorialStep = 0;
	
	/// <summary>
	/// Fraction of cash carried from one AddCashZombie call to the next, so fractional rewards add
	/// up instead of being cut off each kill.
	/// </summary>
	private float rest = 0;
	private int sellPrice;
	
	public bool bShowInfo = true;
	/// <summary>
	/// timeScaleI is the speed step (0 to maxTimeScaleI) and timeScale the speed it maps to;
	/// StopTime sets Time.timeScale to 0 without touching them, so RestoreTime can return to the
	/// chosen speed.
	/// </summary>
	private float timeScale = 1.0f;
	private int timeScaleI = 2;
	private int maxTimeScaleI = 4;

	public GameObject airstrikeBomb;

	/// <summary>
	/// Camera limits from the Data/CameraMin and Data/CameraMax scene markers; used only when
	/// boundaries is true.
	/// </summary>
	public Vector3 cameraMin;
	public Vector3 cameraMax;
	public bool boundaries = false;
	
	/// <summary>
	/// Set two seconds after Start's first frame; until then Update ignores the back key and
	/// keyboard shortcuts.
	/// </summary>
	bool gameStarted = false;
	
	/// <summary>
	/// When any code sets this, the next Update sends UpdateInfo to every member and then clears
	/// it.
	/// </summary>
	[System.NonSerializedAttribute]
	public static bool updateMembersNow;
	
	/// <summary>
	/// End point of the last path found by IsPointAvailable; CommandGrenade moves the spot there
	/// after CheckSlotPlacement succeeds.
	/// </summary>
	private Vector3 moveSpotPoint;
	
	
	/// <summary>
	/// Free spawn of soldier type 18 on the first spot returned by the tag search, followed by
	/// centring the camera on it; Start calls it on difficulty 3 when slot 0 is empty after
	/// loading.
	/// </summary>
	public virtual void Spawn_TV_Man() {	
		GameObject[] t = GameObject.FindGameObjectsWithTag("Spot");
		Vector3 p = t[0].transform.position;
		activeSpot = t[0];
		SpawnSoldier(18, p, true, 0);
		CenterCameraOnSoldier();
	}

	/// <summary>
	/// Restores save slot index only when its SaveMission marker exists. Vehicles, spots and drones
	/// are matched by their position in the tag-search arrays, so the scene must return objects in
	/// the same order as when Save ran.
	/// </summary>
	public virtual void Load(int index) {
		if (!SaveWrapper.HasKey("SaveMission" + index)) return;
		cash = SaveWrapper.GetInt("MCash" + index);
		
		// A vehicle is switched on only when its key exists and is above 0; missing keys leave it
		// as the scene made it.
		GameObject[] a = GameObject.FindGameObjectsWithTag("Apc");
		int i;
		for (i = 0; i < a.Length; i++) {
			if (SaveWrapper.HasKey("M" + index + "APC" + i) && SaveWrapper.GetInt("M" + index + "APC" + i) > 0) ((APC)a[i].GetComponent(typeof(APC))).ActivateAPC();
		}
	
		GameObject[] b = GameObject.FindGameObjectsWithTag("Bulldozer");
		for (i = 0; i < b.Length; i++) {
			if (SaveWrapper.HasKey("M" + index + "Bulldozer" + i) && SaveWrapper.GetInt("M" + index + "Bulldozer" + i) > 0) ((Bulldozer)b[i].GetComponent(typeof(Bulldozer))).ActivateBulldozer();
		}

		// For each spot, the saved upgrade level, protection flag and moved position are applied
		// only when their keys are above 0.
		GameObject[] c = GameObject.FindGameObjectsWithTag("Spot");
		Spot s;
		for (i = 0; i < c.Length; i++) {
			s = (Spot)c[i].GetComponent(typeof(Spot));
			if (SaveWrapper.HasKey("M" + index + "Spot" + i) && SaveWrapper.GetInt("M" + index + "Spot" + i) > 0) s.SetUpgrade(SaveWrapper.GetInt("M" + index + "Spot" + i));
			if (SaveWrapper.HasKey("M" + index + "SpotP" + i) && SaveWrapper.GetInt("M" + index + "SpotP" + i) > 0) s.Protect();
			if (SaveWrapper.HasKey("M" + index + "SpotM" + i) && SaveWrapper.GetInt("M" + index + "SpotM" + i) > 0) s.Move(new Vector3(SaveWrapper.GetFloat("M" + index + "SpotPosX" + i), SaveWrapper.GetFloat("M" + index + "SpotPosY" + i), SaveWrapper.GetFloat("M" + index + "SpotPosZ" + i)));
		}
		
		// SpawnDrone(true) charges nothing but still counts each drone toward maxDroneNum and
		// hides the button at the limit.
		if (SaveWrapper.HasKey("M" + index + "DroneNum")) {
			int n = SaveWrapper.GetInt("M" + index + "DroneNum");
			for (i = 0; i < n; i++) SpawnDrone(true);
		}
				
		// Members are read from index MCount-1 down to 0, one set of keys per member.
		int m = SaveWrapper.GetInt("MCount" + index);
		while (m > 0) {
			m--;
			Vector3 p = new Vector3(SaveWrapper.GetFloat("M" + index + "SX" + m), SaveWrapper.GetFloat("M" + index + "SY" + m), SaveWrapper.GetFloat("M" + index + "SZ" + m));
			// Makes the spot nearest the saved position activeSpot, so the spawn below binds the
			// new member to it. dis is cut to an int, so after a spot at 3.7 sets it to 3, a later
			// spot at 3.5 still wins.
			int dis = 10000;
			for (i = 0; i < c.Length; i++) {
				float d = Vector3.Magnitude(p - c[i].transform.position);
				if (d < dis) {
					dis = (int)d;
					activeSpot = c[i];
				}
			}
			// Negative type codes are mapped to setup indexes: -2 gives 8, -3 gives 11, and -1 or
			// any other negative value gives 7.
			int t = SaveWrapper.GetInt("M" + index + "ST" + m);
			if (t < 0) {
				float angle = 0;
				if (SaveWrapper.HasKey("M" + index + "SA" + m)) angle = SaveWrapper.GetFloat("M" + index + "SA" + m);
				int g = 7;
				if (t == -1) g = 7;
				if (t == -2) g = 8;
				if (t == -3) g = 11;
				SpawnSentryGun(g, p, true, angle);
				continue;
			}
			// Saved soldier level, passed to SpawnSoldier; the SL1 and SL2 keys are not read.
			int l = SaveWrapper.GetInt("M" + index + "SL0" + m);
			if (setupSoldier[t].sentryGun) {
				float angle = 0;
				if (SaveWrapper.HasKey("M" + index + "SA" + m)) angle = SaveWrapper.GetFloat("M" + index + "SA" + m);
				SpawnSentryGun(t, p, true, angle);
				// The spawn leaves the new gun in activeMember through ActivateMember, so the
				// saved upgrade is applied to that gun.
				if (SaveWrapper.HasKey("M" + index + "SU" + m) && SaveWrapper.GetInt("M" + index + "SU" + m) > 0) ((SentryGun)activeMember.GetComponent(typeof(SentryGun))).Upgrade();
				continue;
			}
			SpawnSoldier(t, p, true, l);
			// Same reliance on activeMember: the grenade counts are written into the soldier just
			// spawned. Slot 0 is always read; slots 1 and 2 only when their keys exist.
			Soldier s2 = (Soldier)activeMember.GetComponent(typeof(Soldier));
			s2.grenades[0] = SaveWrapper.GetInt("M" + index + "SG" + m);
			if (SaveWrapper.HasKey("M" + index + "SM" + m)) s2.grenades[1] = SaveWrapper.GetInt("M" + index + "SM" + m);
			if (SaveWrapper.HasKey("M" + index + "SD" + m)) s2.grenades[2] = SaveWrapper.GetInt("M" + index + "SD" + m);
		}
		// Clears the spot selection left by the last loaded member and closes every menu the
		// spawns opened.
		activeSpot = null;
		HideUpgradeSpotButtons();
		ActivateMember(null);

	}

	/// <summary>
	/// Writes the keys Load reads, under the same slot index; vehicles and spots are keyed by their
	/// place in the tag-search arrays.
	/// </summary>
	public virtual void Save(int index) {
		GameObject[] apcs = GameObject.FindGameObjectsWithTag("Apc");
		int i;
		for (i = 0; i < apcs.Length; i++) {
			if (((APC)apcs[i].GetComponent(typeof(APC))).isActivated) SaveWrapper.SetInt("M" + index + "APC" + i, 1); else SaveWrapper.SetInt("M" + index + "APC" + i, 0);
		}
		GameObject[] bulldozers = GameObject.FindGameObjectsWithTag("Bulldozer");
		for (i = 0; i < bulldozers.Length; i++) {
			if (((Bulldozer)bulldozers[i].GetComponent(typeof(Bulldozer))).isActivated) SaveWrapper.SetInt("M" + index + "Bulldozer" + i, 1); else SaveWrapper.SetInt("M" + index + "Bulldozer" + i, 0);
		}
		
		GameObject[] c = GameObject.FindGameObjectsWithTag("Spot");
		Spot s;
		for (i = 0; i < c.Length; i++) {
			s = (Spot)c[i].GetComponent(typeof(Spot));
			SaveWrapper.SetInt("M" + index + "Spot" + i, s.upgrade);
			SaveWrapper.SetInt("M" + index + "SpotP" + i, s.protect);
			SaveWrapper.SetInt("M" + index + "SpotM" + i, s.moved);
			if (s.moved > 0) {
				SaveWrapper.SetFloat("M" + index + "SpotPosX" + i, s.transform.position.x);
				SaveWrapper.SetFloat("M" + index + "SpotPosY" + i, s.transform.position.y);
				SaveWrapper.SetFloat("M" + index + "SpotPosZ" + i, s.transform.position.z);
			}
		}
		// Drone count and the SaveMission marker are written before the member keys; Load checks
		// the marker first.
		SaveWrapper.SetInt("M" + index + "DroneNum", droneNum);
		SaveWrapper.SetInt("SaveMission" + index, 1);
		
		SaveWrapper.SetInt("MCash" + index, cash);
		SaveWrapper.SetInt("MCount" + index, memberCount);
		
		// Only living members are counted, so saved indices are dense from 0 to MCount-1 even when
		// the member array has gaps. This matches the countdown loop in Load.
		int saved = 0;
		for (i = 0; i < member.Length; i++) {
			if (!aliveMember[i]) continue;
			GameObject go = member[i];
			Soldier soldier = (Soldier)go.GetComponent(typeof(Soldier));
			if (soldier) {
				SaveWrapper.SetFloat("M" + index + "SX" + saved, soldier.spot.transform.position.x);
				SaveWrapper.SetFloat("M" + index + "SY" + saved, soldier.spot.transform.position.y);
				SaveWrapper.SetFloat("M" + index + "SZ" + saved, soldier.spot.transform.position.z);
				SaveWrapper.SetInt("M" + index + "ST" + saved, soldier.GetSoldierType());
				SaveWrapper.SetInt("M" + index + "SG" + saved, soldier.grenades[0]);
				SaveWrapper.SetInt("M" + index + "SM" + saved, soldier.grenades[1]);
				SaveWrapper.SetInt("M" + index + "SD" + saved, soldier.grenades[2]);
				// All three level keys get the same value.
				SaveWrapper.SetInt("M" + index + "SL0" + saved, soldier.level);
				SaveWrapper.SetInt("M" + index + "SL1" + saved, soldier.level);
				SaveWrapper.SetInt("M" + index + "SL2" + saved, soldier.level);
			} else {
				SentryGun gun = (SentryGun)go.GetComponent(typeof(SentryGun));
				if (gun) {
					SaveWrapper.SetFloat("M" + index + "SX" + saved, gun.spot.transform.position.x);
					SaveWrapper.SetFloat("M" + index + "SY" + saved, gun.spot.transform.position.y);
					SaveWrapper.SetFloat("M" + index + "SZ" + saved, gun.spot.transform.position.z);
					// Sentry guns store their angle, gun type and upgrade; they get no grenade or
					// level keys.
					SaveWrapper.SetFloat("M" + index + "SA" + saved, gun.GetAngle());
					SaveWrapper.SetInt("M" + index + "ST" + saved, gun.GetGunType());
					SaveWrapper.SetInt("M" + index + "SU" + saved, gun.GetUpgrade());
				}
			}
			saved++;
		}
	}
	
	
	/// <summary>
	/// Each Play method picks a random clip from its array and passes it to SFXPlay; an empty array
	/// would make the index range empty.
	/// </summary>
	public virtual void PlayAvailable() {
		AudioClip sfx = sfxAvailable[Random.Range(0, sfxAvailable.Length)];
		SFXPlay(sfx);
	}

	public virtual void PlayUpgrade() {
		if (!MUI_data.Get(2)) return;
		AudioClip sfx = sfxUpgrade[Random.Range(0, sfxUpgrade.Length)];
		SFXPlay(sfx);
	}

	public virtual void PlayReady() {
		// Ready sounds are muted while dontPlayReady is true, which Start keeps on during loading.
		if (dontPlayReady) return;
		AudioClip sfx = sfxReady[Random.Range(0, sfxReady.Length)];
		SFXPlay(sfx);
	}
	
	public virtual void PlayReadySG() {
		if (dontPlayReady) return;
		AudioClip sfx = sfxReadySG;
		SFXPlay(sfx);
	}

	public virtual void PlayMedic() {
		AudioClip sfx = sfxMedic;
		SFXPlay(sfx);
	}

	public virtual void PlayManDown() {
		AudioClip sfx = sfxManDown[Random.Range(0, sfxManDown.Length)];
		SFXPlay(sfx);
	}

	public virtual void PlayGrenade() {
		AudioClip sfx = sfxGrenade[Random.Range(0, sfxGrenade.Length)];
		SFXPlay(sfx);
 	}	

	public virtual void PlayYes() {
		AudioClip sfx = sfxYes[Random.Range(0, sfxYes.Length)];
		SFXPlay(sfx);
	}

	/// <summary>
	/// Every effect goes through here: when MUI_data.Get(2) is false nothing plays; otherwise the
	/// clip replaces whatever this object's AudioSource was playing, at the volume from
	/// MUI_data.GetFloat(2) and normal pitch.
	/// </summary>
	public virtual void SFXPlay(AudioClip sfx) {
		if (!MUI_data.Get(2)) return;
		audio.clip = sfx;
		audio.volume = MUI_data.GetFloat(2);
		audio.pitch = 1.0f;
		audio.Play();
	}

	
	/// <summary>
	/// Sets the static instance before any Start runs, so other scripts can reach this manager in
	/// their own Start.
	/// </summary>
	public virtual void Awake() {
		instance = this;
		AntiCheat.Initialize();
		
		// Loaded here rather than in Start because Load, called from Start, spawns soldiers from
		// it.
		soldierPrefab = Resources.Load("Soldier") as GameObject;
		
		grenadeTutorialText.SetActive(false);
	}

	public virtual void OnDestroy() {
		instance = null;
	}
	
	/// <summary>
	/// Runs as a coroutine so the label setup and tutorial start happen one frame after the team is
	/// loaded.
	/// </summary>
	public virtual IEnumerator Start() {
		dontPlayReady = true;
		InitCameraBoundaries();
		
		HideUpgradeSpotButtons();
		
		GameObject box = GameObject.Find("RewardBox");
		ammoBox = (RewardManager)box.GetComponent(typeof(RewardManager));
		ammoBoxButton.SetActive(false);
		moveSpotButton.SetActive(false);
		confirmWindow.SetActive(false);
		droneButton.SetActive(false);
		
		// Extra speed steps unlocked by keys; without them the highest step stays 4.
		moveSpotAvailable = SaveWrapper.HasKey("Upgrade200");
		if (SaveWrapper.HasKey("Upgrade201")) maxTimeScaleI = 5;
		if (SaveWrapper.HasKey("Upgrade202")) maxTimeScaleI = 6;
		
		// Checks the cheapest price first, so with several keys the lowest drone price wins.
		if (SaveWrapper.HasKey("Upgrade217")) dronePrice = 2800; else if (SaveWrapper.HasKey("Upgrade216")) dronePrice = 3200; else if (SaveWrapper.HasKey("Upgrade215")) dronePrice = 3600; else dronePrice = 4000;
		
		if (SaveWrapper.HasKey("Upgrade203")) {
			droneButton.SetActive(true);
			SetColoredText(droneButton, dronePrice);
			maxDroneNum = 1;
		}
		// Later keys override the drone limit set above, so the highest unlocked limit applies.
		if (SaveWrapper.HasKey("Upgrade204")) maxDroneNum = 2;
		if (SaveWrapper.HasKey("Upgrade207")) maxDroneNum = 3;

		if (SaveWrapper.HasKey("Upgrade162")) spotUpgrade2Price = 1000;
		if (SaveWrapper.HasKey("Upgrade163")) spotUpgrade3Price = 2000;
		
		// As with prices, keys are tested from the largest overdraft down and the first match
		// wins.
		if (SaveWrapper.HasKey("Upgrade93")) overdraft = 2000; else if (SaveWrapper.HasKey("Upgrade92")) overdraft = 1000; else if (SaveWrapper.HasKey("Upgrade91")) overdraft = 500; else overdraft = 0;
		
		if (SaveWrapper.HasKey("Upgrade24")) zombieCashMul = 1.5f;
		else if (SaveWrapper.HasKey("Upgrade23")) zombieCashMul = 1.35f;
		else if (SaveWrapper.HasKey("Upgrade22")) zombieCashMul = 1.2f;
		else if (SaveWrapper.HasKey("Upgrade21")) zombieCashMul = 1.1f;
		
		if (SaveWrapper.HasKey("Upgrade209")) moveSpotPrice = 300; else if (SaveWrapper.HasKey("Upgrade208")) moveSpotPrice = 600; else moveSpotPrice = 1000;
			
			
		// Base starting cash from the best matching key, then passed through
		// MissionManager.StartCash and raised by one flat bonus.
		if (SaveWrapper.HasKey("Upgrade4")) cash = 1000;
		else if (SaveWrapper.HasKey("Upgrade3")) cash = 600;
		else if (SaveWrapper.HasKey("Upgrade2")) cash = 400;
		else if (SaveWrapper.HasKey("Upgrade1")) cash = 300;
		else cash = 200;

		
		cash = MissionManager.StartCash(cash);
		if (SaveWrapper.HasKey("Upgrade221")) cash = cash + 2000; else if (SaveWrapper.HasKey("Upgrade220")) cash = cash + 1500; else if (SaveWrapper.HasKey("Upgrade219")) cash = cash + 1000; else if (SaveWrapper.HasKey("Upgrade218")) cash = cash + 500;
		
		// Screen centre in pixels, e.g. 1280x720 gives (640, 360, 0).
		screenCenter = new Vector3(Screen.width / 2, Screen.height / 2, 0);
		grenadeRangeMax.SetActive(false);
		UI_Text.text = string.Empty;
		UI.SetActive(false);
		// A 1920-pixel-wide screen gives 0.0125 world units per unit of drag, so the same swipe
		// fraction moves the camera the same distance at any width.
		dragSpeed = 24.0f / Screen.width;
		spawnMenu.SetActive(false);
		spawnMenuButtons.SetActive(false);
		soldierMenu.SetActive(false);
		// The arrays must exist before Load below, since Load spawns into them.
		member = new GameObject[maxMembers];
		aliveMember = new bool[maxMembers];
		for (int i = 0; i < maxMembers; i++) {
			member[i] = null;
			aliveMember[i] = false;
		}
		// Difficulty 2 fixes the team at 3; otherwise the highest key wins, and with none the
		// field keeps its value of 3.
		if (MissionManager.difficulty == 2) maxTeamSize = 3;
		else if (SaveWrapper.HasKey("Upgrade9")) maxTeamSize = 32;
		else if (SaveWrapper.HasKey("Upgrade8")) maxTeamSize = 8;
		else if (SaveWrapper.HasKey("Upgrade7")) maxTeamSize = 6;
		else if (SaveWrapper.HasKey("Upgrade6")) maxTeamSize = 5;
		else if (SaveWrapper.HasKey("Upgrade5")) maxTeamSize = 4;
			

		UI.SetActive(true);
		ClampCamera();
		
		// Load runs after the arrays and UI are set up, because each spawn writes to member and
		// calls ActivateMember and Print.
		Load(MissionManager.mIndexD);
		// On difficulty 3 a free type-18 soldier is placed when slot 0 is still empty after
		// loading.
		if (MissionManager.difficulty == 3 && !aliveMember[0]) Spawn_TV_Man();

		
		Print();
		// SwitchInfo flips bShowInfo, so with its default of true the side panel starts hidden.
		SwitchInfo();

		// Waits one frame before labelling buttons with prices and deciding which recruit buttons
		// to show.
		yield return null;
		
		for (int i = 0; i < sbutton.Length; i++) SetColoredText(sbutton[i], setupSoldier[i].price);
			
		SetColoredText(ammoBoxButton, ammoBoxPrice);
		SetColoredText(upgradeSpotButton, spotUpgradePrice);
		SetColoredText(upgradeSpot2Button, spotUpgrade2Price);
		SetColoredText(upgradeSpot3Button, spotUpgrade3Price);
		SetColoredText(upgradeSpotProtectButton, spotUpgradeProtectPrice);
		SetColoredText(moveSpotButton, moveSpotPrice);
				
		if (SaveWrapper.HasKey("Upgrade30")) spotUpgradeProtect = true;
		if (SaveWrapper.HasKey("Upgrade147")) spotUpgradeLevel = 3;
		else if (SaveWrapper.HasKey("Upgrade146")) spotUpgradeLevel = 2;
		else spotUpgradeLevel = 1;
		
		ActivateAirstrikeButton();
		ActivateRecruitButtons();
		
		// The tutorial starts only on mission index 0 with no members loaded.
		if (MissionManager.mIndexD == 0 && Count() < 1) {
			StartCoroutine(StartTutorial());
		}
		
		StartCoroutine(CheckHealButton());
		// From here on, selecting a member plays its ready sound.
		dontPlayReady = false;
				
		// Keys and the back button are ignored by Update for two seconds of scaled time after this
		// point.
		yield return new WaitForSeconds(2);
		gameStarted = true;

	}
	
	/// <summary>
	/// Polls the selected member every 0.3 s and shows the heal button with its price only when a
	/// soldier is selected and needs healing. If the label has no SetupText, the button is hidden
	/// for good and polling never starts.
	/// </summary>
	public virtual IEnumerator CheckHealButton() {
		SetupText script = (SetupText)healButtonText.GetComponent(typeof(SetupText));
		if (!script) {
			healButton.SetActive(false);
			yield break;
		}
		
		script.SetTeam(this);
		
		while (true) {
			
			if (soldierScript) {
				if (soldierScript.NeedHeal()) {
					healButton.SetActive(true);
					script.SetPrice(soldierScript.GetHealPrice());
				} else healButton.SetActive(false);
			} else healButton.SetActive(false);
		
			// WaitForSeconds uses scaled time, so while time is stopped the button state is not
			// updated.
			yield return new WaitForSeconds(0.3f);
		}
	}
	
	/// <summary>
	/// Creates one drone and charges dronePrice unless restoring from a save.
	/// </summary>
	public virtual void SpawnDrone(bool fromSavegame) {
		UnityEngine.Object p = Resources.Load("Drone");
		GameObject go = (GameObject)Instantiate(p, new Vector3(0, 4, 0), Quaternion.identity);
		// Each drone gets 4 plus 1.5 per drone already present: 4, then 5.5, then 7.
		go.SendMessage("InitDrone", 4 + droneNum * 1.5f);
		droneNum++;
		if (droneNum >= maxDroneNum) droneButton.SetActive(false);
		if (!fromSavegame) AddCash(-dronePrice);
	}
	
	
	/// <summary>
	/// Decides which recruit buttons are visible: during the tutorial only button 0 keeps its
	/// state, otherwise each button is shown and then hidden unless its unlock key or
	/// UpgradeManager entry exists.
	/// </summary>
	public virtual void ActivateRecruitButtons() {
		int i;
		if (tutorialStep > 0) {
			for (i = 1; i < sbutton.Length; i++) sbutton[i].SetActive(false);
		} else {
			for (i = 0; i < sbutton.Length; i++) sbutton[i].SetActive(true);
			
			// availableAll skips every unlock check below and overwrites cash and team size on
			// each call.
			if (availableAll) {
				cash = 5000;
				maxTeamSize = 32;
			} else {
				if (!SaveWrapper.HasKey("Upgrade10")) sbutton[1].SetActive(false);
				if (!SaveWrapper.HasKey("Upgrade12")) sbutton[2].SetActive(false);
				if (!SaveWrapper.HasKey("Upgrade14")) sbutton[3].SetActive(false);
				
				if (!SaveWrapper.HasKey("Upgrade11")) sbutton[4].SetActive(false);
				if (!SaveWrapper.HasKey("Upgrade13")) sbutton[5].SetActive(false);
				
				if (!SaveWrapper.HasKey("Upgrade81")) sbutton[6].SetActive(false);
				if (!SaveWrapper.HasKey("Upgrade84")) sbutton[7].SetActive(false);
				if (!SaveWrapper.HasKey("Upgrade87")) sbutton[8].SetActive(false);
				
				if (!SaveWrapper.HasKey("Upgrade18")) sbutton[9].SetActive(false);
				if (!SaveWrapper.HasKey("Upgrade19")) sbutton[10].SetActive(false);
				
				if (!SaveWrapper.HasKey("Upgrade148")) sbutton[11].SetActive(false);
				if (!SaveWrapper.HasKey("Upgrade149")) sbutton[12].SetActive(false);
				if (!SaveWrapper.HasKey("Upgrade150")) sbutton[13].SetActive(false);
				if (!SaveWrapper.HasKey("Upgrade151")) sbutton[14].SetActive(false);
				if (!SaveWrapper.HasKey("Upgrade155")) sbutton[15].SetActive(false);
				
				if (!SaveWrapper.HasKey("Upgrade28")) sbutton[16].SetActive(false);
				if (!SaveWrapper.HasKey("Upgrade29")) sbutton[17].SetActive(false);
				
				// Button 18 has no key check and stays visible outside a mission-soldier
				// restriction.
				if (!UpgradeManager.Has(230)) sbutton[19].SetActive(false);
				if (!UpgradeManager.Has(231)) sbutton[20].SetActive(false);
				if (!UpgradeManager.Has(232)) sbutton[21].SetActive(false);
				
				if (!UpgradeManager.Has(238)) sbutton[22].SetActive(false);
				if (!UpgradeManager.Has(239)) sbutton[23].SetActive(false);
				if (!UpgradeManager.Has(240)) sbutton[24].SetActive(false);
				if (!UpgradeManager.Has(241)) sbutton[25].SetActive(false);
				if (!UpgradeManager.Has(242)) sbutton[26].SetActive(false);
				if (!UpgradeManager.Has(243)) sbutton[27].SetActive(false);
				
				if (!UpgradeManager.Has(401)) sbutton[28].SetActive(false);
				if (!UpgradeManager.Has(402)) sbutton[29].SetActive(false);
				if (!UpgradeManager.Has(403)) sbutton[30].SetActive(false);
				if (!UpgradeManager.Has(404)) sbutton[31].SetActive(false);
				
				
				// When the mission names a single soldier index, only that button is shown and all
				// others are hidden.
				int idw = MissionManager.GetMissionSoldier();
				if (idw > -1) {
					for (i = 0; i < sbutton.Length; i++) {
						if (i == idw) sbutton[i].SetActive(true); else sbutton[i].SetActive(false);
					}
				}
		
				// Runs once: each hidden button gets a copy of emptyButton at its place, then the
				// template is destroyed, so later calls cannot copy it again.
				if (createEmptyButtons) {
					createEmptyButtons = false;
					
					for (i = 0; i < sbutton.Length; i++) {
					 	if (!sbutton[i].activeSelf) {
							GameObject go = (GameObject)Instantiate(emptyButton, sbutton[i].transform.position, sbutton[i].transform.rotation);
							go.transform.parent = sbutton[i].transform.parent;
							go.transform.localScale = sbutton[i].transform.localScale;
						}
					}
					
					Destroy(emptyButton);
				}
			}
		}
		
	}
	
	/// <summary>
	/// Shows the airstrike button at the price of the best matching key, or hides it when none
	/// exists; the label is still set to the current price.
	/// </summary>
	public virtual void ActivateAirstrikeButton() {
		airstrikeButton.SetActive(true);
		if (SaveWrapper.HasKey("Upgrade104")) airstrikePrice = 200; else if (SaveWrapper.HasKey("Upgrade103")) airstrikePrice = 300; else if (SaveWrapper.HasKey("Upgrade102")) airstrikePrice = 400; else if (SaveWrapper.HasKey("Upgrade101")) airstrikePrice = 500; else airstrikeButton.SetActive(false);
		SetColoredText(airstrikeButton, airstrikePrice);
	}
	
	public virtual bool IsTutorial() {
		if (tutorialStep > 0) return true; else return false;
	}

	public virtual void ClearInterface() {
		spawnMenuButtons.SetActive(false);
	}
	
	/// <summary>
	/// Expects a child named Text on the button; its SetupText gets the price and this manager.
	/// </summary>
	public virtual void SetColoredText(GameObject go, int price) {
		Transform t = go.transform.Find("Text");
		SetupText s = (SetupText)t.gameObject.GetComponent(typeof(SetupText));
		if (s) {
			s.SetPrice(price);
			s.SetTeam(this);
		}
	}

	public virtual int GetCash() {
		return cash;
	}
	
	/// <summary>
	/// Returns the first null slot, or -1 when all maxMembers slots are taken.
	/// </summary>
	public virtual int FindEmptyIndex() {
		int i;
		for (i = 0; i < maxMembers; i++) {
			if (member[i] == null) return i;
		}
		return -1;
	}
	
	public virtual int Count() {
		return memberCount;
	}

	/// <summary>
	/// fromLoad is read through Convert.ToBoolean; when false the price is checked against Cash()
	/// and charged before a free slot is searched.
	/// </summary>
	public virtual void SpawnSoldier(int soldierType, Vector3 pos, object fromLoad, int ilevel) {
		// Loaded members skip the cash check and keep the menus as they are.
		if (!System.Convert.ToBoolean(fromLoad)) {
			if (Cash() < setupSoldier[soldierType].price) {
				SFXPlay(sfxNoCash);
				return;
			}
			AddCash(-setupSoldier[soldierType].price);
			spawnMenu.SetActive(false);
			spawnMenuButtons.SetActive(false);
			moveSpotButton.SetActive(false);
		}
		// A full member array ends the spawn here.
		int index = FindEmptyIndex();
		if (index < 0) return;
		
		member[index] = (GameObject)Instantiate(soldierPrefab, pos, Quaternion.identity);
		((Soldier)member[index].GetComponent(typeof(Soldier))).SetupSoldier(soldierType, ilevel, setupSoldier[soldierType]);
		
		member[index].SendMessage("SetSoldierMenu", soldierMenu);
		member[index].SendMessage("SetSoldierText", soldierText);
		member[index].SendMessage("SetSoldierTextData", soldierTextData);
		member[index].SendMessage("Select", true);
		member[index].SendMessage("SetSpot", activeSpot);
		
		// Marks the slot alive and counts it before ActivateMember, which only selects objects
		// whose slot is alive.
		aliveMember[index] = true;
		memberCount++;
		spawned = true;
		
		UpdateInfo();
		
		// The new member differs from any current selection, so ActivateMember deselects the old
		// one and selects this one.
		ActivateMember(member[index]);
		
		if (!System.Convert.ToBoolean(fromLoad)) PlayAvailable();
		member[index].SendMessage("PrintStats");
		Print();
		ShowUpgradeSpotButtons();
	}

	public virtual int GetSentryGunPrice(int type) {
		return setupSoldier[type].price;
	}
	
	/// <summary>
	/// Same flow as SpawnSoldier but with the prefab from the setup entry, and the gun also
	/// receives its angle, type and price.
	/// </summary>
	public virtual void SpawnSentryGun(int type, Vector3 pos, bool fromLoad, float angle) {
		int price;
		if (!fromLoad) {			
			price = GetSentryGunPrice(type);
			if (Cash() < price) {
				SFXPlay(sfxNoCash);
				return;
			}
			AddCash(-price);
			spawnMenu.SetActive(false);
			spawnMenuButtons.SetActive(false);
			ammoBoxButton.SetActive(false);
			moveSpotButton.SetActive(false);
		}
		int index = FindEmptyIndex();
		if (index < 0) return;
		
		member[index] = (GameObject)Instantiate(setupSoldier[type].sentryGunPrefab, pos, Quaternion.identity);
		member[index].SendMessage("SetSoldierText", soldierText);
		member[index].SendMessage("SetSoldierTextData", soldierTextData);
		member[index].SendMessage("SetSoldierMenu", soldierMenu);
		member[index].SendMessage("Select", true);

		member[index].SendMessage("SetSpot", activeSpot);
		member[index].SendMessage("SetAngle", angle);
		member[index].SendMessage("SetGunType", type);
		member[index].SendMessage("SetPrice", GetSentryGunPrice(type));
		
		
		aliveMember[index] = true;
		memberCount++;
		spawned = true;
		
		UpdateInfo();
		
		ActivateMember(member[index]);

		if (!fromLoad) PlayAvailable();
		Print();
		ShowUpgradeSpotButtons();
	}

	/// <summary>
	/// Returns the living Soldier nearest pos by squared distance; sentry guns are skipped. Members
	/// beyond 300 units (squared 90000) are never returned.
	/// </summary>
	public virtual GameObject GetNearestMember(Vector3 pos) {
		if (!spawned) return null;
		GameObject result = null;
		// dis is an int, so each found distance is truncated before the next comparison.
		int dis = 90000;
		int i;
		for (i = 0; i < member.Length; i++) {
			GameObject go = member[i];
			if (go && aliveMember[i] && (Soldier)go.GetComponent(typeof(Soldier))) {
				float d = Vector3.SqrMagnitude(go.transform.position - pos);
				if (d < dis) {
					dis = (int)d;
					result = go;
				}
			}
		}
		return result;
	}
	
	/// <summary>
	/// Sends a hit to every living soldier within range of pos; range is squared once so it can be
	/// compared with squared distances.
	/// </summary>
	public virtual void Hit(Vector3 pos, float range, int damage) {
		if (!spawned) return;
		range *= range;
		// Damage travels in the w part of the Vector4 passed to Soldier.Hit.
		Vector4 p = new Vector4(pos.x, pos.y, pos.z, damage);
		int i;
		for (i = 0; i < member.Length; i++) {
			GameObject go = member[i];
			if (go) {
				Soldier s = (Soldier)go.GetComponent(typeof(Soldier));
				if (go && aliveMember[i] && s) {
					float d = Vector3.SqrMagnitude(go.transform.position - pos);
					if (d < range) {
						s.Hit(p);
					}
				}
			}
		}
		return;
	}

	/// <summary>
	/// Tries the UI camera first; only when it hits nothing within 5 units is the world ray cast. A
	/// UI hit not tagged Trigger still consumes the click.
	/// </summary>
	public virtual void CastRay() {
		RaycastHit hit;
		hit = new RaycastHit();
		
		Ray ray = camUI.ScreenPointToRay(Input.mousePosition);
		if (Physics.Raycast(ray, out hit, 5)) {
			if (hit.transform.tag == "Trigger") ProcessButton(hit.transform.gameObject);	
		} else {
			
			ray = cam.ScreenPointToRay(Input.mousePosition);
			if (Physics.Raycast(ray, out hit)) {
		
				// An active targeting mode takes every world click, whatever was hit.
				if (grenade > 0) CommandGrenade(hit.point);
				else if (hit.transform.tag == "Spot") ProcessSpot(hit.transform.gameObject);
				else if (hit.transform.tag == "soldier") {
					Soldier soldier = (Soldier)hit.transform.gameObject.GetComponent(typeof(Soldier));
					// Clicking a soldier acts on the spot it is bound to.
					GameObject spot = soldier.spot;
					ProcessSpot(spot);
				} else if (hit.transform.tag == "Bulldozer") {
					if (!CanOperateBulldozer()) return;
					bulldozer = (Bulldozer)hit.transform.gameObject.GetComponent(typeof(Bulldozer));
					if (!bulldozer) return;
					// A switched-on bulldozer is sent Go; otherwise buying it is asked through the
					// confirm window, which uses the stored bulldozer field.
					if (bulldozer.isActivated) bulldozer.Go(); else {
						StartConfirmWindow("tBulldozerQuestion");
					}
				} else if (hit.transform.tag == "Apc") {
					if (!CanOperateAPC()) return;
					apc = (APC)hit.transform.gameObject.GetComponent(typeof(APC));
					if (!apc) return;
					// Only APCs not yet switched on react; ActivateAPC later uses the stored apc
					// field.
					if (!apc.isActivated) {
						StartConfirmWindow("tAPCQuestion");
					}
				} else if (hit.transform.tag == "Banner") {
					StartCoroutine(ProcessBanner(hit.transform.gameObject));
				} else {
					// Any other world hit becomes the aim point of the selected sentry gun, with a
					// sound only when SetTarget returns true.
					if (activeMember && (SentryGun)activeMember.GetComponent(typeof(SentryGun))) {
						bool success = ((SentryGun)activeMember.GetComponent(typeof(SentryGun))).SetTarget(hit.point);
						if (success) {
							PlayReadySG();
						}
					}
				}
			
			}
		}
		
	}
	
	/// <summary>
	/// Called for members removed from play; an object not in the array is ignored. Clearing the
	/// slot lets FindEmptyIndex reuse it.
	/// </summary>
	public virtual void RemoveMember(GameObject go) {
		int i = GetMemberIndex(go);
		if (i < 0) return;
		memberCount--;
		aliveMember[i] = false;
		member[i] = null;
		if (go == activeMember) ActivateMember(null);
		// Losing a non-decoy soldier plays a man-down clip; sentry guns and decoys are silent.
		if ((Soldier)go.GetComponent(typeof(Soldier)) && !((Soldier)go.GetComponent(typeof(Soldier))).IsDecoy()) PlayManDown();
	}

	/// <summary>
	/// Counts alive flags, so it matches memberCount only while every spawn and removal changes
	/// both.
	/// </summary>
	public virtual int TeamCount() {
		int cnt = 0;
		for (int i = 0; i < member.Length; i++) if (aliveMember[i]) cnt++;
		return cnt;
	}
	
	public virtual bool HasSoldierOfType(int t) {
		int i;
		for (i = 0; i < member.Length; i++) {
			if (aliveMember[i] && (Soldier)member[i].GetComponent(typeof(Soldier))) {
				if (((Soldier)member[i].GetComponent(typeof(Soldier))).type == t) return true;
			}
		}
		return false;
	}
	
	/// <summary>
	/// On difficulty 3 the result is 1 when any living soldier has type 18 and 0 otherwise;
	/// elsewhere it counts living soldiers, not sentry guns.
	/// </summary>
	public virtual int SoldiersCount() {
		int i;
		if (MissionManager.difficulty == 3) {
			for (i = 0; i < member.Length; i++) {
				if (aliveMember[i] && (Soldier)member[i].GetComponent(typeof(Soldier))) {
					if (((Soldier)member[i].GetComponent(typeof(Soldier))).type == 18) return 1;
				}
			}
			return 0;
		}
		
		int cnt = 0;
		for (i = 0; i < member.Length; i++) {
			if (aliveMember[i] && (Soldier)member[i].GetComponent(typeof(Soldier))) cnt++;
		}
		return cnt;
	}
	
	/// <summary>
	/// Selecting the already selected member only refreshes the spot marker; selecting another
	/// object deselects the current one, clears the selection and then selects the new object when
	/// its slot is alive. Passing null just clears.
	/// </summary>
	public virtual void ActivateMember(GameObject go) {
		
		spawnMenu.SetActive(false);
		spawnMenuButtons.SetActive(false);
		
		if (go) {
			soldierScript = (Soldier)go.GetComponent(typeof(Soldier));
			sentryGunScript = (SentryGun)go.GetComponent(typeof(SentryGun));
			// The sell button is hidden only for civil soldiers.
			if (soldierScript && soldierScript.IsCivil()) sellButton.SetActive(false); else sellButton.SetActive(true);
		} else {
			soldierScript = null;
			sentryGunScript = null;
		}
		
		// Re-selecting the same object keeps activeMember and the soldier menu as they are.
		if (activeMember && activeMember == go) {
			if (soldierScript && soldierScript.spot) {
				activeSpot = ((Soldier)go.GetComponent(typeof(Soldier))).spot;
				spotSelect.transform.position = activeSpot.transform.position;
			} else if (sentryGunScript && sentryGunScript.spot) {
				activeSpot = sentryGunScript.spot;
				spotSelect.transform.position = activeSpot.transform.position;
			}

		} else {
			// The previous member is told to deselect before the shared state is reset, and any
			// targeting mode is turned off.
			if (activeMember) activeMember.SendMessage("Select", false);
			soldierMenu.SetActive(false);
			GrenadeOff();
			activeMember = null;
			activeSpot = null;
			// The marker is parked at y 5000 instead of being deactivated.
			spotSelect.transform.position = new Vector3(0, 5000, 0);
			UpdateInfo();
			
			// An object whose slot is not alive ends up with nothing selected.
			if (go) {
				int i = GetMemberIndex(go);
				if (i >= 0 && aliveMember[i]) {
				
					if (soldierScript && !soldierScript.IsDecoy()) PlayReady(); else if (sentryGunScript) PlayReadySG();
					activeMember = go;
					soldierMenu.SetActive(true);
					activeMember.SendMessage("Select", true);
					if (soldierScript && soldierScript.spot) {
						activeSpot = soldierScript.spot;
						spotSelect.transform.position = activeSpot.transform.position;
					} else if (sentryGunScript && sentryGunScript.spot) {
						activeSpot = sentryGunScript.spot;
						spotSelect.transform.position = activeSpot.transform.position;
					}
					UpdateInfo();
				}
				
			}
			
		}
	}
	
	/// <summary>
	/// Compares references slot by slot; a null argument matches the first empty slot.
	/// </summary>
	public virtual int GetMemberIndex(GameObject go) {
		for (int i = 0; i < member.Length; i++) if (member[i] == go) return i;
		return -1;
	}
	
	/// <summary>
	/// Calling with the mode already on turns it off, so the same button toggles.
	/// </summary>
	public virtual void GrenadeOn(int g) {
		if (g == grenade) {
			GrenadeOff();
			return;
		}
		grenadeTutorialText.SetActive(false);
		spawnMenuButtons.SetActive(false);
		grenade = g;
		Print();
		// Modes below 10 need a selected member; the range ring is centred on it with a diameter
		// of 2 × gRangeMax, i.e. 40.
		if (g < 10) {
			grenadeRangeMax.SetActive(true);
			grenadeRangeMax.transform.position = activeMember.transform.position + new Vector3(0, 0.1f, 0);
			grenadeRangeMax.transform.localScale = new Vector3(gRangeMax * 2, gRangeMax * 2, gRangeMax * 2);
		}
		// Throwables and the airstrike make members show their grenade range; spot-move mode (100)
		// does not.
		if (g <= 10) for (int i = 0; i < member.Length; i++) if (aliveMember[i]) member[i].SendMessage("GrenadeRange", true);
	}
	
	/// <summary>
	/// Clears any targeting mode and hides all range displays; Print then drops the targeting hint.
	/// </summary>
	public virtual void GrenadeOff() {
		grenade = 0;
		Print();
		grenadeRangeMax.SetActive(false);
		for (int i = 0; i < member.Length; i++) if (aliveMember[i]) member[i].SendMessage("GrenadeRange", false);
	}
	
	public virtual void SetWave(string a) {
		wave = a;
		Print();
	}
	
	/// <summary>
	/// Rebuilds the top line from cash, wave text and the current per-kill reward, then picks one
	/// hint for the info text and sizes its backdrop.
	/// </summary>
	public virtual void Print() {
		UI_Text.text = 
			Format.Cash(cash) + "    " + wave +
			"  ($" + GetCashZombie() + 
			" HP: " + MissionManager.GetZombieHP() + ")";
			
		// TextChanged is sent only when the text object is active in the hierarchy.
		if (UI_Text.gameObject.activeInHierarchy) UI_Text.gameObject.SendMessage("TextChanged");

		
		// While the recruit list is open the info text is hidden.
		if (spawnMenuButtons.activeSelf == true) {
			UI_InfoText.gameObject.SetActive(false);
		} else {		
			UI_InfoText.gameObject.SetActive(true);
		
			if (UI_InfoText.gameObject.activeInHierarchy) {
				if (tutorialStep > 0) UI_InfoText.gameObject.SendMessage("PulseOn");
				else UI_InfoText.gameObject.SendMessage("PulseOff");
			}
			
			
			int level = 0;
			if (soldierScript != null) {
				level = soldierScript.GetLevel();
			}
			// Hint priority: tutorial step, then targeting mode, then no spot, empty team, a
			// selected spot that is not the soldier's own, a sentry rotation hint, a waiting
			// crate; with none of these the text is hidden. Grenade modes 1, 2 and 3 ask
			// Grenade.GetDamage for ids 1, 3 and 2, and the airstrike line shows 15 bombs,
			// matching DoAirstrike.
			if (tutorialStep > 0) {
				UI_InfoText.text = Trl.Get("tTutorialStep" + tutorialStep);
				if (tutorialStep == 9 && Platform.keyboardAvailable) {
					string tt = Trl.Get("tTutorialStep9_Kbd");
					tt = string.Format(tt, KeyboardShortcuts.GetKeyName(KbdShortcut.SpawnMenu), KeyboardShortcuts.GetKeyName(KbdShortcut.KeyboardHelp));
					UI_InfoText.text += "\n" + tt;
				}
				
			} else if (grenade == 1) UI_InfoText.text = Trl.Get("tThrowGrenade") + "\n" + Trl.Get("tDamage") + ": " + Grenade.GetDamage(1, level) + "   " + Trl.Get("tCashx2");
			else if (grenade == 2) UI_InfoText.text = Trl.Get("tThrowMolotov") + "\n" + Trl.Get("tDamage") + ": " + Grenade.GetDamage(3, level) + "/s";
			else if (grenade == 3) UI_InfoText.text = Trl.Get("tThrowDynamite") + "\n" + Trl.Get("tDamage") + ": " + Grenade.GetDamage(2, level) + "   " + Trl.Get("tCashx2");
			else if (grenade == 4) UI_InfoText.text = Trl.Get("tThrowAcidGrenade");
			else if (grenade == 5) UI_InfoText.text = Trl.Get("tThrowFreezeGrenade");
			else if (grenade == 10) UI_InfoText.text = Trl.Get("tLaunchAirstrike") + "\n" + Trl.Get("tDamage") + ": 15 x " + Grenade.GetDamage(5, 0);
			else if (grenade == 100) {
				// Move mode keeps showing the last placement error under its hint.
				UI_InfoText.text = Trl.Get("tMoveSpot");
				if (moveSpotResultText != string.Empty) UI_InfoText.text += "\n" + moveSpotResultText;
			}
			else if (activeSpot == null) UI_InfoText.text = Trl.Get("tSelectSlot");
			else if (TeamCount() < 1) UI_InfoText.text = Trl.Get("tTutRecruit");
			else if (activeSpot != null && soldierScript && !soldierScript.IsDecoy() && soldierScript.spot != activeSpot) UI_InfoText.text = Trl.Get("tTapToRun");
			else if (sentryGunScript && sentryGunScript.ShowRotateText()) UI_InfoText.text = Trl.Get("tHint8");
			else if (RewardManager.alive) UI_InfoText.text = Trl.Get("tCrateReady");
			else {
				// Returning here skips the backdrop resize for hidden text.
				UI_InfoText.gameObject.SetActive(false);
				return;
			}
			
			// Text bounds are scaled by 0.4 over the text's x scale, then the backdrop gets 2.7
			// times the width and 3 times the height. With a scale of 0.2 and a width of 1.5, k is
			// 2 and the backdrop x scale becomes 8.1.
			Vector3 size;
			size = UI_InfoText.renderer.bounds.size;
			float k = 0.4f / UI_InfoText.transform.localScale.x;
			size *= k;
			
			float x = size.x * 2.7f;
			Vector3 scale = UI_InfoText_darken.transform.localScale;
			scale.x = x;
			UI_InfoText_darken.transform.localScale = scale;
			
			float y = size.y * 3;
			scale = UI_InfoText_darken.transform.localScale;
			scale.y = y;
			UI_InfoText_darken.transform.localScale = scale;
		}
	}
	
	/// <summary>
	/// Adds a signed amount with no lower limit; spending passes a negative value and relies on
	/// callers having checked Cash().
	/// </summary>
	public virtual void AddCash(int i) {
		cash += i;
		Print();
	}
	
	/// <summary>
	/// Per-kill reward before the carry in AddCashZombie. Bands: above 25000 gives 1, above 17000
	/// gives 2, above 8000 gives 3, below 2000 gives 15, else 2 × (9 − cash/1000) with integer
	/// division.
	/// </summary>
	public virtual float GetCashZombie() {
		//calculate zombie's cash
		int x;
		// Worked values: cash 5000 gives 2 × (9 − 5) = 8; 2000 gives 14; 8000 gives 2; 8001 gives
		// 3. A negative balance falls in the below-2000 band.
		if (cash > 25000) x = 1;
		else if (cash > 17000) x = 2;
		else if (cash > 8000) x = 3;
		else if (cash < 2000) x = 15;
		else x = 2 * (9 - cash / 1000);
		
		// The base is scaled by the unlock multiplier and the mission's multiplier; difficulty 3
		// adds a flat 1 after that.
		float a = x * zombieCashMul * MissionManager.GetZombieCashMul();
		if (MissionManager.difficulty == 3) a += 1;
		return a;
	}
	
	/// <summary>
	/// Adds the reward in whole units and carries the fraction in rest. With 2.2 per kill: first
	/// kill adds 2 and keeps 0.2, second sees 2.4, adds 2 and keeps 0.4.
	/// </summary>
	public virtual void AddCashZombie() {
		float a = GetCashZombie();
		
		if (a <= 0) return;
		
		// For a positive a, a*100 % 100 / 100 is its fractional part, so a becomes a whole number.
		a += rest;
		rest = (a * 100 % 100) / 100;
		a -= rest;
		
		cash = (int)(cash + a);
		Print();
	}
	
	/// <summary>
	/// Boss reward from cash bands (200 to 1000), with no carried fraction.
	/// </summary>
	public virtual void AddCashZombieBoss() {
		//calculate zombie's cash
		int x;
		if (cash > 25000) x = 200;
		else if (cash > 17000) x = 400;
		else if (cash > 8000) x = 500;
		else if (cash < 2000) x = 800;
		else x = 1000;
		// On difficulty 4 the band value is divided by 20 in integer math, e.g. 1000 gives 50 and
		// 200 gives 10.
		if (MissionManager.difficulty == 4) x = x / 20;
		
		float a = x * zombieCashMul * MissionManager.GetZombieCashMul();
		if (a <= 0) return;
		
		cash = (int)(cash + a);
		Print();
	}
	
	/// <summary>
	/// Adds cash and sends Restart to every living soldier; sentry guns are skipped.
	/// </summary>
	public virtual void Restart(int c) {
		AddCash(c);
		for (int i = 0; i < member.Length; i++) if (aliveMember[i] && (Soldier)member[i].GetComponent(typeof(Soldier))) ((Soldier)member[i].GetComponent(typeof(Soldier))).Restart();
		Print();
	}
		
	/// <summary>
	/// Runs after the confirm step; there is no cash check because selling only adds money.
	/// </summary>
	public virtual void SellSoldier() {
		if (!activeMember) return;
		HideUpgradeSpotButtons();
		int i = GetMemberIndex(activeMember);
		if (i < 0) return;
			
		
		// sellPrice is set in StartConfirmWindow, with the sell dialog or, with dialogs off, just
		// before the sale. The sale uses that stored value, not a fresh one.
		AddCash(sellPrice);
		
		// The slot is marked dead before Sell is sent and before ActivateMember(null), so no later
		// lookup treats it as living.
		memberCount--;
		aliveMember[i] = false;
		GameObject go = activeMember;
		go.SendMessage("Sell");
		ActivateMember(null);
		// The slot keeps its reference here; FindEmptyIndex sees it as free once Unity reports the
		// destroyed object as null.
		Destroy(go);
		
	}
	
	/// <summary>
	/// Returns the first living member in slot order within range of pos, soldier or sentry gun,
	/// not the nearest one.
	/// </summary>
	public virtual GameObject GetSoldierAround(Vector3 pos, float range) {
		int i;
		range *= range;
		for (i = 0; i < member.Length; i++) {
			if (aliveMember[i]) {
				if (Vector3.SqrMagnitude((member[i].transform.position) - pos) < range) return member[i];
			}
		}
		return null;
	}
	
	/// <summary>
	/// Returns the living soldier or sentry gun bound to spot, or null when the spot is empty.
	/// </summary>
	public virtual GameObject GetSoldierOnSpot(GameObject spot) {
		int i;
		for (i = 0; i < member.Length; i++) {
			if (aliveMember[i]) {
				if ((Soldier)member[i].GetComponent(typeof(Soldier)) && ((Soldier)member[i].GetComponent(typeof(Soldier))).spot == spot) return member[i];
				if ((SentryGun)member[i].GetComponent(typeof(SentryGun)) && ((SentryGun)member[i].GetComponent(typeof(SentryGun))).spot == spot) return member[i];
			}
		}
		return null;
	}

	/// <summary>
	/// Only switches buttons on, so callers hide them first. Each tier appears only when the spot
	/// is exactly one level below it and that tier is unlocked.
	/// </summary>
	public virtual void ShowUpgradeSpotButtons() {
		if (!activeSpot) {
			HideUpgradeSpotButtons();
			return;
		}
		if (((Spot)activeSpot.GetComponent(typeof(Spot))).protect == 0 && spotUpgradeProtect) upgradeSpotProtectButton.SetActive(true);
		if (((Spot)activeSpot.GetComponent(typeof(Spot))).upgrade == 0) upgradeSpotButton.SetActive(true);
		if (((Spot)activeSpot.GetComponent(typeof(Spot))).upgrade == 1 && spotUpgradeLevel > 1) upgradeSpot2Button.SetActive(true);
		if (((Spot)activeSpot.GetComponent(typeof(Spot))).upgrade == 2 && spotUpgradeLevel > 2) upgradeSpot3Button.SetActive(true);
	}
	
	public virtual void HideUpgradeSpotButtons() {
		upgradeSpotProtectButton.SetActive(false);
		upgradeSpotButton.SetActive(false);
		upgradeSpot2Button.SetActive(false);
		upgradeSpot3Button.SetActive(false);	
	}

	/// <summary>
	/// Handles a click on a spot. A second click on an already selected empty spot sends the
	/// selected non-decoy soldier there; otherwise the spot becomes selected and either its
	/// occupant is selected or, for an empty spot, the recruit menu is offered.
	/// </summary>
	public virtual void ProcessSpot(GameObject spot) {
		if (MUI_data.Get(4)) MUI_Sound.Play(0);
		confirmWindow.SetActive(false);
		HideUpgradeSpotButtons();
		GameObject ss = GetSoldierOnSpot(spot);
		// This is the two-click move: the first click on the empty spot only selects it, the
		// second click matches activeSpot and moves the soldier.
		if (!ss && activeMember && spot == activeSpot && soldierScript && !soldierScript.IsDecoy()) {
			moveSpotButton.SetActive(false);
			activeMember.SendMessage("SetSpot", spot);
			CommandMove(spot.transform.position);
			spawnMenu.SetActive(false);
			spawnMenuButtons.SetActive(false);
			activeSpot = spot;
			spotSelect.transform.position = spot.transform.position;
			ShowUpgradeSpotButtons();
			Print();
			return;
		}

		
		activeSpot = spot;
		spotSelect.transform.position = spot.transform.position;
		
		ShowUpgradeSpotButtons();
		
		// Occupied spot: the ammo box is offered for a non-decoy soldier only when no crate is
		// waiting.
		if (ss) {
			if ((Soldier)ss.GetComponent(typeof(Soldier)) == null) ammoBoxButton.SetActive(false);
			else if (((Soldier)ss.GetComponent(typeof(Soldier))).IsDecoy()) ammoBoxButton.SetActive(false);
			else if (!RewardManager.alive) ammoBoxButton.SetActive(true);
			moveSpotButton.SetActive(false);

			spawnMenuButtons.SetActive(false);
			spawnMenu.SetActive(false);
			ActivateMember(ss);
			
		} else {
			if (!RewardManager.alive) ammoBoxButton.SetActive(true);
			if (moveSpotAvailable) moveSpotButton.SetActive(true);
			// A selected sentry gun is deselected here by clearing activeMember directly, while a
			// selected soldier stays selected so a second click can move it.
			if (activeMember && (SentryGun)activeMember.GetComponent(typeof(SentryGun))) {
				((SentryGun)activeMember.GetComponent(typeof(SentryGun))).Select(false);
				activeMember = null;
			}
			// With room left the spawn menu is shown, and with an empty team the recruit list
			// opens at once.
			int t = TeamCount();	
			if (maxTeamSize > t) {
				spawnMenu.SetActive(true);
				if (t < 1) ShowSpawnMenu();
			} else {
				spawnMenu.SetActive(false);
				spawnMenuButtons.SetActive(false);
			}
		}
		Print();
	}
	
	/// <summary>
	/// Opens the recruit list and writes the team size as count / limit, e.g. "[ 2 / 3 ]".
	/// </summary>
	public virtual void ShowSpawnMenu() {
		spawnMenuButtons.SetActive(true);
		UI_TeamSizeText.text = Trl.Get("tTutRecruit") + "  [ " + Count() + " / " + maxTeamSize + " ]";
	}
	
	/// <summary>
	/// Compares Cash() with the selected member's upgrade price; with nothing selected the price is
	/// 0 and the answer is true.
	/// </summary>
	public virtual bool HaveCashForUpgrade() {
		int a = 0;
		if (soldierScript) a = soldierScript.GetUpgradePrice(); else if (sentryGunScript) a = sentryGunScript.GetUpgradePrice();
		if (Cash() < a) return false;
		return true;
	}

	/// <summary>
	/// Re-checks the price at purchase time, since cash may have changed while the confirm window
	/// was open.
	/// </summary>
	public virtual void Upgrade() {
		int p;
		if (soldierScript) {
			p = soldierScript.GetUpgradePrice();
			if (Cash() >= p) {
				AddCash(-p);
				soldierScript.Upgrade();
				PlayUpgrade();
			}
		} else if (sentryGunScript) {
			p = sentryGunScript.GetUpgradePrice();
			if (Cash() >= p) {
				AddCash(-p);
				sentryGunScript.Upgrade();
				PlayUpgrade();
			}
		}
	}
	
	/// <summary>
	/// Adds the mission's final cash to the stored total and keeps it as the mission's best when it
	/// beats the stored value, then saves.
	/// </summary>
	public virtual void Victory() {
		SaveWrapper.SetInt("Cash", SaveWrapper.GetInt("Cash") + cash);
		int j = MissionManager.mIndexD;
		
		if (!SaveWrapper.HasKey("Mission" + j)) SaveWrapper.SetInt("Mission" + j, cash);
		else if (cash > SaveWrapper.GetInt("Mission" + j)) SaveWrapper.SetInt("Mission" + j, cash);
		
		SaveWrapper.Save();
	}
	
	/// <summary>
	/// The soldier text is shown only while a member is selected; the side panel follows bShowInfo.
	/// </summary>
	public virtual void UpdateInfo() {
		bool visible = false;
		if (activeMember) visible = true;
		soldierText.gameObject.SetActive(visible);
		if (bShowInfo) sideMenu.SetActive(true); else sideMenu.SetActive(false);
	}
	
	
	public virtual void SwitchInfo() {
		bShowInfo = !bShowInfo;
		UpdateInfo();
	}

	public virtual void ResetTimeScale() {
		timeScaleI = 2;
		UpdateTimeScale();
	}

	/// <summary>
	/// Clamps the step to 0..maxTimeScaleI and maps it to a speed: 0, 0.5, 1, 2, 3, 4 or 5 for
	/// steps 0 to 6.
	/// </summary>
	public virtual void UpdateTimeScale() {
		Debug.Log("UpdateTimeScale() ");
		timeScaleI = Mathf.Clamp(timeScaleI, 0, maxTimeScaleI);
		int i = 0;
		switch (timeScaleI) {
			case 0: timeScale = 0; i = 0; break;
			case 1: timeScale = 0.5f; i = 1; break;
			case 3: timeScale = 2.0f; i = 3; break;
			case 4: timeScale = 3.0f; i = 4; break;
			case 5: timeScale = 4.0f; i = 5; break;
			case 6: timeScale = 5.0f; i = 6; break;
			case 2: timeScale = 1; i = 2; break;
			default: timeScaleI = 2; timeScale = 1; i = 2; break;
		}
		Time.timeScale = timeScale;
		if (timeFrame) {
			// The frame marker index is capped at the last item, so step 5 with four items uses
			// item 3.
			if (i >= timeItems.Length) i = timeItems.Length - 1;
			timeFrame.transform.position = timeItems[i].transform.position;
		}
	}
	
	public virtual void ChangeTimeScale(int i) {
		timeScaleI += i;
		UpdateTimeScale();
		Print();
	}

	/// <summary>
	/// Step 4 stands for the fastest unlocked step, e.g. 6 once that key exists.
	/// </summary>
	public virtual void SetTime(int i) {
		if (i == 4) i = maxTimeScaleI;
		timeScaleI = i;
		UpdateTimeScale();
	}
	
	public virtual void TimePause() {
		timeScaleI = 0;
		UpdateTimeScale();
		Print();
	}

	public virtual void TimePlay() {
		timeScaleI = 2;
		UpdateTimeScale();
		Print();
	}

	/// <summary>
	/// Pauses without changing timeScale, so RestoreTime returns to the chosen speed.
	/// </summary>
	public virtual void StopTime() {
		Time.timeScale = 0;
		Print();
	}
	
	public virtual void RestoreTime() {
		Time.timeScale = timeScale;
		Print();
	}
	
	/// <summary>
	/// Time is restored only when the recruit list is closed, since an open list keeps its own
	/// pause.
	/// </summary>
	public virtual void CloseConfirmWindow() {
		if (!spawnMenuButtons.activeSelf) {
			RestoreTime();
		}
		confirmWindow.SetActive(false);
	}
	
	/// <summary>
	/// Spending checks use cash plus overdraft, so with an overdraft upgrade the balance may go
	/// negative by up to overdraft. Shown cash is still the raw value.
	/// </summary>
	public virtual int Cash() {
		return cash + overdraft;
	}

	/// <summary>
	/// Each vehicle can be used only when its unlock key exists.
	/// </summary>
	public virtual bool CanOperateBulldozer() {
		if (SaveWrapper.HasKey("Upgrade111")) return true;
		return false;
	}
	
	public virtual bool CanOperateAPC() {
		if (SaveWrapper.HasKey("Upgrade140")) return true;
		return false;
	}
	
	public virtual int APCPrice() {
		if (SaveWrapper.HasKey("Upgrade142")) return 1500;
		if (SaveWrapper.HasKey("Upgrade141")) return 1800;
		if (SaveWrapper.HasKey("Upgrade140")) return 2000;
		return 2000;
	}
	
	public virtual int BulldozerPrice() {
		if (SaveWrapper.HasKey("Upgrade113")) return 1000;
		if (SaveWrapper.HasKey("Upgrade112")) return 1500;
		if (SaveWrapper.HasKey("Upgrade111")) return 2000;
		// Prices are tested from the cheapest unlock down; with no key the bulldozer price is
		// 100000.
		return 100000;
	}

	
	/// <summary>
	/// Acts on the vehicle stored by CastRay; the price is charged after activation.
	/// </summary>
	public virtual void ActivateBulldozer() {
		if (!bulldozer) return;
		bulldozer.ActivateBulldozer();
		AddCash(-BulldozerPrice());
	}

	public virtual void ActivateAPC() {
		if (!apc) return;
		apc.ActivateAPC();
		AddCash(-APCPrice());
	}
	
	/// <summary>
	/// First half of every confirmed action: refuses some actions in the tutorial, checks cash for
	/// buys, stores the action, then either runs it at once or fills and opens the confirm window
	/// and stops time.
	/// </summary>
	public virtual void StartConfirmWindow(string act) {
		// During the tutorial upgrades, ammo boxes and selling are refused without a sound.
		if (tutorialStep > 0) if (act == "tUpgradeAcc" || act == "tUpgradeSpot" || act == "tUpgradeSpot2" || act == "tUpgradeSpotProtect" || act == "tAmmoBoxQuestion" || act == "tSellSoldier") return;
		int i = -1;
		// Recruit actions are named "s" plus the 1-based setup index, so "s3" maps to
		// setupSoldier[2].
		for (int j = 0; j < setupSoldier.Length; j++) {
		 	string aa = "s" + (j + 1);
			if (act == aa) {
				if (Cash() < setupSoldier[j].price) {
					SFXPlay(sfxNoCash);
					return;
				}
		 		i = j;
		 		break;
		 	}
		}
		// Each purchase checks Cash() here and plays the no-cash sound instead of opening the
		// window when short.
		switch (act) {
			case "tAbortMission": spawnMenuButtons.SetActive(false); break;
			case "tBulldozerQuestion": {
					if (Cash() < BulldozerPrice()) {
						SFXPlay(sfxNoCash);
						return;
					}
					break;
				}
			case "tAPCQuestion": {
					if (Cash() < APCPrice()) {
						SFXPlay(sfxNoCash);
						return;
					}
					break;
				}
			case "tUpgradeAcc": {
					if (!HaveCashForUpgrade()) {
						SFXPlay(sfxNoCash);
						return;
					}
					break;
				}
			case "tBuyDrone": {
					if (Cash() < dronePrice) {
						SFXPlay(sfxNoCash);
						return;
					}
					break;
				}
			case "tAmmoBoxQuestion": {
					// No second ammo box while one is waiting.
					if (RewardManager.alive) return;
					if (Cash() < ammoBoxPrice) {
						SFXPlay(sfxNoCash);
						return;
					}
					break;
				}
			case "tUpgradeSpotProtect": {
					if (Cash() < spotUpgradeProtectPrice) {
						SFXPlay(sfxNoCash);
						return;
					}
					break;
				}
			case "tUpgradeSpot": {
					if (Cash() < spotUpgradePrice) {
						SFXPlay(sfxNoCash);
						return;
					}
					break;
				}
			case "tUpgradeSpot2": {
					if (Cash() < spotUpgrade2Price) {
						SFXPlay(sfxNoCash);
						return;
					}
					break;
				}
			case "tUpgradeSpot3": {
					if (Cash() < spotUpgrade3Price) {
						SFXPlay(sfxNoCash);
						return;
					}
					break;
				}
		}
		
			
		// Stored before the dialog skip below, because ProcessConfirmAction reads it.
		confirmAction = act;
		
		// With MUI_data.Get(6) false the dialog is skipped except for aborting the mission; the
		// sell price is computed here because the sell text branch below is not reached.
		if (!MUI_data.Get(6) && (act != "tAbortMission")) {
			if (act == "tSellSoldier") sellPrice = (soldierScript && !soldierScript.IsDecoy()) ? soldierScript.GetSellPrice() : (sentryGunScript ? sentryGunScript.GetSellPrice() : 0);
			ButtonYes();
			return;
		}
		
		// The window opens before its text is built; its own TextMesh carries the text.
		confirmWindow.SetActive(true);
		
		if (i >= 0) {
			if (setupSoldier[i].decoy) {
				string tmp_s = Trl.Get("tBuyDecoy");
				tmp_s += "\n" + Trl.Get("tHP") + " " + setupSoldier[i].GetHP();
				tmp_s += "\n\n" + Trl.Get("tCost") + ": " + Format.Cash(setupSoldier[i].price);				
				((TextMesh)confirmWindow.GetComponent(typeof(TextMesh))).text = tmp_s;
				
			} else if (setupSoldier[i].commander != CommanderType.none) {
				// The text key is built from the setup index minus 23, e.g. index 24 reads
				// tuCommander1Short.
				string tmp_s = Trl.Get("tuCommander" + (i - 23) + "Short");
				tmp_s += "\n\n" + Trl.Get("tCost") + ": " + Format.Cash(setupSoldier[i].price);				
				((TextMesh)confirmWindow.GetComponent(typeof(TextMesh))).text = tmp_s;
				
			} else if (setupSoldier[i].hero) {
				// Hero keys use the setup index minus 27, e.g. index 28 reads tuHero1Short.
				string tmp_s = Trl.Get("tuHero" + (i - 27) + "Short");
				tmp_s += "\n\n" + Trl.Get("tCost") + ": " + Format.Cash(setupSoldier[i].price);				
				((TextMesh)confirmWindow.GetComponent(typeof(TextMesh))).text = tmp_s;
				
			} else if (!setupSoldier[i].sentryGun) {			
				Gun g = (Gun)setupSoldier[i].gun.GetComponent(typeof(Gun));
				string tmp_s = Trl.Get("tBuySoldier");
				tmp_s += " " + Trl.Get(setupSoldier[i].myName);
				tmp_s += "\n\n" + Trl.Get("tHP") + " " + setupSoldier[i].GetHP();
				
				int range;
				// Chainsaws show Gun.RangeChainsaw, melee guns their own range, others their range
				// plus Gun.RangeAdd.
				if (g.chainsaw) range = (int)Gun.RangeChainsaw(); else if (g.melee) range = (int)g.range; else range = (int)(g.range + Gun.RangeAdd());
				
				tmp_s += "     " + Trl.Get("tRange") + " " + range + "m";
				// With accuracy below 1 a range is shown: damage 20, accuracy 0.5 and a multiplier
				// of 1 show "10 - 20".
				int da1 = (int)Mathf.Abs(g.damage * Gun.DamMul());
				if (g.accuracy < 1) {
					int da2 = (int)Mathf.Abs(g.damage * g.accuracy * Gun.DamMul());
					tmp_s += "\n" + Trl.Get("tDamage") + " " + da2 + " - " + da1;
				} else {
					if (g.napalm) tmp_s += "\n" + Trl.Get("tDamage") + " " + da1 + "/s"; else tmp_s += "\n" + Trl.Get("tDamage") + " " + da1;
				}
				// Shots per minute from the delay between shots: a delay of 0.5 s shows 120/min.
				int rat = (int)(60 / g.delay);
				tmp_s += "     " + Trl.Get("tRatio") + " " + rat + "/min";
				// One blank line separates the stats from any trait lines.
				if (setupSoldier[i].birdHunter || setupSoldier[i].immuneToThrowers || g.damage < 0) tmp_s += "\n";
				if (setupSoldier[i].birdHunter) tmp_s += "\n" + Trl.Get("tHuntBirds");
				if (setupSoldier[i].immuneToThrowers) tmp_s += "\n" + Trl.Get("tImmuneToThrowers");
				if (g.damage < 0) tmp_s += "\n" + Trl.Get("t2xCash");
				tmp_s += "\n\n" + Trl.Get("tCost") + ": " + Format.Cash(setupSoldier[i].price);
				((TextMesh)confirmWindow.GetComponent(typeof(TextMesh))).text = tmp_s;

			} else {				
				SentryGun sg = (SentryGun)setupSoldier[i].sentryGunPrefab.GetComponent(typeof(SentryGun));
				Gun g = (Gun)sg.gun.GetComponent(typeof(Gun));
				
				string tmp_s = Trl.Get("tBuyTurret");
				tmp_s += " " + Trl.Get(sg.myName);
				int range = (int)(g.range + Gun.RangeAdd());
				tmp_s += "\n" + Trl.Get("tRange") + " " + range + "m";
				int da1 = (int)Mathf.Abs(g.damage * Gun.DamMul());
				if (!sg.flamethrower && !sg.tesla) {
					// The shown damage is raised for guns other than flamethrower and tesla when
					// these keys exist, doubling or multiplying by 1.5.
					if (SaveWrapper.HasKey("Upgrade39")) da1 *= 2; else if (SaveWrapper.HasKey("Upgrade86")) da1 = (int)(da1 * 1.5f);
				}
				tmp_s += "\n" + Trl.Get("tDamage") + " " + da1;
				if (sg.flamethrower) tmp_s += "/s";
				int rat = (int)(60 / g.delay);
				tmp_s += "\n" + Trl.Get("tRatio") + " " + rat + "/min";
				
				// Setup index 15 gets a different targeting note from the other sentry guns.
				if (i == 15) tmp_s += "\n" + Trl.Get("tDontShootToDogs"); else tmp_s += "\n" + Trl.Get("tDontShootToCrawlersAndDogs");
				
				
				tmp_s += "\n\n" + Trl.Get("tCost") + ": " + Format.Cash(GetSentryGunPrice(i));
				
				((TextMesh)confirmWindow.GetComponent(typeof(TextMesh))).text = tmp_s;
			}
			
		} else if (act == "tBuyDrone") {
			string tmp_s = Trl.Get("tBuyDrone");
			tmp_s += "\n\n" + Trl.Get("tCost") + ": " + Format.Cash(dronePrice);
			((TextMesh)confirmWindow.GetComponent(typeof(TextMesh))).text = tmp_s;
			
		} else if (act == "tUpgradeAcc") {
			// Shows current and next-level stats as percentages from Soldier's multipliers.
			if (soldierScript) {
				int j = soldierScript.level;
				int i1 = (int)(100 * Soldier.GetHPMul(j));
				int i2 = (int)(100 * Soldier.GetHPMul(j + 1));
				int id1 = (int)(100 * Soldier.GetDamageMul(j));
				int id2 = (int)(100 * Soldier.GetDamageMul(j + 1));
				// Rate is shown as 2 minus the ratio multiplier, so a multiplier of 0.9 reads
				// 110%.
				int ir1 = (int)(100 * (2.0f - Soldier.GetRatioMul(j)));
				int ir2 = (int)(100 * (2.0f - Soldier.GetRatioMul(j + 1)));
				
				string tmp_s = Trl.Get(act);
				tmp_s += "\n" + Trl.Get("tHP") + " " + i1 + "%  ->  " + i2 + "%";
				tmp_s += "\n" + Trl.Get("tDamage") + " " + id1 + "%  ->  " + id2 + "%";
				tmp_s += "\n" + Trl.Get("tRatio") + " " + ir1 + "%  ->  " + ir2 + "%";
				
				// When the soldier's price multiplier is below 100, the full price, the discount
				// and the final price are all shown.
				if (soldierScript.GetUpgradePriceMul() < 100) {
					int j2 = 100 - soldierScript.GetUpgradePriceMul();
					tmp_s += "\n" + Trl.Get("tCost") + ": " + Format.Cash(soldierScript.GetUpgradeFullPrice()) + " - " + j2 + "% = " + Format.Cash(soldierScript.GetUpgradePrice());
				} else tmp_s += "\n" + Trl.Get("tCost") + ": " + Format.Cash(soldierScript.GetUpgradePrice());
				
				((TextMesh)confirmWindow.GetComponent(typeof(TextMesh))).text = tmp_s;
				
			} else if (sentryGunScript) {
				string tmp_s = Trl.Get("tSentryGunAutoAimQuestion");
				tmp_s += "\n" + Trl.Get("tCost") + ": " + Format.Cash(sentryGunScript.GetUpgradePrice());
				((TextMesh)confirmWindow.GetComponent(typeof(TextMesh))).text = tmp_s;
			}
			
		} else if (act == "tUpgradeSpot2" || act == "tUpgradeSpot3") {
			((TextMesh)confirmWindow.GetComponent(typeof(TextMesh))).text = Trl.Get("tUpgradeSpot");
		
		} else if (act == "tBulldozerQuestion") ((TextMesh)confirmWindow.GetComponent(typeof(TextMesh))).text = Trl.Get(act) + "\n" + Trl.Get("tCost") + ": " + Format.Cash(BulldozerPrice());
		else if (act == "tAPCQuestion") ((TextMesh)confirmWindow.GetComponent(typeof(TextMesh))).text = Trl.Get(act) + "\n" + Trl.Get("tCost") + ": " + Format.Cash(APCPrice());
		else if (act == "tSellSoldier") {
			// With nothing selected the window is closed again and time is not stopped.
			if (!activeMember) {
				confirmWindow.SetActive(false);
				return;
			}
			if (soldierScript && soldierScript.IsDecoy()) {
				sellPrice = 0;
				((TextMesh)confirmWindow.GetComponent(typeof(TextMesh))).text = Trl.Get("tSellDecoy");
			} else if (soldierScript) {
				sellPrice = soldierScript.GetSellPrice();
				((TextMesh)confirmWindow.GetComponent(typeof(TextMesh))).text = Trl.Get(act) + "  " + Format.Cash(sellPrice);
				
			} else if ((SentryGun)activeMember.GetComponent(typeof(SentryGun))) {
				sellPrice = ((SentryGun)activeMember.GetComponent(typeof(SentryGun))).GetSellPrice();
				((TextMesh)confirmWindow.GetComponent(typeof(TextMesh))).text = Trl.Get("tSellSentryGun") + "  " + Format.Cash(sellPrice);
			} else {
				sellPrice = 0;
				((TextMesh)confirmWindow.GetComponent(typeof(TextMesh))).text = Trl.Get(act);
			}
			
		}
		else ((TextMesh)confirmWindow.GetComponent(typeof(TextMesh))).text = Trl.Get(act);
		
		// Time stays stopped until ButtonYes or ButtonNo closes the window.
		StopTime();
	}
	
	
	
	/// <summary>
	/// Charges for the box and hides its button, then after two frames shows it again only if no
	/// crate is waiting.
	/// </summary>
	public virtual IEnumerator SpawnAmmoBox() {
		AddCash(-ammoBoxPrice);
		ammoBoxButton.SetActive(false);
		yield return null;
		yield return null;
		if (!RewardManager.alive) ammoBoxButton.SetActive(true);
	}
	
	/// <summary>
	/// Second half of a confirmed action: closes the window, restores time, then runs what
	/// confirmAction names and clears it. Recruit and spot actions use activeSpot, which must still
	/// be set.
	/// </summary>
	public virtual void ProcessConfirmAction() {
		confirmWindow.SetActive(false);
		// Time is restored before spawning so the new member starts at the chosen speed.
		RestoreTime();
		int i;
		for (i = 0; i < setupSoldier.Length; i++) {
		 	string aa = "s" + (i + 1);
			if (confirmAction == aa) {
		 		// The setup entry decides whether the recruit is a sentry gun or a soldier.
		 		if (setupSoldier[i].sentryGun) SpawnSentryGun(i, activeSpot.transform.position, false, 0); else SpawnSoldier(i, activeSpot.transform.position, false, 0);
		 		confirmAction = string.Empty;
		 		return;
		 	}
		}
		switch (confirmAction) {
			case "tBulldozerQuestion": ActivateBulldozer(); break;
			case "tAPCQuestion": ActivateAPC(); break;
			case "tSellSoldier": SellSoldier(); break;
			case "tUpgradeAcc": Upgrade(); break;
			case "tAbortMission": scripts.SendMessage("EndGame"); break;
			// Cash is taken only when RewardManager reports a box was placed.
			case "tAmmoBoxQuestion": if (ammoBox.SpawnBox(activeSpot)) StartCoroutine(SpawnAmmoBox()); break;
			case "tBuyDrone": SpawnDrone(false); break;
			case "tUpgradeSpotProtect": {
				// After each spot change the occupant is sent SetSpot with the same spot again.
				activeSpot.SendMessage("Protect");
				AddCash(-spotUpgradeProtectPrice);
				upgradeSpotProtectButton.SetActive(false);
				GameObject soldier = GetSoldierOnSpot(activeSpot);
				if (soldier) soldier.SendMessage("SetSpot", activeSpot);
				break;
				}
			case "tUpgradeSpot": {
				activeSpot.SendMessage("Upgrade");
				AddCash(-spotUpgradePrice);
				upgradeSpotButton.SetActive(false);
				if (spotUpgradeLevel > 1) upgradeSpot2Button.SetActive(true);
				GameObject soldier = GetSoldierOnSpot(activeSpot);
				if (soldier) soldier.SendMessage("SetSpot", activeSpot);
				break;
				}
			case "tUpgradeSpot2": {
				activeSpot.SendMessage("Upgrade");
				AddCash(-spotUpgrade2Price);
				upgradeSpot2Button.SetActive(false);
				if (spotUpgradeLevel > 2) upgradeSpot3Button.SetActive(true);
				GameObject soldier = GetSoldierOnSpot(activeSpot);
				if (soldier) soldier.SendMessage("SetSpot", activeSpot);
				break;
				}
			case "tUpgradeSpot3": {
				activeSpot.SendMessage("Upgrade");
				AddCash(-spotUpgrade3Price);
				upgradeSpot3Button.SetActive(false);
				GameObject soldier = GetSoldierOnSpot(activeSpot);
				if (soldier) soldier.SendMessage("SetSpot", activeSpot);
				break;
				}
		}
		confirmAction = string.Empty;
		
	}
	
	/// <summary>
	/// Moves the camera straight to the clamped height, then re-clamps its position, since the
	/// margin in ClampCameraInternal depends on zoom.
	/// </summary>
	public virtual void Zoom(float a) {
		zoom = Mathf.Clamp(zoom + a, 8, 20);
		Vector3 camPos = pCamera.position;
		camPos.y = zoom;
		pCamera.position = camPos;
		ClampCamera();
	}
	
	/// <summary>
	/// Heals without a confirm window, only when Cash() covers the price.
	/// </summary>
	public virtual void HealMember() {
		if (!soldierScript) return;
		if (Cash() < soldierScript.GetHealPrice()) return;
		AddCash(-soldierScript.GetHealPrice());
		soldierScript.Heal();
		PlayMedic();
	}

	/// <summary>
	/// Toggles the recruit list, stopping time while it is open and restoring it when closed.
	/// </summary>
	public virtual void OpenCloseSpawnMenuButtons() {
		if (spawnMenuButtons.activeSelf) {
			RestoreTime();
			spawnMenuButtons.SetActive(false);
		} else {
			StopTime();
			ShowSpawnMenu();
			Print();		
		}
	}

	public virtual void ExitGame() {
		StartConfirmWindow("tAbortMission");
	}
	
	public virtual void UpgradeMember() {
		StartConfirmWindow("tUpgradeAcc");	
	}

	/// <summary>
	/// Only checks cash and enters airstrike mode; DoAirstrike charges when the target is accepted.
	/// </summary>
	public virtual void StartAirstrike() {
		if (Cash() < airstrikePrice) return;
		if (tutorialStep > 0) return;
		GrenadeOn(10);
	}

	/// <summary>
	/// Enters spot-move mode and clears the last error; the charge happens in CommandGrenade after
	/// a valid placement.
	/// </summary>
	public virtual void MoveSpot() {
		if (Cash() < moveSpotPrice) return;
		GrenadeOn(100);
		moveSpotResultText = string.Empty;
	}

	public virtual void SellMember() {
		StartConfirmWindow("tSellSoldier");
	}

	public virtual void ButtonYes() {
		ProcessConfirmAction();
	}

	public virtual void ButtonNo() {
		CloseConfirmWindow();
	}
	
	public virtual void BuyDrone() {
		StartConfirmWindow("tBuyDrone");
	}

	public virtual void ProcessButton(GameObject button) {
		if (button.name == "Center") CenterCameraOnSoldier();
	}
	
	public virtual void SaveSettings() {
		MUI_data.Save();
	}
	
	/// <summary>
	/// i is 1-based, matching the "s" + n confirm action names.
	/// </summary>
	public virtual void SpawnMember(int i) {
		StartConfirmWindow("s" + i);
	}
	
	public virtual void BuyAmmo() {
		spawnMenuButtons.SetActive(false);
		StartConfirmWindow("tAmmoBoxQuestion");
	}
	
	public virtual void SlotP() {
		spawnMenuButtons.SetActive(false);
		StartConfirmWindow("tUpgradeSpotProtect");
	}
	
	public virtual void SlotU1() {
		spawnMenuButtons.SetActive(false);
		StartConfirmWindow("tUpgradeSpot");	
	}
	
	public virtual void SlotU2() {
		spawnMenuButtons.SetActive(false);
		StartConfirmWindow("tUpgradeSpot2");	
	}
	
	public virtual void SlotU3() {
		spawnMenuButtons.SetActive(false);
		StartConfirmWindow("tUpgradeSpot3");	
	}

	
	
	/// <summary>
	/// Centres the camera 6 units along +x from the selected member, then clamps it.
	/// </summary>
	public virtual void CenterCameraOnSoldier() {
		if (activeMember) {
			Vector3 pos = transform.position;
			pos.x = activeMember.transform.position.x + 6;
			pos.z = activeMember.transform.position.z;
			transform.position = pos;
			ClampCamera();
		}
	}

	public virtual void CommandMove(Vector3 t) {
		if (activeMember) {
			PlayYes();
			activeMember.SendMessage("SetTarget", t);
		}
	}
	
	/// <summary>
	/// Returns false when t is within 2.5 of any living non-decoy soldier, or, for throws, when the
	/// selected member is farther than 20. A throw 21 units from the thrower fails; an airstrike at
	/// the same place passes unless a soldier is within 2.5.
	/// </summary>
	public virtual bool CheckGrenadeRanges(Vector3 t, bool airstrike) {
		for (int i = 0; i < member.Length; i++) {
			if (aliveMember[i] && (Soldier)member[i].GetComponent(typeof(Soldier)) && !((Soldier)member[i].GetComponent(typeof(Soldier))).IsDecoy()) {
				float d = Vector3.SqrMagnitude(t - member[i].transform.position);
				// Squared distances are compared with squared limits to avoid square roots.
				if (d < gRangeMin * gRangeMin) return false;
				if (!airstrike && member[i] == activeMember && d > gRangeMax * gRangeMax) return false;
			}
		}
		return true;
	}

	/// <summary>
	/// Charges the airstrike price, then drops 15 bombs that start 70 units toward −x and aim at
	/// random points within ±5 of t on x and z.
	/// </summary>
	public virtual IEnumerator DoAirstrike(Vector3 t) {
		AddCash(-airstrikePrice);
		SFXPlay(sfxAirstike);
		int i = 15;
		float spread = 5.0f;
		// The wait between bombs uses scaled time, so the strike pauses while time is stopped.
		while (i-- > 0) {
			GameObject grenade = (GameObject)Instantiate(airstrikeBomb, t + new Vector3(-70, 0, 0), Quaternion.identity);
			grenade.SendMessage("SetTarget", t + new Vector3(Random.Range(-spread, spread), 0, Random.Range(-spread, spread)));
			grenade.SendMessage("SetMonsterScript", (MonsterScript)gameObject.GetComponent(typeof(MonsterScript)));
			yield return new WaitForSeconds(Random.Range(0.2f, 0.6f));
		}
		yield break;
	}

	/// <summary>
	/// Clears the targeting mode first, so every mode ends after one click whatever the outcome.
	/// </summary>
	public virtual void CommandGrenade(Vector3 t) {
		int g = grenade;
		GrenadeOff();

		// A failed spot move turns move mode back on, which keeps the placement error visible in
		// the hint.
		if (g == 100) {
			if (CheckSlotPlacement(t)) {
				// The spot moves to the path end found during the check, raised 0.2 on y.
				AddCash(-moveSpotPrice);
				((Spot)activeSpot.GetComponent(typeof(Spot))).Move(moveSpotPoint + (Vector3)(Vector2.up * 0.2f));
				spotSelect.transform.position = activeSpot.transform.position;
			} else GrenadeOn(100);
		} else if (g == 10) {
			// An airstrike target too close to a soldier is dropped silently.
			if (CheckGrenadeRanges(t, true)) StartCoroutine(DoAirstrike(t));
		} else if (activeMember && CheckGrenadeRanges(t, false)) {
			grenadeTutorialText.SetActive(false);
			PlayGrenade();
			if (g == 1) activeMember.SendMessage("ThrowGrenade", t);
			else if (g == 3) activeMember.SendMessage("ThrowDynamite", t);
			else if (g == 4) activeMember.SendMessage("ThrowAcidGrenade", t);
			else if (g == 5) activeMember.SendMessage("ThrowFreezeGrenade", t);
			else if (g == 2) activeMember.SendMessage("ThrowMolotov", t);
		}
		
	}
	
	/// <summary>
	/// Starts a possible click; ProcessMouseDrag may turn it into a drag.
	/// </summary>
	public virtual void ProcessMouseDown() {
		mouseDown = true;
		mouseDrag = false;
	}

	public virtual bool IsAnySettingsWindowActive() {
		for (int i = 0; i < settingsWindows.Length; i++) {
			if (settingsWindows[i].activeSelf) return true;
		}
		return false;
	}
	
	/// <summary>
	/// True while the recruit list, the confirm window or a settings window is open; dragging,
	/// scrolling and most shortcuts are then ignored.
	/// </summary>
	public virtual bool IsAnyWindowActive() {
		if (spawnMenuButtons.activeSelf || confirmWindow.activeSelf || IsAnySettingsWindowActive()) return true;
		else return false;
	}
	
	/// <summary>
	/// Pans the camera opposite to the drag and marks the press as a drag, so its release does not
	/// cast a selection ray.
	/// </summary>
	public virtual void ProcessMouseDrag() {
		if (IsAnyWindowActive()) return;
			
		if (MUI_Input.drag) {
			mouseDrag = true;
			// Screen drag y moves along world x and drag x along world z, matching the camera's
			// facing.
			Vector3 moveDir = new Vector3(-MUI_Input.vDrag.y, 0, MUI_Input.vDrag.x);
			transform.position -= dragSpeed * moveDir;
			
			ClampCamera();
		}
	}

	public virtual void ClampCamera() {
		if (boundaries) ClampCameraInternal(); else MissionManager.ClampCamera(transform, zoom);
	}
	
	/// <summary>
	/// Reads both limit markers, destroys them, swaps any reversed axis, and only then enables
	/// boundaries; a missing marker leaves boundaries off.
	/// </summary>
	public virtual void InitCameraBoundaries() {
		GameObject go = GameObject.Find("Data/CameraMin");
		if (!go) return;
		cameraMin = go.transform.position;
		Destroy(go);
		go = GameObject.Find("Data/CameraMax");
		if (!go) return;
		cameraMax = go.transform.position;
		Destroy(go);
		
		float a;
		if (cameraMin.x > cameraMax.x) {
			a = cameraMin.x;
			cameraMin.x = cameraMax.x;
			cameraMax.x = a;
		}
		// Swapping lets the markers be placed at either corner.
		if (cameraMin.z > cameraMax.z) {
			a = cameraMin.z;
			cameraMin.z = cameraMax.z;
			cameraMax.z = a;
		}
		boundaries = true;
	}
	
	/// <summary>
	/// Clamps the camera to the limits widened by 15 − zoom, with twice that margin on z. At zoom
	/// 11 the margin is 4 on x and 8 on z; at zoom 15 or more there is none.
	/// </summary>
	public virtual void ClampCameraInternal() {
		float d = 15 - zoom;
		if (d < 0) d = 0;
	
		Vector3 pos = transform.position;
		pos.x = Mathf.Clamp(pos.x, cameraMin.x - d, cameraMax.x + d);
		pos.z = Mathf.Clamp(pos.z, cameraMin.z - d * 2, cameraMax.z + d * 2);
		transform.position = pos;
	}

	/// <summary>
	/// Returns false when no press was started, so Update can scroll instead; a finished drag
	/// returns true without casting a ray.
	/// </summary>
	public virtual bool ProcessMouseUp() {
		if (!mouseDown) return false;
		mouseDown = false;
		if (mouseDrag) return true;
		CastRay();
		return true;
	}

	/// <summary>
	/// A new press when no press is pending: a mouse click with at most one touch, or any
	/// multi-touch.
	/// </summary>
	public virtual bool IsFingerDown() {
		if (mouseDown == false && ((Input.touchCount <= 1 && Input.GetMouseButtonDown(0)) || Input.touchCount > 1)) return true; else return false;
	}
	
	public virtual bool IsFingerMoved() {
		if (MUI_Input.drag) return true; else return false;
	}
	
	/// <summary>
	/// True only when no touch and no mouse button is held.
	/// </summary>
	public virtual bool IsFingerUp() {
		if (Input.touchCount == 0 && !Input.GetMouseButton(0)) return true; else return false;
	}

	/// <summary>
	/// Each frame: member refresh if requested, back key and shortcuts after the start delay, then
	/// pointer input and camera pitch and height. Nothing runs while locked.
	/// </summary>
	public virtual void Update()
	{
		if (locked) return;
		
		// The flag is cleared after the refresh, so several requests in one frame cause one
		// refresh.
		if (updateMembersNow) {
			int i;
			for (i = 0; i < member.Length; i++) {
				if (member[i]) member[i].SendMessage("UpdateInfo");
			}
			UpdateInfo();
			updateMembersNow = false;
		}
		
		if (gameStarted) {
		
			// The back key closes the innermost thing first: targeting mode, the confirm window,
			// the recruit list, and with nothing open it asks to abort the mission.
			if (Input.GetKeyDown(MUI_Input.backKeyCode)) {
				MUI_Sound.Play(0);
				if (grenade > 0) GrenadeOff();
				else if (confirmWindow.activeSelf) CloseConfirmWindow();
				else if (spawnMenuButtons.activeSelf) OpenCloseSpawnMenuButtons();
				else if (!IsAnySettingsWindowActive()) ExitGame();
			}
			
			if (!IsAnyWindowActive()) {
				if (Input.GetKeyDown(KeyboardShortcuts.GetKeyCode(KbdShortcut.SpeedUp))) ChangeTimeScale(1);
				if (Input.GetKeyDown(KeyboardShortcuts.GetKeyCode(KbdShortcut.SpeedDown))) ChangeTimeScale(-1);
				// The pause key toggles between step 0 and normal speed.
				if (Input.GetKeyDown(KeyboardShortcuts.GetKeyCode(KbdShortcut.Pause)))  if (timeScaleI == 0) TimePlay(); else TimePause();
				if (Input.GetKeyDown(KeyboardShortcuts.GetKeyCode(KbdShortcut.ShowHidePanel)))  SwitchInfo();

				// Cycles the selected soldier's throwable through modes 1 to 3 and back to off,
				// skipping types with no grenades left. From mode 1 with none of type 2 but some
				// of type 3, it moves to 3.
				if (Input.GetKeyDown(KeyboardShortcuts.GetKeyCode(KbdShortcut.SwitchGrenade)) && activeMember && (Soldier)activeMember.GetComponent(typeof(Soldier))) {
					Soldier s = (Soldier)activeMember.GetComponent(typeof(Soldier));
					int gg = grenade;
					int i;
					// Four tries cover every mode plus off; grenades[gg − 1] holds the count for
					// mode gg.
					for (i = 0; i < 4; i++) {
						gg++;
						if (gg >= 4) gg = 0;
						if (gg == 0 || s.grenades[gg - 1] > 0) {
							if (gg == 0) GrenadeOff(); else GrenadeOn(gg);
							break;
						}
					}
				}
				if (Input.GetKeyDown(KeyboardShortcuts.GetKeyCode(KbdShortcut.Heal)) && healButton.activeSelf) HealMember();
				if (Input.GetKeyDown(KeyboardShortcuts.GetKeyCode(KbdShortcut.Upgrade)) && soldierMenu.GetComponent(typeof(SoldierMenu)) && ((SoldierMenu)soldierMenu.GetComponent(typeof(SoldierMenu))).button[3].activeSelf) UpgradeMember();
			}
				
			if ((!IsAnyWindowActive() && spawnMenu.activeSelf) || spawnMenuButtons.activeSelf) {
				if (Input.GetKeyDown(KeyboardShortcuts.GetKeyCode(KbdShortcut.SpawnMenu))) OpenCloseSpawnMenuButtons();
			}
				
			if (Input.GetKeyDown(KeyboardShortcuts.GetKeyCode(KbdShortcut.KeyboardHelp))) {
				if (keyboardCustomizationWindow.activeSelf) keyboardCustomizationWindow.SetActive(false);
				else if (!IsAnyWindowActive()) {
					Window_KeyboardCustomization.OnOpeningFromShortcut();
					keyboardCustomizationWindow.SetActive(true);
				}
			}
		}
		
		// In testing mode a shortcut adds 1000 cash.
		bool DEV = TestingHelper.testingMode;
		if (DEV && Input.GetKeyDown(KeyboardShortcuts.GetKeyCode(KbdShortcut.Testing_Cash))) AddCash(1000);
	
	
	
	
		// While a zoom gesture runs, pointer input is replaced by zooming; otherwise press, drag
		// and release are handled in that order of priority.
		if (!MUI_Input.zoom) {
			if (IsFingerDown()) ProcessMouseDown();
			else if (IsFingerMoved()) ProcessMouseDrag();
			else if (IsFingerUp()) {
				if (!ProcessMouseUp()) ProcessMouseScroll();
			}
		} else Zoom(-MUI_Input.zoomVal);
		
		// Pitch rises with zoom: 53.6 degrees at zoom 8, 57.2 at 11 and 68 at 20.
		float a = 50.0f + ((zoom - 5) * 1.2f);
		Vector3 angles = pCamera.localEulerAngles;
		angles.x = a;
		pCamera.localEulerAngles = angles;
	
		float a2;
		// Eases the camera height toward zoom each frame, at a rate scaled by frame time.
		a2 = Mathf.Lerp(pCamera.position.y, zoom, Time.deltaTime * 3.0f);
		Vector3 camPos = pCamera.position;
		camPos.y = a2;
		pCamera.position = camPos;

	}
	
	/// <summary>
	/// Keeps cash at 100 or more once a second while the tutorial runs.
	/// </summary>
	public virtual IEnumerator TutorialMoney() {
		while (tutorialStep > 0) {
			yield return new WaitForSeconds(1);
			if (GetCash() < 100) AddCash(100 - GetCash());
		}
		yield break;
	}
	
	/// <summary>
	/// Tutorial script: each step waits for a player action or a delay, sets tutorialStep and calls
	/// Print to show that step's hint, and the last step restores the normal recruit buttons.
	/// </summary>
	public virtual IEnumerator StartTutorial() {
		
		int goodTime = 2;
		
		// The first step waits one second and then until the manager is unlocked.
		yield return new WaitForSeconds(1);
		while (locked) yield return null;
		tutorialStep = 1;
		ActivateRecruitButtons();
		StartCoroutine(TutorialMoney());
		Print();
		grenadeTutorialText.SetActive(true);
		
		yield return new WaitForSeconds(4);
		
		// Steps 2, 3 and 9 follow what the player is doing until the first member exists.
		while (Count() < 1) {
			if (activeSpot == null) tutorialStep = 2;
			else if (!spawnMenuButtons.activeInHierarchy) tutorialStep = 9;
			else tutorialStep = 3;
			Print();
			yield return new WaitForSeconds(0.5f);
		}
		
		tutorialStep = 4;
		Print();
		
		yield return new WaitForSeconds(goodTime);
		
		tutorialStep = 5;
		Print();
		
		while (activeMember == null) yield return new WaitForSeconds(0.5f);
		
		// Step 6 waits until the selected member has moved 2 units (squared distance 4).
		tutorialStep = 6;
		Print();
		Vector3 soldierPos = activeMember.transform.position;
		while (Vector3.SqrMagnitude(soldierPos - activeMember.transform.position) < 4) yield return new WaitForSeconds(0.5f);
		
		tutorialStep = 7;
		Print();
		yield return new WaitForSeconds(goodTime);
		
		tutorialStep = 8;
		Print();
		while (activeSpot == ((Soldier)activeMember.GetComponent(typeof(Soldier))).spot) yield return new WaitForSeconds(0.5f);
		
		// Steps 8, 9 and 10 guide the second recruit and end once two members exist.
		while (Count() < 2) {
			if (activeSpot == ((Soldier)activeMember.GetComponent(typeof(Soldier))).spot) tutorialStep = 8;
			else if (!spawnMenuButtons.activeInHierarchy) tutorialStep = 9;
			else tutorialStep = 10;
			Print();
			yield return new WaitForSeconds(0.5f);
		}
		
		tutorialStep = 11;
		Print();
		
		yield return new WaitForSeconds(goodTime);
		
		tutorialStep = 12;
		Print();
		yield return new WaitForSeconds(goodTime * 2);
		
		// Ending the tutorial restores the recruit buttons hidden during it.
		tutorialStep = 0;
		ActivateRecruitButtons();
		yield break;
	}
	
	
	/// <summary>
	/// True when the soldier's agent finds a complete path whose end lies within about 0.32
	/// (squared 0.1) of pos on the ground plane; the path end is kept in moveSpotPoint.
	/// </summary>
	public virtual bool IsPointAvailable(Soldier s, Vector3 pos) {
		NavMeshPath path = new NavMeshPath();
		if (!s.GetAgent()) return false;
		s.GetAgent().CalculatePath(pos, path);
		
		if (path.status == NavMeshPathStatus.PathComplete) {
			
			// The last corner is the reachable end of the path; heights are ignored in the
			// comparison.
			Vector3 p = path.corners[path.corners.Length - 1];
			p.y = 0;
			pos.y = 0;
			if (Vector3.SqrMagnitude(p - pos) < 0.1f) {
				moveSpotPoint = path.corners[path.corners.Length - 1];
				return true;
			} else return false;

		} else return false;
	}
	
	/// <summary>
	/// A spot may move to pos only when the nearest soldier can walk there and no spot lies within
	/// 2 units; failures set moveSpotResultText for Print.
	/// </summary>
	public virtual bool CheckSlotPlacement(Vector3 pos) {
		
		GameObject nearest = GetNearestMember(pos);
		if (!nearest) return false;
		
		Soldier s = (Soldier)nearest.GetComponent(typeof(Soldier));
		if (!s) return false;
		
		if (!IsPointAvailable(s, pos)) {
			moveSpotResultText = Trl.Get("tMoveSpotErrorWrongPlace");
			return false;
		}
		
		// This includes the spot being moved, so the new place must be at least 2 units from its
		// old one.
		GameObject[] arr = GameObject.FindGameObjectsWithTag("Spot");
		int i;
		for (i = 0; i < arr.Length; i++) {
			if (Vector3.SqrMagnitude(arr[i].transform.position - pos) < 4) {
				moveSpotResultText = Trl.Get("tMoveSpotErrorTooClose");
				return false;
			}
		}
		
		moveSpotResultText = string.Empty;
		return true;
	}
	
	/// <summary>
	/// Pays a ready banner's reward once and starts its off coroutine; banners without the
	/// component or not ready are ignored.
	/// </summary>
	public virtual IEnumerator ProcessBanner(GameObject go) {
		ActiveBanner banner = (ActiveBanner)go.GetComponent(typeof(ActiveBanner));
		if (!banner) yield break;
		
		if (!banner.IsReady()) yield break;

		StartCoroutine(banner.Off());
		int reward = banner.GetReward();
		AddCash(reward);
		yield return new WaitForSeconds(3);
	}
	
	/// <summary>
	/// Scrolls the camera by screen edges or keys on platforms with a keyboard, when no window is
	/// open.
	/// </summary>
	public virtual void ProcessMouseScroll() {
		if (!Platform.keyboardAvailable) return;
		if (IsAnyWindowActive()) return;
		float ax = 0;
		float az = 0;
		// MUI_data.GetFloat(8) blends the speed: 0.5 gives 0.2 + 1.1 × 0.5 = 0.75.
		float speed = scrollMinSpeed + ((scrollMaxSpeed - scrollMinSpeed) * MUI_data.GetFloat(8));
		
		// Edge scrolling is on only when MUI_data.Get(8) is true; a pointer within 1 or 2 pixels
		// of an edge counts.
		if (MUI_data.Get(8)) {
			if (Input.mousePosition.x <= 1) ax = -1.0f;
			else if (Input.mousePosition.x >= Screen.width - 2) ax = 1.0f;
			if (Input.mousePosition.y <= 1) az = -1.0f;
			else if (Input.mousePosition.y >= Screen.height - 2) az = 1.0f;
		}
		// Keys are read after the edges and replace the edge direction on their axis.
		if (KeyboardShortcuts.GetKey(KbdShortcut.ScrollLeft)) ax = -1.0f; else if (KeyboardShortcuts.GetKey(KbdShortcut.ScrollRight)) ax = 1.0f;
		if (KeyboardShortcuts.GetKey(KbdShortcut.ScrollUp)) az = 1.0f; else if (KeyboardShortcuts.GetKey(KbdShortcut.ScrollDown)) az = -1.0f;
		
		if (ax != 0 || az != 0) {
			// Horizontal input moves along world z and vertical input along −x, matching the drag
			// mapping.
			transform.position += new Vector3(-az * speed, 0, ax * speed);
			ClampCamera();
		}
		
	}
}
