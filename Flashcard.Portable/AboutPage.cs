using System.Collections.Generic;
using Xamarin.Forms;

namespace Flashcard.Portable
{
	/// <summary>
	/// Contact Us: the user writes feedback, and Send opens a mail draft of it to the app's
	/// feedback address.
	/// </summary>
	public class AboutPage : ContentPage
	{
		Entry emailEtr;
		Editor commentEdt;

		public AboutPage ()
		{
			Title = "Contact Us";
			emailEtr = new Entry { Placeholder = "Your email", Keyboard = Keyboard.Email };
			commentEdt = new Editor { HeightRequest = 150 };
			var sendBtn = new Button { Text = "Send" };
			sendBtn.Clicked += sendBtn_Clicked;

			Content = new StackLayout {
				Padding = new Thickness (20, 20, 20, 20),
				Children = { new Label { Text = "Your feedback" }, emailEtr, commentEdt, sendBtn }
			};
		}

		void sendBtn_Clicked (object sender, System.EventArgs e)
		{
			var feedback = new sf_feedback { email = emailEtr.Text, comment = commentEdt.Text };
			DependencyService.Get<ISendMailService> ().ShowDraft (Contants.AppName + " feedback", feedback.comment + "\n\n" + feedback.email, new[] { Contants.FeedbackMail }, null, null);
		}
	}
}
