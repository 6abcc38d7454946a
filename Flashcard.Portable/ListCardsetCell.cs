using System.Collections.Generic;
using Xamarin.Forms;

namespace Flashcard.Portable
{
	/// <summary>
	/// Row of CardsetListPage: the cardset's name and state. Its edit and delete actions send the
	/// row's infoFlashcard to the page.
	/// </summary>
	public class ListCardsetCell : ViewCell
	{
		public ListCardsetCell ()
		{
			var nameLabel = new Label { FontAttributes = FontAttributes.Bold };
			nameLabel.SetBinding (Label.TextProperty, "cardset_name");
			var stateLabel = new Label { FontSize = Device.GetNamedSize (NamedSize.Small, typeof(Label)) };
			stateLabel.SetBinding (Label.TextProperty, "cardset_state");

			var editAction = new MenuItem { Text = "Edit" };
			editAction.Clicked += (sender, e) => MessagingCenter.Send ((infoFlashcard)BindingContext, "editCardset");
			var deleteAction = new MenuItem { Text = "Delete", IsDestructive = true };
			deleteAction.Clicked += (sender, e) => MessagingCenter.Send ((infoFlashcard)BindingContext, "deleteCardset");
			ContextActions.Add (editAction);
			ContextActions.Add (deleteAction);

			View = new StackLayout { Padding = new Thickness (5, 5), Children = { nameLabel, stateLabel } };
		}
	}
}
