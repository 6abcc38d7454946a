/*
 * Opens the billing service with App.LicKey and, once it connects, starts buying the ads-removal
 * product. The result comes back through OnActivityResult to the billing handler, which raises one
 * of three handlers, and each of them closes the activity. On success, ads_removed is set on the
 * stored user row and App.IsAdsRemoval is set, so ads stop without a restart.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Widget;
using Xamarin.InAppBilling;

namespace Flashcard.Android
{
	/// <summary>
	/// Buys the ads removal: a purchase that goes through is saved and removes the ads; otherwise
	/// the user is told that it did not go through.
	/// </summary>
	[Activity(Label = "Ads Removal")]
	public class InAppActivity : Activity
	{
		InAppBillingServiceConnection _serviceConnection;

		protected override void OnCreate(Bundle bundle)
		{
			base.OnCreate(bundle);
			_serviceConnection = new InAppBillingServiceConnection(this, App.LicKey);
			_serviceConnection.OnConnected += () =>
			{
				_serviceConnection.BillingHandler.OnProductPurchased += (response, purchase, purchaseData, purchaseSignature) =>
				{
					UserInfoItemDatabase userInfobase = new UserInfoItemDatabase();
					var forUserInfo = userInfobase.GetUserInfo();
					forUserInfo.ads_removed = true;
					App.IsAdsRemoval = true;
					userInfobase.SaveUserInfo(forUserInfo);
					Finish();
				};
				_serviceConnection.BillingHandler.OnProductPurchasedError += (responseCode, productId) =>
				{
					Toast.MakeText(this, "Purchase did not go through, ads are not removed", ToastLength.Long).Show();
					Finish();
				};
				_serviceConnection.BillingHandler.OnUserCanceled += () => Finish();
				// The product id is the package name followed by ".ads_removed", which must match
				// the product set up in the store.
				_serviceConnection.BillingHandler.BuyProduct(PackageName + Consts.ADS_REMOVED, ItemType.Product, string.Empty);
			};
			_serviceConnection.Connect();
		}

		protected override void OnActivityResult(int requestCode, Result resultCode, Intent data)
		{
			// Hands the purchase screen's result to the billing handler, which raises the handlers
			// attached above.
			_serviceConnection.BillingHandler.HandleActivityResult(requestCode, resultCode, data);
		}
	}
}
