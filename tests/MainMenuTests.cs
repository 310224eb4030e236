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
		menu.SendMessage("StartGame", 1);
		menu.SendMessage("Upgrades", 0);
		Assert.Equal(1, MissionManager.difficulty);
		Engine.Run(0.4f);
		Assert.Equal("missions", Application.loadedLevelName);
	}

	[Fact]
	public void ExitHidesTheBannerAndQuits()
	{
		Assert.True(AdManager.bannerShown);
		menu.SendMessage("Exit");
		Assert.False(AdManager.bannerShown);
		Engine.Run(0.4f);
		Assert.True(Application.isQuitting);
	}
}
