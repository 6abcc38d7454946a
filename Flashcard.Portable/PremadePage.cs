/*
 * Simple page titled "Premade page" whose only content is a stack layout holding one welcome
 * label; it loads no data.
 */
using Xamarin.Forms;
using Microsoft.WindowsAzure.MobileServices;
using Media.Plugin;

namespace Flashcard.Portable{
	public class PremadePage:ContentPage
	{

		public PremadePage()
		{
			this.Title = "Premade page";
			Label header = new Label
			{
				Text = "Welcome to premade page",
			};

			StackLayout stackLayout = new StackLayout ();
			stackLayout.Children.Add (header);

			Content =stackLayout;

		}
	}
}
