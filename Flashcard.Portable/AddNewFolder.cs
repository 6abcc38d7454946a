/*
 * Collects a folder name from the user, saves it as a new folder record and then returns to the
 * previous page. The constructor builds a vertical layout with a prompt, a caption and a text
 * entry, and adds one toolbar item. That item's action sets App.homepageFlag and then calls
 * InsertFolder. When the page disappears, a "Refresh" message is sent with a new HomeXamlPage as
 * sender.
 */
using System;
using Xamarin.Forms;

namespace Flashcard.Portable
{
	public class AddNewFolder : ContentPage
	{
		Entry nameEtr;
		FolderItemDatabase folderItemDatabase = new FolderItemDatabase ();
		public AddNewFolder(){
			Title = "Add New Folder";
			var stack = new StackLayout {
				Padding = new Thickness (20,20,20,20),
				Orientation = StackOrientation.Vertical
			};
			var lable = new Label {
				Text = "Please enter name folder",
				XAlign = TextAlignment.Center,
				YAlign = TextAlignment.Center,
				FontAttributes = FontAttributes.Bold,
				FontSize = Device.GetNamedSize (NamedSize.Medium, typeof(Label)),
				VerticalOptions = LayoutOptions.Center
			};
			var folderLb = new Label {
				Text = "Folder",
				FontSize = Device.GetNamedSize (NamedSize.Small, typeof(Label))
			};
			nameEtr = new Entry {
				VerticalOptions = LayoutOptions.Center
			};
			nameEtr.Focus ();
			stack.Children.Add (lable);
			stack.Children.Add (folderLb);
			stack.Children.Add (nameEtr);


			ToolbarItem tool = null;


			// Windows Phone gets a "Create" item with an icon. Other platforms get a "Save" item
			// with no icon. Both do the same thing.
			if (Device.OS != TargetPlatform.WinPhone) {
				tool = new ToolbarItem ("Save", string.Empty, async () => {
					App.homepageFlag = true;			
					InsertFolder ();
				}, ToolbarItemOrder.Default);


			} else {
				tool = new ToolbarItem ("Create", "Assets\\create.png", async () => {
						App.homepageFlag = true;			

							InsertFolder ();
				});
			}
			ToolbarItems.Add (tool);

			Content = stack;
		}
		public void InsertFolder(){
			// Only null or "" is rejected, so a name of spaces is saved as is.
			if (!String.IsNullOrEmpty (nameEtr.Text)) {

				folder f = new folder ();
				f.folder_name = nameEtr.Text;
				folderItemDatabase.InsertItem (f);
				Navigation.PopAsync ();
			} else {
				DisplayAlert ("Name field can not be null", "Please input folder's name", "OK");
				nameEtr.Focus ();
			}
		}

		protected override void OnDisappearing ()
		{
			base.OnDisappearing ();
			// Runs on every disappearance, including leaving with Back without saving.
			MessagingCenter.Send<HomeXamlPage> (new HomeXamlPage (),"Refresh");
		}
	}
}
