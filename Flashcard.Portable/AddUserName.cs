/*
 * Asks for a username, stores it in the user info record and then moves on to the AddMail page.
 * The toolbar item is labelled "Import" on every platform, with an icon only on Windows Phone. Its
 * action calls saveUserName, which reads the stored user info, replaces user_quizlet with the
 * entered text, saves it and pushes AddMail. Empty input shows an alert instead.
 */
using System;
using Xamarin.Forms;

namespace Flashcard.Portable
{
	public class AddUserName : ContentPage
	{
		Entry nameEtr;

		UserInfoItemDatabase userInfoItemDatabase = new UserInfoItemDatabase ();
		public AddUserName()
		{
			Title = "Username";
			var stack = new StackLayout {
				Padding = new Thickness (20,20,20,20),
				Orientation = StackOrientation.Vertical
			};
			var lable = new Label {
				Text = "Please enter your username, only non-private flashcards can be imported",
				XAlign = TextAlignment.Center,
				YAlign = TextAlignment.Center,
				FontAttributes = FontAttributes.Bold,
				FontSize = Device.GetNamedSize (NamedSize.Medium, typeof(Label)),
				VerticalOptions = LayoutOptions.Center
			};
			var usernameLb = new Label {
				Text = "Username",
				FontSize = Device.GetNamedSize (NamedSize.Small, typeof(Label))
			};
			nameEtr = new Entry {
				VerticalOptions = LayoutOptions.Center
			};
			nameEtr.Focus ();
			stack.Children.Add (lable);
			stack.Children.Add (usernameLb);
			stack.Children.Add (nameEtr);


			ToolbarItem tool = null;
			if (Device.OS != TargetPlatform.WinPhone) {
				tool = new ToolbarItem ("Import", string.Empty, () => {
					saveUserName();
				}, ToolbarItemOrder.Default);
			} else {
				tool = new ToolbarItem ("Import", "Assets\\create.png", () => {
					saveUserName();
				});
			}
			ToolbarItems.Add (tool);

			Content = stack;
		}
		/// <summary>
		/// The method is async void, so the toolbar action cannot await it and runs it without
		/// waiting.
		/// </summary>
		public async void saveUserName(){
			// The record is loaded before the input is checked, so it is read even when the name
			// is rejected.
			var user = userInfoItemDatabase.GetUserInfo ();
			if (!String.IsNullOrEmpty (nameEtr.Text)) {
				user.user_quizlet = nameEtr.Text;
				userInfoItemDatabase.SaveUserInfo (user);
				// The page is pushed, not replaced, so Back returns to this page.
				await Navigation.PushAsync (new  AddMail ());
			} else {
				await DisplayAlert ("", "Username cannot be empty", "Ok");
			}
		}
	}
}
