/*
 * Drives the app through its menus, dialogs and rating banner, the way a user would, and checks
 * the results. The checks use three things: the output the host prints, the page on top, and the
 * check_rate value in the user info row. Menu and OpenCardsetList are internal so other test
 * classes can reuse them. The rating tests ask the two questions in one of two ways: through
 * App.ShowRateApp's alerts, or through the banner of a cardset list once the game count is high
 * enough. Each answer pair leads to "yes", "later" or "no".
 */
using System;
using System.IO;
using System.Linq;
using Flashcard.Portable;
using Xamarin.Forms;
using Xunit;

namespace Flashcard.Tests
{
	public class ContactTests
	{
		/// <summary>Picks a menu entry as the user does.</summary>
		internal static void Menu(string title)
		{
			// The menu is reached from the NavigationPage at MainPage, through its RootPage and
			// that page's Master. Setting SelectedItem is what opens the entry, so a title that is
			// not in the list makes First throw.
			var menu = ((MenuPage)((RootPage)((NavigationPage)Application.Current.MainPage).RootPage).Master).Menu;
			menu.SelectedItem = menu.ItemsSource.Cast<OptionItem>().First(o => o.Title == title);
		}

		/// <summary>Stores a cardset with the given number of cards in the default folder and opens the folder from the Flashcards tab.</summary>
		internal static CardsetListPage OpenCardsetList(AppHost host, int cards)
		{
			// The id is read back from the object after InsertItem, so the cards below link to
			// this cardset.
			var cardset = new sf_cardset { cardset_name = "Animals", folder_id = 1 };
			new CardsetItemDatabase().InsertItem(cardset);
			for (int i = 0; i < cards; i++)
				new CardItemDatabase().InsertItem(new sf_card { cardset_id = cardset.cardset_id, box_number = 0, front = "cat" + i, back = "chat" + i, expired_date = "2000-01-01 00:00:00" });
			var page = host.OpenFolder();
			// Returns only once App.cardsetListFlag is false, so callers don't act on the page
			// while that flag is still set.
			AppHost.WaitFor(() => !App.cardsetListFlag);
			return page;
		}

		static string CheckRate()
		{
			return new UserInfoItemDatabase().GetUserInfo().check_rate;
		}

		[Fact]
		public void ContactUsSendsTheFeedbackByMail()
		{
			var host = AppHost.Start();
			Menu("Contact Us");
			host.Showing<AboutPage>();
			host.Find<Entry>().Text = "me@example.org";
			host.Find<Editor>().Text = "More decks please";

			// Only the output printed while Send is handled is checked, so text printed at start
			// can't satisfy the asserts.
			var printed = host.PrintedDuring(() => host.Button("Send").SendClicked());

			// The editor text becomes the mail body, while the fixed address and subject come from
			// the app; the address typed in the Entry is checked on its own below.
			Assert.Contains("Intent: action=android.intent.action.SEND type=text/plain android.intent.extra.EMAIL=feedback@example.com android.intent.extra.SUBJECT=Flashcard feedback android.intent.extra.TEXT=More decks please", printed);
			Assert.Contains("me@example.org", printed);
		}

		/// <summary>Starts the app, asks App.ShowRateApp's two questions and gives the two answers.</summary>
		static AppHost RateApp(bool enjoying, bool sure)
		{
			var host = AppHost.Start();
			App.ShowRateApp(host.Top);
			host.Answer("Enjoying superflashcard?", enjoying);
			// The second question depends on the first answer: a rating prompt after "enjoying",
			// and a feedback prompt otherwise.
			host.Answer(enjoying ? "How about a rating on the App Store, then?" : "Would you mind giving us some feedback?", sure);
			return host;
		}

		[Fact]
		public void EnjoyingAndSureOpensTheRatingPageWhichGoesToTheStore()
		{
			var host = RateApp(true, true);
			host.Showing<RatingPage>();
			Assert.Equal("yes", CheckRate());

			var printed = host.PrintedDuring(() => host.Button("Rate now").SendClicked());

			Assert.Contains("Intent: action=android.intent.action.VIEW data=market://details?id=com.example.flashcard", printed);
		}

