// Stand-in for OpenIAB (Android billing): billing is supported, the store lists the asked SKUs that its price list holds and, as owned, the SKUs a test marked paid; nothing is paid unless a test marks a SKU paid.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace OnePF
{
	public class Purchase
	{
		public string Sku;
		public Purchase(string sku) { Sku = sku; }
	}

	public class SkuDetails
	{
		public string Sku, Price;
		public SkuDetails(string sku, string price) { Sku = sku; Price = price; }
	}

	public class Inventory
	{
		List<SkuDetails> skus;
		List<Purchase> purchases;
		public Inventory(List<SkuDetails> skus, List<Purchase> purchases) { this.skus = skus; this.purchases = purchases; }
		public List<SkuDetails> GetAllAvailableSkus() { return skus; }
		public List<Purchase> GetAllPurchases() { return purchases; }
	}

	public class Options { }

	public static class OpenIAB
	{
		public static HashSet<string> paid = new HashSet<string>();
		public static Dictionary<string, string> prices = new Dictionary<string, string>();
		public static List<string> consumed = new List<string>();

		public static void Reset() { paid.Clear(); prices.Clear(); consumed.Clear(); }

		/// <summary>
		/// Options are ignored, and billingSupportedEvent fires before init returns; OpenIAB sets
		/// up billing on the device and raises its events later, through OpenIABEventManager.
		/// </summary>
		public static void init(Options options)
		{
			if (OpenIABEventManager.billingSupportedEvent != null) OpenIABEventManager.billingSupportedEvent();
		}

		/// <summary>
		/// Results come back inside this call here, not later from the store as in OpenIAB.
		/// </summary>
		public static void queryInventory(string[] skus)
		{
			List<SkuDetails> found = new List<SkuDetails>();
			foreach (string sku in skus)
				if (prices.ContainsKey(sku)) found.Add(new SkuDetails(sku, prices[sku]));
			List<Purchase> owned = new List<Purchase>();
			foreach (string sku in paid) owned.Add(new Purchase(sku));
			if (OpenIABEventManager.queryInventorySucceededEvent != null) OpenIABEventManager.queryInventorySucceededEvent(new Inventory(found, owned));
		}

		public static void purchaseProduct(string sku, string payload = "")
		{
			if (paid.Contains(sku))
			{
				if (OpenIABEventManager.purchaseSucceededEvent != null) OpenIABEventManager.purchaseSucceededEvent(new Purchase(sku));
			}
			else if (OpenIABEventManager.purchaseFailedEvent != null) OpenIABEventManager.purchaseFailedEvent(1, "not paid");
		}

		public static void consumeProduct(Purchase purchase)
		{
			paid.Remove(purchase.Sku);
			consumed.Add(purchase.Sku);
			if (OpenIABEventManager.consumePurchaseSucceededEvent != null) OpenIABEventManager.consumePurchaseSucceededEvent(purchase);
		}
	}

	public class OpenIABEventManager : MonoBehaviour
	{
		public static Action billingSupportedEvent;
		public static Action<string> billingNotSupportedEvent;
		public static Action<Inventory> queryInventorySucceededEvent;
		public static Action<string> queryInventoryFailedEvent;
		public static Action<Purchase> purchaseSucceededEvent;
		public static Action<int, string> purchaseFailedEvent;
		public static Action<Purchase> consumePurchaseSucceededEvent;
		public static Action<string> consumePurchaseFailedEvent;
	}
}
