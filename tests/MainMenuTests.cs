/*
 * Drives the main menu through SendMessage the way its buttons would. The tests check that each
 * action sets difficulty, language or settings at once and loads its level only after the fade.
 * The constructor builds the menu and runs 0.5 s first, so each test starts once the opening fade
 * is over.
 */
using UnityEngine;
using Xunit;

public class MainMenuTests : Scene
{
	MainMenu menu;

	public MainMenuTests()
	{
		GameObject go = Make("MainMenu", typeof(FadeInOut));
		menu = go.AddComponent<MainMenu>();
		menu.mainScreen = new GameObject("MainScreen");
		menu.messageScreen = new GameObject("MessageScreen");
		menu.messageScreen.SetActive(false);
		menu.messageText = Make("MessageText", typeof(TextMesh)).GetComponent<TextMesh>();
		Make("Input", typeof(MUI_Input));
		Engine.Run(0.5f);
	}

	[Fact]
	public void StartGameSetsDifficultyAndLoadsMissionsAfterTheFade()
	{
		// Difficulty changes at once, but the level loads only between 0.2 and 0.4 s later. The
		// load also destroys the menu.
		menu.SendMessage("StartGame", 1);
		Assert.Equal(1, MissionManager.difficulty);
		Engine.Run(0.2f);
		Assert.Equal("", Application.loadedLevelName);
		Engine.Run(0.2f);
		Assert.Equal("missions", Application.loadedLevelName);
		Assert.False(menu);
	}

	[Theory]
	[InlineData(0, "menu")]
	[InlineData(1, "menuGold")]
	public void UpgradesLoadsTheMapOfItsDifficulty(int difficulty, string level)
	{
		menu.SendMessage("Upgrades", difficulty);
		Engine.Run(0.4f);
		Assert.Equal(level, Application.loadedLevelName);
	}

	[Fact]
	public void ShopSetsDifficultyTwoAndLoadsShop()
	{
		menu.SendMessage("Shop");
		Engine.Run(0.4f);
		Assert.Equal(2, MissionManager.difficulty);
		Assert.Equal("shop", Application.loadedLevelName);
	}

	[Fact]
	public void ASecondPressWhileLoadingDoesNothing()
	{
		// Once loading has begun, the second button press neither changes difficulty nor changes
		// the level loaded.
		menu.SendMessage("StartGame", 1);
		menu.SendMessage("Upgrades", 0);
		Assert.Equal(1, MissionManager.difficulty);
		Engine.Run(0.4f);
		Assert.Equal("missions", Application.loadedLevelName);
	}

	[Fact]
	public void ExitHidesTheBannerAndQuitsKeepingTheChosenLanguage()
	{
		Assert.True(AdManager.bannerShown);
		// Index 1 chooses PL, and that choice is still in place after Engine.Reset.
		menu.SendMessage("SetLanguage", 1);
		menu.SendMessage("Exit");
		Assert.False(AdManager.bannerShown);
		Engine.Run(0.4f);
		Assert.True(Application.isQuitting);
		Engine.Reset();
		Assert.Equal("PL", Trl.ID());
	}

	static TextMesh Label(string key, bool active)
	{
		GameObject go = Make("Label", typeof(TextMesh));
		go.SetActive(active);
		go.AddComponent<Trl>().key = key;
		return go.GetComponent<TextMesh>();
	}

	[Fact]
	public void SetLanguageRetranslatesEveryLabelAndRewrapsTextAreas()
	{
		// Lines are wrapped at 20 characters: "jeden dwa trzy" is 14, and adding " cztery" would
		// make 21, so a break comes before it. "cztery piec szesc" is 17, so "siedem" starts the
		// third line.
		PlayerPrefs.SetString("locPL", "tCash=Gotowka\ntLong=jeden dwa trzy cztery piec szesc siedem osiem");
		TextMesh shown = Label("tCash", true);
		TextMesh hidden = Label("tCash", false);
		TextMesh area = Label("tLong", false);
		area.gameObject.AddComponent<MUI_setup_TextArea>().lineLength = 20;
		Engine.Step();

		menu.SendMessage("SetLanguage", 1);
		Assert.Equal("PL", Trl.ID());
		Assert.Equal("Gotowka", shown.text);
		Assert.Equal("Gotowka", hidden.text);
		Assert.Equal("jeden dwa trzy\ncztery piec szesc\nsiedem osiem", area.text);

		// With index 9 the language is EN, and even the inactive label falls back to "Cash".
		menu.SendMessage("SetLanguage", 9);
		Assert.Equal("EN", Trl.ID());
		Assert.Equal("Cash", hidden.text);
	}

	[Theory]
	[InlineData("LoadSetLanguage", "languageSelect")]
	[InlineData("StartSettings", "languageSelect")]
	[InlineData("StartGetMoney", "getMoney")]
	[InlineData("Leaderboards", "leaderboards")]
	[InlineData("Cloud", "ImportExport")]
	public void ButtonsLoadTheirLevels(string button, string level)
	{
		menu.SendMessage(button);
		Engine.Run(0.4f);
		Assert.Equal(level, Application.loadedLevelName);
	}

	[Fact]
	public void SaveSettingsWritesTheSettingsAndBookLinkOpensItsAddress()
	{
		// SaveSettings writes the preference to the settings file. The book link opens exactly one
		// address.
		PlayerPrefs.SetInt("MUI_data7", 0);
		menu.SendMessage("SaveSettings");
		Assert.Contains("MUI_data7", System.IO.File.ReadAllText(PlayerPrefs.FilePath));

		menu.SendMessage("OpenBookLink");
		Assert.Equal("https://books.example/details?id=book-placeholder", Assert.Single(Application.openedURLs));
	}

	[Theory]
	[InlineData(null, false, true)]
	[InlineData(0, false, false)]
	[InlineData(42, true, false)]
	public void SteamAppButtonsFollowTheStoredAppId(int? appId, bool showApp, bool showHelp)
	{
		// With no stored id, only the help button shows. An id of 0 shows neither button. Id 42
		// shows the app button, and clicking it opens the store page for that id.
		if (appId.HasValue) PlayerPrefs.SetInt("SteamAppId", appId.Value);
		GameConditionResult app = new GameConditionResult();
		GameConditionResult help = new GameConditionResult();
		menu.SendMessage("GameCondition_CanShowSteamAppButton", app);
		menu.SendMessage("GameCondition_CanShowHelpOnSteamButton", help);
		menu.SendMessage("OnClickShowSteamApp");
		Assert.Equal(showApp, app.result);
		Assert.Equal(showHelp, help.result);
		if (showApp) Assert.Equal("http://store.steampowered.com/app/42", Assert.Single(Application.openedURLs));
		else Assert.Empty(Application.openedURLs);
	}
}
