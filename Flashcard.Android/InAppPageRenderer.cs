/*
 * Opens InAppActivity on top of the current activity when a SubscribedPage is attached, handing
 * the purchase flow to that native screen.
 */
using Android.Content;
using Android.OS;
using Android.Widget;
using Flashcard.Android;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Android.Provider;
using Android.Database;
using Android.Media;
using Android.Speech;
using Android.Gms.Ads.Mediation.Admob;
using Android.Gms.Ads.Mediation;
using Java.Util;
using Android.Gms.Ads;
using Android.Runtime;

[assembly: ExportRenderer (typeof(Flashcard.Portable.SubscribedPage), typeof(InAppPageRenderer))]
namespace Flashcard.Android
{
	public class InAppPageRenderer: PageRenderer
	{
		public InAppPageRenderer ()
		{
		}

		protected override void OnElementChanged (ElementChangedEventArgs<Page> e)
		{
			base.OnElementChanged (e);
			// The purchase starts once, when the page is attached; its teardown (no new element)
			// starts nothing.
			if (e.NewElement == null) {
				return;
			}
			var activity = Context as global::Android.App.Activity;
			// The intent names InAppActivity by type and carries no extras, so that activity gets
			// no data from this page.
			var intent = new Intent (activity, typeof(InAppActivity));
			// The same activity is both the intent's source and its launcher.
			activity.StartActivity(intent);
		}
	}
}
