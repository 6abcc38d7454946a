/*
 * Checks the ads removal purchase, the upgrade prompts that game counts past App.AdsLimit and
 * App.NoMore bring up, interstitial ads, and screen view logging. Purchase results come from
 * InAppBillingServiceConnection's test hooks, and the checks read the printed output, the modal
 * stack and both the stored and in-memory ads flags.
 */
using System.Linq;
using Flashcard.Android;
using Flashcard.Portable;
using Xamarin.Forms;
using Xamarin.InAppBilling;
using Xunit;

namespace Flashcard.Tests
{
	public class PurchaseTests
	{
		/// <summary>
		/// The product id is the package name followed by Consts.ADS_REMOVED.
		/// </summary>
		const string AdsRemoval = "com.example.flashcard" + Consts.ADS_REMOVED;

		[Fact]
		public void AdsRemovalIsNotPaidSoAdsStay()
		{
			var host = AppHost.Start();

			var printed = host.PrintedDuring(() => ContactTests.Menu("Ads Removal"));

			Assert.IsType<SubscribedPage>(Application.Current.NavigationProxy.ModalStack.Last());
			// Single proves InAppActivity is started exactly once for one menu pick.
			Assert.Single(printed.Split('\n'), l => l.Trim() == "Activity started: InAppActivity");
			Assert.Contains("InAppBilling: buy \"" + AdsRemoval + "\" (inapp), not purchased: billing unavailable", printed);
			Assert.Contains("Toast: Purchase did not go through, ads are not removed", printed);
			Assert.False(new UserInfoItemDatabase().GetUserInfo().ads_removed);
			Assert.False(App.IsAdsRemoval);
		}

		[Fact]
		public void StartFindsAPurchaseTheTestGave()
		{
			// The purchase is given before Start, so the check at start finds it. The finally
			// block clears it so later tests start without it.
			InAppBillingServiceConnection.GiveTestPurchase(AdsRemoval);
			try
			{
				AppHost.Start();

				Assert.True(new UserInfoItemDatabase().GetUserInfo().ads_removed);
				Assert.True(App.IsAdsRemoval);
			}
			finally
			{
				InAppBillingServiceConnection.ClearTestPurchases();
			}
		}

		[Fact]
		public void PastTheAdsLimitATapAsksForTheUpgrade()
		{
			var host = AppHost.Start();
			var list = ContactTests.OpenCardsetList(host, 1);
			// Just past AdsLimit, opening a cardset asks for the upgrade, and accepting opens
			// SubscribedPage modally while the list stays the current page.
			App.GameCount = App.AdsLimit + 1;

			host.OpenCardset("Animals");
			host.Answer("Upgrade", true);

			Assert.IsType<SubscribedPage>(Application.Current.NavigationProxy.ModalStack.Last());
			Assert.Same(list, ((NavigationPage)Application.Current.MainPage).CurrentPage);
		}

		[Fact]
		public void PastNoMoreStudyStopsUntilUpgrade()
		{
			var host = AppHost.Start();
			var list = ContactTests.OpenCardsetList(host, 1);
			App.GameCount = App.NoMore;

			host.OpenCardset("Animals");
			// At NoMore the alert has no accept button, and even its cancel answer opens
			// SubscribedPage.
			Assert.Null(host.Alerts.Last().Accept);
			host.Answer("Upgrade", false);

			Assert.IsType<SubscribedPage>(Application.Current.NavigationProxy.ModalStack.Last());
			Assert.Same(list, ((NavigationPage)Application.Current.MainPage).CurrentPage);
		}

		[Fact]
		public void StudyPastTheGamesLimitShowsAnInterstitial()
		{
			var host = AppHost.Start();
			var list = ContactTests.OpenCardsetList(host, 1);
			// At exactly AdsLimit, starting Study shows the interstitial with
			// Contants.AdmobAndoirId and logs the "StudyPage" view.
			App.GameCount = App.AdsLimit;
			host.OpenCardset("Animals");
			host.Showing<CardsetPage>();

			var printed = host.PrintedDuring(() => host.Button("Study").SendClicked());

			host.Showing<StudyModePageIOS>();
			Assert.Contains("Ads: interstitial " + Contants.AdmobAndoirId + " shown", printed);
			Assert.Contains("Analytics: screen view \"StudyPage\"", printed);
		}

		[Fact]
		public void StartAndPagesRecordTheirScreenViews()
		{
			var host = AppHost.Start();
			ContactTests.OpenCardsetList(host, 1);

			Assert.Contains("Analytics: screen view \"Login\"", host.Printed);
			Assert.Contains("Analytics: screen view \"CardsetListPage\"", host.Printed);
		}
	}
}
