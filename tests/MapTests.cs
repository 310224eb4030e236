/*
 * Drives the map and menu screen components with simulated mouse, wheel, touch and key input, then
 * checks camera positions, texts, loaded levels and saved values. MapScene gives the derived
 * fixtures an input object and two gestures, Drag and Wheel, built from input changes interleaved
 * with Engine.Step. Most set-ups first write the values the components read, such as SaveWrapper
 * and PlayerPrefs keys, MissionManager statics, Screen.dpi or Application.platform. They then
 * create the components and run a frame so these start before any check.
 */
using UnityEngine;
using Xunit;

public abstract class MapScene : Scene
{
	/// <summary>
	/// A base constructor runs before the derived one, so the input object that Drag and Wheel feed
	/// exists before any fixture builds its map.
	/// </summary>
	protected MapScene() { Make("Input", typeof(MUI_Input)); }

	/// <summary>
	/// Presses at from and steps, then moves to to and steps twice while the button is held, then
	/// releases and steps. The whole move therefore reaches the map as one drag of to minus from.
	/// </summary>
	protected static void Drag(Vector3 from, Vector3 to)
	{
		Input.PressMouse(0, from);
		Engine.Step();
		Input.mousePosition = to;
		Engine.Step();
		Engine.Step();
		Input.ReleaseMouse(0);
		Engine.Step();
	}

	/// <summary>
	/// Sets the scroll value and runs one frame so the zoom can read it; the value is left as set.
	/// </summary>
	protected static void Wheel(float value)
	{
		Input.scrollWheel = value;
		Engine.Step();
	}
}

public class MenuTests : MapScene
{
	Menu menu;
	GameObject upgrade;

	public MenuTests()
	{
		// Saved cash is written before the menu starts so its label can show it. The object tagged
		// Upgrade is made first, and its tilt is later checked alongside the menu's.
		SaveWrapper.SetInt("Cash", 1000);
		upgrade = new GameObject("Upgrade");
		upgrade.tag = "Upgrade";
		GameObject go = Make("Camera", typeof(FadeInOut));
		menu = go.AddComponent<Menu>();
		menu.cashText = Make("CashText", typeof(TextMesh)).GetComponent<TextMesh>();
		// The no-scroll window starts hidden, so drags and wheel turns act unless a check shows
		// it.
		menu.noScrollWhenThisActive = new GameObject("Window");
		menu.noScrollWhenThisActive.SetActive(false);
		Engine.Step();
	}

	[Fact]
	public void ShowsTheSavedCashAndTiltsWithTheUpgradesAsSetting7Says()
	{
		// 1000 saved cash appears with a thousands separator. Both the menu and the tagged upgrade
		// start at 335 degrees of tilt, and with setting 7 at 0, Switch2D3D flattens both to 0.
		Assert.Equal("Cash: $1,000", menu.cashText.text);
		Assert.Equal(335, menu.transform.localEulerAngles.x, 3);
		Assert.Equal(335, upgrade.transform.localEulerAngles.x, 3);

		PlayerPrefs.SetInt("MUI_data7", 0);
		menu.Switch2D3D();
		Assert.Equal(0, menu.transform.localEulerAngles.x, 3);
		Assert.Equal(0, upgrade.transform.localEulerAngles.x, 3);
	}

	[Fact]
	public void DragScrollsWithinBoundsAndWheelZoomsWithinLimits()
	{
		// A 100-pixel drag to the right moves the menu left to about x = -1.2, and a huge drag
		// clamps at (-7, 9, -7). Wheel values of +10 and -10 stop at z -4 and -12.
		Drag(new Vector3(600, 300), new Vector3(700, 300));
		Assert.InRange(menu.transform.position.x, -1.3f, -1.1f);
		Drag(new Vector3(100, 100), new Vector3(5000, -9000));
		Assert.Equal(new Vector3(-7, 9, -7), menu.transform.position);
		Wheel(10);
		Assert.Equal(-4, menu.transform.position.z);
		Wheel(-10);
		Assert.Equal(-12, menu.transform.position.z);
	}

