/*
 * Drives the Flashcards tab through folders and cardsets. The tests cover listing folders, adding
 * a folder or cardset, refusing empty or taken names, editing and deleting cardsets through a
 * row's context actions, and the import request form. Data is stored straight through the item
 * database classes. StartWith stores data between two starts, so the tab lists it from the
 * beginning. Rows polls the visible ListView until its ItemsSource is a non-empty IList, and the
 * other helpers use it before they touch rows or cells. Checks read both the list rows and the
 * database counts, such as total_cardsets, so a cached row and the stored folder must agree.
 */
using System.Collections;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text;
using Flashcard.Portable;
using Xamarin.Forms;
using Xunit;

namespace Flashcard.Tests
{
	public class HomeTests
	{
		/// <summary>Taps the Flashcards tab's add button and picks an entry of its action sheet.</summary>
		static void Add(AppHost host, string choice)
		{
			host.Showing<HomeXamlPage>();
			host.Button("Add").SendClicked();
			host.Choose(choice);
		}

		/// <summary>Taps the toolbar item (Save, Import, Done) of the page in front.</summary>
		static void Toolbar(AppHost host, string text)
		{
			((IMenuItemController)host.Top.ToolbarItems.Single(t => t.Text == text)).Activate();
		}

		static void SetEntry(AppHost host, int index, string text)
		{
			// The index counts Entry views in page-tree order. On the cardset form, 0 is the name
			// and 1 is the description.
			host.Top.Descendants().OfType<Entry>().ElementAt(index).Text = text;
		}

		/// <summary>The rows of the list on the page in front, once it has some.</summary>
		static IList Rows(AppHost host)
		{
			// The lambda returns null while the list is missing or empty, so a page whose list
			// never gets a row never satisfies the wait.
			return AppHost.WaitFor(() => host.Find<ListView>().ItemsSource is IList rows && rows.Count > 0 ? rows : null);
		}

		static void OpenFolder(AppHost host, string name)
		{
			var rows = Rows(host).Cast<folder>().ToList();
			// The row index is found by folder name among the listed rows, and the tap is sent to
			// that index.
			host.Find<ListView>().NotifyRowTapped(rows.FindIndex(f => f.folder_name == name), null);
			host.Showing<CardsetListPage>();
		}

		/// <summary>Runs a context action (Edit, Delete) of a CardsetListPage row.</summary>
		static void RowAction(AppHost host, int row, string action)
		{
			// Called only for its wait, so the templated cells exist before one is taken by index.
			Rows(host);
			var cell = ((ITemplatedItemsView<Cell>)host.Find<ListView>()).TemplatedItems[row];
			((IMenuItemController)cell.ContextActions.Single(m => m.Text == action)).Activate();
		}

		/// <summary>Starts the app, stores the data of the test and starts it again, so the data is there from the start.</summary>
		static AppHost StartWith(System.Action data)
		{
			var first = AppHost.Start();
			data();
			// The second start gets the first host's Home, so it comes up over the data stored by
			// the callback.
			return AppHost.Start(first.Home);
		}

		static int NewCardset(int folderId, string name, int cards = 0)
		{
			var cardset = new sf_cardset { folder_id = folderId, cardset_name = name };
			new CardsetItemDatabase().InsertItem(cardset);
			for (int i = 0; i < cards; i++)
				new CardItemDatabase().InsertItem(new sf_card { cardset_id = cardset.cardset_id, front = "f" + i, back = "b" + i, box_number = 1, last_review = "2024-03-05 14:07:09", expired_date = "2024-03-06 14:07:09" });
			// The id is read from the object after InsertItem, which is where the database's
			// assigned id ends up.
			return cardset.cardset_id;
		}

		[Fact]
		public void TheTabListsTheFoldersAndAddsANewOne()
		{
			var host = AppHost.Start();
			// A fresh start lists just the default folder, "My folder", which the other tests use
			// as folder id 1.
			Assert.Equal(new[] { "My folder" }, Rows(host).Cast<folder>().Select(f => f.folder_name));

			Add(host, "New folder");
			host.Showing<AddNewFolder>();
			Toolbar(host, "Save");
			Assert.Contains(host.Alerts, a => a.Title == "Name field can not be null");
			// Saving with an empty name shows an alert and leaves the folder count at 1.
			Assert.Equal(1, new FolderItemDatabase().CountFolders());

			SetEntry(host, 0, "Verbs");
			Toolbar(host, "Save");
			host.Showing<HomeXamlPage>();
			Assert.Equal(new[] { "My folder", "Verbs" }, Rows(host).Cast<folder>().Select(f => f.folder_name));
		}

