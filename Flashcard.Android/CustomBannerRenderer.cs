using Android.Content;
using Android.Gms.Ads;
using Android.Widget;
using Android.Content.Res;
using Android.Gms.Ads.Mediation.Admob;
using Android.OS;
using Flashcard.Android;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Android.Provider;
using Android.Database;
using Android.Media;
using Android.Speech;
using Android.Gms.Ads.Mediation;
using Java.Util;

[assembly: ExportRenderer (typeof(Flashcard.Portable.MyBanner), typeof(CustomBannerRenderer))]
namespace Flashcard.Android
{
	public class CustomBannerRenderer: ViewRenderer
	{
		protected override void OnElementChanged (ElementChangedEventArgs<View> e)
		{
			// Builds a full-screen ad rather than a banner, so this view triggers an interstitial
			// each time it is attached; its disposal (no new element) shows none.
			if (e.NewElement == null) {
				base.OnElementChanged (e);
				return;
			}
			var myAd = AdWrapper.ConstructFullPageAdd (Context, "ca-app-pub-0000000000000000/0000000000");

			var listener = new AdEventRelay ();
			listener.AdLoaded += () => {
				if (myAd.IsLoaded) {
					myAd.Show ();
				}
			};
			myAd.AdListener = listener;
			AdWrapper.CustomBuild (myAd);

			// Called after the ad request is started, so the ad load is already underway when the
			// base renderer sets up the view.
			base.OnElementChanged (e);
		}
	}
}
