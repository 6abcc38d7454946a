/*
 * Tabbed home screen holding three child pages (Flashcards, Progress and Activities) and opening
 * on Flashcards. On Windows Phone, the constructor also adds four secondary toolbar items. One
 * reads user info from the local database, and the others push the subscription, settings and
 * about pages. selectMenuAdd shows an action sheet and pushes the page for the chosen kind of
 * item. For a new cardset, the current folder count decides which cardset page constructor is
 * used.
 */
using System;
using Xamarin.Forms;

namespace Flashcard.Portable
{
	public class HomeMasterPage:TabbedPage
	{
		public HomeXamlPage HomeXaml { get; set; }
		public ProgressPage Progress { get; set; }
		public ActivitiesXaml ActivitiesXaml { get; set; }
		public PremiumFeaturesPage PremiumFeaturesPage { get; set; }
		public HomeMasterPage ()
		{
			SetValue (TitleProperty, "Superflashcard");
			NavigationPage.SetBackButtonTitle (this, "Home");
			// Only Android gets an explicit white background; other platforms keep their default.
			if (Device.OS == TargetPlatform.Android) {
				BackgroundColor = Color.White;
			}
			if (Device.OS == TargetPlatform.WinPhone) {
				ToolbarItem itemBackup = new ToolbarItem () {
					Text = "Data Backup",Order=ToolbarItemOrder.Secondary, Command = new Command (() => {
						// Each tap creates its own database wrapper and reads the stored user
						// info.
						UserInfoItemDatabase userInfoItemDatabase = new UserInfoItemDatabase();
						userInfoItemDatabase.GetUserInfo();
						userInfoItemDatabase.GetUserInfo();
					}
					)
				};
				ToolbarItem itemAdsRemove = new ToolbarItem () {
					Text = "Ads Removal", Order=ToolbarItemOrder.Secondary,Command = new Command (() => {

						Navigation.PushAsync(new SubscribedPage ());
					})
				};
				ToolbarItem itemSettings = new ToolbarItem () {
					Text = "System Settings",Order=ToolbarItemOrder.Secondary, Command = new Command (() => {
						Navigation.PushAsync(new ListSystemSettingPage());
					})
				};
				ToolbarItem itemContact = new ToolbarItem () {
					Text = "Contact Us",Order=ToolbarItemOrder.Secondary, Command = new Command (() => {
						Navigation.PushAsync(new AboutPage());
					})
				};
				ToolbarItems.Add (itemBackup);
				ToolbarItems.Add (itemAdsRemove);
				ToolbarItems.Add (itemSettings);
				ToolbarItems.Add (itemContact);
			}

			HomeXaml = new HomeXamlPage {
				Title = "Flashcards",
				Icon="list.png"
			};
			Progress = new ProgressPage () {
				Title = "Progress",
				Icon="progress.png"
			};
			ActivitiesXaml = new ActivitiesXaml () {
				Title = "Activities",
				Icon="activities.png"
			};
			this.Children.Add (HomeXaml);
			this.Children.Add (Progress);
			this.Children.Add (ActivitiesXaml);
			// Makes Flashcards the tab shown when the page first opens.
			this.CurrentPage = HomeXaml;


		}
		/// <summary>
		/// Declared async void, so callers cannot await it and its exceptions are not returned to
		/// them.
		/// </summary>
		public async void selectMenuAdd()
		{
			var folderDb = new FolderItemDatabase ();
			// Read before the sheet opens; this count later picks the cardset page constructor.
			int countFolder = folderDb.CountFolders ();
			// The result is the tapped button text; Cancel or dismissing the sheet falls to the
			// default case and does nothing.
			var action = await DisplayActionSheet ("What do you want to add", "Cancel", null, "New cardset", "New folder", "From Quizlet");
			switch (action) {
				case "New cardset":	
					
					// With two or more folders (e.g. countFolder 3), the parameterless page is
					// pushed; with 0 or 1, the page gets the argument 1.
					if (countFolder >=2) {
						// Android pushes without the transition animation, while other platforms
						// animate.
						if (Device.OS != TargetPlatform.Android) {
							await Navigation.PushAsync(new CardsetNewPage());
						} else {
							await Navigation.PushAsync (new CardsetNewPage(), false);
						}	
					} else {
						if (Device.OS != TargetPlatform.Android) {
							await Navigation.PushAsync(new CardsetNewPage(1));
						} else {
							await Navigation.PushAsync (new CardsetNewPage (1), false);
						}	
					}
					break;
				case "New folder":
					await Navigation.PushAsync (new AddNewFolder ());break;
				case "From Quizlet":
					await Navigation.PushAsync (new AddUserName ());break;
				default:
					break;
			}
		}
	}
}
