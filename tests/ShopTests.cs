/*
 * Tests ShopManagerBase against two store backends, OnePF.OpenIAB and Reign.InAppPurchaseManager,
 * whose paid, prices and consumed collections the tests fill or read. OpenShop picks the backend:
 * reign true keeps the defaults, while false sets Android and Platform.google. It then creates the
 * shop and steps until initialization finishes. Purchases go through BuySku with a Callback that
 * records each call's arguments. Further tests cover restore, free bonuses, non-consumable
 * detection, names, cloud items, and cash bought for a running mission.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// <summary>
/// Records each argument array in call order and always returns null.
/// </summary>
public class Callback : Boo.Lang.ICallable
{
	public List<object[]> calls = new List<object[]>();
	public object Call(object[] args) { calls.Add(args); return null; }
}

public class ShopTests : Scene
{
	protected Callback bought = new Callback();
	protected Callback messages = new Callback();

	protected void OpenShop(bool reign)
	{
		if (!reign)
		{
			Application.platform = RuntimePlatform.Android;
			Platform.google = true;
		}
		Make("Shop", typeof(ShopManagerBase));
		// RunUntil gives up after 10 simulated seconds without failing, so success is asserted
		// separately where needed.
		RunUntil(ShopManagerBase.IsInitializationFinished);
		ShopManagerBase.SetCallbackMessageBox(messages);
	}

	protected void MarkPaid(string sku)
	{
		// Marking in both backends lets the same test body run with either one.
		OnePF.OpenIAB.paid.Add(sku);
		Reign.InAppPurchaseManager.paid.Add(sku);
	}

	protected void Buy(string sku, bool toTeam = false, bool bonus = false)
	{
		ShopManagerBase.BuySku(sku, toTeam, bonus, bought);
		// 0.1 s of steps lets the store answer and the callback fire.
		Engine.Run(0.1f);
	}

	[Theory]
	[InlineData(true, "$3.49")]
	[InlineData(false, "3.49$")]
	public void InitializationSucceedsAndPricesComeFromTheStore(bool reign, string unlisted)
	{
		// Before the shop opens, the price comes from the built-in list.
		Assert.Equal("0.99$", ShopManagerBase.GetSkuRealPrice("cash_1"));
		OnePF.OpenIAB.prices["cash_1"] = "0,99 EUR";
		Reign.InAppPurchaseManager.prices["cash_1"] = "0,99 EUR";
		OpenShop(reign);
		Assert.True(ShopManagerBase.IsInitializationSucceeded());
		Assert.Equal("0,99 EUR", ShopManagerBase.GetSkuRealPrice("cash_1"));
		// cash_5 has no store price, so it keeps a built-in one, formatted "$3.49" with reign and
		// "3.49$" without.
		Assert.Equal(unlisted, ShopManagerBase.GetSkuRealPrice("cash_5"));
	}

	[Theory]
	[InlineData(true)]
	[InlineData(false)]
	public void ItemsOwnedOnAndroidAreGrantedAtStart(bool owned)
	{
		if (owned) MarkPaid("cash_1");
		OpenShop(false);
		// An owned item is granted as 30000 cash and consumed during start-up. With nothing owned,
		// both stay untouched.
		Assert.Equal(owned ? 30000 : 0, SaveWrapper.GetInt("Cash"));
		Assert.Equal(owned, OnePF.OpenIAB.consumed.Contains("cash_1"));
	}

	[Theory]
	[InlineData(true)]
	[InlineData(false)]
	public void AnUnpaidPurchaseFailsAndChangesNothing(bool reign)
	{
		OpenShop(reign);
		Buy("cash_1");
		// A failed purchase reports the sku with false and writes no Cash key.
		Assert.Equal(new object[] { "cash_1", false }, Assert.Single(bought.calls));
		Assert.False(PlayerPrefs.HasKey("Cash"));
	}

	[Theory]
	[InlineData(true)]
	[InlineData(false)]
	public void APaidPurchaseIsAdded(bool reign)
	{
		OpenShop(reign);
		MarkPaid("cash_1");
		MarkPaid("map_pack_1");
		AdManager.ShowBanner();
		Buy("cash_1");
		Buy("map_pack_1");
		Assert.Equal(new object[] { "map_pack_1", true }, bought.calls[1]);
		Assert.Equal(30000, SaveWrapper.GetInt("Cash"));
		Assert.Equal(173, SaveWrapper.GetInt("shopMapPack1"));
		Assert.True(UpgradeManager.Has(110) && UpgradeManager.Has(170));
		// A purchase hides the banner shown before it.
		Assert.False(AdManager.bannerShown);
		// Only the consumable cash_1 is consumed. map_pack_1 is not.
		if (!reign) Assert.Equal(new[] { "cash_1" }, OnePF.OpenIAB.consumed);
	}

	[Fact]
	public void RestoreBringsBackThePaidNonConsumables()
	{
		OpenShop(true);
		Callback restored = new Callback();
		ShopManagerBase.RestorePurchases(restored);
		Engine.Run(0.1f);
		// With nothing paid, restore still calls back once with an empty array.
		Assert.Empty((string[])Assert.Single(restored.calls)[0]);
		MarkPaid("hero_2");
		restored.calls.Clear();
		ShopManagerBase.RestorePurchases(restored);
		Engine.Run(0.1f);
		Assert.Equal(new[] { "hero_2" }, (string[])Assert.Single(restored.calls)[0]);
		Assert.True(UpgradeManager.Has(402));
	}

	[Fact]
	public void AFreeBonusItemIsGivenOnceAfterAPurchase()
	{
		ShopManagerBase.IAPFreeBonusItem = "7 hero_1";
		OpenShop(true);
		MarkPaid("cash_1");
		Buy("cash_1", false, true);
		Assert.True(UpgradeManager.Has(401));
		Assert.Equal("You received a free bonus: Hero 1", Assert.Single(messages.calls)[0]);
		// The upgrade key is deleted so that a second grant would show up again.
		SaveWrapper.DeleteKey("Upgrade401");
		Buy("cash_1", false, true);
		// The second bonus purchase grants nothing, so the bonus is given once.
		Assert.False(UpgradeManager.Has(401));
	}

	[Fact]
	public void AFreeChoiceBonusGivesTheNextChosenItem()
	{
		// The "*" leads to a choice message instead of an item.
		ShopManagerBase.IAPFreeBonusItem = "8 *";
		OpenShop(true);
		MarkPaid("cash_1");
		Buy("cash_1", false, true);
		Assert.Equal("Choose any item as your free bonus.", Assert.Single(messages.calls)[0]);
		// The chosen commanders are reported bought as true although they were never marked paid.
		Buy("commanders", false, true);
		Assert.Equal(new object[] { "commanders", true }, bought.calls[1]);
		Assert.True(UpgradeManager.Has(243));
	}

	[Fact]
	public void NonConsumablesCountAsPurchasedByTheirUpgrades()
	{
		Assert.False(ShopManagerBase.IsNonConsumablePurchased("airstrike"));
		// Each group of keys is set before the matching check, so the asserts show which added key
		// flips the result.
		foreach (int u in new[] { 48, 49, 50 }) SaveWrapper.SetInt("Upgrade" + u, 1);
		Assert.False(ShopManagerBase.IsNonConsumablePurchased("airstrike"));
		SaveWrapper.SetInt("Upgrade104", 1);
		Assert.True(ShopManagerBase.IsNonConsumablePurchased("airstrike"));
		foreach (int u in new[] { 140, 143 }) SaveWrapper.SetInt("Upgrade" + u, 1);
		Assert.False(ShopManagerBase.IsNonConsumablePurchased("apc"));
		SaveWrapper.SetInt("Upgrade145", 1);
		Assert.True(ShopManagerBase.IsNonConsumablePurchased("apc"));
		// A consumable never counts as purchased.
		Assert.False(ShopManagerBase.IsNonConsumablePurchased("cash_1"));
	}

	[Fact]
	public void NamesAndDescriptionsAreTranslatedAndCloudItemsAdded()
	{
		Assert.Equal("$30,000", ShopManagerBase.GetSkuName("cash_1"));
		Assert.Equal("Unlocks the tesla tower and its upgrades.", ShopManagerBase.GetSkuDescription("tesla"));
		// A sku with no translation returns its own name.
		Assert.Equal("gold", ShopManagerBase.GetSkuName("gold"));
		ShopManagerBase.AddItemFromCloud("tesla");
		Assert.True(ShopManagerBase.IsNonConsumablePurchased("tesla"));
	}

	[Fact]
	public void AnUnknownSkuIsLoggedAndChangesNothing()
	{
		System.IO.StringWriter log = new System.IO.StringWriter();
		// stderr is captured, then restored to an auto-flushing writer over the standard error
		// stream so later output is not lost.
		System.Console.SetError(log);
		ShopManagerBase.AddItemFromCloud("nothing");
		System.Console.SetError(new System.IO.StreamWriter(System.Console.OpenStandardError()) { AutoFlush = true });
		Assert.Contains("IAP: AddPurchasedSku unknown sku nothing", log.ToString());
		Assert.False(PlayerPrefs.HasKey("Cash"));
	}

	[Fact]
	public void XiaomiPricesFollowItsTable()
	{
		OpenShop(true);
		// Both prices come back unchanged.
		Assert.Equal(1.49f, ShopManagerBase.instance.GetPriceMi(1.49f));
		Assert.Equal(12.34f, ShopManagerBase.instance.GetPriceMi(12.34f));
	}
}

public class ShopInMissionTests : MissionScene
{
	[Fact]
	public void CashCanGoToTheRunningMissionAndUnlocksRefreshTheTeamsButtons()
	{
		MissionManager.mIndexD = 5;
		Build();
		Make("Shop", typeof(ShopManagerBase));
		RunUntil(ShopManagerBase.IsInitializationFinished);
		foreach (string sku in new[] { "cash_1", "commanders", "hero_1", "apc", "tesla", "airstrike" })
		{
			Reign.InAppPurchaseManager.paid.Add(sku);
			// toTeam is true and no callback is passed.
			ShopManagerBase.BuySku(sku, true, false, null);
		}
		Engine.Run(0.1f);
		Assert.Equal(30200, team.GetCash());
		// The team ends with 30200 cash while the save has no Cash key, so the cash went to the
		// mission.
		Assert.False(PlayerPrefs.HasKey("Cash"));
		foreach (int i in new[] { 14, 15, 24, 25, 26, 27, 28 }) Assert.True(sbutton[i].activeSelf);
		Assert.True(team.airstrikeButton.activeSelf);
		Assert.True(UpgradeManager.Has(140) && UpgradeManager.Has(142));
	}
}
