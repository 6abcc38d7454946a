using Android.App;
using Android.Content;
using Android.Gms.Analytics;
using Android.Gms.Analytics.HitBuilders;
using Android.Views.InputMethods;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: ExportRenderer(typeof(Flashcard.Portable.PremiumFeaturesPage), typeof(Flashcard.Android.PremiumFeaturesPageRenderer))]
namespace Flashcard.Android
{
    /// <summary>
    /// Renderer for the premium features page; its only job is reporting one screen view per
    /// attach.
    /// </summary>
    public class PremiumFeaturesPageRenderer : PageRenderer
    {
        protected override void OnElementChanged(ElementChangedEventArgs<Page> e)
        {
            base.OnElementChanged(e);
            if (e.NewElement == null)
                return;
            // A new tracker is created on every attach, so each attach sends its own hit.
            Tracker tracker = GoogleAnalytics.GetInstance(Context).NewTracker(App.TrackingID);
            tracker.SetScreenName("PremiumFeaturesPage");
            tracker.Send(new ScreenViewBuilder().Build());
        }
    }
}
