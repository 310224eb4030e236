/*
 * Subscribes to OpenIAB's static events while enabled, and removes the same handlers on disable,
 * so a disabled or destroyed object gets no callbacks. Init starts billing. Either support
 * callback sets _isInitialized, and _isSucceeded records whether billing works. An inventory
 * result passes the available SKUs and then each owned purchase to ShopManagerBase.instance;
 * single purchases and failures go there too.
 */
using UnityEngine;
using System.Collections.Generic;
using OnePF;

/// <summary>
/// OpenIAB's bridge: takes ShopManagerBase's messages to the store and hands the store's answers
/// back to it.
/// </summary>
[System.Serializable]
public class ShopEvents : MonoBehaviour
{
	public bool _isInitialized;
	public bool _isSucceeded;
	private List<string> skus = new List<string>();

	public void OnEnable()
	{
		OpenIABEventManager.billingSupportedEvent += BillingSupported;
		OpenIABEventManager.billingNotSupportedEvent += BillingNotSupported;
		OpenIABEventManager.queryInventorySucceededEvent += QueryInventorySucceeded;
		OpenIABEventManager.purchaseSucceededEvent += PurchaseSucceeded;
		OpenIABEventManager.purchaseFailedEvent += PurchaseFailed;
	}

	public void OnDisable()
	{
		OpenIABEventManager.billingSupportedEvent -= BillingSupported;
		OpenIABEventManager.billingNotSupportedEvent -= BillingNotSupported;
		OpenIABEventManager.queryInventorySucceededEvent -= QueryInventorySucceeded;
		OpenIABEventManager.purchaseSucceededEvent -= PurchaseSucceeded;
		OpenIABEventManager.purchaseFailedEvent -= PurchaseFailed;
	}

	public void AddSku(string sku) { skus.Add(sku); }
	public void Init() { OpenIAB.init(new Options()); }
	public void QueryInventory(string[] list) { OpenIAB.queryInventory(list); }
	public void BuySku(string sku) { OpenIAB.purchaseProduct(sku); }
	/// <summary>
	/// Clears only the flag; the event subscriptions stay until OnDisable.
	/// </summary>
	public void Deinit() { _isInitialized = false; }

	void BillingSupported() { _isSucceeded = true; _isInitialized = true; }
	void BillingNotSupported(string error) { _isSucceeded = false; _isInitialized = true; }
	/// <summary>
	/// ShopManagerBase.instance must exist when the store answers, since every callback here
	/// dereferences it.
	/// </summary>
	void QueryInventorySucceeded(Inventory inventory)
	{
		ShopManagerBase.instance.OnOpenIABReceivedSkuDetails(inventory.GetAllAvailableSkus());
		foreach (Purchase p in inventory.GetAllPurchases()) ShopManagerBase.instance.OnOpenIABProcessPurchase(p);
	}
	void PurchaseSucceeded(Purchase purchase) { ShopManagerBase.instance.OnOpenIABProcessPurchase(purchase); }
	/// <summary>
	/// Only the numeric code is passed on; the error text is dropped.
	/// </summary>
	void PurchaseFailed(int code, string error) { ShopManagerBase.instance.OnOpenIABPurchaseFailed(code); }
}
