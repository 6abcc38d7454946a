/*
 * Renders the matching game page and does two things. Constructing the renderer counts one game in
 * the shared App.GameCount and, unless ads are removed, requests a full-page AdMob interstitial
 * once the count passes App.AdsLimit. Attaching the page then sends a "MatchingPage" screen view.
 */
using Android.App;
using Android.Content;
using Android.Gms.Ads;
using Android.Gms.Analytics;
using Android.Gms.Analytics.HitBuilders;
using Android.Speech.Tts;
using Android.Views.InputMethods;
using Java.Util;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using System;

[assembly: ExportRenderer(typeof(Flashcard.Portable.MatchingPage), typeof(Flashcard.Android.MatchingPageRenderer))]
namespace Flashcard.Android
{
    public class MatchingPageRenderer : PageRenderer
    {
        public MatchingPageRenderer()
        {
            // Counted before the ads check, so games are tallied even when ads are removed.
            App.GameCount++;
            if (!App.IsAdsRemoval)
            {
                // Strictly greater: with an AdsLimit of 3, the fourth counted game is the first to
                // request an ad, and every later one does too, since nothing here resets the
                // count.
                if (App.GameCount > App.AdsLimit)
                {
                    try
                    {
                        InterstitialAd fullPageAdd = AdWrapper.ConstructFullPageAdd(Context, Portable.Contants.AdmobAndoirId);
                        AdEventRelay adListener = new AdEventRelay();
                        adListener.AdLoaded += delegate
                        {
                            // Show runs only from the AdLoaded handler, and only when IsLoaded
                            // confirms the interstitial is ready.
                            if (fullPageAdd.IsLoaded)
                            {
                                fullPageAdd.Show();
                            }
                        };
                        fullPageAdd.AdListener = adListener;
                        AdWrapper.CustomBuild(fullPageAdd);
                    }
                    catch (Exception ex)
                    {
                        System.Console.WriteLine("Add experienced an issue.");
                    }
                }
            }
        }
        protected override void OnElementChanged(ElementChangedEventArgs<Page> e)
        {          
            base.OnElementChanged(e);
            if (e.NewElement == null)
                return;
            Tracker tracker = GoogleAnalytics.GetInstance(Context).NewTracker(App.TrackingID);
            tracker.SetScreenName("MatchingPage");
            tracker.Send(new ScreenViewBuilder().Build());
        }
    }
}
