using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Flashcard.Portable;
using Xamarin.Forms;
using Xunit;

namespace Flashcard.Tests
{
	public class GameTests
	{
		/// <summary>
		/// Stores a cardset of count cards in box 1 (f1/b1, f2/b2, ...) in the default folder and
		/// opens it from the start as the user does.
		/// </summary>
		internal static CardsetPage OpenCardset(AppHost host, int count)
		{
			var cardset = new sf_cardset { folder_id = 1, cardset_name = "Words" };
			new CardsetItemDatabase().InsertItem(cardset);
			string today = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"), due = DateTime.Now.AddDays(1).ToString("yyyy-MM-dd HH:mm:ss");
			for (int n = 1; n <= count; n++)
				new CardItemDatabase().InsertItem(new sf_card { cardset_id = cardset.cardset_id, box_number = 1, last_review = today, expired_date = due, front = "f" + n, back = "b" + n });
			host.OpenFolder();
			host.OpenCardset("Words");
			return host.Showing<CardsetPage>();
		}

		static string Text(Grid grid)
		{
			return grid.Children.OfType<Label>().First().Text;
		}

		static int[] SessionTypes()
		{
			return new StudySessionItemDatabase().GetStudySessionByCardsetId(App.currentCardsetID).Select(s => s.study_type).ToArray();
		}

		/// <summary>The four answer tiles of the question on screen, once it is no longer the one given.</summary>
		static List<Grid> Answers(QuizMode quiz, List<Grid> previous)
		{
			return AppHost.WaitFor(() =>
			{
				var grids = quiz.Descendants().OfType<Grid>().Where(g => g.GestureRecognizers.Count > 0).ToList();
				return grids.Count == 4 && (previous == null || !grids.Contains(previous[0])) ? grids : null;
			});
		}

		static string RightBack(QuizMode quiz)
		{
			var front = quiz.Descendants().OfType<Grid>().First(g => g.GestureRecognizers.Count == 0);
			return "b" + Text(front).Substring(1);
		}

		[Fact]
		public void QuizMarksRightAndWrongAnswersAndEndsWithQuizDone()
		{
			var host = AppHost.Start();
			OpenCardset(host, 4);

			host.Button("Quiz").SendClicked();
			var quiz = host.Showing<QuizMode>();
			var answers = Answers(quiz, null);
			var asked = new List<string> { RightBack(quiz) };
			var right = answers.Single(g => Text(g) == asked[0]);
			AppHost.Tap(right);
			Assert.Equal(Color.Green, right.BackgroundColor);

			answers = Answers(quiz, answers);
			var expected = RightBack(quiz);
			asked.Add(expected);
			var wrong = answers.First(g => Text(g) != expected);
			AppHost.Tap(wrong);
			Assert.Equal(Color.Red, wrong.BackgroundColor);
			Assert.Equal(Color.Green, answers.Single(g => Text(g) == expected).BackgroundColor);

			// Four cards make four questions, one for each card; three quick taps, all within the
			// second the marking stays on screen, move on once.
			for (int n = 3; n <= 4; n++)
			{
				answers = Answers(quiz, answers);
				asked.Add(RightBack(quiz));
				for (int tap = 0; tap < 3; tap++)
					AppHost.Tap(answers[0]);
			}
			Assert.Equal(new[] { "b1", "b2", "b3", "b4" }, asked.OrderBy(b => b));
			host.Answer("Quiz done", true);
			AppHost.WaitFor(() => host.Top is CardsetPage);
			Assert.Equal(new[] { 3 }, SessionTypes());
		}

		[Fact]
		public async Task QuizPageAsksEveryCardAndStartsAgainWhenComeBackToAfterOk()
		{
			// No screen opens QuizPage, so the test pushes it as the card set page pushes QuizMode.
			var host = AppHost.Start();
			OpenCardset(host, 4);
			var quiz = new QuizPage(App.currentCardsetID);
			await App.Navigation.PushAsync(quiz);
			var answers = quiz.Descendants().OfType<Grid>().Where(g => g.GestureRecognizers.Count > 0).ToList();
			var front = quiz.Descendants().OfType<Label>().First();
			// A question is ready for a tap once its answers are white and unmarked.
			string Question() => answers.All(g => g.BackgroundColor == Color.White && !g.Children.OfType<Image>().Any()) ? front.Text : null;

			var asked = new List<string>();
			for (int n = 1; n <= 4; n++)
			{
				asked.Add(AppHost.WaitFor(() => asked.Contains(Question()) ? null : Question()));
				AppHost.Tap(answers[0]);
			}
			Assert.Equal(new[] { "f1", "f2", "f3", "f4" }, asked.OrderBy(f => f));

			// Ok opens the card set page; back on the quiz, it starts again from the first card.
			host.Answer("Quiz", true);
			AppHost.WaitFor(() => host.Top is CardsetPage && Question() == asked[0]);
			await App.Navigation.PopAsync();
			Assert.Same(quiz, host.Top);
			AppHost.Tap(answers[0]);
			AppHost.WaitFor(() => Question() == asked[1]);
		}

