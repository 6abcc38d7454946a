using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;

namespace Flashcard.Portable
{
	/// <summary>
	/// Listening: shows the cards one after another and reads each front, then its back, aloud.
	/// The next side comes once the speech service has cleared App.SlideShowSpeaking.
	/// </summary>
	public class SlideShowPage : ContentPage
	{
		UserInfoItemDatabase userInfoItemDatabase = new UserInfoItemDatabase();
		StudySessionItemDatabase studySessionItemDatabase = new StudySessionItemDatabase();
		study_session currentStudySession = new study_session();
		List<sf_card> cards;
		Label frontLbl, backLbl;
		// step / 2 is the card shown; an even step reads its front and an odd step its back.
		int step;
		bool isPlaying;

		public SlideShowPage(IEnumerable<sf_card> cards)
		{
			Title = "Listening";
			BackgroundColor = Color.Silver;
			this.cards = cards.ToList();
			frontLbl = new Label
			{
				FontAttributes = FontAttributes.Bold,
				FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Label)),
				XAlign = TextAlignment.Center,
			};
			backLbl = new Label
			{
				TextColor = Color.Blue,
				FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
				XAlign = TextAlignment.Center,
			};
			Content = new StackLayout
			{
				Padding = new Thickness(10, 10, 10, 10),
				Spacing = 20,
				BackgroundColor = Color.White,
				Children = { frontLbl, backLbl }
			};
		}

		protected override void OnAppearing()
		{
			// Study type 2 marks a slideshow session.
			currentStudySession.start_time = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
			currentStudySession.study_type = 2;
			currentStudySession.cardset_id = App.currentCardsetID;
			var user = userInfoItemDatabase.GetUserInfo();
			currentStudySession.user_id = string.IsNullOrEmpty(user.user_id) ? App.DeviceID : user.user_id;
			base.OnAppearing();
			isPlaying = true;
			if (ShowNext())
				Device.StartTimer(TimeSpan.FromSeconds(1), ShowNext);
		}

		protected override void OnDisappearing()
		{
			isPlaying = false;
			DependencyService.Get<ITextToSpeech>().StopSpeak();
			currentStudySession.end_time = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
			studySessionItemDatabase.InsertItem(currentStudySession);
			base.OnDisappearing();
		}

		/// <summary>
		/// Shows and reads the next side; returns false once the page is left or the last back
		/// has been read, which stops the timer.
		/// </summary>
		bool ShowNext()
		{
			if (!isPlaying || step == cards.Count * 2)
				return false;
			if (App.SlideShowSpeaking)
				return true;
			var card = cards[step / 2];
			if (step % 2 == 0)
			{
				frontLbl.Text = RemoveBrTag(card.front);
				backLbl.Text = string.Empty;
				App.language = Contants.frontLanguage;
				DependencyService.Get<ITextToSpeech>().Speak(frontLbl.Text);
			}
			else
			{
				backLbl.Text = RemoveBrTag(card.back);
				App.language = Contants.backLanguage;
				DependencyService.Get<ITextToSpeech>().Speak(backLbl.Text);
			}
			step++;
			return step < cards.Count * 2;
		}

		public string RemoveBrTag(string input)
		{
			return input.Replace("<br/>", "\n").Replace("<br>", "\n").Replace("</br>", "\n").Replace("\n\n\n\n", "\n").Replace("\n\n", "\n").Replace("\u00A0", " ");
		}
	}
}
