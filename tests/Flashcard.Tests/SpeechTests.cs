using System.Linq;
using Flashcard.Portable;
using Xamarin.Forms;
using Xunit;

namespace Flashcard.Tests
{
	public class SpeechTests
	{
		/// <summary>Opens the card of a new one-card cardset on CardPage, from the cardset's box 1 banner.</summary>
		static CardPage OpenCard(AppHost host)
		{
			GameTests.OpenCardset(host, 1);
			AppHost.Tap(host.Find<StackLayout>(s => s.GestureRecognizers.Count > 0 && s.Descendants().OfType<Label>().Any(l => l.Text == "Box 1(1 Got it)")));
			host.Showing<ListCardBox>().Descendants().OfType<ListView>().First().NotifyRowTapped(0, null);
			return host.Showing<CardPage>();
		}

		static Image Speaker(CardPage page, int side)
		{
			return page.Descendants().OfType<Image>().Where(i => i.GestureRecognizers.Count > 0).ElementAt(side);
		}

		[Fact]
		public void CardPageSpeakersSpeakTheShownTextInTheAppLanguage()
		{
			var host = AppHost.Start();
			var page = OpenCard(host);
			App.language = "fr_FR";

			// The first tap starts the engine, which speaks the text once it is ready, in the same language.
			AppHost.Tap(Speaker(page, 0));
			AppHost.WaitFor(() => host.Printed.Contains("Speaking (fr_FR): f1"));
			AppHost.Tap(Speaker(page, 1));

			Assert.Contains("Speaking (fr_FR): b1", host.Printed);
			Assert.DoesNotContain("Toast", host.Printed);
		}

		[Fact]
		public void AnUnsupportedLanguageShowsTheToastAndSpeaksNothing()
		{
			var host = AppHost.Start();
			var page = OpenCard(host);
			App.language = "th_TH";
			int before = host.Printed.Length;

			// The first tap starts the engine, which checks the language once it is ready.
			AppHost.Tap(Speaker(page, 0));
			AppHost.WaitFor(() => host.Printed.Substring(before).Trim().Length > 0);

			Assert.Equal("Toast: Defualt Language : English, Language Not Supported By Your Device", host.Printed.Substring(before).Trim());
		}

		[Fact]
		public void LeavingTheQuizStopsItsSpeech()
		{
			var host = AppHost.Start();
			GameTests.OpenCardset(host, 4);
			host.Button("Quiz").SendClicked();

			AppHost.Tap(host.Find<FFImageLoading.Forms.CachedImage>(i => i.GestureRecognizers.Count > 0));
			AppHost.WaitFor(() => host.Printed.Contains("Speaking (en_US): f"));
			App.Navigation.PopAsync();

			Assert.EndsWith("Speech stopped", host.Printed.Trim());
		}
	}
}
