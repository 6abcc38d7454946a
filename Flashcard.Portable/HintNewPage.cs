using System;
using System.Collections.Generic;
using Xamarin.Forms;

namespace Flashcard.Portable
{
	/// <summary>
	/// Edits the hints of a card. The binding context is the card, so its hints fill the form;
	/// Save writes them to the stored card.
	/// </summary>
	public class HintNewPage : ContentPage
	{
		Editor frontHintEtr = new Editor { VerticalOptions = LayoutOptions.StartAndExpand, BackgroundColor = Color.White };
		Editor backHintEtr = new Editor { VerticalOptions = LayoutOptions.StartAndExpand, BackgroundColor = Color.White };
		CardItemDatabase cardItemDatabase = new CardItemDatabase ();

		public HintNewPage(int cardId)
		{
			Title = "Hint";
			frontHintEtr.SetBinding (Editor.TextProperty, "front_hint");
			backHintEtr.SetBinding (Editor.TextProperty, "back_hint");
			ToolbarItems.Add (new ToolbarItem ("Save", String.Empty, () => {
				var card = cardItemDatabase.GetItemById (cardId);
				card.front_hint = frontHintEtr.Text;
				card.back_hint = backHintEtr.Text;
				cardItemDatabase.UpdateItem (card);
				// Windows Phone shows this page modally, the other platforms push it.
				if (Device.OS == TargetPlatform.WinPhone) {
					Navigation.PopModalAsync ();
				} else {
					Navigation.PopAsync ();
				}
			}, 0, 0));
			Content = new ScrollView {
				Padding = new Thickness (20, 20, 20, 20),
				Content = new StackLayout { Children = {
						new Label { Text = "front hint", Font = Font.SystemFontOfSize (NamedSize.Medium, FontAttributes.Bold) },
						frontHintEtr,
						new Label { Text = "back hint", Font = Font.SystemFontOfSize (NamedSize.Medium, FontAttributes.Bold) },
						backHintEtr
					} }
			};
		}
	}
}
