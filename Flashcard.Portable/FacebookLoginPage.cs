/*
 * A titled Facebook login page with a navigation bar whose Home toolbar item is set per platform.
 * On Android the item is added in the constructor and broadcasts "GoHome"; on iOS and Windows
 * Phone it pops to the navigation root, and the null check on homeTbi keeps later appearances from
 * adding a second item.
 */
using Xamarin.Forms;
using System.Net.Http;
using System.Net.Http.Headers;

namespace Flashcard.Portable
{
	public class FacebookLoginPage:ContentPage
	{
		readonly UserInfoItemDatabase userInfoItemDatabase = new UserInfoItemDatabase();

		ToolbarItem homeTbi; 

		public FacebookLoginPage ()
		{
			this.Title = "Facebook login";
			NavigationPage.SetHasNavigationBar (this, true);

			if (Device.OS == TargetPlatform.Android) {
				// The sender is a new sf_card, and the navigation is left to whatever subscribes
				// to "GoHome".
				homeTbi = new ToolbarItem ("Home", "home_tbi.png", () => { MessagingCenter.Send<sf_card>(new sf_card(),"GoHome" ); }, ToolbarItemOrder.Default, 0);
				this.ToolbarItems.Add (homeTbi);
			}
		}
		protected override void OnAppearing ()
		{
			base.OnAppearing ();

			// iOS and Windows Phone add their Home item on the first appearance only.
			if (Device.OS == TargetPlatform.iOS && homeTbi == null) {	
				homeTbi = new ToolbarItem ("Home", "home", () =>  this.Navigation.PopToRootAsync() , ToolbarItemOrder.Default, 0);
				this.ToolbarItems.Add (homeTbi);
			}

			if (Device.OS == TargetPlatform.WinPhone && homeTbi == null) {
				homeTbi = new ToolbarItem ("Home", "Assets\\home.png", () => { this.Navigation.PopToRootAsync();}, ToolbarItemOrder.Default, 0);
				this.ToolbarItems.Add (homeTbi);
			}
		}
	}
}