	[Fact]
	public void NoScrollSettingsStopDragAndZoom()
	{
		// Both stops are checked in turn, first with the window shown and then with noScrollAtAll.
		// The position stays at its start, (0, 1.5, -7).
		menu.noScrollWhenThisActive.SetActive(true);
		Drag(new Vector3(600, 300), new Vector3(700, 300));
		Wheel(10);
		menu.noScrollWhenThisActive.SetActive(false);
		menu.noScrollAtAll = true;
		Drag(new Vector3(600, 300), new Vector3(700, 300));
		Wheel(10);
		Assert.Equal(new Vector3(0, 1.5f, -7), menu.transform.position);
	}

	[Theory]
	[InlineData("MainMenu", "mainmenu", 0)]
	[InlineData("Play", "missions", 5)]
	[InlineData("StartShop", "shop", 2)]
	public void ButtonsLoadTheirLevels(string button, string level, int difficulty)
	{
		// Difficulty starts at 5 so each row shows what its button does to it: MainMenu resets it
		// to 0, StartShop sets 2, Play leaves it at 5. The level is loaded by the end of the 0.4 s
		// run.
		MissionManager.difficulty = 5;
		menu.SendMessage(button);
		Engine.Run(0.4f);
		Assert.Equal(level, Application.loadedLevelName);
		Assert.Equal(difficulty, MissionManager.difficulty);
	}

	[Theory]
	[InlineData(true, 2000)]
	[InlineData(false, 1000)]
	public void TestingCashKeyAddsCashOnlyInTestingMode(bool testing, int cash)
	{
		// The testing flag alone decides whether the cash key adds 1000 to the saved 1000.
		TestingHelper.testingMode = testing;
		Input.PressKey(KeyboardShortcuts.GetKeyCode(KbdShortcut.Testing_Cash));
		Engine.Step();
		Assert.Equal(cash, SaveWrapper.GetInt("Cash"));
	}
}

public class MenuMissionsTests : MapScene
{
	MenuMissions map;

	/// <summary>
	/// Dpi is set before the components are made, because the start zoom depends on it. The camera
	/// starts at z -4 with the no-scroll window hidden.
	/// </summary>
	void Build(float dpi)
	{
		Screen.dpi = dpi;
		GameObject go = Make("Camera", typeof(FadeInOut), typeof(MenuMissionButtons));
		go.transform.position = new Vector3(0, 0, -4);
		map = go.AddComponent<MenuMissions>();
		map.noScrollWhenThisActive = new GameObject("Window");
		map.noScrollWhenThisActive.SetActive(false);
		Engine.Step();
	}

	[Fact]
	public void StartsWithInitAndButtonsAndZoomsOutOnATallScreen()
	{
		Build(96);
		// At 96 dpi the start zoom moves out from -4 to -4 × 150 / 90 ≈ -6.667, while at 400 dpi z
		// stays at -4.
		Assert.Equal(-4 * 150 / 90f, map.transform.position.z, 3);
		Assert.Equal(335, map.transform.localEulerAngles.x, 3);
		Assert.NotEmpty(GUI.drawn);
	}

	/// <summary>
	/// Makes a button for one mission index with a Stars text child and returns that text, which
	/// the map fills in when it starts.
	/// </summary>
	static TextMesh MissionButton(int index)
	{
		GameObject go = Make("Mission" + index, typeof(SetMissionIndex), typeof(Button));
		go.GetComponent<SetMissionIndex>().missionIndex = index;
		Make("Stars", typeof(TextMesh)).transform.parent = go.transform;
		return go.transform.Find("Stars").GetComponent<TextMesh>();
	}

	[Fact]
	public void MissionButtonsShowTheirStarsAndStartTheirMission()
	{
		// With difficulty 1, the best waves of missions 1 and 2 sit under keys 1001 and 1002: 15
		// shows three stars and 7 shows one. The buttons exist before Build so the map finds them.
		// Clicking mission 2 sets the id to 1002 and loads mission2.
		MissionManager.difficulty = 1;
		SaveWrapper.SetInt("WaveMax1001", 15);
		SaveWrapper.SetInt("WaveMax1002", 7);
		TextMesh first = MissionButton(1), second = MissionButton(2);
		Build(400);
		Assert.Equal("***", first.text);
		Assert.Equal("*", second.text);
		second.transform.parent.GetComponent<Button>().OnMouseUpAsButton();
		Engine.Run(0.4f);
		Assert.Equal(1002, MissionManager.mIndexD);
		Assert.Equal("mission2", Application.loadedLevelName);
	}

