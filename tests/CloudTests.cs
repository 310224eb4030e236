/*
 * Tests for the leaderboard, import/export, save-string and cloud-item screens. Each test builds
 * its screen from plain game objects on a Scene fixture and seeds the stored values through
 * SaveWrapper and MyGPGS. It then steps or runs the simulated clock and checks the shown text,
 * button states, stored values and loaded level. Save strings have the form
 * Cash&cash&Upg&ids&End&Mis&id&score&waves&End&.
 */
using UnityEngine;
using Xunit;

public class LeaderboardsTests : Scene
{
	/// <summary>
	/// Builds the Leaderboards screen with its text mesh. One Engine.Step is enough for it to show
	/// its first message.
	/// </summary>
	TextMesh Visit()
	{
		GameObject go = Make("Leaderboards", typeof(FadeInOut));
		Leaderboards boards = go.AddComponent<Leaderboards>();
		boards.text = Make("Text", typeof(TextMesh)).GetComponent<TextMesh>();
		Engine.Step();
		return boards.text;
	}

	[Fact]
	public void EachMapsNewTotalIsSubmittedOnceAndStored()
	{
		// Missions 0 and 1 fall in one range and sum to 100 + 20 = 120 for board 1. Mission 2005
		// alone gives 50 for board 3.
		SaveWrapper.SetInt("Mission0", 100);
		SaveWrapper.SetInt("Mission1", 20);
		SaveWrapper.SetInt("Mission2005", 50);
		TextMesh text = Visit();
		Assert.Equal("Signing in...", text.text);
		Engine.Run(4);
		Assert.Equal("", text.text);
		Assert.Equal(120, MyGPGS.boards["LEADERBOARD_ID_1"]);
		Assert.Equal(50, MyGPGS.boards["LEADERBOARD_ID_3"]);
		Assert.Equal(2, MyGPGS.boards.Count);
		// The submitted total is stored per range. On the second visit the 0 range is still 120,
		// so it is not sent again. Only the 2000 range, now 50 + 10 = 60, reaches the boards.
		Assert.Equal(120, PlayerPrefs.GetInt("lastSubmittedScore0"));

		MyGPGS.Reset();
		SaveWrapper.SetInt("Mission2006", 10);
		Visit();
		Engine.Run(4);
		Assert.Equal(60, Assert.Single(MyGPGS.boards).Value);
	}

	[Fact]
	public void BackFadesToTheMainMenuOnce()
	{
		int loads = 0;
		Engine.RegisterLevel("mainMenu", () => loads++);
		TextMesh text = Visit();
		// Back is sent twice, yet the fade must load the main menu just once.
		GameObject.Find("Leaderboards").SendMessage("Back");
		GameObject.Find("Leaderboards").SendMessage("Back");
		Engine.Run(0.4f);
		Assert.Equal(1, loads);
	}
}

public class ImportExportTests : Scene
{
	ImportExport screen;

	/// <summary>
	/// A null cloud leaves nothing saved in slot 0. The run of 2.1 seconds lets sign-in finish
	/// before the test checks the screen.
	/// </summary>
	void Open(string cloud)
	{
		if (cloud != null) MyGPGS.SaveToCloud(0, cloud);
		GameObject go = Make("ImportExport", typeof(FadeInOut));
		screen = go.AddComponent<ImportExport>();
		screen.buttonImport = new GameObject("Import");
		screen.buttonExport = new GameObject("Export");
		screen.text = Make("Text", typeof(TextMesh)).GetComponent<TextMesh>();
		screen.textLabel = Make("Label", typeof(TextMesh)).GetComponent<TextMesh>();
		screen.textLabelTop = Make("LabelTop", typeof(TextMesh)).GetComponent<TextMesh>();
		screen.textLocal = Make("Local", typeof(TextMesh)).GetComponent<TextMesh>();
		screen.textCloud = Make("Cloud", typeof(TextMesh)).GetComponent<TextMesh>();
		Engine.Step();
		Assert.Equal("Signing in...", screen.text.text);
		Engine.Run(2.1f);
	}

