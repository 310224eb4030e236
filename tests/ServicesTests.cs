/*
 * Drives the video reward and offer wall scripts. OfferScene serves an offer data file and icons
 * through the local content server. LoadWall then creates the OfferWall while its object is
 * inactive, fills its offer array, activates it and runs 0.2 s so loading completes. The OfferWall
 * tests check parsing, skipping, payment and install detection. The builder tests build a button
 * prefab hierarchy and check the texts, the clicks and the back key.
 */
using System.IO;
using UnityEngine;
using Xunit;

public class VideoRewardTests : Scene
{
	[Fact]
	public void TheRewardVideoPaysIntoTheSaveAndTheOfferWallButtonStaysHidden()
	{
		// The Recorder on the same object receives the UpdateButtons message the reward sends.
		GameObject go = Make("GetMoney", typeof(Recorder));
		VideoReward video = go.AddComponent<VideoReward>();
		video.button = new GameObject("Watch");
		video.button.SetActive(false);
		video.ironSourceOfferWallReward = new GameObject("OfferWall");
		video.infoText = Make("Info", typeof(TextMesh)).GetComponent<TextMesh>();
		// The save starts at 500, the text offers $1000, and 1500 after the video is 500 + 1000.
		SaveWrapper.SetInt("Cash", 500);
		Engine.Step();
		Assert.Equal("Watch a video and get $1000", video.infoText.text);
		Assert.True(video.button.activeSelf);
		Assert.False(video.ironSourceOfferWallReward.activeSelf);
		// SendMessage is synchronous, so the payment can be asserted immediately.
		go.SendMessage("ShowRewardVideo");
		Assert.Equal(1500, SaveWrapper.GetInt("Cash"));
		Assert.Equal(new[] { "UpdateButtons" }, go.GetComponent<Recorder>().calls);
	}
}

public abstract class OfferScene : ServerScene
{
	protected OfferWall wall;

	protected void ServeTwoOffers()
	{
		// Each offer starts with an "@" line, followed by its name, reward, icon file, package and
		// URL. The second offer adds a number and a second URL, which end up in steamAppId and
		// url. Its name "Game Two, " is expected back as "Game Two".
		Serve("Offer_Data.txt", "@1\nGame One\n500\nicon1.png\ncom.example.one\nhttp://store.example/one\n" +
			"@2\nGame Two, \n700\nicon2.png\ncom.example.two\nhttp://store.example/two\n4242\nhttp://steam.example/two\n");
		Serve("icon1.png", "one");
		Serve("icon2.png", "two");
	}

	protected void LoadWall()
	{
		GameObject go = new GameObject("OfferWall");
		// A component added to an inactive object has its Awake and OnEnable deferred until
		// activation, so offer is assigned before they run.
		go.SetActive(false);
		wall = go.AddComponent<OfferWall>();
		// Six slots match the offersCount of 6 that Scene restores.
		wall.offer = new Offer[6];
		go.SetActive(true);
		Engine.Run(0.2f);
	}
}

public class OfferWallTests : OfferScene
{
	[Fact]
	public void TwoOffersLoadOpenWithTheirDataAndIcons()
	{
		ServeTwoOffers();
		LoadWall();
		Assert.Equal(2, OfferWall.GetActiveOffersCount());
		Offer one = OfferWall.GetOffer(0), two = OfferWall.GetOffer(1);
		Assert.Equal("Game One", one.name);
		Assert.Equal(500, one.reward);
		Assert.Equal("http://store.example/one", one.url);
		Assert.Equal("one", System.Text.Encoding.ASCII.GetString(one.icon.bytes));
		Assert.Equal(OfferState.open, one.state);
		Assert.Equal(OfferType.install, one.type);
		Assert.Equal("Game Two", two.name);
		// Scene leaves Platform.steam true, so offer two's url is the second address and not the
		// store one.
		Assert.Equal(4242, two.steamAppId);
		Assert.Equal("http://steam.example/two", two.url);
	}

	[Fact]
	public void RewardedOffersAndOffersWithoutIconAreSkipped()
	{
		ServeTwoOffers();
		// Offer one is marked rewarded through its package key, and offer two loses its icon, so
		// both are dropped.
		File.Delete(Path.Combine(dir, "site", "ZombieDefense", "icon2.png"));
		PlayerPrefs.SetInt("com.example.one", 1);
		LoadWall();
		Assert.False(OfferWall.HasOffer());
	}

	[Fact]
	public void AMissingDataFileLeavesNoOffers()
	{
		LoadWall();
		// With no data file, offersCount keeps its start value of 6.
		Assert.Equal(6, OfferWall.offersCount);
		Assert.False(OfferWall.HasOffer());
	}