	[Fact]
	public void AShortScreenKeepsItsZoom()
	{
		Build(400);
		Assert.Equal(-4, map.transform.position.z);
	}

	[Fact]
	public void ScrollStaysWithinTheBoundsOfItsTiltAndZoomIsClamped()
	{
		Build(400);
		// A huge drag clamps the tilted view at (-2, 6, -4). After flattening with setting 7 at 0,
		// the same drag reaches (-8, 12, -4), and a wheel value of -10 stops at z -8.
		Drag(new Vector3(100, 100), new Vector3(5000, -9000));
		Assert.Equal(new Vector3(-2, 6, -4), map.transform.position);
		PlayerPrefs.SetInt("MUI_data7", 0);
		map.Switch2D3D();
		Drag(new Vector3(100, 100), new Vector3(5000, -9000));
		Assert.Equal(new Vector3(-8, 12, -4), map.transform.position);
		Wheel(-10);
		Assert.Equal(-8, map.transform.position.z);
	}

	[Fact]
	public void AnOpenWindowStopsScrolling()
	{
		Build(400);
		// With the window shown, the same huge drag leaves the camera at its start, (0, 0, -4).
		map.noScrollWhenThisActive.SetActive(true);
		Drag(new Vector3(100, 100), new Vector3(5000, -9000));
		Assert.Equal(new Vector3(0, 0, -4), map.transform.position);
	}

	[Theory]
	[InlineData("MainMenu", "mainmenu")]
	[InlineData("Shop", "shop")]
	public void ButtonsLoadTheirLevels(string button, string level)
	{
		Build(400);
		map.SendMessage(button);
		Engine.Run(0.4f);
		Assert.Equal(level, Application.loadedLevelName);
	}
}

public class MenuZoomAndDragTests : Scene
{
	MenuZoomAndDrag map;

	public MenuZoomAndDragTests()
	{
		// The bounds let x and y run from -10 to 10 and z from -12 to -4, and the map starts at z
		// -8.
		map = Make("Map", typeof(MenuZoomAndDrag)).GetComponent<MenuZoomAndDrag>();
		map.min = new Vector3(-10, -10, -12);
		map.max = new Vector3(10, 10, -4);
		map.transform.position = new Vector3(0, 0, -8);
		Engine.Step();
	}

	[Fact]
	public void PinchAndWheelZoomWithinLimits()
	{
		// Two touches move apart by 10 pixels each, widening the pinch by 20. The first frame
		// leaves z at -8, and the second moves it to -8 + 20 × 30 / 720 ≈ -7.167. With touches
		// cleared, a wheel value of 10 drives z to its -4 limit.
		Input.touches = new[] {
			new Touch { position = new Vector2(100, 100), deltaPosition = new Vector2(-10, 0), phase = TouchPhase.Moved },
			new Touch { position = new Vector2(200, 100), deltaPosition = new Vector2(10, 0), phase = TouchPhase.Moved } };
		Engine.Step();
		Assert.Equal(-8, map.transform.position.z);
		Engine.Step();
		Assert.Equal(-8 + 20 * 30 / 720f, map.transform.position.z, 3);
		Input.touches = new Touch[0];
		Engine.Step();
		Input.scrollWheel = 10;
		Engine.Step();
		Assert.Equal(-4, map.transform.position.z);
	}

