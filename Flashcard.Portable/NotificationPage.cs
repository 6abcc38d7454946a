/*
 * Shows a placeholder label. On Windows Phone only, it adds a Home toolbar item that opens a new
 * HomeMasterPage modally.
 */
using Xamarin.Forms;

namespace Flashcard.Portable
{
	public class NotificationPage:ContentPage
	{
		public NotificationPage()
		{
			var content = new Label {
				Text = @"Notification page"
			};

			ToolbarItem item = null;
			if (Device.OS == TargetPlatform.WinPhone) {
				item = new ToolbarItem ("Home", "Assets\\home.png", () => {
					HomeMasterPage homemaster = new HomeMasterPage ();
					Navigation.PushModalAsync (homemaster);
				});
			}

			if (item != null) {
				ToolbarItems.Add (item);
			}
			Content = new StackLayout {
				Children = {
					content
				}
			};
		}
		void goHomePage()
		{
			HomeMasterPage homemaster = new HomeMasterPage ();
			Navigation.PushModalAsync (homemaster);
		}
	}
}