		[Fact]
		public void TappingAFolderListsItsCardsets()
		{
			int folderId = 0;
			var host = StartWith(() =>
			{
				folderId = new FolderItemDatabase().InsertItem(new folder { folder_name = "Verbs" });
				NewCardset(folderId, "Irregular");
				// Only "Regular" gets a review date and 2 forgotten cards, so its state text
				// differs from the unstudied "Irregular".
				var studied = new CardsetItemDatabase().GetItemById(NewCardset(folderId, "Regular"));
				studied.last_review = "2024-03-05 14:07:09";
				studied.total_forgot_cards = 2;
				new CardsetItemDatabase().UpdateItem(studied);
				// This cardset is in the default folder, so it must not show up in the "Verbs"
				// list.
				NewCardset(1, "Elsewhere");
			});

			OpenFolder(host, "Verbs");

			Assert.Equal(folderId, App.currentFolderID);
			Assert.Equal("Verbs", App.currentFolderName);
			Assert.Equal(new[] { "Irregular: Never studies", "Regular: 2 Forgot Cards" },
				Rows(host).Cast<infoFlashcard>().Select(r => r.cardset_name + ": " + r.cardset_state));
		}

		[Fact]
		public void NewCardsetWithOneFolderGoesIntoIt()
		{
			var host = AppHost.Start();
			Add(host, "New cardset");
			host.Showing<CardsetNewPage>();
			SetEntry(host, 0, "Animals");
			SetEntry(host, 1, "Zoo words");
			Toolbar(host, "Save");

			host.Showing<HomeXamlPage>();
			// With one folder, the new cardset goes into folder 1, and Single also proves that
			// only one cardset was made.
			var cardset = new CardsetItemDatabase().GetCardsetByFolderId(1).Single();
			Assert.Equal("Zoo words", cardset.cardset_description);
			Assert.Equal(1, new FolderItemDatabase().GetItemById(1).total_cardsets);
			// The tab's row is checked as well as the database, so the shown count must be
			// refreshed after the save.
			Assert.Equal(1, Rows(host).Cast<folder>().Single().total_cardsets);
		}

		[Fact]
		public void NewCardsetWithTwoFoldersGoesIntoTheOpenedFolder()
		{
			int folderId = 0;
			var host = StartWith(() => folderId = new FolderItemDatabase().InsertItem(new folder { folder_name = "Verbs" }));
			OpenFolder(host, "Verbs");
			// Tapping the "Home" label returns to the tab while "Verbs" stays the opened folder,
			// so the new cardset is filed there.
			host.Find<Label>(l => l.Text == "Home").GestureRecognizers.OfType<TapGestureRecognizer>().Single().SendTapped(host.Find<Label>(l => l.Text == "Home"));

			Add(host, "New cardset");
			SetEntry(host, 0, "Irregular");
			Toolbar(host, "Save");

			Assert.Equal("Irregular", new CardsetItemDatabase().GetCardsetByFolderId(folderId).Single().cardset_name);
			Assert.Equal(1, new FolderItemDatabase().GetItemById(folderId).total_cardsets);
		}

		[Fact]
		public void NewCardsetRefusesAnEmptyOrExistingName()
		{
			var host = StartWith(() => NewCardset(1, "Animals"));

			Add(host, "New cardset");
			Toolbar(host, "Save");
			Assert.Contains(host.Alerts, a => a.Title == "Name field can not be null");

			host.Showing<CardsetNewPage>();
			SetEntry(host, 0, "Animals");
			Toolbar(host, "Save");
			Assert.Contains(host.Alerts, a => a.Title == "This cardset name is already exists");
			host.Showing<CardsetNewPage>();
			// After the duplicate alert, the form stays open with the typed name still in it.
			Assert.Equal("Animals", host.Find<Entry>().Text);

			// Neither refused save may add a cardset or raise the folder's count.
			Assert.Single(new CardsetItemDatabase().GetCardsetByFolderId(1));
			Assert.Equal(1, new FolderItemDatabase().GetItemById(1).total_cardsets);
		}

		[Fact]
		public void AddNewCardRefusesABlankOrExistingName()
		{
			var host = StartWith(() => NewCardset(1, "Animals"));
			Add(host, "New cardset");

			foreach (var name in new[] { "  ", "Animals" })
			{
				SetEntry(host, 0, name);
				host.Button("Add new card").SendClicked();
				host.Showing<CardsetNewPage>();
			}

			Assert.Contains(host.Alerts, a => a.Title == "Name field can not be null");
			Assert.Contains(host.Alerts, a => a.Title == "This cardset name is already exists");
			Assert.Single(new CardsetItemDatabase().GetCardsetByFolderId(1));
		}

