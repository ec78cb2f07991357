// Stand-in for OpenIAB, the billing plug-in (OnePF): billing is supported, a purchase answers unpaid unless
// a test's own call sets pays, and a restore gives back only the SKUs that a test's own call put in owned.
using System;
using System.Collections.Generic;

namespace OnePF
{
	public enum OptionsVerifyMode
	{
		VERIFY_EVERYTHING
	}

	public class Options
	{
		public int checkInventoryTimeoutMs;
		public int discoveryTimeoutMs;
		public bool checkInventory;
		public OptionsVerifyMode verifyMode;
		public string[] prefferedStoreNames;
		public Dictionary<string, string> storeKeys = new Dictionary<string, string> ();
	}

	public class Inventory
	{
	}

	public class Purchase
	{
		public string Sku;
	}

	public static class OpenIAB_Android
	{
		public const string STORE_GOOGLE = "com.google.play";
		public const string STORE_AMAZON = "com.amazon.apps";
		public const string STORE_YANDEX = "com.yandex.store";
	}

	public static class OpenIAB_iOS
	{
		public const string STORE = "appstore";
	}

	public static class OpenIABEventManager
	{
		public static Action billingSupportedEvent;
		public static Action<string> billingNotSupportedEvent;
		public static Action<Inventory> queryInventorySucceededEvent;
		public static Action<string> queryInventoryFailedEvent;
		public static Action<Purchase> purchaseSucceededEvent;
		public static Action<int, string> purchaseFailedEvent;
		public static Action<Purchase> consumePurchaseSucceededEvent;
		public static Action<string> consumePurchaseFailedEvent;
		public static Action<string> transactionRestoredEvent;
	}

	public static class OpenIAB
	{
		public static bool pays;
		public static readonly HashSet<string> owned = new HashSet<string> ();

		/// <summary>
		/// mapSku does nothing here, while OpenIAB records the store SKU used for that store's
		/// calls.
		/// </summary>
		public static void mapSku (string sku, string storeName, string storeSku)
		{
		}

		public static void init (Options options)
		{
			// init ignores its options and raises billingSupportedEvent at once. OpenIAB instead
			// connects to a store and answers later, possibly with billingNotSupportedEvent.
			if (OpenIABEventManager.billingSupportedEvent != null)
				OpenIABEventManager.billingSupportedEvent ();
		}

		public static void purchaseProduct (string sku, string developerPayload)
		{
			if (pays && OpenIABEventManager.purchaseSucceededEvent != null)
				OpenIABEventManager.purchaseSucceededEvent (new Purchase { Sku = sku });
			else if (!pays && OpenIABEventManager.purchaseFailedEvent != null)
				OpenIABEventManager.purchaseFailedEvent (1, "Not paid: " + sku);
		}

		public static void restoreTransactions ()
		{
			foreach (string sku in owned)
				if (OpenIABEventManager.transactionRestoredEvent != null)
					OpenIABEventManager.transactionRestoredEvent (sku);
		}
	}
}
