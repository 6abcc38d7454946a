/*
 * Opens the system settings screens from the menu, changes study settings, review intervals and
 * backups, and checks both the stored SettingItem row 1 and how card and study pages use it.
 * OpenCard stores a never-studied card and walks to it through Home, the folder, the cardset and
 * its "Never Studied" box. Study pops back two pages and runs a study session, so settings are
 * seen on both pages. The settings list rows are, in order, study settings, review intervals, and
 * backup and restore, and OpenSetting picks one of them by index.
 */
using System;
using System.IO;
using System.Linq;
using Flashcard.Android;
using Flashcard.Portable;
using Xamarin.Forms;
using Xunit;

namespace Flashcard.Tests
{
	public class SettingsTests
	{
		/// <summary>Starts the app and picks "System settings" in the menu.</summary>
		static AppHost OpenSystemSettings()
		{
			var host = AppHost.Start();
			// Right after start, the navigation's current page is the RootPage whose Master holds
			// the menu.
			var menu = ((MenuPage)((RootPage)((NavigationPage)Application.Current.MainPage).CurrentPage).Master).Menu;
			menu.SelectedItem = menu.ItemsSource.Cast<OptionItem>().Single(o => o.Title == "System settings");
			host.Showing<ListSystemSettingPage>();
			return host;
		}

		static AppHost OpenSetting(int row)
		{
			var host = OpenSystemSettings();
			host.Find<ListView>().NotifyRowTapped(row, null);
			return host;
		}

		static void Save(AppHost host)
		{
			((IMenuItemController)host.Top.ToolbarItems.Single(t => t.Text == "Save")).Activate();
		}

		/// <summary>
		/// Stores a never studied card without pictures in a new cardset of the default folder and
		/// opens it as the user does: Home in the menu, the folder, the cardset, its Never Studied box.
		/// </summary>
		static CardPage OpenCard(AppHost host)
		{
			var cardset = new sf_cardset { cardset_name = "Settings", folder_id = 1 };
			new CardsetItemDatabase().InsertItem(cardset);
			// Dates and pictures are null, and box 0 is what the "Never Studied" box lists.
			new CardItemDatabase().InsertItem(new sf_card { front = "Front text", back = "Back text", box_number = 0, cardset_id = cardset.cardset_id, last_review = null, expired_date = null, front_image = null, back_image = null });
			ContactTests.Menu("Home");
			host.OpenFolder();
			host.OpenCardset("Settings");
			// The box is the tappable StackLayout that holds the "Never Studied" label, and
			// tapping it lists the card.
			AppHost.Tap(host.Find<StackLayout>(l => l.GestureRecognizers.Count > 0 && l.Descendants().OfType<Label>().Any(t => t.Text == "Never Studied")));
			host.Find<ListView>().NotifyRowTapped(0, null);
			return host.Showing<CardPage>();
		}

		/// <summary>Goes back from the card to its cardset and studies it.</summary>
		static void Study(AppHost host)
		{
			// The first pop leaves the card and the second leaves the box list, which puts the
			// cardset page with its Study button in front.
			App.Navigation.PopAsync();
			App.Navigation.PopAsync();
			host.Button("Study").SendClicked();
			StudyTests.Study(host, 1);
		}

		static Label FrontLabel(AppHost host)
		{
			// Polls until the page in front has the card's front label, so callers see the text
			// after the page has built it.
			return AppHost.WaitFor(() => host.Top.Descendants().OfType<Label>().FirstOrDefault(l => l.Text == "Front text"));
		}

		[Fact]
		public void SystemSettingsListsItsScreensAndARowOpensIt()
		{
			var host = OpenSystemSettings();
			var list = host.Find<ListView>();

			Assert.Equal(new[] { "Study settings", "Review intervals", "Backup and restore" }, list.ItemsSource.Cast<SettingItem>().Select(s => s.nameSetting));
			var screens = new[] { typeof(StudySettingPage), typeof(ProgressSettingPage), typeof(SyncPage) };
			for (int row = 0; row < screens.Length; row++)
			{
				list.NotifyRowTapped(row, null);
				Assert.IsType(screens[row], host.Top);
				App.Navigation.PopAsync();
			}
		}

