/*
 * Sends a Google Analytics screen view named "CardListPage" whenever the Xamarin.Forms ListCardBox
 * page is attached to this Android renderer, which the assembly attribute registers for that page
 * type.
 */
using Android.App;
using Android.Content;
using Android.Gms.Analytics;
using Android.Gms.Analytics.HitBuilders;
using Android.Views.InputMethods;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: ExportRenderer(typeof(Flashcard.Portable.ListCardBox), typeof(Flashcard.Android.CardListPageRenderer))]
namespace Flashcard.Android
{
    public class CardListPageRenderer : PageRenderer
    {
        protected override void OnElementChanged(ElementChangedEventArgs<Page> e)
        {          
            base.OnElementChanged(e);
            // A null new element means the page is being detached, so no hit is sent.
            if (e.NewElement == null)
                return;
            // A screen view is sent on every attach, with a new tracker each time.
            Tracker tracker = GoogleAnalytics.GetInstance(Context).NewTracker(App.TrackingID);
            tracker.SetScreenName("CardListPage");
            tracker.Send(new ScreenViewBuilder().Build());
        }
    }
}
