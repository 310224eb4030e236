// Stand-in for Reign's in-app purchases (the stores other than Android's): created at once, lists the given ids at the store's price (its price list, else the given one), and nothing is paid unless a test marks an id paid.
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

namespace Reign
{
	public enum InAppPurchaseAPIs { None, AppleStore, AppleStore_Mac, GooglePlay, Amazon, Samsung, Xiaomi, MicrosoftStore, BlackBerryWorld }
	public enum InAppPurchaseTypes { NonConsumable, Consumable }

	public delegate void InAppPurchaseCreatedCallbackMethod(bool succeeded);
	public delegate void InAppPurchaseGetProductInfoCallbackMethod(InAppPurchaseInfo[] priceInfos, bool succeeded);
	public delegate void InAppPurchaseBuyCallbackMethod(string inAppID, string receipt, bool succeeded);
	public delegate void InAppPurchaseRestoreCallbackMethod(string inAppID, bool succeeded);

	public class InAppPurchaseID
	{
		public string ID, CurrencySymbol;
		public decimal Price;
		public InAppPurchaseTypes Type;
		public InAppPurchaseID(string id, decimal price, string currencySymbol, InAppPurchaseTypes type) { ID = id; Price = price; CurrencySymbol = currencySymbol; Type = type; }
	}

	public class InAppPurchaseInfo
	{
		public string ID, FormattedPrice;
	}

	public class InAppPurchaseDesc
	{
		public bool Testing;
		public InAppPurchaseID[] Editor_InAppIDs, Steam_InAppIDs, WinRT_MicrosoftStore_InAppIDs, WP8_MicrosoftStore_InAppIDs, BB10_BlackBerryWorld_InAppIDs,
			iOS_AppleStore_InAppIDs, OSX_OSXNative_InAppIDs, Android_GooglePlay_InAppIDs, Android_Amazon_InAppIDs, Android_Samsung_InAppIDs, Android_Xiaomi_InAppIDs;
		public InAppPurchaseAPIs WinRT_InAppPurchaseAPI, WP8_InAppPurchaseAPI, BB10_InAppPurchaseAPI, iOS_InAppPurchaseAPI, OSX_InAppPurchaseAPI, Android_InAppPurchaseAPI;
		public string iOS_AppleStore_SharedSecretKey, Android_GooglePlay_Base64Key, Android_Samsung_ItemGroupID, Android_Xiaomi_AppId, Android_Xiaomi_AppKey;
	}

	public class InAppPurchaseAPI
	{
		internal InAppPurchaseID[] ids = new InAppPurchaseID[0];

		public void GetProductInfo(InAppPurchaseGetProductInfoCallbackMethod callback)
		{
			List<InAppPurchaseInfo> infos = new List<InAppPurchaseInfo>();
			foreach (InAppPurchaseID id in ids)
			{
				string price;
				if (!InAppPurchaseManager.prices.TryGetValue(id.ID, out price)) price = id.CurrencySymbol + id.Price.ToString("0.00", CultureInfo.InvariantCulture);
				infos.Add(new InAppPurchaseInfo { ID = id.ID, FormattedPrice = price });
			}
			callback(infos.ToArray(), true);
		}

		public void Buy(string inAppID, InAppPurchaseBuyCallbackMethod callback)
		{
			callback(inAppID, "", InAppPurchaseManager.paid.Contains(inAppID));
		}

		public void Restore(InAppPurchaseRestoreCallbackMethod callback)
		{
			if (InAppPurchaseManager.paid.Count == 0) callback("", false);
			foreach (string id in new List<string>(InAppPurchaseManager.paid)) callback(id, true);
		}
	}

	public static class InAppPurchaseManager
	{
		public static HashSet<string> paid = new HashSet<string>();
		public static Dictionary<string, string> prices = new Dictionary<string, string>();
		public static InAppPurchaseAPI MainInAppAPI;

		public static void Reset() { paid.Clear(); prices.Clear(); MainInAppAPI = null; }

		public static void Init(InAppPurchaseDesc desc, InAppPurchaseCreatedCallbackMethod callback)
		{
			MainInAppAPI = new InAppPurchaseAPI();
			// Every platform gets the editor id list here, and no store API is chosen from the
			// desc; Reign uses the ids and API configured for the platform it runs on.
			MainInAppAPI.ids = desc.Editor_InAppIDs ?? new InAppPurchaseID[0];
			callback(true);
		}
	}

	public class ReignServices : MonoBehaviour { }
}
