using System.Collections.Generic;
using Xamarin.Forms;

namespace Flashcard.Portable
{
	/// <summary>
	/// Row of the Activities tab for one study session (an infoFlashcard): the study type's icon,
	/// the cardset name, when it started and how long it took. Its context actions edit the cardset
	/// or take the row off the list through the ActivitiesXaml that holds the list.
	/// </summary>
	public class ListRecentCardset : ViewCell
	{
		public ListRecentCardset()
		{
			var stateImg = new Image { WidthRequest = 40, HeightRequest = 40, VerticalOptions = LayoutOptions.Center };
			stateImg.SetBinding(Image.SourceProperty, "ImageState");
			var nameLbl = new Label { FontAttributes = FontAttributes.Bold, FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)) };
			nameLbl.SetBinding(Label.TextProperty, "cardset_name");
			var dateLbl = new Label { FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)), TextColor = Color.FromHex("#666") };
			dateLbl.SetBinding(Label.TextProperty, "dateStudy");
			var timeLbl = new Label { FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)), HorizontalOptions = LayoutOptions.EndAndExpand, VerticalOptions = LayoutOptions.Center };
			timeLbl.SetBinding(Label.TextProperty, "timeStudy");

			var editItem = new MenuItem { Text = "Edit" };
			editItem.Clicked += (s, e) => ((ActivitiesXaml)Parent.Parent).editItemFromCollection((infoFlashcard)BindingContext);
			var removeItem = new MenuItem { Text = "Remove", IsDestructive = true };
			removeItem.Clicked += (s, e) => ((ActivitiesXaml)Parent.Parent).RemoveItemFromCollection((infoFlashcard)BindingContext);
			ContextActions.Add(editItem);
			ContextActions.Add(removeItem);

			View = new StackLayout {
				Orientation = StackOrientation.Horizontal,
				Padding = new Thickness(10, 5),
				Children = {
					stateImg,
					new StackLayout { Spacing = 0, Children = { nameLbl, dateLbl } },
					timeLbl
				}
			};
		}
	}
}