	[Fact]
	public void DragMovesTheMapWithinBoundsAndLocksButtonsUntilThreeFramesAfter()
	{
		// A Recorder on the parent logs what the button sends, so its call list shows which clicks
		// got through.
		GameObject parent = Make("Parent", typeof(Recorder));
		Button button = Make("Button", typeof(Button)).GetComponent<Button>();
		button.SetParentFunParam(parent, "Clicked", 1);

		// Dragging far right clamps x at -10. A click during the drag and one 2/30 s after release
		// are both ignored. Only the click after another 2/30 s reaches the parent, logged once as
		// Clicked 1.
		Input.PressMouse(0, new Vector3(600, 300));
		Engine.Step();
		Input.mousePosition = new Vector3(100000, 300);
		Engine.Step();
		Assert.Equal(-10, map.transform.position.x);
		button.OnMouseUpAsButton();
		Input.ReleaseMouse(0);
		Engine.Run(2 / 30f);
		button.OnMouseUpAsButton();
		Engine.Run(2 / 30f);
		button.OnMouseUpAsButton();
		Assert.Equal(new[] { "Clicked 1" }, parent.GetComponent<Recorder>().calls);
	}
}

public class MapLabelTests : Scene
{
	[Fact]
	public void UpgradeStatsShowsOwnedOfAllForItsMap()
	{
		// Three upgrade keys are set, yet the text for difficulty 1 reads 2 of 40, so not every
		// key counts toward this map.
		SaveWrapper.SetInt("Upgrade1", 1);
		SaveWrapper.SetInt("Upgrade200", 1);
		SaveWrapper.SetInt("Upgrade201", 1);
		GameObject go = Make("Stats", typeof(TextMesh));
		go.AddComponent<UpgradeStats>().difficulty = 1;
		Engine.Step();
		Assert.Equal("2 / 40", go.GetComponent<TextMesh>().text);
	}

	[Fact]
	public void MenuMapColorTakesTheMaterialOfTheDifficulty()
	{
		// Difficulty 2 picks the third of the three materials, compared by reference.
		MissionManager.difficulty = 2;
		GameObject go = Make("Map", typeof(Renderer));
		MenuMapColor color = go.AddComponent<MenuMapColor>();
		color.material = new[] { new Material(), new Material(), new Material() };
		Engine.Step();
		Assert.Same(color.material[2], go.renderer.material);
	}

	[Fact]
	public void VolumeSetupTakesSetting1()
	{
		// The volume is read straight after Make, without a frame step.
		PlayerPrefs.SetFloat("MUI_dataF1", 0.3f);
		GameObject go = Make("Sound", typeof(AudioSource), typeof(VolumeSetup));
		Assert.Equal(0.3f, go.audio.volume);
	}

	/// <summary>
	/// The object is inactive while its condition is added and set up, and the condition takes
	/// effect once it is activated and a frame has run. The returned object may be hidden or
	/// destroyed.
	/// </summary>
	static GameObject Conditioned(System.Action<PlatformCondition> setup)
	{
		GameObject go = new GameObject("Conditioned");
		go.SetActive(false);
		setup(go.AddComponent<PlatformCondition>());
		go.SetActive(true);
		Engine.Step();
		return go;
	}

	[Fact]
	public void PlatformConditionShowsHidesOrDestroysByPlatform()
	{
		// With default settings the object stays shown, and clearing showIfLinuxSteam hides it on
		// the starting platform. On Android with Google and without Steam that flag no longer
		// matters. Clearing showIfGoogle together with destroyIfNotShow destroys the object, which
		// the Unity bool conversion reports as false.
		Assert.True(Conditioned(c => { }).activeSelf);
		Assert.False(Conditioned(c => c.showIfLinuxSteam = false).activeSelf);

		Application.platform = RuntimePlatform.Android;
		Platform.google = true;
		Platform.steam = false;
		Assert.True(Conditioned(c => c.showIfLinuxSteam = false).activeSelf);
		Assert.False(Conditioned(c => { c.showIfGoogle = false; c.destroyIfNotShow = true; }));
	}

	[Theory]
	[InlineData(RuntimePlatform.Android, true)]
	[InlineData(RuntimePlatform.LinuxPlayer, false)]
	public void MobileOnlyKeepsItsObjectOnPhonesAlone(RuntimePlatform platform, bool kept)
	{
		// On Android the object stays and only its MobileOnly component is removed, while on Linux
		// the whole object is destroyed.
		Application.platform = platform;
		GameObject go = Make("Touch hint", typeof(MobileOnly));
		Engine.Step();
		Assert.Equal(kept, (bool)go);
		if (kept) Assert.Null(go.GetComponent<MobileOnly>());
	}
}
