using System;
using System.IO;
using System.Linq;
using System.Threading;
using Flashcard.Portable;
using Xamarin.Forms;
using Xunit;

namespace Flashcard.Tests
{
	public class ActivityTests
	{
		/// <summary>
		/// A cardset with four never studied cards (box 0, no review or expiry date, as CardsetPage
		/// counts them), taken as the current cardset as CardsetPage does.
		/// </summary>
		static int MakeCardset(string name)
		{
			var cardset = new sf_cardset { cardset_name = name, folder_id = 1 };
			new CardsetItemDatabase().InsertItem(cardset);
			foreach (var word in new[] { "eins", "zwei", "drei", "vier" })
				new CardItemDatabase().InsertItem(new sf_card { cardset_id = cardset.cardset_id, front = word, back = word + "!", box_number = 0, last_review = null, expired_date = null });
			App.currentCardsetID = cardset.cardset_id;
			return cardset.cardset_id;
		}

		/// <summary>Opens the cardset from the start as the user does, studies it and answers the cards in turn.</summary>
		static void Study(AppHost host, params string[] answers)
		{
			if (!(host.Top is CardsetPage))
			{
				Home().CurrentPage = Home().HomeXaml;
				host.OpenFolder();
				host.OpenCardset("German");
			}
			host.Button("Study").SendClicked();
			StudyTests.Study(host, answers.Length);
			foreach (var answer in answers)
				AppHost.WaitFor(() => host.Top.Descendants().OfType<Button>().FirstOrDefault(b => b.Text == answer)).SendClicked();
		}

		static HomeMasterPage Home()
		{
			return (HomeMasterPage)((RootPage)((NavigationPage)Application.Current.MainPage).RootPage).Detail;
		}

		/// <summary>Goes back home and switches the tab as a tap does; returns what was printed meanwhile.</summary>
		static string ShowTab(AppHost host, Page tab)
		{
			App.Navigation.PopToRootAsync();
			return host.PrintedDuring(() => Home().CurrentPage = tab);
		}

		[Fact]
		public void ActivitiesListsEachSessionAndOpensItsCardset()
		{
			var host = AppHost.Start();
			int id = MakeCardset("German");
			Study(host, "Got it", "Got it", "Got it", "Got it");
			host.Answer("Study done", true);
			host.Button("Quiz").SendClicked();
			App.Navigation.PopAsync();

			Assert.Contains("Analytics: screen view \"ActivitiesXaml\"", ShowTab(host, Home().ActivitiesXaml));

			var list = host.Find<ListView>();
			var rows = list.TemplatedItems.Cast<ListRecentCardset>().ToList();
			Assert.Equal(new[] { "quiz.png", "study.png" }, rows.Select(r => ((FileImageSource)r.View.Descendants().OfType<Image>().First().Source).File));
			var texts = rows[1].View.Descendants().OfType<Label>().Select(l => l.Text).ToList();
			Assert.Matches(@"^\ds$", texts[0]);
			Assert.Equal("German", texts[1]);
			Assert.Matches(@"^\d{4}-\d\d-\d\d \d\d:\d\d:\d\d$", texts[2]);

			((IMenuItemController)rows[0].ContextActions.First(m => m.Text == "Remove")).Activate();
			Assert.Single(list.TemplatedItems);

			list.NotifyRowTapped(0, null);
			host.Showing<CardsetPage>();
			Assert.Equal(id, App.currentCardsetID);
		}

		[Fact]
		public void ProgressCountsTheBoxesAgainWhenItAppears()
		{
			var host = AppHost.Start();
			MakeCardset("German");

			Assert.Contains("Analytics: screen view \"ProgressPage\"", ShowTab(host, Home().Progress));
			Func<string, string> figure = name => ((StackLayout)host.Find<Label>(l => l.Text == name).Parent).Children.OfType<Label>().Last().Text;
			Assert.Equal("4 Cards", figure("Never studied"));
			Assert.Equal("0 Cards", figure("Box 0"));
			Assert.Equal("0 Cards", figure("Reviewed"));

			Study(host, "Got it", "Got it", "Forgot", "Got it");
			// The forgotten card goes to box 0, whose period is none: it is expired a second later.
			Thread.Sleep(1100);
			host.Answer("Have 1 cards forgot", false);
			ShowTab(host, Home().Progress);

			Assert.Equal("0 Cards", figure("Never studied"));
			Assert.Equal("1 Cards", figure("Box 0"));
			Assert.Equal("3 Cards", figure("Box 1"));
			Assert.Equal("1 Cards", figure("Expired"));
			Assert.Equal("4 Cards", figure("Reviewed"));
		}
	}
}
