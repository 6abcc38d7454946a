/*
 * Renders the slide show page. Each construction adds one game to the shared App.GameCount. When
 * ads are not removed and the count is above App.AdsLimit, it builds an interstitial whose relay
 * shows it once loaded. Each attach of the page reports a "SlideShowPage" screen view to Google
 * Analytics.
 */
using Android.App;
using Android.Content;
using Android.Gms.Ads;
using Android.Gms.Analytics;
using Android.Gms.Analytics.HitBuilders;
using Android.Graphics;
using Android.Speech.Tts;
using Android.Views.InputMethods;
using Java.Util;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Android.OS;
using System;
using Flashcard.Portable;

[assembly: ExportRenderer(typeof(Flashcard.Portable.SlideShowPage), typeof(Flashcard.Android.SlideShowPageRenderer))]
namespace Flashcard.Android
{
    public class SlideShowPageRenderer : PageRenderer
    {
        public SlideShowPageRenderer()
        {
            // Shares one counter with the matching, quiz and study renderers, so opening any of
            // them moves all closer to the ad threshold.
            App.GameCount++;
            if (!App.IsAdsRemoval)
            {
                if (App.GameCount > App.AdsLimit)
                {
                    try
                    {
                        // The AdMob id comes from Contants in Flashcard.Portable, imported at the
                        // top of this file.
                        InterstitialAd fullPageAdd = AdWrapper.ConstructFullPageAdd(Context, Contants.AdmobAndoirId);
                        AdEventRelay adListener = new AdEventRelay();
                        adListener.AdLoaded += delegate
                        {
                            // The ad is shown only after it reports loaded; a load that never
                            // finishes shows nothing.
                            if (fullPageAdd.IsLoaded)
                            {
                                fullPageAdd.Show();
                            }
                        };
                        fullPageAdd.AdListener = adListener;
                        AdWrapper.CustomBuild(fullPageAdd);
                    }
                    catch (System.Exception ex)
                    {
                        // A failure here is logged to the console and does not stop the renderer
                        // from being created.
                        System.Console.WriteLine("Add experienced an issue.");
                    }
                }
            }
        }

        protected override void OnElementChanged(ElementChangedEventArgs<Page> e)
        {           
            base.OnElementChanged(e);
            // Detaching passes a null new element, and no screen view is sent for it.
            if (e.NewElement == null)
                return;
            Tracker tracker = GoogleAnalytics.GetInstance(Context).NewTracker(App.TrackingID);
            tracker.SetScreenName("SlideShowPage");
            tracker.Send(new ScreenViewBuilder().Build());
        }
    }
}
