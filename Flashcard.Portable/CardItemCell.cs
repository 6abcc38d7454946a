/*
 * Shows one card as a list row with two small labels stacked vertically, bound to the card's
 * "front" and "back" properties. Its two context actions post the bound card through
 * MessagingCenter, and each time the row appears, long text in either label is shortened.
 */
using Xamarin.Forms;

namespace Flashcard.Portable
{
	public class CardItemCell : ViewCell
	{
		Label nameLabel, meanLabel;

		public CardItemCell ()
		{
			nameLabel = new Label { YAlign = TextAlignment.Center, HorizontalOptions = LayoutOptions.StartAndExpand, Font = Font.SystemFontOfSize (NamedSize.Micro, FontAttributes.Bold) };
			// The binding is by property name, so the bound object needs a "front" property;
			// "back" below works the same way.
			nameLabel.SetBinding (Label.TextProperty, "front");

			meanLabel = new Label { HorizontalOptions = LayoutOptions.StartAndExpand, Font = Font.SystemFontOfSize (NamedSize.Micro) };
			meanLabel.SetBinding (Label.TextProperty, "back");

			var layout = new StackLayout {Orientation = StackOrientation.Vertical, 
				Padding = new Thickness (5, 5)
			};

			layout.Children.Add(nameLabel);
			layout.Children.Add(meanLabel);
			View = layout;

			// The row's actions send the row's card; the page showing the list opens the hint
			// page for "AddHint" and deletes the card for "delete".
			var hintAction = new MenuItem { Text = "Hint" };
			// The cast requires BindingContext to be an sf_card when the action is clicked.
			hintAction.Clicked += (sender, e) => MessagingCenter.Send ((sf_card)BindingContext, "AddHint");
			var deleteAction = new MenuItem { Text = "Delete", IsDestructive = true };
			deleteAction.Clicked += (sender, e) => MessagingCenter.Send ((sf_card)BindingContext, "delete");
			ContextActions.Add (hintAction);
			ContextActions.Add (deleteAction);
		}

		protected override void OnAppearing()
		{
			base.OnAppearing ();

			// Text over 50 characters keeps its first 40 plus "...", so a 60-character front shows
			// as 43 characters.
			if (nameLabel.Text.Length > 50) {
				var txt = nameLabel.Text;
				txt = txt.Substring (0, 40) + "...";
				nameLabel.Text = txt;
			}

			if (meanLabel.Text.Length > 50) {
				var txt = meanLabel.Text;
				txt = txt.Substring (0, 40) + "...";
				meanLabel.Text = txt;
			}
		}
	}
}