		[Fact]
		public void MatchingLocksRightPairsResetsWrongOnesAndEndsWithMatchingDone()
		{
			var host = AppHost.Start();
			OpenCardset(host, 3);

			host.Button("Matching").SendClicked();
			var tiles = host.Showing<MatchingPage>().Descendants().OfType<Grid>().Where(g => g.GestureRecognizers.Count > 0).ToList();
			Grid Tile(string text) => tiles.Single(g => Text(g) == text);
			AppHost.Tap(Tile("f1"));
			AppHost.Tap(Tile("b1"));
			AppHost.Tap(Tile("f2"));
			AppHost.Tap(Tile("b3"));
			Assert.Equal(Color.Red, Tile("f2").BackgroundColor);
			Assert.Equal(Color.Red, Tile("b3").BackgroundColor);
			AppHost.WaitFor(() => Tile("f2").BackgroundColor == Color.White && Tile("b3").BackgroundColor == Color.White);

			// The matched pair stays as it is: a tap on it neither selects it nor matches it again.
			AppHost.Tap(Tile("f1"));
			Assert.Equal(Color.Silver, Tile("f1").BackgroundColor);
			AppHost.Tap(Tile("b1"));
			for (int n = 2; n <= 3; n++)
			{
				Assert.DoesNotContain(host.Alerts, a => a.Title == "Matching done");
				AppHost.Tap(Tile("f" + n));
				AppHost.Tap(Tile("b" + n));
				Assert.Equal(Color.Silver, Tile("b" + n).BackgroundColor);
			}
			host.Answer("Matching done", true);
			AppHost.WaitFor(() => host.Top is CardsetPage);
			Assert.Equal(new[] { 4 }, SessionTypes());
		}

		[Fact]
		public void QuizAndMatchingWarnWhenTheCardsetHasTooFewCards()
		{
			var host = AppHost.Start();
			OpenCardset(host, 2);

			host.Button("Quiz").SendClicked();
			host.Answer("Warning", true);
			host.Button("Matching").SendClicked();
			host.Answer("Warning", true);

			Assert.Equal(new[] { "Not enough card for quiz\nPlease add more card", "Not enough card for matching\nPlease add more card" }, host.Alerts.Select(a => a.Message));
			Assert.IsType<CardsetPage>(host.Top);
		}

		[Fact]
		public async Task SpellingShowsTheFirstCardOnceEachTimeItAppearsAndNothingForAnEmptyCardset()
		{
			// No screen opens SpellingModePage, so the test pushes it as the card set page pushes its games.
			var host = AppHost.Start();
			OpenCardset(host, 2);
			var spelling = new SpellingModePage(App.currentCardsetID);
			await App.Navigation.PushAsync(spelling);
			await App.Navigation.PushAsync(new ContentPage());
			await App.Navigation.PopAsync();
			Assert.Same(spelling, host.Top);
			Assert.Single(spelling.Descendants().OfType<Label>());
			Assert.Equal(2, spelling.Descendants().OfType<Button>().Count());

			var empty = new sf_cardset { folder_id = 1, cardset_name = "Empty" };
			new CardsetItemDatabase().InsertItem(empty);
			var blank = new SpellingModePage(empty.cardset_id);
			await App.Navigation.PushAsync(blank);
			Assert.Same(blank, host.Top);
			Assert.Empty(blank.Descendants().OfType<Label>());
		}

		[Fact]
		public void ListeningShowsAndSpeaksEachCardThenStopsSpeechWhenLeft()
		{
			var host = AppHost.Start();
			OpenCardset(host, 2);

			host.Button("Listening").SendClicked();
			var page = host.Showing<SlideShowPage>();
			AppHost.WaitFor(() => host.Printed.Contains("Speaking (en_US): b2"));
			// A StopSpeak before the first Speak starts the engine, which then speaks nothing.
			var spoken = host.Printed.Split('\n').Where(l => l.StartsWith("Speaking")).Select(l => l.Trim()).Where(l => l != "Speaking (en_US):");
			Assert.Equal(new[] { "f1", "b1", "f2", "b2" }.Select(t => "Speaking (en_US): " + t), spoken);
			Assert.Equal(new[] { "f2", "b2" }, page.Descendants().OfType<Label>().Select(l => l.Text));

			App.Navigation.PopAsync();
			Assert.EndsWith("Speech stopped", host.Printed.Trim());
			Assert.Equal(new[] { 2 }, SessionTypes());
		}

		[Fact]
		public void GamesCountEachPlayAndShowAnInterstitialPastTheLimit()
		{
			var host = AppHost.Start();
			OpenCardset(host, 4);
			App.GameCount = App.AdsLimit - 1;

			foreach (var game in new[] { "Quiz", "Matching", "Listening" })
			{
				host.Button(game).SendClicked();
				App.Navigation.PopAsync();
			}

			Assert.Equal(App.AdsLimit + 2, App.GameCount);
			Assert.Equal(2, host.Printed.Split('\n').Count(l => l.StartsWith("Ads: interstitial") && l.Trim().EndsWith(" shown")));
		}
	}
}
