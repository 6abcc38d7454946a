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
			GameTests.Tap(host.Find<StackLayout>(s => s.GestureRecognizers.Count > 0 && s.Descendants().OfType<Label>().Any(l => l.Text == "Box 1(1 Got it)")));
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
			using var console = new ConsoleCapture();
			var page = OpenCard(host);

			GameTests.Tap(Speaker(page, 0));
			AppHost.WaitFor(() => console.Text.Contains("Speaking (en_US): f1"));
			GameTests.Tap(Speaker(page, 1));

			Assert.Contains("Speaking (en_US): b1", console.Text);
			Assert.DoesNotContain("Toast", console.Text);
		}

		[Fact]
		public void AnUnsupportedLanguageShowsTheToastAndSpeaksNothing()
		{
			var host = AppHost.Start();
			using var console = new ConsoleCapture();
			var page = OpenCard(host);
			App.language = "th_TH";
			// The first tap starts the engine, which reads the text once it is ready.
			GameTests.Tap(Speaker(page, 0));
			AppHost.WaitFor(() => console.Text.Contains("Speaking (en_US): f1"));
			int before = console.Text.Length;

			GameTests.Tap(Speaker(page, 1));

			Assert.Equal("Toast: Defualt Language : English, Language Not Supported By Your Device", console.Text.Substring(before).Trim());
		}

		[Fact]
		public void LeavingTheQuizStopsItsSpeech()
		{
			var host = AppHost.Start();
			using var console = new ConsoleCapture();
			GameTests.OpenCardset(host, 4);
			host.Button("Quiz").SendClicked();

			GameTests.Tap(host.Find<FFImageLoading.Forms.CachedImage>(i => i.GestureRecognizers.Count > 0));
			AppHost.WaitFor(() => console.Text.Contains("Speaking (en_US): f"));
			App.Navigation.PopAsync();

			Assert.EndsWith("Speech stopped", console.Text.Trim());
		}
	}
}
