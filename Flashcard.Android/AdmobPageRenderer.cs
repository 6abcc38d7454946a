using Android.Content;
using Android.Gms.Ads;
using Android.Gms.Ads.Mediation.Admob;
using Android.OS;
using Android.Widget;
using Flashcard.Android;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Android.Provider;
using Android.Database;
using Android.Media;
using Android.Speech;
using Android.Gms.Ads.Mediation;
using Java.Util;

[assembly: ExportRenderer(typeof(Flashcard.Portable.AdmobPage), typeof(AdmobPageRenderer))]
namespace Flashcard.Android
{
	public class AdmobPageRenderer: PageRenderer
	{
		public AdmobPageRenderer ()
		{
		}

		protected override void OnElementChanged (ElementChangedEventArgs<Page> e)
		{
			base.OnElementChanged (e);
			// A new full-screen ad is built each time the page is attached, so every appearance of
			// the page requests and may show another ad; leaving the page (no new element) shows none.
			if (e.NewElement == null) {
				return;
			}
			var myAd = AdWrapper.ConstructFullPageAdd (Context, "ca-app-pub-0000000000000000/0000000000");

			var listener = new AdEventRelay ();
			// Shows the ad only after loading, since showing an unloaded ad does nothing; the
			// IsLoaded check guards against a stale callback.
			listener.AdLoaded += () => {
				if (myAd.IsLoaded) {
					myAd.Show ();
				}
			};
			myAd.AdListener = listener;
			AdWrapper.CustomBuild (myAd);
		}
	}
}
