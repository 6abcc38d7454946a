/*
 * Renders the quiz page. Its constructor adds one game to App.GameCount, the counter also advanced
 * by the matching, slide show and study renderers. Unless ads are removed, it requests a full-page
 * interstitial once the count exceeds App.AdsLimit. On attach it reports a "QuizPage" screen view.
 */
using Android.App;
using Android.Content;
using Android.Gms.Ads;
using Android.Gms.Analytics;
using Android.Gms.Analytics.HitBuilders;
using Android.Views.InputMethods;
using Java.Util;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using System;
using Flashcard.Portable;

[assembly: ExportRenderer(typeof(Flashcard.Portable.QuizMode), typeof(Flashcard.Android.QuizPageRenderer))]
namespace Flashcard.Android
{
    public class QuizPageRenderer : PageRenderer
    {
        public QuizPageRenderer()
        {
            // Incremented even when ads are removed, so the shared count reflects every quiz
            // opened.
            App.GameCount++;
            if (!App.IsAdsRemoval)
            {
                if (App.GameCount > App.AdsLimit)
                {
                    try
                    {
                        InterstitialAd fullPageAdd = AdWrapper.ConstructFullPageAdd(Context, Contants.AdmobAndoirId);
                        AdEventRelay adListener = new AdEventRelay();
                        // The handler closes over the local fullPageAdd, so it shows the same
                        // interstitial that was built here.
                        adListener.AdLoaded += delegate
                        {
                            if (fullPageAdd.IsLoaded)
                            {
                                fullPageAdd.Show();
                            }
                        };
                        // The relay is assigned before CustomBuild, so its AdLoaded handler is
                        // already attached when the ad is handed on.
                        fullPageAdd.AdListener = adListener;
                        AdWrapper.CustomBuild(fullPageAdd);
                    }
                    catch (System.Exception ex)
                    {
                        // Any exception while creating or requesting the ad is only written to the
                        // console, and the page opens without an ad.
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
            tracker.SetScreenName("QuizPage");
            tracker.Send(new ScreenViewBuilder().Build());
        }
    }
}
