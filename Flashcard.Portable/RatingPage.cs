using System.Collections.Generic;
using Xamarin.Forms;

namespace Flashcard.Portable
{
	/// <summary>
	/// Asks for a rating; the button opens the app's page in the store.
	/// </summary>
	public class RatingPage : ContentPage
	{
		public RatingPage ()
		{
			Title = "Rating";
			var rateBtn = new Button { Text = "Rate now" };
			rateBtn.Clicked += (sender, e) => DependencyService.Get<IRatingService> ().ShowStore ();

			Content = new RatingView {
				Content = new StackLayout {
					Padding = new Thickness (20, 20, 20, 20),
					Children = { new Label { Text = "Please rate " + Contants.AppName + " in the store" }, rateBtn }
				}
			};
		}
	}
}