		[Fact]
		public void StudySettingsAreSavedAndUsedByCardAndStudyPages()
		{
			var host = OpenSetting(0);
			var pickers = host.Top.Descendants().OfType<Picker>().ToList();
			// Only the pickers at even indexes are set here, and their values match the saved
			// fields checked below.
			pickers[0].SelectedIndex = pickers[0].Items.IndexOf("None");
			pickers[2].SelectedIndex = pickers[2].Items.IndexOf("Courier");
			pickers[4].SelectedIndex = pickers[4].Items.IndexOf("Navy");
			pickers[6].SelectedIndex = pickers[6].Items.IndexOf("Yellow");
			host.Find<Switch>().IsToggled = false;
			Save(host);

			var saved = new SettingItemDatabase().GetItemById(1);
			// back_language was not touched, so it keeps its "English" value.
			Assert.Equal(new[] { "None", "English", "Courier", "Navy", "Yellow" }, new[] { saved.front_language, saved.back_language, saved.front_font_type, saved.front_background, saved.front_text_color });
			Assert.False(saved.leitner_system);
			var cardPage = OpenCard(host);
			Assert.Equal(Color.Yellow, FrontLabel(host).TextColor);
			Assert.Equal(Color.Navy, FrontLabel(host).BackgroundColor);
			var speakers = cardPage.Descendants().OfType<Image>().Where(i => (i.Source as FileImageSource)?.File == "sound.png").Select(i => i.IsVisible);
			// The front language is "None", so only the back's speaker image is visible.
			Assert.Equal(new[] { false, true }, speakers);
			Study(host);
			Assert.Equal(Color.Yellow, FrontLabel(host).TextColor);
		}

		[Fact]
		public void ReviewIntervalsSetTheExpiryDateAndKeepTheOtherSettings()
		{
			var host = OpenSetting(1);
			var days = new[] { "0", "2", "5", "9", "20" };
			var entries = host.Top.Descendants().OfType<Entry>().ToList();
			// Entry k holds the days for box k, so entry 1's "2" is saved as box1_period
			// "2.00:00:00", the TimeSpan text form.
			for (int box = 0; box < days.Length; box++)
				entries[box].Text = days[box];
			Save(host);

			var saved = new SettingItemDatabase().GetItemById(1);
			Assert.Equal("2.00:00:00", saved.box1_period);
			// Saving intervals must leave the study settings at their values.
			Assert.Equal(new[] { "English", "White", "Black" }, new[] { saved.front_language, saved.front_background, saved.front_text_color });
			OpenCard(host);
			Study(host);
			Assert.Equal(Color.Black, FrontLabel(host).TextColor);
			// "Got it" moves the box 0 card to box 1, whose 2-day period sets the expiry 2 days
			// after the review.
			host.Button("Got it").SendClicked();
			host.Answer("Study done", true);
			var studied = new CardItemDatabase().GetCardByCardsetId(App.currentCardsetID).Single();
			Assert.Equal(1, studied.box_number);
			Assert.Equal(TimeSpan.FromDays(2), DateTime.Parse(studied.expired_date) - DateTime.Parse(studied.last_review));
		}

		[Fact]
		public void ReviewIntervalsWithAnEmptyOrAWordForDaysAskAgainAndSaveNothing()
		{
			var host = OpenSetting(1);
			var entries = host.Top.Descendants().OfType<Entry>().ToList();
			entries[1].Text = "";
			entries[2].Text = "five";
			Save(host);

			// An empty entry and a word both stop the save, and the alerts ask for the days and
			// then say they must be a number.
			Assert.Equal("Please input the days of each box", host.Alerts.Last().Message);
			host.Answer("Days must be a number", true);
			host.Showing<ProgressSettingPage>();
			var saved = new SettingItemDatabase().GetItemById(1);
			// Nothing was saved, so boxes 1 and 2 keep their 1-day and 3-day periods.
			Assert.Equal(("1.00:00:00", "3.00:00:00"), (saved.box1_period, saved.box2_period));
			entries[1].Text = "2";
			entries[2].Text = "5";
			Save(host);
			Assert.Equal("5.00:00:00", new SettingItemDatabase().GetItemById(1).box2_period);
		}

		[Fact]
		public void BackUpThenRestorePutsTheBackedUpDatabaseBack()
		{
			var host = OpenSetting(2);
			host.Button("Back up").SendClicked();
			host.Answer("Success!", true);
			// The backup is a single file in the data folder, named after Consts.DB_NAME with a
			// date and time suffix of minute precision.
			var backup = Path.GetFileName(Assert.Single(Directory.GetFiles(host.DataFolder, Consts.DB_NAME + "_*")));
			Assert.Matches(@"_\d{4}-\d\d-\d\d-\d\d-\d\d$", backup);
			// This instance is made before the restore and queried again after it, so the restored
			// database must reach it too.
			var folders = new FolderItemDatabase();
			folders.InsertItem(new folder { folder_name = "After backup" });

			App.Navigation.PopAsync();
			// Reopening the backup row rebuilds the picker, which then lists the one backup.
			host.Find<ListView>().NotifyRowTapped(2, null);
			var picker = host.Find<Picker>();
			Assert.Single(picker.Items);
			picker.SelectedIndex = 0;
			host.Button("Restore").SendClicked();
			host.Answer("Success!", true);

			Assert.Null(folders.GetItemByName("After backup"));
			Assert.Null(new FolderItemDatabase().GetItemByName("After backup"));
		}

		[Fact]
		public void RestoreWithNoBackupSelectedAsksForOne()
		{
			var host = OpenSetting(2);

			host.Button("Restore").SendClicked();

			// With no restore point picked, Restore only asks for one and restores nothing.
			Assert.Equal("Please select a restore point to restore!", host.Alerts.Last().Message);
			host.Answer("Restore", true);
		}
	}
}