	[Fact]
	public void ClosingAReadyOfferPaysItOnceAndTheShowHideObjectFollows()
	{
		ServeTwoOffers();
		LoadWall();
		GameObject badge = new GameObject("Badge");
		Make("ShowHide", typeof(OfferWall_ShowHide)).GetComponent<OfferWall_ShowHide>().@object = badge;
		Offer one = OfferWall.GetOffer(0);
		// An open offer pays nothing when closed and stays open.
		OfferWall.CloseOffer(one);
		Assert.Equal(OfferState.open, one.state);
		one.state = OfferState.rewardReady;
		// The second close of the same offer pays nothing more: cash is 500 once, the package key
		// is 1 and the active count falls from 2 to 1.
		OfferWall.CloseOffer(one);
		OfferWall.CloseOffer(one);
		Assert.Equal(500, SaveWrapper.GetInt("Cash"));
		Assert.Equal(1, PlayerPrefs.GetInt("com.example.one"));
		Assert.Equal(1, OfferWall.GetActiveOffersCount());
		Engine.Step();
		Assert.True(badge.activeSelf);
		OfferWall.GetOffer(1).state = OfferState.closed;
		// The run lasts more than a second of simulated time before the badge is expected hidden.
		Engine.Run(1.1f);
		Assert.False(badge.activeSelf);
	}

	[Theory]
	[InlineData("com.example.one", OfferState.rewardReady)]
	[InlineData("com.other", OfferState.open)]
	public void AnInstalledPackageMakesItsOfferReady(string installed, OfferState state)
	{
		ServeTwoOffers();
		LoadWall();
		// Only a package matching offer one's package makes it rewardReady. Any other package
		// leaves it open.
		AndroidJavaObject.installedPackages.Add(installed);
		Make("Check", typeof(OfferWall_ChelkInstall));
		Engine.Step();
		Assert.Equal(state, OfferWall.GetOffer(0).state);
	}
}

public class OfferWallBuilderTests : OfferScene
{
	OfferWallBuilder builder;

	void Build()
	{
		ServeTwoOffers();
		LoadWall();
		// Offer two is made ready before building, so its button reads "Get reward".
		OfferWall.GetOffer(1).state = OfferState.rewardReady;
		// The builder finds its parts by these names: Button with a Text child, Description and
		// Icon. Entry uses the same paths.
		GameObject prefab = Engine.Prefab("OfferButton");
		GameObject button = Make("Button", typeof(Button), typeof(Pulse));
		button.transform.parent = prefab.transform;
		Make("Text", typeof(TextMesh)).transform.parent = button.transform;
		Make("Description", typeof(TextMesh)).transform.parent = prefab.transform;
		Make("Icon", typeof(Renderer)).transform.parent = prefab.transform;
		GameObject go = Make("Builder", typeof(FadeInOut));
		builder = go.AddComponent<OfferWallBuilder>();
		builder.anchor = Make("Anchor", typeof(Recorder)).transform;
		builder.buttonPrefab = prefab;
		builder.debug = Make("Debug", typeof(TextMesh)).GetComponent<TextMesh>();
		// Buttons appear as children of anchor in offer order, and Entry reads them by index.
		Engine.Run(0.2f);
	}

	Transform Entry(int i) { return builder.anchor.GetChild(i); }

	[Fact]
	public void EachOpenOrReadyOfferGetsAButtonWithItsTextsAndIcon()
	{
		Build();
		Assert.Equal(2, builder.anchor.childCount);
		// The description is the name, a blank line, then "Install and get $" plus the reward of
		// 500.
		Assert.Equal("Game One\n\nInstall and get $500", Entry(0).Find("Description").GetComponent<TextMesh>().text);
		Assert.Equal("Install", Entry(0).Find("Button/Text").GetComponent<TextMesh>().text);
		Assert.Equal("Game Two\n\n$700 ready to collect", Entry(1).Find("Description").GetComponent<TextMesh>().text);
		Assert.Equal("Get reward", Entry(1).Find("Button/Text").GetComponent<TextMesh>().text);
		// Assert.Same requires the very texture object loaded for the offer.
		Assert.Same(OfferWall.GetOffer(0).icon, Entry(0).Find("Icon").renderer.material.mainTexture);
	}

	[Theory]
	[InlineData(true, 0)]
	[InlineData(false, 1)]
	public void InstallOpensTheAddressExceptOnLinuxSteamAndReloads(bool steam, int opened)
	{
		// With steam true, the address is opened 0 times. With false, it is opened once. Both
		// cases reload OfferWall.
		Platform.steam = steam;
		Build();
		Entry(0).Find("Button").GetComponent<Button>().OnMouseUpAsButton();
		// 0.6 s lets the click's follow-up and the level load finish.
		Engine.Run(0.6f);
		Assert.Equal(opened, Application.openedURLs.FindAll(u => u == "http://store.example/one").Count);
		Assert.Equal("OfferWall", Application.loadedLevelName);
	}

	[Fact]
	public void GetRewardPaysAReadyOfferAndReloads()
	{
		Build();
		Entry(1).Find("Button").GetComponent<Button>().OnMouseUpAsButton();
		Engine.Run(0.6f);
		// The 700 reward of offer two lands in a save that held no cash.
		Assert.Equal(700, SaveWrapper.GetInt("Cash"));
		Assert.Equal("OfferWall", Application.loadedLevelName);
	}

	[Theory]
	[InlineData(0, "menu")]
	[InlineData(1, "menuGold")]
	public void TheBackKeyFadesToTheUpgradesMap(int difficulty, string level)
	{
		// Difficulty 0 leads to "menu", and 1 leads to "menuGold".
		MissionManager.difficulty = difficulty;
		Build();
		Input.PressKey(MUI_Input.backKeyCode);
		Engine.Run(0.6f);
		Assert.Equal(level, Application.loadedLevelName);
	}
}