	[Fact]
	public void AnEmptyCloudShowsNoDataAndOffersExportWhichWritesTheLocalSave()
	{
		SaveWrapper.SetInt("Cash", 1500);
		SaveWrapper.SetInt("Upgrade7", 1);
		SaveWrapper.SetInt("Mission3", 900);
		SaveWrapper.SetInt("WaveMax3", 15);
		Open(null);
		Assert.Equal("Signed in.", screen.text.text);
		Assert.Equal("Cash\nUpgrades\nMissions\nStars\nScore", screen.textLabel.text);
		// The five lines match the labels: cash 1500, one upgrade, one mission, 3 stars from wave
		// 15, and score 900.
		Assert.Equal("$1500\n1\n1\n3\n$900", screen.textLocal.text);
		Assert.Equal("\nNo data on the cloud.", screen.textCloud.text);
		Assert.True(screen.buttonExport.activeSelf);
		Assert.False(screen.buttonImport.activeSelf);
		screen.Export();
		Assert.Equal("Cash&1500&Upg&7&End&Mis&3&900&15&End&", MyGPGS.GetData(0));
		Assert.Equal("Game exported.", screen.text.text);
	}

	/// <summary>
	/// Cloud cash 100 with no upgrades is behind on both counts, so only export is offered. Cloud
	/// 9000 with two upgrades is ahead on both, so only import is offered. Cloud 9000 with no
	/// upgrades is ahead on cash but behind on upgrades, so both are offered.
	/// </summary>
	[Theory]
	[InlineData("Cash&100&Upg&End&Mis&End&", true, false)]
	[InlineData("Cash&9000&Upg&1&2&End&Mis&End&", false, true)]
	[InlineData("Cash&9000&Upg&End&Mis&End&", true, true)]
	public void TheButtonsOfferTheSideThatIsAhead(string cloud, bool export, bool import)
	{
		SaveWrapper.SetInt("Cash", 1500);
		SaveWrapper.SetInt("Upgrade7", 1);
		Open(cloud);
		Assert.Equal(export, screen.buttonExport.activeSelf);
		Assert.Equal(import, screen.buttonImport.activeSelf);
	}

	[Fact]
	public void ApplyReplacesTheLocalSaveWithTheCloudsAndBackFades()
	{
		SaveWrapper.SetInt("Upgrade7", 1);
		Open("Cash&9000&Upg&1&2&End&Mis&1005&300&9&End&");
		screen.Apply();
		Assert.Equal(9000, SaveWrapper.GetInt("Cash"));
		// Import replaces the local save rather than merging, so local upgrade 7 is gone.
		Assert.False(UpgradeManager.Has(7));
		Assert.True(UpgradeManager.Has(2));
		Assert.Equal(300, SaveWrapper.GetInt("Mission1005"));
		Assert.Equal("Game imported.", screen.text.text);
		screen.SendMessage("Back");
		Engine.Run(0.4f);
		Assert.Equal("mainMenu", Application.loadedLevelName);
	}

	[Theory]
	[InlineData("Cash&9000&Upg&1&2", "$9000\n2\n0\n0\n$0", "Cash&9000&Upg&1&2&End&Mis&End&")]
	[InlineData("Cash&9000&Upg&End&Mis&1005&300&9&1006&5", "$9000\n0\n1\n1\n$300", "Cash&9000&Upg&End&Mis&1005&300&9&End&")]
	public void ACutShortCloudSaveShowsAndImportsWhatItHolds(string cloud, string shown, string saved)
	{
		SaveWrapper.SetInt("Mission3", 900);
		Open(cloud);
		Assert.Equal(shown, screen.textCloud.text);
		screen.Apply();
		Assert.Equal(saved, SaveLoad.CreateSaveString());
	}
}

