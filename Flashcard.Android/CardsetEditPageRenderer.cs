/*
 * Reports a "CardsetEditPage" screen view to Google Analytics when the Xamarin.Forms
 * CardsetNewPage is attached, since the assembly attribute registers this renderer for that page
 * type and the screen name does not match the type name.
 */
using Android.App;
using Android.Content;
using Android.Gms.Analytics;
using Android.Gms.Analytics.HitBuilders;
using Android.Views.InputMethods;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: ExportRenderer(typeof(Flashcard.Portable.CardsetNewPage), typeof(Flashcard.Android.CardsetEditPageRenderer))]
namespace Flashcard.Android
{
    public class CardsetEditPageRenderer : PageRenderer
    {
        protected override void OnElementChanged(ElementChangedEventArgs<Page> e)
        {
            base.OnElementChanged(e);
            if (e.NewElement == null)
                return;
            // A screen view is sent on every attach; a detach (no new element) sends none.
            Tracker tracker = GoogleAnalytics.GetInstance(Context).NewTracker(App.TrackingID);
            // The screen name is set on the tracker before Send so the hit carries it.
            tracker.SetScreenName("CardsetEditPage");
            tracker.Send(new ScreenViewBuilder().Build());
        }
    }
}
