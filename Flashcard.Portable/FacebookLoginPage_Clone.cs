/*
 * A Facebook login page whose only Home item, on Windows Phone, pushes App.Root. The item is built
 * on first appearance, and the Contains check stops it being added twice.
 */
using Xamarin.Forms;

namespace Flashcard.Portable
{
	public class FacebookLoginPage_Clone:ContentPage
	{
		ToolbarItem homeTbi; 

		public FacebookLoginPage_Clone ()
		{
			this.Title = "Facebook login";

			NavigationPage.SetHasNavigationBar (this, true);
		}
		protected override void OnAppearing ()
		{
			base.OnAppearing ();

			var homePage = new HomeMasterPage ();

			var syncPage = new SyncPage ();

			if (Device.OS == TargetPlatform.WinPhone && homeTbi == null) {
				homeTbi = new ToolbarItem ("Home", "Assets\\home.png", () => { this.Navigation.PushAsync(App.Root);}, ToolbarItemOrder.Default, 0);
			}

			if (homeTbi != null && !this.ToolbarItems.Contains (homeTbi)) {
				this.ToolbarItems.Add (homeTbi);
			}
		}
	}
}
