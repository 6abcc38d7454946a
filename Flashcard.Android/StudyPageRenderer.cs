/*
 * Renders the page for StudyModePageIOS, as the assembly attribute registers it. Unlike the
 * matching, quiz and slide show renderers, its constructor increments App.GameCount only when ads
 * are not removed, then requests a full-page interstitial once the count exceeds App.AdsLimit. On
 * attach it sends a "StudyPage" screen view inside a try block, so an analytics failure is only
 * logged.
 */
using Android.App;
using Android.Content;
using Android.Gms.Ads;
using Android.Gms.Analytics;
using Android.Gms.Analytics.HitBuilders;
using Android.OS;
using Android.Preferences;
using Android.Support.V4.Content;
using Android.Support.V4.Graphics;
using Android.Views.InputMethods;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: ExportRenderer(typeof(Flashcard.Portable.StudyModePageIOS), typeof(Flashcard.Android.StudyPageRenderer))]
namespace Flashcard.Android
{
    public class StudyPageRenderer : PageRenderer
    {
        public StudyPageRenderer() : base()
        {
            if(!App.IsAdsRemoval)
            {
                // Counted inside the ads check, so study sessions never add to the count once ads
                // are removed.
                App.GameCount++;
                // With an AdsLimit of 2, a GameCount that reaches 3 here requests an ad.
                if(App.GameCount>App.AdsLimit)
                {
                    try
                    {
                       InterstitialAd  fullPageAdd = AdWrapper.ConstructFullPageAdd(Context, Portable.Contants.AdmobAndoirId);
                        AdEventRelay adListener = new AdEventRelay();
                        adListener.AdLoaded += delegate
                        {
                            if (fullPageAdd.IsLoaded)
                            {
                                fullPageAdd.Show();
                            }
                        };
                        // The listener is attached before CustomBuild, so the AdLoaded handler is
                        // in place when the ad is built.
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
            // A tracker or send failure is caught and logged, so it does not escape
            // OnElementChanged.
            try
            {
                Tracker tracker = GoogleAnalytics.GetInstance(Context).NewTracker(App.TrackingID);
                tracker.SetScreenName("StudyPage");
                tracker.Send(new ScreenViewBuilder().Build());
            }
            catch(Exception ex)
            {
                System.Console.WriteLine("Google Analytics experienced an issue.");
            }
        }
    }
}