public class SaveLoadTests : Scene
{
	[Fact]
	public void TheSaveStringRestoresCashUpgradesAndEveryMissionRange()
	{
		SaveWrapper.SetInt("Cash", 4321);
		SaveWrapper.SetInt("Upgrade0", 1);
		SaveWrapper.SetInt("Upgrade499", 1);
		for (int d = 0; d < 5; d++)
		{
			// Mission ids 35, 1035 and so on up to 4035 put one entry in each thousand range.
			SaveWrapper.SetInt("Mission" + (d * 1000 + 35), 100 + d);
			SaveWrapper.SetInt("WaveMax" + (d * 1000 + 35), 5 + d);
		}
		string save = SaveLoad.CreateSaveString();
		// Changes made after saving must all be undone by the load, including keys the save never
		// held, such as Mission7.
		SaveWrapper.SetInt("Cash", 1);
		SaveWrapper.DeleteKey("Upgrade0");
		SaveWrapper.SetInt("Upgrade12", 1);
		SaveWrapper.SetInt("Mission7", 50);
		SaveWrapper.DeleteKey("Mission4035");
		SaveLoad.ApplyLoadString(save);
		Assert.Equal(4321, SaveWrapper.GetInt("Cash"));
		Assert.True(UpgradeManager.Has(0) && UpgradeManager.Has(499));
		Assert.False(UpgradeManager.Has(12));
		Assert.False(SaveWrapper.HasKey("Mission7"));
		for (int d = 0; d < 5; d++)
		{
			Assert.Equal(100 + d, SaveWrapper.GetInt("Mission" + (d * 1000 + 35)));
			Assert.Equal(5 + d, SaveWrapper.GetInt("WaveMax" + (d * 1000 + 35)));
		}
	}

	[Fact]
	public void CountSaveDataCountsCashUpgradesMissionsStarsAndScore()
	{
		int[] counts = new int[5];
		// Cash 70, upgrades 3 and 4, and missions 0 and 1000. Their scores 2 and 1 add to 3, and
		// their waves 15 and 9 give 4 stars.
		SaveLoad.CountSaveData("Cash&70&Upg&3&4&End&Mis&0&2&15&1000&1&9&End&", counts);
		Assert.Equal(new[] { 70, 2, 2, 4, 3 }, counts);
	}
}

public class CloudItemsTests : Scene
{
	[Fact]
	public void ItemsRestoredFromTheCloudAreAddedAndListedOnceTheMainScreenShows()
	{
		Make("Cloud", typeof(CloudSave_GameInterface));
		CloudSave_UserSession.add_sku_items = "cash_1; hero_1";
		ServerWWW.pendingSkuItems = "cash_1; hero_1";
		GameObject go = Make("MainMenu", typeof(FadeInOut));
		MainMenu menu = go.AddComponent<MainMenu>();
		menu.mainScreen = new GameObject("MainScreen");
		menu.mainScreen.SetActive(false);
		menu.messageScreen = new GameObject("MessageScreen");
		menu.messageText = Make("MessageText", typeof(TextMesh)).GetComponent<TextMesh>();
		// The items must wait until the session is logged in and the main screen is active. Until
		// then no cash is written.
		Engine.Run(0.5f);
		Assert.False(PlayerPrefs.HasKey("Cash"));
		CloudSave_UserSession.loggedIn = true;
		Engine.Run(0.5f);
		Assert.False(PlayerPrefs.HasKey("Cash"));
		menu.mainScreen.SetActive(true);
		Engine.Run(1.1f);
		// The test expects cash_1 to grant 30000 and hero_1 to grant upgrade 401. Both pending
		// item lists are then cleared.
		Assert.Equal(30000, SaveWrapper.GetInt("Cash"));
		Assert.True(UpgradeManager.Has(401));
		Assert.Equal("Restored from the cloud:\n$30,000\nHero 1", menu.messageText.text);
		Assert.False(menu.mainScreen.activeSelf);
		Assert.True(menu.messageScreen.activeSelf);
		Assert.Equal("", CloudSave_UserSession.add_sku_items);
		Assert.Equal("", ServerWWW.pendingSkuItems);
	}
}
