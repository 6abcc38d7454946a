/*
 * Root master-detail page. The menu is the master, and NavigateTo swaps the detail page according
 * to the chosen option's title. previousItem remembers which option's page is shown, so the
 * highlight can be put back when a choice opens a modal or is refused during sync. MessagingCenter
 * messages from cards jump to the first or last menu item.
 */
using System;
using System.Threading.Tasks;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;

namespace Flashcard.Portable
{
	public class RootPage : MasterDetailPage
	{
		/// <summary>
		/// The option whose page is currently the detail. Its Selected flag is the only one left
		/// set.
		/// </summary>
		OptionItem previousItem;
		/// <summary>
		/// Set just before code changes the highlight, so that the ItemSelected event this raises
		/// is ignored once.
		/// </summary>
		bool isResettingMenu;
		bool isOpenNew;
		/// <summary>
		/// Read at construction, and read again when the "Data Backup" item is chosen.
		/// </summary>
		sf_users user;
		UserInfoItemDatabase userInfoItemDatabase;

		public RootPage (bool isOpenNewApp)
		{
			userInfoItemDatabase = new UserInfoItemDatabase ();
			user = userInfoItemDatabase.GetUserInfo ();
			isOpenNew = isOpenNewApp;
			Title = "Superflashcard";
			NavigationPage.SetHasNavigationBar (this,false);

			var optionsPage = new MenuPage{ Icon = "settings.png", Title = "menu"}; 
			optionsPage.Menu.ItemSelected += (sender, e) => {
				// Putting the highlight back after a modal page is not a new selection.
				if(isResettingMenu)
				{
					isResettingMenu = false;
					return;
				}
				// While a sync runs, any choice is undone by putting the highlight back on
				// previousItem.
				if(!App.IsSyncing)
				{
					if((e.SelectedItem as OptionItem).Title == "Data Backup")
					{
						user = userInfoItemDatabase.GetUserInfo ();
					}
					else if((e.SelectedItem as OptionItem).Title == "Ads Removal")
					{
						App.Navigation.PushModalAsync (new SubscribedPage());
						// Modal pages leave the detail page as it was, so the highlight goes back to
						// the item shown and the menu closes.
						isResettingMenu = true;
						// Changing SelectedItem raises ItemSelected again, and the flag set above
						// makes that call return at once.
						optionsPage.Menu.SelectedItem=previousItem;
						IsPresented = false;
					}
					else if((e.SelectedItem as OptionItem).Title == "Text to Speech")
					{
						App.Navigation.PushModalAsync (new SoundUpgradePage());
						// Moving the highlight to the first item raises ItemSelected with the flag
						// clear, so NavigateTo shows the home page.
						optionsPage.Menu.SelectedItem=optionsPage.Menu.ItemsSource.Cast<OptionItem> ().First ();
					}
					else
					{
						NavigateTo (e.SelectedItem as OptionItem);
					}
				
				}
				else
				{
					//return to selected page.
					optionsPage.Menu.SelectedItem = previousItem;
					UpdateChildrenLayout();
				}
			};
			Master = optionsPage;
			// The first menu item, Home, is the starting detail page.
			NavigateTo (optionsPage.Menu.ItemsSource.Cast<OptionItem> ().First ());

			// Messages come from sf_card senders. Any exception while switching pages is
			// swallowed, so a failed jump leaves the current page in place.
			MessagingCenter.Subscribe<sf_card>(this, "GoHome", delegate(sf_card sender)
				{
					try
					{
						NavigateTo (optionsPage.Menu.ItemsSource.Cast<OptionItem> ().First ());
						optionsPage.Menu.SelectedItem = optionsPage.Menu.ItemsSource.Cast<OptionItem> ().First ();                         
					}
					catch(Exception)
					{ 
					}
				}
			);
			MessagingCenter.Subscribe<sf_card>(this, "GoFeedback", delegate(sf_card sender)
				{
					try
					{
						// The last menu item is "Contact Us", which maps to AboutPage.
						NavigateTo (optionsPage.Menu.ItemsSource.Cast<OptionItem> ().Last ());
						optionsPage.Menu.SelectedItem = optionsPage.Menu.ItemsSource.Cast<OptionItem> ().Last ();  
					}
					catch(Exception)
					{ 
					}
				}
			);
		}

	
		/// <summary>
		/// homepageFlag is set on every appearance. On iOS and Android, IsFirstTime is cleared only
		/// when the page was built as a new app launch, while LoadInitData runs every time.
		/// </summary>
		protected override async void OnAppearing()
		{
			App.homepageFlag = true;

			base.OnAppearing ();
			if (Device.OS == TargetPlatform.iOS || Device.OS == TargetPlatform.Android)
			{
				if (isOpenNew && App.IsFirstTime) 
				{
					App.IsFirstTime = false;
				} 
				App.LoadInitData ();
			} 
		}

		//Review message box
		public async Task ReviewAsking (IEnumerable<sf_card> expCards)
		{
			try
			{
				// Count() enumerates expCards, and the same sequence is then handed to the study
				// page.
				bool agreeOrNo=await DisplayAlert ("Expired cards!", "You have " + expCards.Count () + " expired cards, review now?", "Yes", "Later");				
				if (agreeOrNo) 
				{
					// The last argument turns off the push animation.
					await Navigation.PushAsync (new StudyModePageIOS (expCards,true,false), false);
				}
			}
			catch (Exception e) 
			{
				DisplayAlert ("Something was wrong!", e.Message, "OK");
			}
		}
		/// <summary>
		/// Moves the Selected flag from the old option to the new one and records the new one. On
		/// Android the page becomes the detail as it is. On other platforms it is wrapped in a
		/// NavigationPage. The menu drawer is closed afterwards.
		/// </summary>
		void NavigateTo (OptionItem option)
		{
			if (previousItem != null) {
				previousItem.Selected = false;
			}
			option.Selected = true;
			previousItem = option;

			var page = PageForOption (option);
			if (Device.OS == TargetPlatform.Android) {
				Detail = page;
			}
			else if(Device.OS == TargetPlatform.iOS) {
				Detail = new NavigationPage (page);

			} else 
			{
				Detail = new NavigationPage (page);
			}
			IsPresented = false;
		}

		/// <summary>
		/// Matches the titles produced by OptionItem.Title and also sets this page's Title. Any
		/// other title throws, so the selection handler must deal with "Ads Removal" and the other
		/// extra options before reaching here.
		/// </summary>
		Page PageForOption (OptionItem option)
		{
			if (option.Title == "Home") {
				Title = "Superflashcard";
				return new HomeMasterPage ();
			}
			if (option.Title == "System settings") {
				Title = "System settings";
				return new ListSystemSettingPage ();
			}
			if (option.Title == "Contact Us") {
				Title = "Contact Us";
				return new AboutPage();
			}

			throw new NotImplementedException ("Unknown menu option: " + option.Title);
		}
	}
}
