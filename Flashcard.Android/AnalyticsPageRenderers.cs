/*
 * Sends one analytics screen-view hit for each of four shared pages when that page's renderer gets
 * an element. Each renderer takes the same steps in order: base handling, skip on detach, a
 * tracker under App.TrackingID, a screen name from the page class, then one send.
 */
using Android.Gms.Analytics;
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
using Android.Content.Res;
using Flashcard.Portable;

[assembly: ExportRenderer(typeof(AboutPage), typeof(AboutPageRenderer))]
[assembly: ExportRenderer(typeof(ActivitiesXaml), typeof(ActivitiesXamlRenderer))]
[assembly: ExportRenderer(typeof(ProgressPage), typeof(ProgressPageRenderer))]
[assembly: ExportRenderer(typeof(ListSystemSettingPage), typeof(SystemSettingPageRenderer))]
namespace Flashcard.Android
{
    /// <summary>
    /// Each renderer here exists only to send one screen-view hit when its page's element is set;
    /// a detach (no new element) sends none.
    /// </summary>
    public class AboutPageRenderer: PageRenderer
    {
        public AboutPageRenderer()
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<Page> e)
        {
            // Base handling runs first, so the native page is set up whether or not a hit is sent.
            base.OnElementChanged(e);
            if (e.NewElement == null)
                return;
            // A new tracker is created on every attach, so each appearance of the page
            // records a separate screen view under App.TrackingID.
            var t = GoogleAnalytics.GetInstance(base.Context).NewTracker(App.TrackingID);
            // nameof yields the bare class name, for example "AboutPage", so renaming the page
            // class changes the reported screen name.
            t.SetScreenName(nameof(AboutPage));
            // The hit adds no fields of its own; it reports the screen name set on the tracker
            // just before.
            t.Send(new global::Android.Gms.Analytics.HitBuilders.ScreenViewBuilder().Build());
        }
    }

    public class ActivitiesXamlRenderer: PageRenderer
    {
        public ActivitiesXamlRenderer()
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<Page> e)
        {
            base.OnElementChanged(e);
            if (e.NewElement == null)
                return;
            var t = GoogleAnalytics.GetInstance(base.Context).NewTracker(App.TrackingID);
            // The reported name is the class name ActivitiesXaml, not a display title.
            t.SetScreenName(nameof(ActivitiesXaml));
            t.Send(new global::Android.Gms.Analytics.HitBuilders.ScreenViewBuilder().Build());
        }
    }

    public class ProgressPageRenderer: PageRenderer
    {
        public ProgressPageRenderer()
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<Page> e)
        {
            base.OnElementChanged(e);
            if (e.NewElement == null)
                return;
            var t = GoogleAnalytics.GetInstance(base.Context).NewTracker(App.TrackingID);
            // Reports the Progress tab by its page class name.
            t.SetScreenName(nameof(ProgressPage));
            t.Send(new global::Android.Gms.Analytics.HitBuilders.ScreenViewBuilder().Build());
        }
    }

    /// <summary>
    /// Hits from this renderer are tagged ListSystemSettingPage, the page type it is registered
    /// for, not the shorter renderer name.
    /// </summary>
    public class SystemSettingPageRenderer: PageRenderer
    {
        public SystemSettingPageRenderer()
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<Page> e)
        {
            base.OnElementChanged(e);
            if (e.NewElement == null)
                return;
            var t = GoogleAnalytics.GetInstance(base.Context).NewTracker(App.TrackingID);
            t.SetScreenName(nameof(ListSystemSettingPage));
            t.Send(new global::Android.Gms.Analytics.HitBuilders.ScreenViewBuilder().Build());
        }
    }
}