		[Fact]
		public void EnjoyingButLaterAsksAgainLater()
		{
			var host = RateApp(true, false);
			host.Showing<HomeXamlPage>();
			Assert.Equal("later", CheckRate());
		}

		[Fact]
		public void NotReallyAndSureOpensTheFeedbackPage()
		{
			var host = RateApp(false, true);
			host.Showing<AboutPage>();
			Assert.Equal("no", CheckRate());
		}

		[Fact]
		public void NotReallyAndNoThanksAsksNoMore()
		{
			var host = RateApp(false, false);
			host.Showing<HomeXamlPage>();
			Assert.Equal("no", CheckRate());
		}

		/// <summary>Answers the rating banner of the cardset list in front.</summary>
		static void AnswerBanner(AppHost host, string first, string second)
		{
			// Waits until the question label is visible, not just present in the page tree.
			AppHost.WaitFor(() => host.Top.Descendants().OfType<Label>().Any(l => l.Text == "Enjoying superflashcard?" && l.IsVisible));
			host.Button(first).SendClicked();
			host.Button(second).SendClicked();
			// Both question labels must be gone from the page tree, not merely hidden.
			Assert.Empty(host.Top.Descendants().OfType<Label>().Where(l => l.Text == "Enjoying superflashcard?" || l.Text == "Would you mind giving us some feedback?"));
		}

		/// <summary>Starts the app after three games, opens a cardset list and answers its rating banner.</summary>
		static AppHost RateInBanner(string first, string second)
		{
			var host = AppHost.Start();
			// GameCount is set directly before the list opens, so the banner is shown without
			// playing any games.
			App.GameCount = 3;
			OpenCardsetList(host, 1);
			AnswerBanner(host, first, second);
			return host;
		}

		[Fact]
		public void ANewUserIsAskedInTheBannerAfterTwoGamesAndYesAndSureOpenTheRatingPage()
		{
			var host = AppHost.Start();
			// Four cards are stored so that both Quiz and Matching have enough cards to start.
			OpenCardsetList(host, 4);
			host.OpenCardset("Animals");
			foreach (var game in new[] { "Quiz", "Matching" })
			{
				host.Button(game).SendClicked();
				// Each game page is popped at once, so each play only raises the game count.
				App.Navigation.PopAsync();
			}
			// This pop leaves the cardset page and returns to the list, whose banner is then
			// answered.
			App.Navigation.PopAsync();

			AnswerBanner(host, "Yes!", "Ok, Sure");
			host.Showing<RatingPage>();
			Assert.Equal("yes", CheckRate());
		}

		[Fact]
		public void BannerYesButLaterAsksAgainLater()
		{
			var host = RateInBanner("Yes!", "Later");
			host.Showing<CardsetListPage>();
			Assert.Equal("later", CheckRate());
		}

		[Fact]
		public void BannerNotReallyAndSureOpensTheFeedbackPage()
		{
			var host = RateInBanner("Not really", "Ok, Sure");
			host.Showing<AboutPage>();
			Assert.Equal("no", CheckRate());
		}

		[Fact]
		public void BannerNotReallyAndNoThanksAsksNoMore()
		{
			var host = RateInBanner("Not really", "No, Thanks");
			host.Showing<CardsetListPage>();
			Assert.Equal("no", CheckRate());
		}

		[Fact]
		public void ContactProgressActivitiesAndSettingsRecordTheirScreenViews()
		{
			var host = AppHost.Start();

			var printed = host.PrintedDuring(() =>
			{
				Menu("Contact Us");
				Menu("System settings");
				Menu("Home");
				// Home's tabs live in the Detail of the RootPage, and switching CurrentPage is how
				// a tab is shown here.
				var home = (HomeMasterPage)((RootPage)((NavigationPage)Application.Current.MainPage).RootPage).Detail;
				home.CurrentPage = home.Progress;
				home.CurrentPage = home.ActivitiesXaml;
			});

			foreach (var screen in new[] { "AboutPage", "ListSystemSettingPage", "ProgressPage", "ActivitiesXaml" })
				Assert.Contains("Analytics: screen view \"" + screen + "\"", printed);
		}
	}
}
