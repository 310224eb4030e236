/*
 * Checks how translated texts are loaded, kept and updated. The starter switches its object on
 * only once the texts are loaded. A forced language survives Engine.Reset. TranslateUpdater reads
 * a version list from a test server, downloads newer texts into PlayerPrefs, and uses them at
 * once.
 */
using System.IO;
using UnityEngine;
using Xunit;

public class LanguageTests : Scene
{
	[Fact]
	public void StarterLoadsTheTextsBeforeSwitchingItsObjectOn()
	{
		PlayerPrefs.SetString("Language", "PL");
		PlayerPrefs.SetString("locPL", "tCash=Gotowka");
		GameObject hidden = Make("Menu", typeof(TextMesh));
		hidden.SetActive(false);
		hidden.AddComponent<Trl>().key = "tCash";
		Make("Starter", typeof(starter)).GetComponent<starter>().objtostart = hidden;

		// At 0.2 s the object is still off. By 0.4 s it is on and its Trl label shows the text
		// from locPL.
		Engine.Run(0.2f);
		Assert.False(hidden.activeSelf);
		Engine.Run(0.2f);
		Assert.True(hidden.activeSelf);
		Assert.Equal("Gotowka", hidden.GetComponent<TextMesh>().text);
	}

	[Fact]
	public void ForcedLanguageSurvivesARestart()
	{
		ForceLanguage force = Make("Force", typeof(ForceLanguage)).GetComponent<ForceLanguage>();
		force.language = "FR";
		force.Force();
		Engine.Reset();
		Assert.Equal("FR", Trl.ID());
	}
}

public class TranslateUpdaterTests : ServerScene
{
	void RunUpdater()
	{
		Make("Updater", typeof(TranslateUpdater));
		Engine.Run(1);
	}

	[Fact]
	public void ANewerVersionIsDownloadedStoredAndUsedAtOnce()
	{
		// Entries are separated by ';' and their fields by ','. The XX entry's fourth field ends
		// up in AdManager.configFromNet.
		Serve("languages.txt", "EN,English,1200;PL,Polski,1100;XX,-,0,someconfig");
		Serve("locEN.txt", "tCash=Money");
		GameObject label = Make("Label", typeof(TextMesh));
		label.AddComponent<Trl>().key = "tCash";
		RunUpdater();
		Assert.Equal("Money", label.GetComponent<TextMesh>().text);
		Assert.Equal(1200, PlayerPrefs.GetInt("LanVersionEN"));
		Assert.Equal("tCash=Money", PlayerPrefs.GetString("locEN"));
		Assert.Equal("someconfig", AdManager.configFromNet);
	}

	[Fact]
	public void AnEqualVersionDownloadsNothing()
	{
		Serve("languages.txt", "EN,English,1200;XX,-,0,someconfig");
		Serve("locEN.txt", "tCash=Money");
		PlayerPrefs.SetInt("LanVersionEN", 1200);
		RunUpdater();
		// The version list was read, but no text was stored and the built-in "Cash" stays in use.
		Assert.NotNull(TranslateUpdater.versions);
		Assert.False(PlayerPrefs.HasKey("locEN"));
		Assert.Equal("Cash", Trl.Get("tCash"));
	}

	[Fact]
	public void AStoredVersionBelowTheMinimumIsDroppedWithItsText()
	{
		// Nothing is served here, yet a stored version 1000 is removed along with its text, while
		// 1150 in the next test is kept.
		PlayerPrefs.SetString("Language", "EN");
		PlayerPrefs.SetInt("LanVersionEN", 1000);
		PlayerPrefs.SetString("locEN", "tCash=Old");
		RunUpdater();
		Assert.False(PlayerPrefs.HasKey("LanVersionEN"));
		Assert.False(PlayerPrefs.HasKey("locEN"));
		Assert.Equal("Cash", Trl.Get("tCash"));
	}

	[Fact]
	public void AServerAnswering404ChangesNothing()
	{
		PlayerPrefs.SetInt("LanVersionEN", 1150);
		PlayerPrefs.SetString("locEN", "tCash=Kept");
		RunUpdater();
		Assert.Null(TranslateUpdater.versions);
		Assert.Equal(1150, PlayerPrefs.GetInt("LanVersionEN"));
		Assert.Equal("Kept", Trl.Get("tCash"));
	}
}
