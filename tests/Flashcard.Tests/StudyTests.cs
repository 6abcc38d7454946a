/*
 * Drives the cardset details and study pages over the app's database. Helpers insert cardsets
 * whose cards sit in given boxes with review and expiry times relative to now, open the details
 * from the Flashcards tab, and wait for the study page to finish adding its cards. The tests then
 * press Got it, Forgot, Flip, the hint icon and the box filter. They check the resulting boxes,
 * expiry dates, progress rows, sessions, alerts and box counts.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using FFImageLoading.Forms;
using Flashcard.Portable;
using Xamarin.Forms;
using Xunit;
using Xunit.Sdk;

namespace Flashcard.Tests
{
	public class StudyTests
	{
		// Never Studied, Box 0 to Box 4 of the cardset that Verbs() makes.
		static readonly string[] VerbsCounts = { "2 Cards", "1 Cards", "0 Cards", "1 Cards", "0 Cards", "1 Cards" };

		/// <summary>
		/// Local time to the second; a negative count gives a future time, so Ago(-2) is two days
		/// ahead and keeps a card unexpired.
		/// </summary>
		static string Ago(double days)
		{
			return DateTime.Now.AddDays(-days).ToString("yyyy-MM-dd HH:mm:ss");
		}

		/// <summary>A cardset in the default folder; a card is (front, box, days since its review or null when never studied, days since it expired).</summary>
		static int Cardset(string name, params (string front, int box, double? reviewed, double expired)[] cards)
		{
			// The id read from cardset after InsertItem is what each card links to.
			var cardset = new sf_cardset { cardset_name = name, folder_id = 1 };
			new CardsetItemDatabase().InsertItem(cardset);
			// Each card gets back and hint texts built from its front and no pictures; when
			// reviewed is null, both times are null whatever expired holds.
			foreach (var c in cards)
				new CardItemDatabase().InsertItem(new sf_card { cardset_id = cardset.cardset_id, front = c.front, back = c.front + " (back)", front_hint = c.front + " (hint)",
					front_image = null, back_image = null, front_hint_image = null, back_hint_image = null, box_number = c.box, last_review = c.reviewed == null ? null : Ago(c.reviewed.Value), expired_date = c.reviewed == null ? null : Ago(c.expired) });
			return cardset.cardset_id;
		}

		static int Verbs()
		{
			// Worked counts: go and eat are never studied, see (Box 0) expired a day ago, run (Box
			// 2) expires in two days, and sit (Box 4) expired six days ago, which gives
			// VerbsCounts and two expired cards.
			return Cardset("Verbs", ("go", 0, null, 0), ("eat", 0, null, 0), ("see", 0, 2, 1), ("run", 2, 1, -2), ("sit", 4, 20, 6));
		}

		/// <summary>Opens the details of a cardset from the start: its folder in the Flashcards tab, then its row.</summary>
		static CardsetPage OpenDetails(AppHost host, string name)
		{
			host.OpenFolder();
			host.OpenCardset(name);
			return host.Showing<CardsetPage>();
		}

		static CardsetPage Loaded(AppHost host)
		{
			var page = host.Showing<CardsetPage>();
			AppHost.WaitFor(() => !App.cardsetFlag);
			return page;
		}

		static string[] BoxCounts(Page page)
		{
			// Keeps "Loading..." labels so that a count still loading makes an equality check fail
			// instead of dropping out.
			return page.Descendants().OfType<Label>().Where(l => l.Text != null && (l.Text.EndsWith(" Cards") || l.Text == "Loading...")).Select(l => l.Text).ToArray();
		}

		internal static StudyModePageIOS Study(AppHost host, int cards)
		{
			var page = host.Showing<StudyModePageIOS>();
			// The page shows its cards 200 ms apart in an async void method; a user answers after it has ended.
			var shown = ((AsyncTestSyncContext)SynchronizationContext.Current).WaitForCompletionAsync();
			// The task waits for pending async void work and yields any exception it raised; the
			// wait is bounded at five seconds, and a null result means the card loop ended without
			// throwing.
			Assert.True(shown.Wait(5000));
			Assert.Null(shown.Result);
			Assert.Equal(cards, Buttons(page, "Got it").Length);
			return page;
		}

		/// <summary>Opens study for the cardset that Verbs() makes, once its five cards are shown.</summary>
		static StudyModePageIOS StudyVerbs(AppHost host)
		{
			Verbs();
			OpenDetails(host, "Verbs");
			host.Button("Study").SendClicked();
			return Study(host, 5);
		}

		static Button[] Buttons(Page page, string text)
		{
			return page.Descendants().OfType<Button>().Where(b => b.Text == text).ToArray();
		}

		/// <summary>Whether the card side with this text is readable: the study page hides the other sides with a transparent text colour.</summary>
		static bool Shown(AppHost host, string text)
		{
			return host.Find<Label>(l => l.Text == text).TextColor != Color.Transparent;
		}

		[Fact]
		public void DetailsShowBoxCountsAndExpiredInfo()
		{
			var host = AppHost.Start();
			int id = Verbs();

			var page = OpenDetails(host, "Verbs");

			Assert.Equal(VerbsCounts, BoxCounts(page));
			// see and sit are expired and go and eat never studied, giving both 2s in the message.
			Assert.NotNull(host.Find<Label>(l => l.Text == "You have 2 expired cards and 2 never studied cards. Study them now before you forget."));
			Assert.Equal(1, new CardsetItemDatabase().GetItemById(id).total_forgot_cards);
			Assert.Contains("Analytics: screen view \"CardsetDetailPage\"", host.Printed);
		}

		[Fact]
		public void ActivitiesRowAfterAFreshStartShowsTheSameCounts()
		{
			var first = AppHost.Start();
			int id = Verbs();
			new StudySessionItemDatabase().InsertItem(new study_session { cardset_id = id, study_type = 1, start_time = Ago(1), end_time = Ago(1) });
			// A fresh start: App.cardsetFlag is back at its first value.
			var host = AppHost.Start(first.Home);
			var home = (HomeMasterPage)((RootPage)((NavigationPage)Application.Current.MainPage).CurrentPage).Detail;

			// Switches the tab in code; row 0 is expected to be the inserted Verbs session, whose
			// details must load the same counts as when opened from the folder.
			home.CurrentPage = home.ActivitiesXaml;
			host.Find<ListView>().NotifyRowTapped(0, null);

			Assert.Equal(VerbsCounts, BoxCounts(Loaded(host)));
		}

		[Fact]
		public void StudyGotItMovesUpABoxUpToFourForgotToZeroAndLeavingWritesASession()
		{
			var host = AppHost.Start();
			int id = Cardset("Sky", ("sun", 0, null, 0), ("sea", 4, 20, 6), ("sky", 2, 1, -2));
			var details = OpenDetails(host, "Sky");

			host.Button("Study").SendClicked();
			Study(host, 3);
			// Only the visible hint icon is tapped: its tap shows the front hint and hides the
			// front, and Flip then hides the hint and shows the back.
			var hint = host.Find<CachedImage>(i => i.IsVisible && (i.Source as FileImageSource)?.File == "hint.png");
			hint.GestureRecognizers.OfType<TapGestureRecognizer>().Single().SendTapped(hint);
			Assert.Equal((false, true), (Shown(host, "sun"), Shown(host, "sun (hint)")));
			host.Button("Flip").SendClicked();
			Assert.Equal((false, true), (Shown(host, "sun (hint)"), Shown(host, "sun (back)")));
			// Answers follow card order: sun and sea get Got it, sky gets Forgot.
			host.Button("Got it").SendClicked();
			host.Button("Got it").SendClicked();
			host.Button("Forgot").SendClicked();
			// Declining another round of the forgotten card closes study and returns to the
			// details page.
			host.Answer("Have 1 cards forgot", false);

			AppHost.WaitFor(() => host.Top == details);
			var cards = new CardItemDatabase().GetCardByCardsetId(id).ToDictionary(c => c.front);
			// Worked values: sun moves from Box 0 to 1 with one day to expiry, sea stays at Box 4
			// with 14 days, and sky drops to Box 0 with expiry at its review time.
			foreach (var (front, box, days) in new[] { ("sun", 1, 1), ("sea", 4, 14), ("sky", 0, 0) })
			{
				Assert.Equal(box, cards[front].box_number);
				Assert.Equal(Convert.ToDateTime(cards[front].last_review).AddDays(days), Convert.ToDateTime(cards[front].expired_date));
			}
			var progress = new StudyProgressItemDatabase().GetStudyProgresses().OrderBy(p => p.study_id);
			// Progress rows hold each card's box before its answer, in answer order, with whether
			// it was Got it.
			Assert.Equal(new[] { (cards["sun"].card_id, 0, true), (cards["sea"].card_id, 4, true), (cards["sky"].card_id, 2, false) }, progress.Select(p => (p.card_id, p.box_number, p.right_answer)));
			var session = Assert.Single(new StudySessionItemDatabase().GetStudySessionByCardsetId(id));
			Assert.Equal(1, session.study_type);
			Assert.NotEmpty(session.end_time);
			Assert.Contains("Analytics: screen view \"StudyPage\"", host.Printed);
			AppHost.WaitFor(() => !App.cardsetFlag);
			// After the round, Box 0 holds sky, Box 1 sun and Box 4 sea, and nothing is never
			// studied.
			Assert.Equal(new[] { "0 Cards", "1 Cards", "1 Cards", "0 Cards", "0 Cards", "1 Cards" }, BoxCounts(details));
		}

		[Fact]
		public void AnotherRoundOfForgottenCardsWritesNothingAndEndsWithStudyDone()
		{
			var host = AppHost.Start();
			int id = Cardset("Night", ("moon", 1, 3, 2));
			var details = OpenDetails(host, "Night");
			host.Button("Study").SendClicked();
			Study(host, 1);
			host.Button("Forgot").SendClicked();
			// Read after the first answer, so the repeated round is compared with the card as the
			// first round left it.
			var first = new CardItemDatabase().GetCardByCardsetId(id).Single();

			host.Answer("Have 1 cards forgot", true);
			Study(host, 1);
			host.Button("Got it").SendClicked();
			host.Answer("Study done", false);

			AppHost.WaitFor(() => host.Top == details);
			var card = new CardItemDatabase().GetCardByCardsetId(id).Single();
			// The Got it in the repeated round leaves the card at Box 0 with unchanged times and
			// adds no progress row or session.
			Assert.Equal((0, first.last_review, first.expired_date), (card.box_number, card.last_review, card.expired_date));
			Assert.Single(new StudyProgressItemDatabase().GetStudyProgresses());
			Assert.Single(new StudySessionItemDatabase().GetStudySessionByCardsetId(id));
		}

		[Fact]
		public void BoxFilterOffersTheBoxesAndAlertsOnAnEmptyBox()
		{
			var host = AppHost.Start();
			var study = StudyVerbs(host);
			var picker = host.Button("All boxes");

			picker.SendClicked();
			Assert.Equal(new[] { "All boxes", "Box 0", "Box 1", "Box 2", "Box 3", "Box 4" }, host.Sheets.Last().Buttons);
			host.Choose("Box 3");
			// Verbs has no card in Box 3, so choosing it raises this alert.
			host.Answer("This box contains no card!", false);
			picker.SendClicked();
			host.Choose("Box 2");

			// Box 2 holds only run, so one card remains and the picker shows the chosen box.
			Assert.Single(Buttons(study, "Got it"));
			Assert.Equal("Box 2", picker.Text);
			Assert.True(Shown(host, "run"));
		}

		[Fact]
		public void AnEmptyBoxKeepsTheCardsOnScreenAndTheirRoundEnds()
		{
			var host = AppHost.Start();
			var study = StudyVerbs(host);
			var picker = host.Button("All boxes");

			picker.SendClicked();
			host.Choose("Box 3");
			host.Answer("This box contains no card!", false);
			foreach (var gotIt in Buttons(study, "Got it"))
				gotIt.SendClicked();

			host.Answer("Study done", false);
			Assert.Equal("All boxes", picker.Text);
		}

		[Fact]
		public void AnswersGivenBeforeAnotherBoxDoNotCountInItsRound()
		{
			var host = AppHost.Start();
			var study = StudyVerbs(host);
			// "go" moves up to Box 1, so Box 0 holds "eat" and "see".
			host.Button("Got it").SendClicked();

			host.Button("All boxes").SendClicked();
			host.Choose("Box 0");
			Study(host, 2);
			// After the first of the two Box 0 cards, no "Have ..." alert may appear: the answer
			// given before the box change must not complete this round.
			host.Button("Got it").SendClicked();
			Assert.Empty(host.Alerts.Where(a => a.Title.StartsWith("Have ")));
			host.Button("Got it").SendClicked();

			host.Answer("Study done", false);
		}

		[Fact]
		public void ABoxPickedWhileTheCardsAreStillComingShowsOnlyItsCards()
		{
			var host = AppHost.Start();
			Verbs();
			OpenDetails(host, "Verbs");
			host.Button("Study").SendClicked();

			// The page has shown its first card and adds the others 200 ms apart.
			host.Button("All boxes").SendClicked();
			// Study then waits for the card loop to end and expects only run, from Box 2, to
			// remain.
			host.Choose("Box 2");

			Study(host, 1);
			Assert.True(Shown(host, "run"));
		}

		[Fact]
		public void HintIconShowsTheHintPictureOfEachSide()
		{
			var host = AppHost.Start();
			var cardset = new sf_cardset { cardset_name = "Pictures", folder_id = 1 };
			new CardsetItemDatabase().InsertItem(cardset);
			new CardItemDatabase().InsertItem(new sf_card { cardset_id = cardset.cardset_id, front = "sun", back = "sol", front_hint = "sun (hint)", back_hint = "sol (hint)",
				front_image = null, back_image = null, front_hint_image = new byte[] { 1, 2, 3 }, back_hint_image = new byte[] { 4, 5, 6 }, box_number = 0, last_review = null, expired_date = null });
			OpenDetails(host, "Pictures");
			host.Button("Study").SendClicked();
			var study = Study(host, 1);
			var hint = host.Find<CachedImage>(i => (i.Source as FileImageSource)?.File == "hint.png");

			AppHost.Tap(hint);
			Assert.Equal(new byte[] { 1, 2, 3 }, HintPicture(study));
			AppHost.Tap(hint);
			host.Button("Flip").SendClicked();
			AppHost.Tap(hint);
			// HintPicture uses Single, so after Flip only the back hint picture may be a visible
			// stream image.
			Assert.Equal(new byte[] { 4, 5, 6 }, HintPicture(study));
		}

		/// <summary>The bytes of the one picture from a card's data that the study page shows.</summary>
		static byte[] HintPicture(Page page)
		{
			var picture = (StreamImageSource)page.Descendants().OfType<CachedImage>().Single(i => i.IsVisible && i.Source is StreamImageSource).Source;
			using (var stream = new MemoryStream())
			{
				picture.Stream(CancellationToken.None).Result.CopyTo(stream);
				return stream.ToArray();
			}
		}

		[Fact]
		public void ExpiredCardsOpenStudyFromTheInfoTapAndFromReviewAsking()
		{
			var host = AppHost.Start();
			Verbs();
			Cardset("Words", ("old", 3, 30, 9));
			OpenDetails(host, "Verbs");

			var info = host.Find<Label>(l => l.Text.StartsWith("You have 2 expired cards"));
			AppHost.Tap(info);
			var expiredOnly = Study(host, 2);
			// Filters the fixed front list, so the expected order is the list order, not the
			// screen order.
			Assert.Equal(new[] { "see", "sit" }, new[] { "go", "eat", "see", "run", "sit" }.Where(front => expiredOnly.Descendants().OfType<Label>().Any(l => l.Text == front)));
			App.Navigation.PopAsync();
			Loaded(host);
			AppHost.Tap(info);
			Study(host, 2);
			// A second tap after returning must not leave an earlier study page on the stack.
			Assert.Single(App.Navigation.NavigationStack.OfType<StudyModePageIOS>());
			App.Navigation.PopAsync();
			Loaded(host);
			// A pop here ends at once, so a second handler's pop would find the page gone: count the handlers instead.
			Assert.Single(host.Find<Label>(l => l.Text == "My folder").GestureRecognizers);
			AppHost.Tap(host.Find<Label>(l => l.Text == "My folder"));
			host.Showing<CardsetListPage>();
			var root = (RootPage)((NavigationPage)Application.Current.MainPage).RootPage;
			// The list must hold three expired cards across both cardsets: see and sit from Verbs,
			// and old, nine days past expiry, from Words.
			var expired = new CardItemDatabase().GetCardsByCardsetIdAndBoxNum(0, -1, false, true);
			// Called as its caller would: no page in this tree calls it yet.
			_ = root.ReviewAsking(expired);
			// The alert raised by ReviewAsking is answered next, which opens study with those
			// three cards.
			Assert.Equal("You have 3 expired cards, review now?", host.Alerts.Last().Message);
			host.Answer("Expired cards!", true);

			var review = Study(host, 3);
			Assert.All(new[] { "see", "sit", "old" }, front => Assert.Contains(review.Descendants().OfType<Label>(), l => l.Text == front));
		}
	}
}
