/*
 * Shows a fixed upgrade pitch as one label; the page reads and saves nothing.
 */
using System.Collections.Generic;
using Xamarin.Forms;

namespace Flashcard.Portable
{
	/// <summary>
	/// Lists what an upgrade gives.
	/// </summary>
	public class PremiumFeaturesPage : ContentPage
	{
		public PremiumFeaturesPage ()
		{
			Title = "Premium Features";
			// The text is fixed and not bound to any data.
			Content = new Label { Text = "Upgrade now for unlimited flashcards and no ads", Margin = new Thickness (20) };
		}
	}
}
