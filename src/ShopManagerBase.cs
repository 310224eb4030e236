/*
 * Runs in-app purchasing as a single persistent MonoBehaviour, using the Reign plugin or OpenIAB
 * depending on Platform.useReignIAP. The static catalogue from FillInAppItems supplies sku ids,
 * localized name keys, consumable flags and fallback prices, and store-reported prices replace
 * those fallbacks once they arrive in realPrices. A buy runs BuySku, then BuySkuInt1, then
 * BuySkuInt2, which records the pending sku in the buying* fields. The store callback then reaches
 * FinishPurchasing, which grants the item through AddPurchasedSku as SaveWrapper keys and clears
 * the pending state. Start launches an initialization coroutine that must finish successfully
 * before buys or restores are accepted, and Update applies queued free bonuses and, under Reign,
 * drains restored items through ReignStep.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using OnePF;
using Reign;
using ICallable = Boo.Lang.ICallable;

[Serializable]
public class ShopManagerBase : MonoBehaviour
{
	/// <summary>
	/// Prefixes for consumable and durable sku ids; the SKU_* fields below are concatenated from
	/// them once during static initialization, so later changes to these prefixes do not alter the
	/// SKU_* values.
	/// </summary>
	[NonSerialized] static string prefix_con = string.Empty;
	[NonSerialized] static string prefix_dur = string.Empty;

	/// <summary>
	/// Singleton set in Awake and cleared in OnDestroy; every static entry point that needs
	/// instance state checks it first and falls back when it is missing.
	/// </summary>
	[NonSerialized] public static ShopManagerBase instance;

	[NonSerialized] public static string SKU_CASH_1 = prefix_con + "cash_1"; // 30000 0.99 consumable
	[NonSerialized] public static string SKU_CASH_2 = prefix_con + "cash_2"; // 60000 1.49 consumable
	[NonSerialized] public static string SKU_CASH_3 = prefix_con + "cash_3"; // 110000 1.99 consumable
	[NonSerialized] public static string SKU_CASH_4 = prefix_con + "cash_4"; // 200000 2.49 consumable
	[NonSerialized] public static string SKU_CASH_5 = prefix_con + "cash_5"; // 320000 3.49/2.99 consumable
	[NonSerialized] public static string SKU_UPGR = prefix_dur + "cheap_upgr"; // cheap upgrades 1.49/1.99 non-consumable
	[NonSerialized] public static string SKU_MAP_1 = prefix_dur + "map_pack_1"; // remove ads 1.49 non-consumable
	[NonSerialized] public static string SKU_COMMANDERS = prefix_dur + "commanders"; // 1.99 non-consumable
	[NonSerialized] public static string SKU_CASH_6 = prefix_con + "cash_6"; // 500000 4.49/3.99 consumable
	[NonSerialized] public static string SKU_HERO_1 = prefix_dur + "hero_1"; // 1.49/0.99 non-consumable
	[NonSerialized] public static string SKU_HERO_2 = prefix_dur + "hero_2"; // 1.99 non-consumable
	[NonSerialized] public static string SKU_HERO_3 = prefix_dur + "hero_3"; // 2.49/1.99 non-consumable
	[NonSerialized] public static string SKU_HERO_4 = prefix_dur + "hero_4"; // 2.49/1.99 non-consumable
	[NonSerialized] public static string SKU_AIRSTRIKE = prefix_dur + "airstrike"; // 0.99 non-consumable
	[NonSerialized] public static string SKU_APC = prefix_dur + "apc"; // 0.99 non-consumable
	[NonSerialized] public static string SKU_TESLA = prefix_dur + "tesla"; // 0.99 non-consumable

	/// <summary>
	/// Expected as "&lt;id&gt; &lt;sku&gt;" separated by a space, where a sku of "*" means the
	/// player may pick any item; parsed by GetFreeBonusItemSku and GetFreeBonusItemId.
	/// </summary>
	[NonSerialized] public static string IAPFreeBonusItem = string.Empty;

	/// <summary>
	/// Set by OnOpenIABReceivedSkuDetails; InitializeOpenIAB polls it for at most 20 seconds after
	/// querying inventory.
	/// </summary>
	private bool openIABReceivedInventory = false;
	/// <summary>
	/// Pending purchase state written by BuySkuInt2 and reset by FinishPurchasing; only one
	/// purchase is tracked, so a second buy before the first finishes overwrites it.
	/// </summary>
	private string buyingSku = string.Empty;
	private ICallable buyingEndCallback;
	private bool buyingCashForIngameTeam = false;
	private bool buyingUseFreeBonuses = false;

	/// <summary>
	/// BuySkuInt2 and RestorePurchasesInt2 proceed only when both of these are true.
	/// </summary>
	private bool finishedInitialization = false;
	private bool initializationSucceeded = false;
	private bool isApplicationQuit = false;

	private bool restorePurchasesExecuted = false;
	/// <summary>
	/// Queue of restored ids waiting for ReignStep, which removes each entry once it is granted or
	/// re-bought; ReignRestoreCallback keeps it free of duplicates.
	/// </summary>
	private List<string> restorePurchasedItems = new List<string>();
	private ICallable restoreEndCallback;

	/// <summary>
	/// addFreeBonusItem is raised by FinishPurchasing and consumed on the next Update;
	/// addNextFreeBonusItem makes the next BuySkuInt2 with useFreeBonuses grant its sku without the
	/// store.
	/// </summary>
	private bool addFreeBonusItem = false;
	private bool addNextFreeBonusItem = false;

	/// <summary>
	/// Invoked with a single localized message string whenever a free bonus is granted or chosen.
	/// </summary>
	private ICallable callbackMessageBox;

	/// <summary>
	/// Store-reported sku and price pairs, replaced wholesale by each details callback; while null,
	/// GetSkuRealPrice falls back to catalogue prices.
	/// </summary>
	[NonSerialized] static InAppItem[] realPrices;

	// Reign

	private bool reignReceivedRestore = false;
	/// <summary>
	/// Flags polled by InitializeReign while it waits on the asynchronous Reign callbacks.
	/// </summary>
	private bool reignReceivedProductInfo = false;
	private bool reignCreated = false;
	/// <summary>
	/// Every distinct id of the current restore, handed to restoreEndCallback; unlike
	/// restorePurchasedItems it is not drained by ReignStep.
	/// </summary>
	private List<string> reignRestorePurchasedItems = new List<string>();

	/// <summary>
	/// Builds a new array on every call; its order sets the order of FillSKUs and therefore of
	/// store registration, and every lookup helper scans it linearly.
	/// </summary>
	public static InAppItem[] FillInAppItems()
	{
		List<InAppItem> list = new List<InAppItem>();
		list.AddRange(new InAppItem[]
		{
			new InAppItem(SKU_CASH_1, true, "0.99", "tCash_1_short", "tCash_1_Descr"), 
			new InAppItem(SKU_CASH_2, true, "1.49", "tCash_2_short", "tCash_2_Descr"), 
			new InAppItem(SKU_CASH_3, true, "1.99", "tCash_3_short", "tCash_3_Descr"), 
			new InAppItem(SKU_CASH_4, true, "2.49", "tCash_4_short", "tCash_4_Descr"),
			new InAppItem(SKU_CASH_5, true, "3.49/2.99", "tCash_5_short", "tCash_5_Descr"),
			new InAppItem(SKU_UPGR, false, "1.49/1.99", "tCheapUpgrades_short", "tCheapUpgrades_Descr"),
			new InAppItem(SKU_MAP_1, false, "1.49", "tRemoveAd", "tRemoveAd_Descr"),
			new InAppItem(SKU_COMMANDERS, false, "1.99", "tActivateAllCommanders_short", "tActivateAllCommanders_Descr"),
			new InAppItem(SKU_CASH_6, true, "4.49/3.99", "tCash_6_short", "tCash_6_Descr"),
			new InAppItem(SKU_HERO_1, false, "1.49/0.99", "tuHero1Short", "tuHero1D"),
			new InAppItem(SKU_HERO_2, false, "1.99", "tuHero2Short", "tuHero2D"),
			new InAppItem(SKU_HERO_3, false, "2.49/1.99", "tuHero3Short", "tuHero3D"),
			new InAppItem(SKU_HERO_4, false, "2.49/1.99", "tuHero4Short", "tuHero4D"),
			new InAppItem(SKU_AIRSTRIKE, false, "0.99", "tAirstrike_short", "tAirstrike_Descr"),
			new InAppItem(SKU_APC, false, "0.99", "tAPC_short", "tAPC_Descr"),
			new InAppItem(SKU_TESLA, false, "0.99", "tTesla_short", "tTesla_Descr")
		});
		return list.ToArray();
	}

	/// <summary>
	/// Normalizes the sku, then grants its effect by writing SaveWrapper keys or adding cash, and
	/// saves at the end in every case. Cash goes to the live team only when cashToTeam is true and
	/// TeamManager.instance exists; otherwise it is added to the saved "Cash" total.
	/// </summary>
	protected static void AddPurchasedSku(string sku, bool cashToTeam)
	{
		sku = GetSkuWithPrefix(sku);

		DevConsole.Log("IAP: AddPurchasedSku sku=" + sku + " cashToTeam=" + cashToTeam);

		// The keys written for non-consumables are the ones IsNonConsumablePurchased checks with
		// HasKey, so the two methods must stay in step.
		if (sku == SKU_MAP_1)
		{
			SaveWrapper.SetInt("shopMapPack1", 173);
			SaveWrapper.SetInt("Upgrade110", 1);
			SaveWrapper.SetInt("Upgrade170", 1);

			AdManager.CheckBannerOff();
		}
		else if (sku == SKU_COMMANDERS)
		{
			SaveWrapper.SetInt("Upgrade240", 1);
			SaveWrapper.SetInt("Upgrade241", 1);
			SaveWrapper.SetInt("Upgrade242", 1);
			SaveWrapper.SetInt("Upgrade243", 1);
			if (TeamManager.instance) TeamManager.instance.ActivateRecruitButtons();
		}
		else if (sku == SKU_UPGR)
		{
			SaveWrapper.SetInt("shopCheapUpgrades", 173);
		}
		else if (sku == SKU_CASH_1)
		{
			// Example: with cashToTeam false and a saved Cash of 1000, Cash becomes 31000.
			if (cashToTeam && TeamManager.instance) TeamManager.instance.AddCash(30000);
			else SaveWrapper.SetInt("Cash", SaveWrapper.GetInt("Cash") + 30000);
		}
		else if (sku == SKU_CASH_2)
		{
			if (cashToTeam && TeamManager.instance) TeamManager.instance.AddCash(60000);
			else SaveWrapper.SetInt("Cash", SaveWrapper.GetInt("Cash") + 60000);
		}
		else if (sku == SKU_CASH_3)
		{
			if (cashToTeam && TeamManager.instance) TeamManager.instance.AddCash(110000);
			else SaveWrapper.SetInt("Cash", SaveWrapper.GetInt("Cash") + 110000);
		}
		else if (sku == SKU_CASH_4)
		{
			if (cashToTeam && TeamManager.instance) TeamManager.instance.AddCash(200000);
			else SaveWrapper.SetInt("Cash", SaveWrapper.GetInt("Cash") + 200000);
		}
		else if (sku == SKU_CASH_5)
		{
			if (cashToTeam && TeamManager.instance) TeamManager.instance.AddCash(320000);
			else SaveWrapper.SetInt("Cash", SaveWrapper.GetInt("Cash") + 320000);
		}
		else if (sku == SKU_CASH_6)
		{
			if (cashToTeam && TeamManager.instance) TeamManager.instance.AddCash(500000);
			else SaveWrapper.SetInt("Cash", SaveWrapper.GetInt("Cash") + 500000);
		}
		else if (sku == SKU_HERO_1)
		{
			SaveWrapper.SetInt("Upgrade401", 1);
			if (TeamManager.instance) TeamManager.instance.ActivateRecruitButtons();
		}
		else if (sku == SKU_HERO_2)
		{
			SaveWrapper.SetInt("Upgrade402", 1);
			if (TeamManager.instance) TeamManager.instance.ActivateRecruitButtons();
		}
		else if (sku == SKU_HERO_3)
		{
			SaveWrapper.SetInt("Upgrade403", 1);
			if (TeamManager.instance) TeamManager.instance.ActivateRecruitButtons();
		}
		else if (sku == SKU_HERO_4)
		{
			SaveWrapper.SetInt("Upgrade404", 1);
			if (TeamManager.instance) TeamManager.instance.ActivateRecruitButtons();
		}
		else if (sku == SKU_AIRSTRIKE)
		{
			SaveWrapper.SetInt("shopUpgrAirstrike", 1);
			SaveWrapper.SetInt("Upgrade101", 1);
			SaveWrapper.SetInt("Upgrade48", 1);
			SaveWrapper.SetInt("Upgrade49", 1);
			SaveWrapper.SetInt("Upgrade50", 1);
			SaveWrapper.SetInt("Upgrade102", 1);
			SaveWrapper.SetInt("Upgrade103", 1);
			SaveWrapper.SetInt("Upgrade104", 1);
			if (TeamManager.instance) TeamManager.instance.ActivateAirstrikeButton();
		}
		else if (sku == SKU_APC)
		{
			SaveWrapper.SetInt("shopUpgrAPC", 1);
			SaveWrapper.SetInt("Upgrade140", 1);
			SaveWrapper.SetInt("Upgrade143", 1);
			SaveWrapper.SetInt("Upgrade144", 1);
			SaveWrapper.SetInt("Upgrade141", 1);
			SaveWrapper.SetInt("Upgrade145", 1);
			SaveWrapper.SetInt("Upgrade142", 1);
			if (TeamManager.instance) TeamManager.instance.ActivateRecruitButtons();
		}
		else if (sku == SKU_TESLA)
		{
			SaveWrapper.SetInt("shopUpgrTesla", 1);
			SaveWrapper.SetInt("Upgrade151", 1);
			SaveWrapper.SetInt("Upgrade155", 1);
			SaveWrapper.SetInt("Upgrade152", 1);
			SaveWrapper.SetInt("Upgrade153", 1);
			SaveWrapper.SetInt("Upgrade154", 1);
			if (TeamManager.instance) TeamManager.instance.ActivateRecruitButtons();
		}
		else if (sku != "gold_in_nomal")
		{
			DevConsole.Log("IAP: AddPurchasedSku unknown sku " + sku);
			Debug.LogError("IAP: AddPurchasedSku unknown sku " + sku);
		}
		SaveWrapper.Save();
	}

	/// <summary>
	/// Ownership is decided by key presence only, whatever value was stored. For airstrike, APC and
	/// tesla, the shop flag or enough individual upgrades counts as owned: at least 4 of 7, 3 of 6
	/// and 3 of 5 respectively. For example, an APC check with only Upgrade140, Upgrade141 and
	/// Upgrade142 present gives cnt 3 and returns true. Consumables and unknown skus log an error
	/// and return false.
	/// </summary>
	public static bool IsNonConsumablePurchased(string sku)
	{
		sku = GetSkuWithPrefix(sku);

		int cnt = 0;

		if (sku == SKU_MAP_1) return SaveWrapper.HasKey("shopMapPack1"); 
		else if (sku == SKU_COMMANDERS) return SaveWrapper.HasKey("Upgrade240"); 
		else if (sku == SKU_UPGR) return SaveWrapper.HasKey("shopCheapUpgrades"); 
		else if (sku == SKU_HERO_1) return SaveWrapper.HasKey("Upgrade401"); 
		else if (sku == SKU_HERO_2) return SaveWrapper.HasKey("Upgrade402"); 
		else if (sku == SKU_HERO_3) return SaveWrapper.HasKey("Upgrade403"); 
		else if (sku == SKU_HERO_4) return SaveWrapper.HasKey("Upgrade404");
		else if (sku == SKU_AIRSTRIKE)
		{
			if (SaveWrapper.HasKey("shopUpgrAirstrike")) return true;
			cnt = 0;
			if (SaveWrapper.HasKey("Upgrade101")) cnt++;
			if (SaveWrapper.HasKey("Upgrade48")) cnt++;
			if (SaveWrapper.HasKey("Upgrade49")) cnt++;
			if (SaveWrapper.HasKey("Upgrade50")) cnt++;
			if (SaveWrapper.HasKey("Upgrade102")) cnt++;
			if (SaveWrapper.HasKey("Upgrade103")) cnt++;
			if (SaveWrapper.HasKey("Upgrade104")) cnt++;
			return cnt >= 4;
		}
		else if (sku == SKU_APC)
		{
			if (SaveWrapper.HasKey("shopUpgrAPC")) return true;
			if (SaveWrapper.HasKey("Upgrade140")) cnt++;
			if (SaveWrapper.HasKey("Upgrade143")) cnt++;
			if (SaveWrapper.HasKey("Upgrade144")) cnt++;
			if (SaveWrapper.HasKey("Upgrade141")) cnt++;
			if (SaveWrapper.HasKey("Upgrade145")) cnt++;
			if (SaveWrapper.HasKey("Upgrade142")) cnt++;
			return cnt >= 3;
		}
		else if (sku == SKU_TESLA)
		{
			if (SaveWrapper.HasKey("shopUpgrTesla")) return true;
			if (SaveWrapper.HasKey("Upgrade151")) cnt++;
			if (SaveWrapper.HasKey("Upgrade155")) cnt++;
			if (SaveWrapper.HasKey("Upgrade152")) cnt++;
			if (SaveWrapper.HasKey("Upgrade153")) cnt++;
			if (SaveWrapper.HasKey("Upgrade154")) cnt++;
			return cnt >= 3;
		}
		DevConsole.Log("IAP: IsNonConsumablePurchased unknown sku " + sku);
		Debug.LogError("IAP: IsNonConsumablePurchased unknown sku " + sku);
		return false;
	}

	public static string[] FillSKUs()
	{
		InAppItem[] items = FillInAppItems();
		// The result holds only catalogue skus, in catalogue order; the extra OpenIAB-only id is
		// appended later in InitializeOpenIAB.
		string[] skus = new string[items.Length];
		for (int i = 0; i < items.Length; i++)
			skus[i] = items[i].sku;
		return skus;
	}

	/// <summary>
	/// Runs its search only when prefix_con is non-empty and the sku starts with neither prefix. It
	/// then looks for the catalogue entry whose unprefixed id equals sku, ignoring case. A
	/// consumable match gets prefix_con, while a durable match or no match at all gets prefix_dur.
	/// Every other input is returned unchanged.
	/// </summary>
	public static string GetSkuWithPrefix(string sku)
	{
		if (prefix_con.Length > 0 && !sku.StartsWith(prefix_con, StringComparison.OrdinalIgnoreCase)
			&& !sku.StartsWith(prefix_dur, StringComparison.OrdinalIgnoreCase))
		{
			bool con = false;
			InAppItem[] items = FillInAppItems();
			for (int i = 0; i < items.Length; i++)
			{
				// Each entry is classified by testing its id against prefix_dur first; any entry
				// that does not start with it is treated as consumable and stripped by
				// prefix_con's length.
				if (items[i].sku.StartsWith(prefix_dur, StringComparison.OrdinalIgnoreCase))
				{
					if (string.Equals(sku, items[i].sku.Substring(prefix_dur.Length), StringComparison.OrdinalIgnoreCase))
						break;
				}
				else
				{
					if (string.Equals(sku, items[i].sku.Substring(prefix_con.Length), StringComparison.OrdinalIgnoreCase))
					{
						con = true;
						break;
					}
				}
			}
			if (con) sku = prefix_con + sku;
			else sku = prefix_dur + sku;
		}
		return sku;
	}

	/// <summary>
	/// Case-insensitive lookup that returns null for ids outside the catalogue. The name and
	/// description helpers then fall back to the raw sku, and GetSkuIsConsumable reports false.
	/// </summary>
	public static InAppItem GetSkuItem(string sku)
	{
		sku = GetSkuWithPrefix(sku);

		InAppItem[] items = FillInAppItems();
		for (int i = 0; i < items.Length; i++)
		{
			if (string.Equals(sku, items[i].sku, StringComparison.OrdinalIgnoreCase))
				return items[i];
		}
		return null;
	}

	public static string GetSkuName(string sku)
	{
		InAppItem item = GetSkuItem(sku);
		return (item == null) ? sku : Trl.Get(item.name);
	}

	public static string GetSkuDescription(string sku)
	{
		InAppItem item = GetSkuItem(sku);
		return (item == null) ? sku : Trl.Get(item.description);
	}

	public static bool GetSkuIsConsumable(string sku)
	{
		InAppItem item = GetSkuItem(sku);
		return (item != null && item.consumable);
	}

	/// <summary>
	/// Prefers the store's formatted price string verbatim. Otherwise it appends "$" to the
	/// catalogue price, so "0.99" becomes "0.99$", and it returns an empty string for an unknown
	/// sku.
	/// </summary>
	public static string GetSkuRealPrice(string sku)
	{
		sku = GetSkuWithPrefix(sku);

		if (realPrices != null)
		{
			for (int i = 0; i < realPrices.Length; i++)
			{
				if (string.Equals(sku, realPrices[i].sku, StringComparison.OrdinalIgnoreCase))
					return realPrices[i].price;
			}
		}

		InAppItem item = GetSkuItem(sku);
		return (item != null) ? (item.price + "$") : string.Empty;
	}

	/// <summary>
	/// True only when a bonus sku is configured and its id has not been marked used yet.
	/// </summary>
	public static bool HaveFreeBonusItem()
	{
		string sku = GetFreeBonusItemSku();
		int id = GetFreeBonusItemId();

		if (sku.Length == 0)
			return false;

		if (HaveUsedFreeBonusItem(id))
			return false;
		
		return true;
	}

	public static string GetFreeBonusItemSku()
	{
		string param = IAPFreeBonusItem;
		if (param.Length == 0)
			return string.Empty;

		// " "[0] is the space character, so tokens are split on single spaces.
		string[] splits = param.Split(" "[0]);
		if (splits.Length < 2)
			return string.Empty;

		string sku = splits[1];
		// "*" is kept literally because Update checks for it to switch into pick-any-item mode.
		if (sku != "*")
			sku = GetSkuWithPrefix(sku);

		return sku;
	}

	public static int GetFreeBonusItemId()
	{
		string param = IAPFreeBonusItem;
		if (param.Length == 0)
			return 0;

		string[] splits = param.Split(" "[0]);
		// int.Parse throws a FormatException if the first token is not an integer.
		return (splits.Length >= 2) ? int.Parse(splits[0]) : 0;
	}

	public static void SetUsedFreeBonusItem(int bonusId)
	{
		// Saved immediately, so the bonus counts as used even if the app closes before the grant
		// finishes; for example, id 7 writes "FreeBonusItem7".
		SaveWrapper.SetInt("FreeBonusItem" + bonusId, 1);
		SaveWrapper.Save();
	}

	public static bool HaveUsedFreeBonusItem(int bonusId)
	{
		return SaveWrapper.HasKey("FreeBonusItem" + bonusId) ? true : false;
	}

	public static bool IsAddNextFreeBonusItem()
	{
		return instance && instance.addNextFreeBonusItem;
	}

	/// <summary>
	/// Grants without a store transaction; any cash goes to the saved total, never to the live
	/// team.
	/// </summary>
	public static void AddItemFromCloud(string sku)
	{
		sku = GetSkuWithPrefix(sku);
		AddPurchasedSku(sku, false);
	}

	/// <summary>
	/// Debug entry that starts real buys for three fixed skus; any other value does nothing.
	/// </summary>
	public virtual void TestFun(int p)
	{
		DevConsole.Log("TestFun " + p);
		switch (p)
		{
			case 1: BuySku(SKU_CASH_1, false, false, null); break;
			case 2: BuySku(SKU_CASH_5, false, false, null); break;
			case 3: BuySku(SKU_UPGR, false, false, null); break;
		}
	}

	public static bool IsInitializationFinished()
	{
		return instance && instance.finishedInitialization;
	}

	public static bool IsInitializationSucceeded()
	{
		return instance && instance.initializationSucceeded;
	}

	/// <summary>
	/// The callback receives (sku, succeeded). Without an instance it is called at once with false
	/// and the prefixed sku.
	/// </summary>
	public static void BuySku(string sku, bool cashForIngameTeam, bool useFreeBonuses, ICallable endCallback)
	{
		sku = GetSkuWithPrefix(sku);

		if (instance)
			instance.BuySkuInt1(sku, cashForIngameTeam, useFreeBonuses, endCallback);
		else
		{
			DevConsole.Log("BuySku - no instance");
			if (endCallback != null) endCallback.Call(new object[] { sku, false });
		}
	}

	/// <summary>
	/// Without an instance the callback gets { false }, whereas a completed Reign restore passes an
	/// array of ids instead.
	/// </summary>
	public static void RestorePurchases(ICallable endCallback)
	{
		if (instance)
			instance.RestorePurchasesInt1(endCallback);
		else
		{
			DevConsole.Log("RestorePurchases - no instance");
			if (endCallback != null) endCallback.Call(new object[] { false });
		}
	}

	public static void SetCallbackMessageBox(ICallable callback)
	{
		if (instance)
			instance.callbackMessageBox = callback;
	}

	#region UnityRoutines

	/// <summary>
	/// A second copy destroys itself, so exactly one manager survives scene loads. The store
	/// components are added here, before Start, so the SendMessage calls in InitializeOpenIAB find
	/// receivers.
	/// </summary>
	protected virtual void Awake()
	{
		if (instance != null)
		{
			Destroy(gameObject);
			return;
		}
		instance = this;

		DontDestroyOnLoad(gameObject);

		if (Platform.useReignIAP)
			gameObject.AddComponent(typeof(ReignServices));
		else
		{
			gameObject.AddComponent(typeof(ShopEvents));
			gameObject.AddComponent(typeof(OpenIABEventManager));
		}
	}

	protected virtual void Start()
	{
		DevConsole.Log("IAP: Start");

		if (Platform.useReignIAP)
			StartCoroutine(InitializeReign());
		else
			StartCoroutine(InitializeOpenIAB());
	}

	protected virtual void OnApplicationQuit()
	{
		isApplicationQuit = true;
	}

	/// <summary>
	/// The guard keeps a duplicate destroyed in Awake from shutting down the store or clearing the
	/// live instance.
	/// </summary>
	protected virtual void OnDestroy()
	{
		if (instance != this)
			return;

		if (Platform.useReignIAP)
			UninitializeReign();
		else
			UninitializeOpenIAB();

		instance = null;

		DevConsole.Log("IAP: OnDestroy");
	}
	
	protected virtual void Update()
	{
		// The grant runs one frame after FinishPurchasing raised the flag. SetUsedFreeBonusItem is
		// called before granting so the bonus is given at most once.
		if (addFreeBonusItem)
		{
			addFreeBonusItem = false;
			if (HaveFreeBonusItem())
			{
				string sku = GetFreeBonusItemSku();
				int id = GetFreeBonusItemId();
				SetUsedFreeBonusItem(id);
				// A "*" bonus grants nothing now; it arms addNextFreeBonusItem so the player's
				// next purchase with useFreeBonuses becomes free.
				if (sku == "*")
				{
					DevConsole.Log("IAP: Adding next free bonus item id=" + id);
					addNextFreeBonusItem = true;
					if (callbackMessageBox != null) callbackMessageBox.Call(new object[] { Trl.Get("tIAPInfoGetBonusAnyItemNow") });
				}
				else
				{
					DevConsole.Log("IAP: Adding free bonus item id=" + id + " sku=" + sku);
					AddPurchasedSku(sku, false);
					if (callbackMessageBox != null) callbackMessageBox.Call(new object[] { string.Format(Trl.Get("tIAPReceivedFreeBonusItem"), GetSkuName(sku)) });
				}
			}
		}

		// Called every frame; it returns at once unless Reign is in use.
		ReignStep();
	}
	#endregion

	protected virtual void BuySkuInt1(string sku, bool cashForIngameTeam, bool useFreeBonuses, ICallable endCallback)
	{
		StartCoroutine(BuySkuInt2(sku, cashForIngameTeam, useFreeBonuses, endCallback));
	}

	/// <summary>
	/// Returns without invoking endCallback when initialization has not finished or has failed.
	/// </summary>
	protected virtual IEnumerator BuySkuInt2(string sku, bool cashForIngameTeam, bool useFreeBonuses, ICallable endCallback)
	{
		DevConsole.Log("IAP: BuySkuInt sku=" + sku + " cashForIngameTeam=" + cashForIngameTeam + " useFreeBonuses=" + useFreeBonuses);

		if (!finishedInitialization || !initializationSucceeded)
		{
			DevConsole.Log("IAP: !initialized || failed");
			yield break;
		}

		// The free pick skips the store entirely. It waits one frame, grants the sku, reports
		// success and shows the chosen-item message.
		if (useFreeBonuses && addNextFreeBonusItem)
		{
			addNextFreeBonusItem = false;

			DevConsole.Log("IAP -> addNextFreeBonusItem " + sku);

			yield return null;
			AddPurchasedSku(sku, cashForIngameTeam);

			if (endCallback != null) endCallback.Call(new object[] { sku, true });

			if (callbackMessageBox != null) callbackMessageBox.Call(new object[] { string.Format(Trl.Get("tIAPInfoChosenBonusAnyItem"), GetSkuName(sku)) });

			yield break;
		}

		// Pending state is stored before contacting the store because FinishPurchasing and
		// OnOpenIABPurchaseFailed rely on buyingSku to match the result.
		buyingSku = sku;
		buyingCashForIngameTeam = cashForIngameTeam;
		buyingUseFreeBonuses = useFreeBonuses;
		buyingEndCallback = endCallback;
		if (Platform.useReignIAP)
			InAppPurchaseManager.MainInAppAPI.Buy(sku, new InAppPurchaseBuyCallbackMethod(this.ReignBuyCallback));
		else
		{
			// Sent to the OpenIAB components on this GameObject; the result returns through
			// OnOpenIABProcessPurchase or OnOpenIABPurchaseFailed.
			this.gameObject.SendMessage("BuySku", sku);
			DevConsole.Log("IAP: OpenIAB BuySku " + sku);
		}
	}

	protected virtual void FinishPurchasing(string purchasedSku, bool succeeded)
	{
		// A successful purchase also allows the free bonus, and a failed one does not.
		FinishPurchasing(purchasedSku, succeeded, succeeded);
	}

	/// <summary>
	/// Any successful sku is granted, even one that is not pending. Only the pending sku may send
	/// cash to the team, queue a free bonus and invoke buyingEndCallback. The pending state is
	/// cleared on every call, including one for a different sku.
	/// </summary>
	protected virtual void FinishPurchasing(string purchasedSku, bool succeeded, bool addBonus)
	{
		if (succeeded)
		{
			AddPurchasedSku(purchasedSku, (purchasedSku == buyingSku) && buyingCashForIngameTeam);
			if (purchasedSku == buyingSku)
			{
				if (addBonus && buyingUseFreeBonuses && HaveFreeBonusItem())
					addFreeBonusItem = true;
			}
		}
		// The callback must run before the reset below, since it reads buyingSku.
		if ((purchasedSku == buyingSku) && (buyingEndCallback != null))
			buyingEndCallback.Call(new object[] { buyingSku, succeeded });
		buyingSku = string.Empty;
		buyingEndCallback = null;
		buyingUseFreeBonuses = false;
		buyingCashForIngameTeam = false;
	}

	protected virtual void RestorePurchasesInt1(ICallable endCallback)
	{
		RestorePurchasesInt2(endCallback);
	}

	/// <summary>
	/// Returns silently when initialization is incomplete. Under Reign it resets the restore flags
	/// and lists and starts the restore, whose results then arrive one item at a time in
	/// ReignRestoreCallback.
	/// </summary>
	protected virtual void RestorePurchasesInt2(ICallable endCallback)
	{
		if (!finishedInitialization || !initializationSucceeded)
			return;
		restorePurchasesExecuted = true;
		restorePurchasedItems.Clear();
		restoreEndCallback = endCallback;
		if (Platform.useReignIAP)
		{
			reignReceivedRestore = false;
			reignRestorePurchasedItems.Clear();
			InAppPurchaseManager.MainInAppAPI.Restore(new InAppPurchaseRestoreCallbackMethod(this.ReignRestoreCallback));
		}
	}

	/// <summary>
	/// Registers every catalogue sku plus "gold_in_nomal", sends Init, then polls ShopEvents every
	/// 0.2 seconds, yielding each frame until the wall-clock interval passes. If setup fails it
	/// finishes as failed. Otherwise it queries inventory and waits up to 20 seconds for sku
	/// details, marking success even after a timeout, in which case catalogue prices remain in use.
	/// </summary>
	protected virtual IEnumerator InitializeOpenIAB()
	{
		// set the skus to query
		string[] skus = FillSKUs();
		// Copies the catalogue into an array one slot longer so the extra id fits in the last
		// position.
		string[] skus2 = new string[skus.Length + 1];
		int idx = 0;
		for (; idx < skus.Length; idx++)
			skus2[idx] = skus[idx];
		skus2[skus2.Length - 1] = "gold_in_nomal";
		skus = skus2;

		for (idx = 0; idx < skus.Length; idx++)
			this.gameObject.SendMessage("AddSku", skus[idx]);

		// initialize openIAB
		this.gameObject.SendMessage("Init");

		DevConsole.Log("IAP: start waiting");
		DateTime nextWait;
		// This wait has no timeout; it ends only when ShopEvents reports _isInitialized.
		while (!((ShopEvents)this.gameObject.GetComponent(typeof(ShopEvents)))._isInitialized)
		{
			nextWait = DateTime.Now.AddSeconds(0.2f);
			while (DateTime.Now < nextWait)
				yield return null;
		}
		DevConsole.Log("IAP: end waiting");

		if (!((ShopEvents)this.gameObject.GetComponent(typeof(ShopEvents)))._isSucceeded)
		{
			this.initializationSucceeded = false;
			this.finishedInitialization = true;
			yield break;
		}

		this.gameObject.SendMessage("QueryInventory", skus);

		DateTime timeOut = DateTime.Now.AddSeconds(20);
		while (!openIABReceivedInventory && (DateTime.Now < timeOut))
		{
			nextWait = DateTime.Now.AddSeconds(0.2f);
			while (DateTime.Now < nextWait)
				yield return null;
		}

		this.initializationSucceeded = true;
		this.finishedInitialization = true;
		DevConsole.Log("IAP: End InitializeOpenIAB");
	}

	protected virtual void UninitializeOpenIAB()
	{
		this.gameObject.SendMessage("Deinit", SendMessageOptions.DontRequireReceiver);
	}

	/// <summary>
	/// A consumable is consumed before being granted so the store lets it be bought again.
	/// </summary>
	public virtual void OnOpenIABProcessPurchase(Purchase item)
	{
		if (GetSkuIsConsumable(item.Sku))
			OpenIAB.consumeProduct(item);
		FinishPurchasing(item.Sku, true);
	}

	/// <summary>
	/// The failure event carries no sku, so the pending buyingSku is reported as the failed one.
	/// </summary>
	public virtual void OnOpenIABPurchaseFailed(int errorCode)
	{
		FinishPurchasing(buyingSku, false);
	}

	public virtual void OnOpenIABReceivedSkuDetails(List<SkuDetails> skus)
	{
		DevConsole.Log("IAP: ReceivedSkuDetails skus.Count=" + skus.Count);
		openIABReceivedInventory = true;

		// Replaces any earlier price list completely with the received sku details.
		realPrices = new InAppItem[skus.Count];
		for (int i = 0; i < skus.Count; i++)
		{
			realPrices[i] = new InAppItem();
			realPrices[i].sku = skus[i].Sku;
			realPrices[i].price = skus[i].Price;
		}
	}

	/// <summary>
	/// Builds one InAppPurchaseID per catalogue sku and hands the same array to every store slot of
	/// the descriptor. It waits without a timeout for the created callback and then for product
	/// info. A failed creation finishes initialization as failed.
	/// </summary>
	protected virtual IEnumerator InitializeReign()
	{
		// set the skus to query
		string[] skus = FillSKUs();
		List<InAppPurchaseID> inAppIDsList = new List<InAppPurchaseID>();
		for (int i = 0; i < skus.Length; i++)
		{
			string currencySymbol = "$";
			float skuPrice = 0;
			// Trim('$') strips the suffix that GetSkuRealPrice appends, and InvariantCulture makes
			// a dot the decimal separator whatever the device locale; on a parse failure TryParse
			// leaves skuPrice at 0.
			float.TryParse(GetSkuRealPrice(skus[i]).Trim('$'), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out skuPrice);
			if (Platform.androidXiaomi)
			{
				currencySymbol = Trl.Get("tXiaomiCurrency");
				skuPrice = GetPriceMi(skuPrice);
			}
			inAppIDsList.Add(new InAppPurchaseID(
				skus[i],
				(decimal)skuPrice,
				currencySymbol,
				GetSkuIsConsumable(skus[i]) ? InAppPurchaseTypes.Consumable : InAppPurchaseTypes.NonConsumable));
		}
		InAppPurchaseID[] inAppIDs = inAppIDsList.ToArray();

		InAppPurchaseDesc desc = new InAppPurchaseDesc();
		desc.Testing = false;
		desc.Editor_InAppIDs = inAppIDs;
		desc.Steam_InAppIDs = inAppIDs;
		desc.WinRT_InAppPurchaseAPI = InAppPurchaseAPIs.MicrosoftStore;
		desc.WinRT_MicrosoftStore_InAppIDs = inAppIDs;
		desc.WP8_InAppPurchaseAPI = InAppPurchaseAPIs.MicrosoftStore;
		desc.WP8_MicrosoftStore_InAppIDs = inAppIDs;
		desc.BB10_InAppPurchaseAPI = InAppPurchaseAPIs.BlackBerryWorld;
		desc.BB10_BlackBerryWorld_InAppIDs = inAppIDs;
		desc.iOS_InAppPurchaseAPI = InAppPurchaseAPIs.AppleStore;
		desc.iOS_AppleStore_InAppIDs = inAppIDs;
		desc.iOS_AppleStore_SharedSecretKey = string.Empty;
		desc.OSX_InAppPurchaseAPI = InAppPurchaseAPIs.AppleStore_Mac;
		desc.OSX_OSXNative_InAppIDs = inAppIDs;
		// The Android store is picked from Platform flags: amazon is tested before androidXiaomi,
		// and GooglePlay is the default.
		if (Platform.amazon)
			desc.Android_InAppPurchaseAPI = InAppPurchaseAPIs.Amazon;
		else if (Platform.androidXiaomi)
			desc.Android_InAppPurchaseAPI = InAppPurchaseAPIs.Xiaomi;
		else
			desc.Android_InAppPurchaseAPI = InAppPurchaseAPIs.GooglePlay;
		desc.Android_GooglePlay_InAppIDs = inAppIDs;
		desc.Android_GooglePlay_Base64Key = "YOUR_GOOGLE_PLAY_BASE64_KEY";
		desc.Android_Amazon_InAppIDs = inAppIDs;
		desc.Android_Samsung_InAppIDs = inAppIDs;
		desc.Android_Samsung_ItemGroupID = string.Empty;
		desc.Android_Xiaomi_InAppIDs = inAppIDs;
		desc.Android_Xiaomi_AppId = string.Empty;
		desc.Android_Xiaomi_AppKey = string.Empty;

		DevConsole.Log("IAP: Reign.InAppPurchaseManager.Init");
		InAppPurchaseManager.Init(desc, new InAppPurchaseCreatedCallbackMethod(ReignCreatedCallback));

		DevConsole.Log("IAP: start waiting");
		DateTime nextWait;
		while (!reignCreated)
		{
			nextWait = DateTime.Now.AddSeconds(0.2f);
			while (DateTime.Now < nextWait)
				yield return null;
		}
		DevConsole.Log("IAP: end waiting");

		// ReignCreatedCallback sets initializationSucceeded before raising reignCreated, so the
		// result is already known when this check runs.
		if (!initializationSucceeded)
		{
			this.finishedInitialization = true;
			yield break;
		}

		DevConsole.Log("IAP: ReignGetProductsInfo");
		InAppPurchaseManager.MainInAppAPI.GetProductInfo(new InAppPurchaseGetProductInfoCallbackMethod(ReignProductInfoCallback));
		while (!reignReceivedProductInfo)
		{
			nextWait = DateTime.Now.AddSeconds(0.2f);
			while (DateTime.Now < nextWait)
				yield return null;
		}
		DevConsole.Log("IAP: end waiting products info");

		this.initializationSucceeded = true;
		this.finishedInitialization = true;
	}

	private void ReignCreatedCallback(bool succeeded)
	{
		DevConsole.Log("IAP: ReignCreatedCallback: " + succeeded);
		this.reignCreated = true;
		this.initializationSucceeded = succeeded;
	}

	/// <summary>
	/// Rounds the price to whole cents and returns the listed value for that cent amount, or cents
	/// divided by 100 otherwise. Examples: 1.49 gives 149 and then 1.49f, and 1.234 gives 123 and
	/// then 1.23f.
	/// </summary>
	public virtual float GetPriceMi(float priceUSD)
	{
		int a = (int)Mathf.Round(priceUSD * 100);
		switch (a)
		{
			case 99: return 0.99f;
			case 149: return 1.49f;
			case 199: return 1.99f;
			case 249: return 2.49f;
			case 299: return 2.99f;
			case 349: return 3.49f;
			case 399: return 3.99f;
			case 449: return 4.49f;
			case 499: return 4.99f;
			case 549: return 5.49f;
			case 599: return 5.99f;
			case 649: return 6.49f;
			case 699: return 6.99f;
			case 749: return 7.49f;
			case 799: return 7.99f;
			case 849: return 8.49f;
			case 899: return 8.99f;
			case 949: return 9.49f;
			case 999: return 9.99f;
			default: return a / 100f;
		}
	}

	protected virtual void UninitializeReign()
	{
	}

	private void ReignProductInfoCallback(InAppPurchaseInfo[] priceInfos, bool succeeded)
	{
		DevConsole.Log("IAP: ReignGetProductsInfo succeeded=" + succeeded + " itemsCount=" + ((priceInfos == null) ? -1 : priceInfos.Length));

		// On failure realPrices keeps its previous contents, but the flag below is set either way
		// so InitializeReign can continue; a null priceInfos is logged as -1.
		if (succeeded)
		{
			realPrices = new InAppItem[priceInfos.Length];
			for (int i = 0; i < priceInfos.Length; i++)
			{
				realPrices[i] = new InAppItem();
				realPrices[i].sku = priceInfos[i].ID;
				realPrices[i].price = priceInfos[i].FormattedPrice;
			}
		}

		this.reignReceivedProductInfo = true;
	}

	private void ReignBuyCallback(string inAppID, string receipt, bool succeeded)
	{
		DevConsole.Log("IAP: ReignBuyCallback " + inAppID + " succeeded=" + succeeded);
		// Reign passes the bought id, which FinishPurchasing compares with buyingSku to decide on
		// the callback and bonus.
		FinishPurchasing(inAppID, succeeded);
	}

	private void ReignRestoreBuyCallback(string inAppID, string receipt, bool succeeded)
	{
		DevConsole.Log("IAP: ReignRestoreBuyCallback " + inAppID + " succeeded=" + succeeded);
		// A failed re-buy of a restored consumable is only logged; nothing is granted or reported.
		if (succeeded)
			FinishPurchasing(inAppID, true);
	}

	/// <summary>
	/// Called once per restored item. A successful id is added to both lists only the first time it
	/// appears, checked by a linear scan. reignReceivedRestore is raised on every call, failed ones
	/// included.
	/// </summary>
	private void ReignRestoreCallback(string inAppID, bool succeeded)
	{
		if (succeeded)
		{
			DevConsole.Log("IAP: Restore -> add to restorePurchasedItems " + inAppID);
			int i = 0;
			for (; i < restorePurchasedItems.Count; i++)
			{
				if (restorePurchasedItems[i] == inAppID)
					break;
			}
			if (i >= restorePurchasedItems.Count)
			{
				restorePurchasedItems.Add(inAppID);
				reignRestorePurchasedItems.Add(inAppID);
			}
		}
		this.reignReceivedRestore = true;
	}

	/// <summary>
	/// Each frame under Reign it grants restored non-consumables, or every restored item when
	/// Platform.steam is set, right away. Remaining consumables are re-bought one per frame, except
	/// under amazonAppstore, where they are dropped. The restore callback fires once the queue is
	/// empty.
	/// </summary>
	private void ReignStep()
	{
		if (!Platform.useReignIAP)
			return;

		// This check precedes the draining loop. Example: a restore of one non-consumable is
		// granted during frame one, and frame two sees an empty queue and fires the callback with
		// that id.
		if (reignReceivedRestore && restorePurchasedItems.Count == 0)
		{
			DevConsole.Log("IAP: ReignStep -> reignReceivedRestore");
			reignReceivedRestore = false;
			if (restoreEndCallback != null)
			{
				DevConsole.Log("IAP: ReignStep -> restoreEndCallback");
				restoreEndCallback.Call(new object[] { reignRestorePurchasedItems.ToArray() });
			}
		}

		// i advances only when nothing is removed, because RemoveAt shifts the next entry into
		// slot i.
		for (int i = 0; i < restorePurchasedItems.Count; )
		{
			string sku = restorePurchasedItems[i];
			if (!GetSkuIsConsumable(sku) || Platform.steam)
			{
				DevConsole.Log("IAP: StepRestorePurchasedItems -> purchasing non-consumable / Steam consumable " + sku);
				FinishPurchasing(sku, true);
				restorePurchasedItems.RemoveAt(i);
			}
			else
				i++;
		}

		if (restorePurchasedItems.Count > 0)
		{
			if (!Platform.amazonAppstore)
			{
				string sku = restorePurchasedItems[0];
				// Removed before calling Buy so the same consumable is not bought again on the
				// next frame while the request is in flight.
				restorePurchasedItems.RemoveAt(0);
				DevConsole.Log("IAP: StepRestorePurchasedItems -> buying consumable" + sku);
				InAppPurchaseManager.MainInAppAPI.Buy(sku, new InAppPurchaseBuyCallbackMethod(this.ReignRestoreBuyCallback));
			}
			else
				restorePurchasedItems.Clear();
		}
	}
}
