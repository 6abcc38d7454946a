using System.Collections.Generic;
using Xamarin.Forms;

namespace Flashcard.Portable
{
	/// <summary>
	/// The "Flashcards" tab: the folders, each with its number of cardsets. A tapped folder opens
	/// its cardsets; the add button opens HomeMasterPage's add menu.
	/// </summary>
	public class HomeXamlPage : ContentPage
	{
		ListView listView;

		public HomeXamlPage ()
		{
			BindingContext = new FolderViewModel ();
			listView = new ListView ();
			listView.SetBinding (ListView.ItemsSourceProperty, "Folders");
			var cell = new DataTemplate (typeof(TextCell));
			cell.SetBinding (TextCell.TextProperty, "folder_name");
			cell.SetBinding (TextCell.DetailProperty, new Binding ("total_cardsets", stringFormat: "{0} cardsets"));
			listView.ItemTemplate = cell;
			listView.ItemTapped += listView_ItemTapped;

			var addBtn = new AddImageButton { Text = "Add" };
			addBtn.Clicked += (sender, e) => ((HomeMasterPage)Parent).selectMenuAdd ();

			Content = new StackLayout { Children = { listView, addBtn } };

			// AddNewFolder sends "Refresh" when it closes.
			MessagingCenter.Subscribe<HomeXamlPage> (this, "Refresh", sender => BindingContext = new FolderViewModel ());
		}

		async void listView_ItemTapped (object sender, ItemTappedEventArgs e)
		{
			((ListView)sender).SelectedItem = null;
			var currentFolder = (folder)e.Item;
			// The chosen folder is published through App so CardsetListPage can read it.
			App.currentFolderID = currentFolder.folder_id;
			App.currentFolderName = currentFolder.folder_name;
			// A new CardsetListPage reads its cardsets only while this flag is set.
			App.cardsetListFlag = true;
			await Navigation.PushAsync (new CardsetListPage ());
		}

		protected override void OnAppearing ()
		{
			base.OnAppearing ();
			// The pages that save a folder or a cardset set the flag, so the folders and their
			// counts are read again.
			if (App.homepageFlag) {
				BindingContext = new FolderViewModel ();
				App.homepageFlag = false;
			}
		}
	}
}
