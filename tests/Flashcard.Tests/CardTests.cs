/*
 * UI tests of viewing and editing cards. Each test starts the app through AppHost in a new data
 * folder and inserts a "Spanish" cardset into folder 1 through the database classes. It then walks
 * there as a user does: folder row, cardset row, box banner, card row. The helpers build on one
 * another: EditCard opens ShowCard, which opens ShowBox, which opens OpenCardset. Data goes in
 * before the pages open, because pages count and list what is stored when they appear. Each test
 * then checks both what the page shows and what the database holds.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using Flashcard.Portable;
using SkiaSharp;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xunit;

namespace Flashcard.Tests
{
	public class CardTests
	{
		/// <summary>Opens the cardset from the start as the user does: its folder in the Flashcards tab, then its row.</summary>
		static void OpenCardset(AppHost host, sf_cardset cardset)
		{
			host.OpenFolder();
			host.OpenCardset(cardset.cardset_name);
		}

		/// <summary>
		/// The cardset is inserted first so that its cardset_id, read right after the insert, can
		/// be copied onto each card before that card is inserted. With no cards the cardset stays
		/// empty, which the first test needs to get its warning.
		/// </summary>
		static sf_cardset NewCardset(params sf_card[] cards)
		{
			var cardset = new sf_cardset { folder_id = 1, cardset_name = "Spanish" };
			new CardsetItemDatabase().InsertItem(cardset);
			foreach (var card in cards)
			{
				card.cardset_id = cardset.cardset_id;
				new CardItemDatabase().InsertItem(card);
			}
			return cardset;
		}

		/// <summary>
		/// expired_date is given the same value as last_review, so a reviewed card is already past
		/// its expiry. With a null lastReview the card is never studied and in box 0. All four
		/// image fields start as null, so the picture tests begin without pictures.
		/// </summary>
		static sf_card Card(string front, string back, int box = 0, string lastReview = null)
		{
			return new sf_card { front = front, back = back, box_number = box, last_review = lastReview, expired_date = lastReview,
				front_image = null, back_image = null, front_hint_image = null, back_hint_image = null };
		}

		/// <summary>Opens the cardset and taps the box banner with that title.</summary>
		static ListCardBox ShowBox(AppHost host, sf_cardset cardset, string banner)
		{
			OpenCardset(host, cardset);
			// The banner is a StackLayout that holds a gesture recognizer and a label with exactly
			// this text. A change to the banner wording, such as "Box 2(2 Got it)", makes this
			// lookup fail.
			var layout = host.Find<StackLayout>(s => s.GestureRecognizers.Count > 0 && s.Descendants().OfType<Label>().Any(l => l.Text == banner));
			AppHost.Tap(layout);
			return host.Showing<ListCardBox>();
		}

		static CardPage ShowCard(AppHost host, sf_cardset cardset, string banner = "Never Studied")
		{
			ShowBox(host, cardset, banner);
			// Row 0 is the first card listed in the box.
			host.Find<ListView>().NotifyRowTapped(0, null);
			return host.Showing<CardPage>();
		}

		static CardEditPage EditCard(AppHost host, sf_cardset cardset)
		{
			Activate(ShowCard(host, cardset).ToolbarItems.Single(t => t.Text == "Edit"));
			return host.Showing<CardEditPage>();
		}

		static void Activate(MenuItem item)
		{
			((IMenuItemController)item).Activate();
		}

		static void Save(Page page)
		{
			Activate(page.ToolbarItems.Single(t => t.Text == "Save"));
		}

		static void Type(Page page, string front, string back)
		{
			// Editor order counts: the first editor is the front and the second is the back.
			var editors = page.Descendants().OfType<Editor>().ToList();
			editors[0].Text = front;
			editors[1].Text = back;
		}

		static MenuItem RowAction(AppHost host, int row, string action)
		{
			// TemplatedItems[row] is the cell of that row. Single throws unless exactly one
			// context action has this text.
			return ((Cell)host.Find<ListView>().TemplatedItems[row]).ContextActions.Single(m => m.Text == action);
		}

		static string[] Texts(Page page)
		{
			return page.Descendants().OfType<Label>().Select(l => l.Text).ToArray();
		}

		[Fact]
		public void AddsEachNewCardToACardsetThatHasNone()
		{
			var host = AppHost.Start();
			var cardset = NewCardset();
			OpenCardset(host, cardset);
			// An empty cardset raises an alert titled "Warning", and accepting it leads to the
			// page for adding cards.
			host.Answer("Warning", true);
			var page = host.Showing<AddNewCardsPage>();

			Type(page, "hola", "hello");
			Save(page);
			// The page stays open after a save and clears its editors, as checked further down, so
			// the second card is typed on the same page.
			Type(page, "adios", "goodbye");
			Save(page);

			// total_cards is stored on the cardset row and must have gone up with each save, to 2.
			Assert.Equal(2, new CardsetItemDatabase().GetItemById(cardset.cardset_id).total_cards);
			var cards = new CardItemDatabase().GetCardByCardsetId(cardset.cardset_id).OrderBy(c => c.card_id);
			Assert.Equal(new[] { "hola/hello", "adios/goodbye" }, cards.Select(c => c.front + "/" + c.back));
			Assert.All(page.Descendants().OfType<Editor>(), e => Assert.Equal("", e.Text));
			// Going back and reopening the cardset makes the cardset page count again, so "2
			// Cards" comes from a new count.
			Application.Current.MainPage.SendBackButtonPressed();
			host.OpenCardset(cardset.cardset_name);
			Assert.Contains("2 Cards", Texts(host.Showing<CardsetPage>()));
		}

		[Fact]
		public void BoxBannerListsTheCardsOfThatBoxAndARowOpensTheCard()
		{
			var host = AppHost.Start();
			var cardset = NewCardset(Card("uno", "one"), Card("dos", "two", 2, "2020-01-01 10:00:00"));

			ShowBox(host, cardset, "Box 2(2 Got it)");

			Assert.Equal(new[] { "dos" }, host.Find<ListView>().ItemsSource.Cast<sf_card>().Select(c => c.front));
			// Add opens the page for adding cards, and back returns to the same box list, where
			// the row still opens its card.
			host.Button("Add").SendClicked();
			host.Showing<AddNewCardsPage>();
			Application.Current.MainPage.SendBackButtonPressed();
			host.Find<ListView>().NotifyRowTapped(0, null);
			Assert.Contains("two", Texts(host.Showing<CardPage>()));
		}

		[Fact]
		public void CardPageShowsTheCardItsHistoryInTheSettingColoursAndBackReturnsToTheList()
		{
			var host = AppHost.Start();
			// Setting row 1 gets new colours before the card page opens, so the page reads them
			// when it is built.
			var settings = new SettingItemDatabase();
			var setting = settings.GetItemById(1);
			setting.front_background = "Yellow";
			setting.front_text_color = "Navy";
			setting.back_background = "Aqua";
			setting.back_text_color = "Maroon";
			settings.UpdateItem(setting);
			var card = Card("uno", "one", 1, "2020-01-01 10:00:00");
			var cardset = NewCardset(card);
			// The three history entries, in date order, are wrong, right, right. The page shows
			// them as Forgot, Got it, Got it, on red, green and green grids.
			new StudyProgressItemDatabase().InsertItem(new study_progress { card_id = card.card_id, right_answer = false, study_date = "2020-01-01 09:00:00" });
			new StudyProgressItemDatabase().InsertItem(new study_progress { card_id = card.card_id, right_answer = true, study_date = "2020-01-01 10:00:00" });
			new StudyProgressItemDatabase().InsertItem(new study_progress { card_id = card.card_id, right_answer = true, study_date = "2020-01-01 11:00:00" });

			var page = ShowCard(host, cardset, "Box 1(1 Got it)");

			Assert.Equal(new[] { "Forgot", "Got it", "Got it" }, Texts(page).Where(t => t == "Got it" || t == "Forgot"));
			// A HeightRequest of 100 picks out the history grids from the page's other grids.
			Assert.Equal(new[] { Color.Red, Color.Green, Color.Green }, page.Descendants().OfType<Grid>().Where(g => g.HeightRequest == 100).Select(g => g.BackgroundColor));
			var front = host.Find<Label>(l => l.Text == "uno");
			var back = host.Find<Label>(l => l.Text == "one");
			Assert.Equal((Color.Navy, Color.Yellow), (front.TextColor, front.BackgroundColor));
			Assert.Equal((Color.Maroon, Color.Aqua), (back.TextColor, back.BackgroundColor));
			Application.Current.MainPage.SendBackButtonPressed();
			host.Showing<ListCardBox>();
		}

		[Fact]
		public void EditSavesTheEditedTexts()
		{
			var host = AppHost.Start();
			var cardset = NewCardset(Card("uno", "one"));
			var page = EditCard(host, cardset);

			Type(page, "tres", "three");
			Save(page);

			var card = new CardItemDatabase().GetCardByCardsetId(cardset.cardset_id).Single();
			Assert.Equal(("tres", "three"), (card.front, card.back));
			Assert.Contains("three", Texts(host.Showing<CardPage>()));
		}

		[Fact]
		public void EditKeepsTheHintPictures()
		{
			var host = AppHost.Start();
			var card = Card("uno", "one");
			// The hint pictures are set only in the database, so the edit page must keep them even
			// though it does not show them.
			card.front_hint_image = new byte[] { 1, 2, 3 };
			card.back_hint_image = new byte[] { 4, 5, 6 };
			var cardset = NewCardset(card);
			var page = EditCard(host, cardset);

			Type(page, "tres", "three");
			Save(page);

			var saved = new CardItemDatabase().GetItemById(card.card_id);
			Assert.Equal(("tres", "three"), (saved.front, saved.back));
			Assert.Equal(new byte[] { 1, 2, 3 }, saved.front_hint_image);
			Assert.Equal(new byte[] { 4, 5, 6 }, saved.back_hint_image);
		}

		[Fact]
		public void AddImagePicksResizesShowsAndSavesThePicture()
		{
			var host = AppHost.Start();
			var photo = Path.Combine(host.Home, "photo.png");
			// The 640 by 480 photo is later expected at 320 by 240 on screen and 320 wide in the
			// database.
			using (var bitmap = new SKBitmap(640, 480))
			{
				bitmap.Erase(SKColors.Teal);
				File.WriteAllBytes(photo, bitmap.Encode(SKEncodedImageFormat.Png, 100).ToArray());
			}
			var cardset = NewCardset(Card("uno", "one"));
			EditCard(host, cardset);
			// The variable is set only after the edit page is open, so only the tap reads it. The
			// finally block clears it so later picks in this process are cancelled.
			Environment.SetEnvironmentVariable("FLASHCARD_PICK_PHOTO", photo);
			try
			{
				var addImage = host.Find<Label>(l => l.Text == "Add Image");
				// The first tap picks the photo and relabels the label "View Image". The second
				// tap opens the picture, which Find then reads from the page in front.
				AppHost.Tap(addImage);
				Assert.Equal("View Image", addImage.Text);
				AppHost.Tap(addImage);
			}
			finally
			{
				Environment.SetEnvironmentVariable("FLASHCARD_PICK_PHOTO", null);
			}

			var source = (StreamImageSource)host.Find<Image>().Source;
			using (var shown = SKBitmap.Decode(source.Stream(CancellationToken.None).Result))
				Assert.Equal((320, 240), (shown.Width, shown.Height));
			// Back leaves the picture view and returns to the edit page, whose Save writes the
			// picked bytes.
			Application.Current.MainPage.SendBackButtonPressed();
			Save(host.Showing<CardEditPage>());
			var card = new CardItemDatabase().GetCardByCardsetId(cardset.cardset_id).Single();
			// App.currentFrontImage holds the resized picture, and saving writes it to front_image
			// only.
			Assert.Equal(App.currentFrontImage, card.front_image);
			Assert.Equal(320, SKBitmap.Decode(card.front_image).Width);
			Assert.Null(card.back_image);
		}

		[Fact]
		public void CancelledPhotoPickChangesNothing()
		{
			var host = AppHost.Start();
			var cardset = NewCardset(Card("uno", "one"));
			var page = EditCard(host, cardset);

			var addImage = host.Find<Label>(l => l.Text == "Add Image");
			// With no photo variable set, the picker answers null, so the label keeps its text and
			// nothing is saved.
			AppHost.Tap(addImage);

			Assert.Equal("Add Image", addImage.Text);
			Save(page);
			Assert.Null(new CardItemDatabase().GetCardByCardsetId(cardset.cardset_id).Single().front_image);
		}

		[Fact]
		public void HintActionOpensTheHintPageAndSaveWritesTheHints()
		{
			var host = AppHost.Start();
			var cardset = NewCardset(Card("uno", "one"));
			ShowBox(host, cardset, "Never Studied");

			Activate(RowAction(host, 0, "Hint"));
			var page = host.Showing<HintNewPage>();
			Type(page, "u...", "o...");
			Save(page);

			var card = new CardItemDatabase().GetCardByCardsetId(cardset.cardset_id).Single();
			Assert.Equal(("u...", "o..."), (card.front_hint, card.back_hint));
			host.Showing<ListCardBox>();
		}

		[Fact]
		public void RowActionsAreHandledOnlyByTheListOnScreen()
		{
			var host = AppHost.Start();
			var cardset = NewCardset(Card("uno", "one"));
			// This first list is left behind. Tapping the banner again opens a new ListCardBox,
			// and the row actions must reach only that new list.
			var left = ShowBox(host, cardset, "Never Studied");
			Application.Current.MainPage.SendBackButtonPressed();
			// The cardset page counts when it appears, so the banner is tapped only after
			// cardsetFlag clears.
			AppHost.WaitFor(() => host.Top is CardsetPage && !App.cardsetFlag);
			AppHost.Tap(host.Find<StackLayout>(l => l.GestureRecognizers.Count > 0 && l.Descendants().OfType<Label>().Any(t => t.Text == "Never Studied")));
			var list = host.Showing<ListCardBox>();

			Activate(RowAction(host, 0, "Hint"));
			Save(host.Showing<HintNewPage>());
			Assert.Same(list, host.Showing<ListCardBox>());
			// Back on the list, its row actions work again; the list left behind opened no hint page.
			Activate(RowAction(host, 0, "Hint"));
			Save(host.Showing<HintNewPage>());
			Assert.Same(list, host.Showing<ListCardBox>());
			// An empty navigation stack on the old list shows that it pushed no hint page of its
			// own.
			Assert.Empty(left.Navigation.NavigationStack);
		}

		[Fact]
		public void DeleteActionRemovesTheCardAndLowersTheCardCount()
		{
			var host = AppHost.Start();
			var cardset = NewCardset(Card("uno", "one"), Card("dos", "two"));
			ShowBox(host, cardset, "Never Studied");

			// Row 0 is "uno", the first card inserted, so only "dos" should remain.
			Activate(RowAction(host, 0, "Delete"));

			Assert.Equal(new[] { "dos" }, host.Find<ListView>().ItemsSource.Cast<sf_card>().Select(c => c.front));
			Assert.Equal(new[] { "dos" }, new CardItemDatabase().GetCardByCardsetId(cardset.cardset_id).Select(c => c.front));
			Assert.Equal(1, new CardsetItemDatabase().GetItemById(cardset.cardset_id).total_cards);
			// Back on the cardset page and then the folder's list, both count again.
			Application.Current.MainPage.SendBackButtonPressed();
			// The counts run after the page appears, so each check waits for its flag to clear
			// before reading the figures.
			AppHost.WaitFor(() => host.Top is CardsetPage && !App.cardsetFlag);
			Assert.Contains("1 Cards", Texts(host.Top));
			Application.Current.MainPage.SendBackButtonPressed();
			AppHost.WaitFor(() => host.Top is CardsetListPage && !App.cardsetListFlag);
			Assert.Equal(1, host.Find<ListView>().ItemsSource.Cast<infoFlashcard>().Single().countCard);
		}
	}
}
