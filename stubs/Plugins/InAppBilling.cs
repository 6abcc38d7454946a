// Stand-in for Xamarin.InAppBilling (Google Play in-app billing v3 component): the service
// connection, its billing handler, purchases and the licence-key helper. Billing answers unpaid:
// there are no purchases and a purchase does not go through. Only a test may give it a purchase,
// with InAppBillingServiceConnection.GiveTestPurchase.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;

namespace Xamarin.InAppBilling
{
	/// <summary>The item types Google Play sells.</summary>
	public static class ItemType
	{
		public const string Product = "inapp";
		public const string Subscription = "subs";
	}

	/// <summary>Google Play billing response codes.</summary>
	public static class BillingResult
	{
		public const int OK = 0;
		public const int UserCancelled = 1;
		public const int BillingUnavailable = 3;
		public const int ItemAlreadyOwned = 7;
	}

	/// <summary>An item the user owns.</summary>
	public class Purchase
	{
		public string ProductId { get; set; }
	}

	/// <summary>Connection to the Play billing service; BillingHandler is usable once OnConnected fires.</summary>
	public class InAppBillingServiceConnection
	{
		static readonly List<KeyValuePair<string, Purchase>> testPurchases = new List<KeyValuePair<string, Purchase>>();

		public InAppBillingServiceConnection(Context activity, string publicKey)
		{
			PublicKey = publicKey;
			BillingHandler = new BillingHandler(this);
		}

		public event Action OnConnected;

		public string PublicKey { get; }

		public bool Connected { get; private set; }

		public BillingHandler BillingHandler { get; }

		/// <summary>Connects to the billing service and raises OnConnected.</summary>
		public void Connect()
		{
			Connected = true;
			if (OnConnected != null)
				OnConnected();
		}

		public void Disconnect()
		{
			Connected = false;
		}

		/// <summary>
		/// For tests only: the user owns productId from now on, so later GetPurchases(itemType)
		/// return it. Nothing in the app calls this.
		/// </summary>
		public static void GiveTestPurchase(string productId, string itemType = ItemType.Product)
		{
			lock (testPurchases)
				testPurchases.Add(new KeyValuePair<string, Purchase>(itemType, new Purchase { ProductId = productId }));
		}

		/// <summary>For tests only: takes back every purchase given with GiveTestPurchase.</summary>
		public static void ClearTestPurchases()
		{
			lock (testPurchases)
				testPurchases.Clear();
		}

		internal static IList<Purchase> TestPurchases(string itemType)
		{
			lock (testPurchases)
				return testPurchases.Where(p => p.Key == itemType).Select(p => p.Value).ToList();
		}
	}

	/// <summary>Queries and buys items over a connection.</summary>
	public class BillingHandler
	{
		/// <summary>The request code purchase activities are started with.</summary>
		public const int PurchaseRequestCode = 1001;

		readonly InAppBillingServiceConnection connection;

		internal BillingHandler(InAppBillingServiceConnection connection)
		{
			this.connection = connection;
		}

		/// <summary>Raised for a purchase that went through: (response, purchase, purchaseData, purchaseSignature).</summary>
		public event Action<int, Purchase, string, string> OnProductPurchased;

		/// <summary>Raised for a purchase that did not go through: (responseCode, productId).</summary>
		public event Action<int, string> OnProductPurchasedError;

		/// <summary>Raised when the user backs out of the purchase screen.</summary>
		public event Action OnUserCanceled;

		/// <summary>The items of itemType the user owns.</summary>
		public IList<Purchase> GetPurchases(string itemType)
		{
			return InAppBillingServiceConnection.TestPurchases(itemType);
		}

		/// <summary>
		/// Asks Play to sell productId. Billing is unavailable here, so the purchase does not go
		/// through: OnProductPurchasedError is raised (ItemAlreadyOwned if the user owns it).
		/// </summary>
		public void BuyProduct(string productId, string itemType, string payload)
		{
			bool owned = GetPurchases(itemType).Any(p => p.ProductId == productId);
			Console.WriteLine("InAppBilling: buy \"" + productId + "\" (" + itemType + "), not purchased: "
				+ (owned ? "already owned" : "billing unavailable"));
			if (OnProductPurchasedError != null)
				OnProductPurchasedError(owned ? BillingResult.ItemAlreadyOwned : BillingResult.BillingUnavailable, productId);
		}

		/// <summary>
		/// Passes on the result of a purchase activity. No purchase activity runs here, so only a
		/// cancelled result for the purchase request code has an effect: OnUserCanceled.
		/// </summary>
		public void HandleActivityResult(int requestCode, global::Android.App.Result resultCode, Intent data)
		{
			if (requestCode == PurchaseRequestCode && resultCode == global::Android.App.Result.Canceled && OnUserCanceled != null)
				OnUserCanceled();
		}
	}
}

namespace Xamarin.InAppBilling.Utilities
{
	public static class Security
	{
		/// <summary>Joins the parts in the given order: parts[order[0]] + parts[order[1]] + ...</summary>
		public static string Unify(string[] parts, int[] order)
		{
			var text = new System.Text.StringBuilder();
			foreach (int index in order)
				text.Append(parts[index]);
			return text.ToString();
		}
	}
}
