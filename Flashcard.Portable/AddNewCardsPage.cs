using System;
using System.Collections.Generic;
using Xamarin.Forms;

namespace Flashcard.Portable
{
	/// <summary>
	/// Adds cards to a cardset one after another: Save stores the card and empties the form for
	/// the next one.
	/// </summary>
	public class AddNewCardsPage : ContentPage
	{
		Editor frontEtr = new Editor { Text = String.Empty, VerticalOptions = LayoutOptions.StartAndExpand, BackgroundColor = Color.White };
		Editor backEtr = new Editor { Text = String.Empty, VerticalOptions = LayoutOptions.StartAndExpand, BackgroundColor = Color.White };
		CardItemDatabase cardItemDatabase = new CardItemDatabase ();

		public AddNewCardsPage(int cardsetId)
		{
			Title = "Add new cards";
			ToolbarItems.Add (new ToolbarItem ("Save", String.Empty, () => {
				// A new card is never studied: box 0 with no review and no expiry date, and it has
				// no pictures (null, as CardEditPage stores a missing one).
				cardItemDatabase.InsertItem (new sf_card { cardset_id = cardsetId, front = frontEtr.Text, back = backEtr.Text, box_number = 0, last_review = null, expired_date = null,
					front_image = null, back_image = null, front_hint_image = null, back_hint_image = null });
				// The cardset's box counts and the cardset list's card count are read again.
				App.cardsetFlag = true;
				App.cardsetListFlag = true;
				frontEtr.Text = String.Empty;
				backEtr.Text = String.Empty;
			}, 0, 0));
			Content = new ScrollView {
				Padding = new Thickness (20, 20, 20, 20),
				Content = new StackLayout { Children = {
						new Label { Text = "front", Font = Font.SystemFontOfSize (NamedSize.Medium, FontAttributes.Bold) },
						frontEtr,
						new Label { Text = "back", Font = Font.SystemFontOfSize (NamedSize.Medium, FontAttributes.Bold) },
						backEtr
					} }
			};
		}
	}
}