		[Fact]
		public void ARowsEditActionAndTheCardsetPageEditTheCardset()
		{
			int id = 0;
			var host = StartWith(() => id = NewCardset(1, "Animals", 1));
			OpenFolder(host, "My folder");

			RowAction(host, 0, "Edit");
			AppHost.WaitFor(() => host.Top is CardsetNewPage);
			Assert.Equal("Animals", host.Find<Entry>().Text);
			// The edit form lists the cardset's one card, "f0", among its rows.
			Assert.Equal(new[] { "f0" }, Rows(host).Cast<sf_card>().Select(c => c.front));
			SetEntry(host, 0, "Pets");
			SetEntry(host, 1, "Cats and dogs");
			Toolbar(host, "Save");
			var cardset = new CardsetItemDatabase().GetItemById(id);
			Assert.Equal("Pets / Cats and dogs", cardset.cardset_name + " / " + cardset.cardset_description);

			host.Showing<CardsetListPage>();
			// The list is read only after App.cardsetListFlag clears, so the row shows the saved
			// name "Pets".
			AppHost.WaitFor(() => !App.cardsetListFlag);
			Assert.Equal("Pets", Rows(host).Cast<infoFlashcard>().Single().cardset_name);
			host.Find<ListView>().NotifyRowTapped(0, null);
			host.Showing<CardsetPage>();
			// The cardset name is the tappable label other than the "Home" label. Tapping it opens
			// the same edit form.
			var name = host.Find<Label>(l => l.GestureRecognizers.Count > 0 && l.Text != "Home");
			name.GestureRecognizers.OfType<TapGestureRecognizer>().Single().SendTapped(name);
			host.Showing<CardsetNewPage>();
			Assert.Equal("Pets", host.Find<Entry>().Text);
			host.Button("Add new card").SendClicked();
			host.Top.Descendants().OfType<Editor>().First().Text = "cat";
			Toolbar(host, "Save");
			// The back button leaves the card form. The new card "cat" is then listed before "f0".
			Application.Current.MainPage.SendBackButtonPressed();
			Assert.Equal(new[] { "cat", "f0" }, Rows(host).Cast<sf_card>().Select(c => c.front));
			SetEntry(host, 0, "Animals");
			Toolbar(host, "Save");
			Assert.Equal("Animals", new CardsetItemDatabase().GetItemById(id).cardset_name);
		}

		[Fact]
		public void ARowsDeleteActionRemovesTheCardsetAndItsCards()
		{
			int kept = 0, deleted = 0;
			var host = StartWith(() =>
			{
				kept = NewCardset(1, "Animals", 1);
				deleted = NewCardset(1, "Birds", 2);
			});
			OpenFolder(host, "My folder");

			// Row 1 is "Birds", the second cardset stored, and deleting it must take its two cards
			// with it.
			RowAction(host, 1, "Delete");

			Assert.Null(new CardsetItemDatabase().GetItemById(deleted));
			Assert.Empty(new CardItemDatabase().GetCardByCardsetId(deleted));
			Assert.Single(new CardItemDatabase().GetCardByCardsetId(kept));
			Assert.Equal(new[] { "Animals" }, Rows(host).Cast<infoFlashcard>().Select(r => r.cardset_name));
			// After the delete, the folder's total_cardsets reads 1 again.
			Assert.Equal(1, new FolderItemDatabase().GetItemById(1).total_cardsets);
		}

		[Fact]
		public void TheQuizletRequestSavesNameAndMailAndReturnsHome()
		{
			// The request's fixed address is never reached: the post goes to this local listener as
			// its proxy, which takes the connection and never answers.
			var proxy = new TcpListener(IPAddress.Loopback, 0);
			proxy.Start();
			// Port 0 lets the system pick a free port, which is read back from LocalEndpoint for
			// the proxy address.
			HttpClient.DefaultProxy = new WebProxy("http://127.0.0.1:" + ((IPEndPoint)proxy.LocalEndpoint).Port);
			var host = AppHost.Start();

			Add(host, "From Quizlet");
			host.Showing<AddUserName>();
			// Each step is a toolbar item, the alert it must raise while its entry is empty, and
			// the text that then satisfies it.
			foreach (var step in new[] { ("Import", "Username cannot be empty", "quizfan"), ("Done", "Mail cannot be empty", "fan@example.com") })
			{
				Toolbar(host, step.Item1);
				Assert.Contains(host.Alerts, a => a.Message == step.Item2);
				// The validation alert has an empty title, and it is dismissed before the entry is
				// filled and the item tapped again.
				host.Answer("", true);
				SetEntry(host, 0, step.Item3);
				Toolbar(host, step.Item1);
			}

			host.Showing<HomeXamlPage>();
			var user = new UserInfoItemDatabase().GetUserInfo();
			Assert.Equal("quizfan fan@example.com", user.user_quizlet + " " + user.mail_quizlet);
			// Waits at most five seconds for the app's request to reach the listener.
			using (var client = proxy.AcceptTcpClientAsync().WaitAsync(System.TimeSpan.FromSeconds(5)).Result)
			{
				var request = new byte[256];
				int read = client.GetStream().Read(request, 0, request.Length);
				// A CONNECT line shows the post went out over HTTPS on port 443 through the proxy;
				// only the first read's bytes are checked.
				Assert.StartsWith("CONNECT api.twilio.com:443", Encoding.ASCII.GetString(request, 0, read));
			}
			proxy.Stop();
		}
	}
}
