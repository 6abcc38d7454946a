/*
 * Registers a renderer for the cardset list page whose only work, on each attach to a new page, is
 * sending one Google Analytics screen view named CardsetListPage.
 */
using Android.App;
using Android.Content;
using Android.Gms.Analytics;
using Android.Gms.Analytics.HitBuilders;
using Android.Media;
using Android.Net;
using Android.OS;
using Android.Provider;
using Android.Views.InputMethods;
using Android.Widget;
using Android.Runtime;
using SQLite;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Android.Gms.Plus.Model.People;

[assembly: ExportRenderer(typeof(Flashcard.Portable.CardsetListPage), typeof(Flashcard.Android.CardsetListPageRenderer))]
namespace Flashcard.Android
{
    /// <summary>
    /// Renderer for the cardset list; it reports a "CardsetListPage" screen view and adds no other
    /// platform behavior.
    /// </summary>
    public class CardsetListPageRenderer : PageRenderer
    {
        protected override void OnElementChanged(ElementChangedEventArgs<Page> e)
        {
            base.OnElementChanged(e);
            // On detach the new element is null, so nothing is sent.
            if (e.NewElement == null)
                return;
            // A fresh tracker is built from App.TrackingID on each attach, so every re-attach
            // sends its own hit.
            Tracker tracker = GoogleAnalytics.GetInstance(Context).NewTracker(App.TrackingID);
            tracker.SetScreenName("CardsetListPage");
            tracker.Send(new ScreenViewBuilder().Build());
        }
    }
}
