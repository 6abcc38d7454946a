/*
 * Sets up the app's main Android screen and hands control to the shared Xamarin.Forms app.
 * OnCreate does the setup in order: it builds the billing license key, sends an analytics screen
 * view, and starts Forms and the image renderer. It then copies the bundled database out of the
 * assets on first run, starts the Azure client and the services, and records screen size in
 * density-independent units. Last, it begins the in-app purchase check and loads App. The billing
 * connection made in CheckUpgrade is kept in a field so that purchase results from
 * OnActivityResult can reach it.
 */
using System;
using System.Text;

using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Android.OS;
using Android.Content.Res;
using Android.Gms.Analytics;

using Microsoft.WindowsAzure.MobileServices;

using Xamarin.Forms;

using System.IO;
using Flashcard.Portable;
using Xamarin.InAppBilling;
using Xamarin.InAppBilling.Utilities;

namespace Flashcard.Android
{
    [Activity(Label = "Flashcard", ScreenOrientation = ScreenOrientation.Portrait)]
    public class MainActivity : global::Xamarin.Forms.Platform.Android.FormsApplicationActivity, ISQLite
    {
        #region InApp declaration
        /// <summary>
        /// Created in CheckUpgrade and kept for the activity's life, so OnActivityResult can pass
        /// purchase results to its handler.
        /// </summary>
        InAppBillingServiceConnection _serviceConnection;
        #endregion

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            #region Admob and InApp Initialization
            // Joins the four constant parts in index order 0 to 3; CheckUpgrade reads the result,
            // so it must be set before that call.
            App.LicKey = Security.Unify(new string[] { Consts.Part1, Consts.Part2, Consts.Part3, Consts.Part4 }, new int[] { 0, 1, 2, 3 });

            // Initializes the analytics
            var tracker = GoogleAnalytics.GetInstance(Application.ApplicationContext).NewTracker(App.TrackingID);
            // Every OnCreate sends one screen view named "Login", including each time the activity
            // is recreated.
            tracker.SetScreenName("Login");
            var screenViewBuilder = new global::Android.Gms.Analytics.HitBuilders.ScreenViewBuilder();
            tracker.Send(screenViewBuilder.Build());

            // Forms must be started before the image renderer is set up and before
            // LoadApplication.
            Xamarin.Forms.Forms.Init(this, bundle);



            FFImageLoading.Forms.Droid.CachedImageRenderer.Init();
            #endregion

            #region Database
            string dbName = Consts.DB_NAME;
            string dbPath;
            dbPath = System.IO.Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal), dbName);


            // The database is copied from the assets only when no file exists yet, so an existing
            // file on the device is never overwritten.
            if (!System.IO.File.Exists(dbPath))
            {
                using (var br = new BinaryReader(Assets.Open(dbName)))
                {
                    using (var bw = new BinaryWriter(new FileStream(dbPath, FileMode.Create)))
                    {
                        byte[] buffer = new byte[2048];
                        int length = 0;
                        // Writes only the count actually read, because the last read can be short;
                        // a 5000-byte asset goes out as 2048, 2048 and 904 bytes.
                        while ((length = br.Read(buffer, 0, buffer.Length)) > 0)
                        {
                            bw.Write(buffer, 0, length);
                        }

                    }
                }
            }
            #endregion

            Microsoft.WindowsAzure.MobileServices.CurrentPlatform.Init();
            ServiceRegistrar.Startup();

            #region screenheight and screenWidth
           
                int screenHeight = 0;
                int screenWidth = 0;
                // Divides by the density to turn pixels into density-independent units; 1920 px at
                // density 3 gives 640.
                screenHeight = (int)(Resources.DisplayMetrics.HeightPixels / Resources.DisplayMetrics.Density);
                screenWidth = (int)(Resources.DisplayMetrics.WidthPixels / Resources.DisplayMetrics.Density);


                // The larger side is always stored as height, whatever the orientation at launch;
                // a 640 by 360 landscape reading becomes height 640 and width 360.
                if (screenHeight > screenWidth)
                {
                    App.ScreenHeight = screenHeight;
                    App.ScreenWidth = screenWidth;
                }
                else
                {
                    App.ScreenWidth = screenHeight;
                    App.ScreenHeight = screenWidth;
                }
            
            #endregion

            App.DeviceID = Portable.Helpers.Settings.DeviceID;
            // The ads flag is set only when the connection callback runs, which can be after App
            // has loaded.
            CheckUpgrade();

            LoadApplication(new App());
        }

        protected override void OnNewIntent(Intent intent)
        {
            base.OnNewIntent(intent);
            // Replaces the stored intent so that OnPostResume reads the extras of the newest
            // launch.
            this.Intent = intent;
        }

        protected override void OnPostResume()
        {
            base.OnPostResume();
            // Any extras here mean a push launch: the home flag is set and one page is popped
            // without animation.
            if (this.Intent.Extras != null)
            {
                App.homepageFlag = true;
                Console.WriteLine(Intent.Extras.GetString(Consts.kDataPush));
                App.Navigation.PopAsync(false);
                // The extras are handled once; a later resume of this activity finds none.
                this.Intent = new Intent();
            }
        }

        #region Methods
        public void CheckUpgrade()
        {
            Console.WriteLine("Checking In App purchase");
            try
            {

                // The user record is read before connecting, and the callback writes it back.
                UserInfoItemDatabase userInfobase = new UserInfoItemDatabase();
                var forUserInfo = userInfobase.GetUserInfo();
                _serviceConnection = new InAppBillingServiceConnection(this, App.LicKey);

                _serviceConnection.OnConnected += () =>
                {
                    Console.WriteLine("InApp service connected");
                    bool adReomved = false;
                    // Either of two product IDs, each formed from the package name plus a
                    // constant, counts as ad removal.
                    foreach (var purchase in _serviceConnection.BillingHandler.GetPurchases(ItemType.Product))
                    {
                        if (purchase.ProductId == PackageName + Consts.ADS_REMOVED || purchase.ProductId == PackageName + Consts.FULL_VOCAB_ADS_REMOVED)
                        {
                            adReomved = true;
                            Console.WriteLine("Ads removal purchase found");
                            break;
                        }
                    }

                    // Saved even when false, so the stored flag matches what the store returned.
                    forUserInfo.ads_removed = adReomved;
                    App.IsAdsRemoval = adReomved;
                    userInfobase.SaveUserInfo(forUserInfo);
                    Console.WriteLine("InApp purchase check successful");


                };
                _serviceConnection.Connect();
            }
            catch
            {
                Console.WriteLine("InApp purchase check failed");
            }




        }

        public SQLite.SQLiteConnection GetConnection()
        {
            // Uses the same path that OnCreate copies the database to, and opens a new connection
            // on each call.
            var documentPath = System.IO.Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal), Consts.DB_NAME);
            return new NullReadingConnection(documentPath);
        }
        #endregion
        protected override void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);
            // The connection is null when CheckUpgrade failed before making it.
            _serviceConnection?.BillingHandler.HandleActivityResult(requestCode, resultCode, data);
        }
    }
}
