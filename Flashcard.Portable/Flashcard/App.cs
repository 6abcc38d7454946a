/*
 * Holds app-wide state that pages share through static fields, such as the current folder and
 * cardset, ad and text-to-speech counters, screen size and images being picked, and builds the
 * root navigation page. LoadInitData copies flags from the stored user row. CheckSoundUpgrade and
 * WillShowAds compare counters against limits. ShowRateApp walks the user through rating or
 * feedback dialogs and stores the answer. Its modal pushes go through App.Navigation, which the
 * constructor sets from the NavigationPage it creates.
 */
using System;

using Xamarin.Forms;

using Media.Plugin;
using Refractored.Xam.TTS;
using Flashcard.Portable;
using Refractored.Xam.TTS.Abstractions;

namespace Flashcard
{
	public class App : Application
	{
		public static INavigation Navigation { get; set; }

		public static string TrackingID = "UA-XXXXXXXX-X";
		public static string language = "en_US";

		public static bool TTSSupport = false;

		public static string LicKey;
		public static int GameCount = 1;
		public static bool IsAdsRemoval = false;
		public static int AdsLimit = 5;
		public static int NoMore = 200;

		public static bool IsSoundUpgrade = false;
		public static int TTSCount = 1;
		public static int TTSLimit = 10;
		public static bool IsFirstTime = true;
		public static bool homepageFlag = true;

		public const int remindHour = 8;
		public const int remindMinute = 30;
		public const int remindSecond = 0;

		public static string DeviceID;

		// The default folder until the user opens another.
		public static int currentFolderID = 1;
		public static string currentFolderName;
		public static int currentCardsetID;
		public static string currentCardsetName;
		public static DateTime LastTimeAdsShowed;

		public static Label FrontImagePicker;
		public static Label BackImagePicker;
		public static bool checkAddNew;
		public static int handleTap;
		public static bool cardsetFlag = false;
		public static bool cardsetListFlag = true;
		public static int Index = 0;

		public static double ScreenWidth;
		public static double ScreenHeight;
		public static string TempFrontHint;
		public static string TempBackHint;

		public static Page Root;

		/// <summary>
		/// Always today's date at remindHour:remindMinute:remindSecond, that is 08:30:00. The
		/// setter discards the value.
		/// </summary>
		public static DateTime beginTime
		{
			get
			{
				return new DateTime(DateTime.Today.Year,
						DateTime.Today.Month,
						DateTime.Today.Day,
						remindHour,
						remindMinute,
						remindSecond);
			}
			set
			{
			}
		}

		public static bool IsSyncing = false;

		public static string currentSelectedImage;
		public static object currentFrontImage;
		public static object currentFrontHintImage;
		public static object currentBackImage;
		public static object currentBackHintImage;
		public static string cardId;
		public static bool SlideShowSpeaking = false;

		public App()
		{

			// The root page of your application
			if (Device.OS == TargetPlatform.WinPhone)
			{
				// On Windows Phone the root page is App.Root, so it has to be assigned before this
				// constructor runs.
				NavigationPage navigation = new NavigationPage(App.Root);

				App.Navigation = navigation.Navigation;

				this.MainPage = navigation;
			}
			else
			{
				var navigation = new NavigationPage(new Flashcard.Portable.RootPage(true));

				this.MainPage = navigation;

				App.Navigation = navigation.Navigation;
			}
		}

		public static Page GetHomePage()
		{
			return new NavigationPage(new Flashcard.Portable.HomeMasterPage());
		}

		/// <summary>
		/// Ads show once more games than AdsLimit have been played, as in the game renderers.
		/// </summary>
		public static bool WillShowAds()
		{
			return GameCount > AdsLimit;
		}

		public static void LoadInitData()
		{
			UserInfoItemDatabase userInfoItemDatabase = new UserInfoItemDatabase();
			sf_users user = userInfoItemDatabase.GetUserInfo();
			IsAdsRemoval = user.ads_removed;
			IsSoundUpgrade = user.sound_upgraded;
		}

		/// <summary>
		/// Increments TTSCount on every call and returns true once the count before incrementing
		/// exceeds TTSLimit. With the defaults of 1 and 10, calls one to ten return false and the
		/// eleventh and every later call return true.
		/// </summary>
		public static bool CheckSoundUpgrade()
		{
			if (TTSCount <= TTSLimit)
			{
				TTSCount++;
				return false;
			}
			else
			{
				TTSCount++;
				return true;
			}
		}

		public static async void ShowRateApp(Page page)
		{
			UserInfoItemDatabase userInfoItemDatabase = new UserInfoItemDatabase();
			sf_users user = userInfoItemDatabase.GetUserInfo();
			// The first question is shown on the given page; the follow-up questions use the
			// current MainPage.
			bool result = await page.DisplayAlert("Enjoying superflashcard?", string.Empty, "Yes", "Not really");
			if (result)
			{
				var option = await Application.Current.MainPage.DisplayAlert("How about a rating on the App Store, then?", string.Empty, "Ok, sure", "Later");
				if (option)
				{
					// iOS opens the store's review page in the browser; other platforms push
					// RatingPage modally.
					if (Xamarin.Forms.Device.OS != TargetPlatform.iOS)
					{
						App.Navigation.PushModalAsync(new Flashcard.Portable.RatingPage());
					}
					else
					{
						Device.OpenUri(new System.Uri("http://itunes.apple.com/WebObjects/MZStore.woa/wa/viewContentsUserReviews?id=" +
						Contants.iOSAppId + "&pageNumber=0& sortOrdering=1&type=Purple+Software&mt=8"));
					}
					user.check_rate = "yes";
				}
				else
				{
					// Answering "Later" stores "later" and resets cards_studied to 0.
					user.check_rate = "later";
					user.cards_studied = 0;
				}
			}
			else
			{
				var option = await Application.Current.MainPage.DisplayAlert("Would you mind giving us some feedback?", string.Empty, "Ok, sure", "No, thanks");
				if (option)
				{
					App.Navigation.PushModalAsync(new Flashcard.Portable.AboutPage());
					user.check_rate = "no";
				}
				else
				{
					user.check_rate = "no";
				}
			}
			// Every branch has set check_rate by here, so one save writes the answer.
			userInfoItemDatabase.SaveUserInfo(user);
		}
	}
}
