/*
 * Sends one Google Analytics screen view named "CardPage" each time the Xamarin.Forms CardPage is
 * attached to this renderer, which the assembly attribute registers for that page type.
 */
using Android.App;
using Android.Content;
using Android.Gms.Analytics;
using Android.Gms.Analytics.HitBuilders;
using Android.Views.InputMethods;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: ExportRenderer(typeof(Flashcard.Portable.CardPage), typeof(Flashcard.Android.CardPageRenderer))]
namespace Flashcard.Android
{
    public class CardPageRenderer : PageRenderer
    {
        protected override void OnElementChanged(ElementChangedEventArgs<Page> e)
        {
            base.OnElementChanged(e);
            // A detach (no new element) returns before any tracker is made.
            if (e.NewElement == null)
                return;
            Tracker tracker = GoogleAnalytics.GetInstance(Context).NewTracker(App.TrackingID);
            tracker.SetScreenName("CardPage");
            tracker.Send(new ScreenViewBuilder().Build());
        }
    }
}
