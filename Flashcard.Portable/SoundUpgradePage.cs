using System.Collections.Generic;
using Xamarin.Forms;

namespace Flashcard.Portable
{
	/// <summary>
	/// Offers the text to speech upgrade; opened from the menu and after many sound taps in study.
	/// </summary>
	public class SoundUpgradePage : ContentPage
	{
		public SoundUpgradePage ()
		{
			Title = "Text to Speech";
			Content = new Label { Text = "Upgrade for unlimited text to speech", Margin = new Thickness (20) };
		}
	}
}
