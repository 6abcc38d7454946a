/*
 * A page that backs up and restores the database through ISyncDataService. The picker is filled
 * from GetListBackUp with the list reversed: on Windows Phone once from the constructor, on other
 * platforms on each appearance. Restore sends the part of the selected entry after its last '/'.
 * While a call runs, DisableAllControls shows an overlay and sets App.IsSyncing, which the Home
 * items and the Windows Phone back button check. EnableAllControls undoes this.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using System.Net.Http;

namespace Flashcard.Portable
{
	public class SyncPage:ContentPage
	{
		Picker backupPicker;

		Button backupButton, restoreButton;

		ToolbarItem tbi;

		StackLayout layout, indicateLayout;
		ActivityIndicator indicator;

		Grid mainGrid;

		/// <summary>
		/// Keeps the raw backup names in the same order as the picker's display strings, so one
		/// SelectedIndex indexes both.
		/// </summary>
		List<string> listbackup = new List<string>();
		public SyncPage ()
		{


			this.Title = "Sync data";

			// Stays disabled until a backup list has loaded.
			backupPicker = new Picker () {Title = "Getting checkpoint list, please wait...", BackgroundColor = Color.White, IsEnabled = false};

			restoreButton = new Button () {IsEnabled = false, Text = "Restore", HorizontalOptions = LayoutOptions.Center, VerticalOptions = LayoutOptions.Center , WidthRequest = App.ScreenWidth / 2 , 
				BorderWidth = 1, BorderColor = Color.Black};

			restoreButton.Clicked += async (object sender, EventArgs e) => 
			{
				if (backupPicker.SelectedIndex == -1) {
					await DisplayAlert ("Restore", "Please select a restore point to restore!", "OK");
				}
				else
				{
					DisableAllControls();

					var backup = listbackup [backupPicker.SelectedIndex];

					// For example, "a/b/xyz" gives "xyz"; an entry with no '/' is passed whole.
					string id = backup.Split('/').Last();

					bool res = false;
					// A service that throws counts as a failed restore, so the controls come back.
					try {
						res = await DependencyService.Get<ISyncDataService>().RestoreData(id);
					} catch (Exception) {
					}

					// Either a false result or an exception from the service ends here.
					if (res == true) {
						await DisplayAlert ("Success!", "Restore database successfully!", "OK");
					} else {
						await DisplayAlert ("Fail!", "Restore database failed, please try again!","OK");
					}

					// Runs only after the alert is dismissed, so the overlay stays up until then.
					EnableAllControls();

				}
			};

			backupButton = new Button () {Text = "Back up", HorizontalOptions = LayoutOptions.Center, VerticalOptions = LayoutOptions.Center , WidthRequest = App.ScreenWidth / 2 , 
				BorderWidth = 1, BorderColor = Color.Black};

			backupButton.Clicked += async (object sender, EventArgs e) => 
			{
				DisableAllControls();

				bool res = false;
				// A service that throws counts as a failed backup, so the controls come back.
				try {
					res = await DependencyService.Get<ISyncDataService>().BackUpData();
				} catch (Exception) {
				}

				if (res == true) {
					await DisplayAlert ("Success!", "Backup database successfully!", "OK");
				} else {
					await DisplayAlert ("Fail!", "Backup database failed, please try again!","OK");
				}

				EnableAllControls();
			};

			if (Device.OS == TargetPlatform.Android) {
				tbi = new ToolbarItem ("Home", null, () => {
					if (App.IsSyncing == false) {
						this.Navigation.PopAsync();
					}

				}, ToolbarItemOrder.Default, 0);
			} 

			if (Device.OS == TargetPlatform.WinPhone) {
				// Pops one page, unlike the Android and iOS item below, which sends a message.
				tbi = new ToolbarItem ("Home", "Assets\\home.png", () => { this.Navigation.PopAsync();}, ToolbarItemOrder.Default, 0);
				this.ToolbarItems.Add (tbi);

			}

			if (Device.OS == TargetPlatform.Android || Device.OS == TargetPlatform.iOS) {
				// Sends "GoHome" only while no backup or restore is running.
				ToolbarItem homeTbi = new ToolbarItem ("Home", string.Empty, () => {
					if( App.IsSyncing == false){
						MessagingCenter.Send<sf_card>(new sf_card(),"GoHome" ); 
					}
				}, ToolbarItemOrder.Default, 0);

				this.ToolbarItems.Add (homeTbi);
			}

			indicator = new ActivityIndicator () {IsRunning = true, IsVisible = true, Color=Color.Red};
			// A semi-transparent black overlay that starts hidden and shares the grid cell with
			// the form.
			indicateLayout = new StackLayout () {
				HorizontalOptions = LayoutOptions.FillAndExpand,
				VerticalOptions = LayoutOptions.FillAndExpand,

				Children = 
				{

					new StackLayout (){
						Children =
						{
										indicator ,
						new Label () { Text = "Syncing... \n Please don't close or navigate app to keep database safety! ", XAlign= TextAlignment.Center, YAlign= TextAlignment.Center}
						}, VerticalOptions = LayoutOptions.CenterAndExpand, HorizontalOptions = LayoutOptions.CenterAndExpand, Spacing = 0, BackgroundColor = Color.Transparent
					}
				}, IsVisible = false, BackgroundColor = Color.Black.MultiplyAlpha(0.4)
			};

			layout = new StackLayout () {Orientation = StackOrientation.Vertical, Padding = new Thickness(5,5,5,5)};

			layout.Children.Add (new Label () {Text = "Please select a restore point"});
			layout.Children.Add (backupPicker);
			layout.Children.Add (restoreButton);
			layout.Children.Add (backupButton);

			// Both children sit in the grid's default cell, so whichever one is raised covers the
			// other.
			mainGrid = new Grid () {};

			mainGrid.Children.Add (indicateLayout);

			mainGrid.Children.Add (layout);

			mainGrid.RaiseChild (layout);

			this.Content = mainGrid;

			// Does nothing off Windows Phone; as an async void call, it is not awaited and the
			// constructor returns first.
			GetCheckPointListForWindowsPhone();
		}

		/// <summary>
		/// Clears the picker and list before loading, so repeated calls don't duplicate entries.
		/// </summary>
		public async void GetCheckPointListForWindowsPhone(){
			if (Device.OS == TargetPlatform.WinPhone) {
				backupPicker.Items.Clear();   
				listbackup = new List<string>();   
				listbackup = await DependencyService.Get<ISyncDataService>().GetListBackUp();      
				// Reverse puts the service's last entry first, and the picker items are added in
				// this same order.
				listbackup.Reverse();

				backupPicker.Title = "Select a backup date to restore!";


				restoreButton.IsEnabled = true;

				foreach(string backup in listbackup)  		
				{
					// The second '_'-separated field must match yyyy-MM-dd-HH-mm exactly, and an
					// entry with fewer fields or another format makes this throw.
					DateTime backupDate = DateTime.ParseExact(backup.Split('_')[1], "yyyy-MM-dd-HH-mm",System.Globalization.CultureInfo.InvariantCulture); 
					backupPicker.Items.Add(backupDate.ToString("MMM dd, yyyy hh:mm tt"));
				}

				backupPicker.IsEnabled = true;
			}
		}

		protected override async void OnAppearing ()
		{
			base.OnAppearing ();

			// Reloads on every appearance and clears first, so entries are not duplicated.
			if (Device.OS != TargetPlatform.WinPhone) {
				backupPicker.Items.Clear();   
				listbackup = new List<string>();   
				listbackup = await DependencyService.Get<ISyncDataService>().GetListBackUp();      
				listbackup.Reverse();

				backupPicker.Title = "Select a backup date to restore!";


				// Enabled before the items are added, and the Restore handler still rejects a
				// SelectedIndex of -1.
				restoreButton.IsEnabled = true;

				foreach(string backup in listbackup)  		
				{
					DateTime backupDate = DateTime.ParseExact(backup.Split('_')[1], "yyyy-MM-dd-HH-mm",System.Globalization.CultureInfo.InvariantCulture); 
					backupPicker.Items.Add(backupDate.ToString("MMM dd, yyyy hh:mm tt"));
				}

				backupPicker.IsEnabled = true;
			}
		}

		protected override bool OnBackButtonPressed(){
			if (Device.OS == TargetPlatform.WinPhone) {
				// On Windows Phone, back is always handled here and returns true; like the Home
				// items, it leaves the page only while no backup or restore is running.
				if (App.IsSyncing == false) {
					this.Navigation.PopAsync();
				}
				return true;
			}
			else {
				return base.OnBackButtonPressed();
			}
		}

		/// <summary>
		/// Raising the overlay above the form blocks its controls until EnableAllControls runs.
		/// </summary>
		public void DisableAllControls(){
			indicateLayout.IsVisible = true;
			mainGrid.RaiseChild(indicateLayout);
			App.IsSyncing = true;
		}

		public void EnableAllControls(){
			indicateLayout.IsVisible = false;
			// Raising the form puts the hidden overlay behind it again, restoring the starting
			// layering.
			mainGrid.RaiseChild(layout);
			App.IsSyncing = false;
		}
	}
}
