/*
 * Reports a "CardsetDetailPage" screen view to Google Analytics each time the Xamarin.Forms
 * CardsetPage is attached; the assembly attribute ties this renderer to that page type, so the
 * screen name differs from the page's type name.
 */
using Android.App;
using Android.Content;
using Android.Net;
using Android.OS;
using Android.Provider;
using Android.Views.InputMethods;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Android.Gms.Analytics;
using Android.Gms.Analytics.HitBuilders;

[assembly: ExportRenderer(typeof(Flashcard.Portable.CardsetPage), typeof(Flashcard.Android.CardsetDetailPageRender))]
namespace Flashcard.Android
{
    public class CardsetDetailPageRender : PageRenderer
    {
        protected override void OnElementChanged(ElementChangedEventArgs<Page> e)
        {
            base.OnElementChanged(e);
            if (e.NewElement == null)
                return;
            // A new tracker is built from App.TrackingID on every attach, so each attach sends its
            // own hit.
            Tracker tracker = GoogleAnalytics.GetInstance(Context).NewTracker(App.TrackingID);
            tracker.SetScreenName("CardsetDetailPage");
            tracker.Send(new ScreenViewBuilder().Build());
        }
    }
}
