using System.Collections.Generic;
using Xamarin.Forms;

namespace Flashcard.Portable
{
	/// <summary>
	/// Tab "Progress": how many cards of all cardsets are never studied, in each box, expired and
	/// reviewed. The figures are counted again each time the tab appears.
	/// </summary>
	public class ProgressPage : ContentPage
	{
		CardItemDatabase cardItemDatabase = new CardItemDatabase();
		FolderItemDatabase folderItemDatabase = new FolderItemDatabase();
		CardsetItemDatabase cardsetItemDatabase = new CardsetItemDatabase();
		StackLayout layout = new StackLayout { Padding = new Thickness(10, 10, 10, 0) };
		List<Label> boxlbls = new List<Label>();
		Label neverStudiedlbl;
		Label expiredlbl;
		Label reviewedlbl;

		public ProgressPage()
		{
			if (Device.OS == TargetPlatform.Android) {
				BackgroundColor = Color.White;
			}
			neverStudiedlbl = AddRow("Never studied");
			for (int i = 0; i <= 4; i++) {
				boxlbls.Add(AddRow("Box " + i));
			}
			expiredlbl = AddRow("Expired");
			reviewedlbl = AddRow("Reviewed");
			Content = new ScrollView { Content = layout };
		}

		protected override void OnAppearing()
		{
			base.OnAppearing();
			// Never studied means no last_review, counted cardset by cardset; those cards are in
			// box 0 too, so Box 0 shows only the studied and forgotten ones, as CardsetPage does.
			int neverStudied = 0;
			foreach (var folder in folderItemDatabase.GetFolders()) {
				foreach (var cardset in cardsetItemDatabase.GetCardsetByFolderId(folder.folder_id)) {
					neverStudied += cardItemDatabase.CountCardsByCardsetIdAndBoxNum(cardset.cardset_id, -1);
				}
			}
			neverStudiedlbl.Text = neverStudied + " Cards";
			for (int i = 0; i <= 4; i++) {
				boxlbls[i].Text = (cardItemDatabase.CountCardsByBoxNum(i) - (i == 0 ? neverStudied : 0)) + " Cards";
			}
			expiredlbl.Text = cardItemDatabase.CountAllExpiredCards() + " Cards";
			reviewedlbl.Text = cardItemDatabase.CountAllCardsHasLastReviewed() + " Cards";
		}

		// One row: the figure's name on the left, its count on the right.
		Label AddRow(string name)
		{
			var countlbl = new Label { Text = "Loading...", TextColor = Color.FromHex("#666"), HorizontalOptions = LayoutOptions.EndAndExpand };
			layout.Children.Add(new StackLayout {
				Orientation = StackOrientation.Horizontal,
				Padding = new Thickness(0, 5),
				Children = { new Label { Text = name, FontAttributes = FontAttributes.Bold }, countlbl }
			});
			return countlbl;
		}
	}
}
