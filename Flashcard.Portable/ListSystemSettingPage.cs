/*
 * Shows the three settings screens as rows with an icon, a name and a description. A tap clears
 * the selection and pushes the screen that matches the row's settingId.
 */
using System.Collections.Generic;
using Xamarin.Forms;

namespace Flashcard.Portable
{
	/// <summary>
	/// The "System settings" menu page: one SettingItem row per settings screen; tapping a row
	/// opens its screen.
	/// </summary>
	public class ListSystemSettingPage : ContentPage
	{
		public ListSystemSettingPage()
		{
			Title = "System settings";
			var settingItems = new List<SettingItem> {
				new SettingItem { settingId = 1, imagePath = "study_setting.png", nameSetting = "Study settings", descriptionSetting = "Colours, fonts, languages and study switches" },
				new SettingItem { settingId = 2, imagePath = "progress_setting.png", nameSetting = "Review intervals", descriptionSetting = "Days before the cards of each box are due again" },
				new SettingItem { settingId = 3, imagePath = "data_backup.png", nameSetting = "Backup and restore", descriptionSetting = "Back up the data or restore a backup" }
			};
			var listView = new ListView { ItemsSource = settingItems };
			// ImageCell derives from TextCell, so TextCell's Text and Detail properties bind on
			// it.
			listView.ItemTemplate = new DataTemplate(typeof(ImageCell));
			listView.ItemTemplate.SetBinding(ImageCell.ImageSourceProperty, "imagePath");
			listView.ItemTemplate.SetBinding(TextCell.TextProperty, "nameSetting");
			listView.ItemTemplate.SetBinding(TextCell.DetailProperty, "descriptionSetting");
			listView.ItemTapped += (sender, e) => {
				// Clearing the selection stops the row from staying highlighted when the user
				// comes back.
				listView.SelectedItem = null;
				var settingId = ((SettingItem)e.Item).settingId;
				if (settingId == 1) {
					Navigation.PushAsync(new StudySettingPage());
				} else if (settingId == 2) {
					Navigation.PushAsync(new ProgressSettingPage());
				} else {
					Navigation.PushAsync(new SyncPage());
				}
			};
			Content = listView;
		}
	}
}
