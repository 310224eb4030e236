// Stand-in for the ad networks: a reward video always plays at once, the offer wall is not available, the banner is only a flag.
using System;
using UnityEngine;

public static class AdManager
{
	public static bool bannerShown;
	public static string configFromNet;

	public static void Reset() { bannerShown = false; configFromNet = null; }
	public static void ShowBanner() { bannerShown = true; }
	public static void HideBanner() { bannerShown = false; }

	public static bool CheckBannerOff()
	{
		if (!PlayerPrefs.HasKey("shopMapPack1")) return false;
		HideBanner();
		return true;
	}

	public static bool IsWatchAdvertisementRewardPossible() { return true; }
	public static bool IsAvailableRewardVideoAd() { return true; }
	public static void ShowRewardVideoAd(Action rewardCallback) { rewardCallback(); }
	public static bool IsIronSourceOfferWallAvailable() { return false; }
	public static void ShowIronSourceOfferWall() { }
	public static void LoadedConfigFromNet(string text) { configFromNet = text; }
}
