/*
 * Checks app start-up through AppHost. A first start copies the database into the data folder,
 * finds no ads purchase and shows the home tabs. A second start over the first start's Home keeps
 * what was saved before it.
 */
using System.IO;
using System.Linq;
using Flashcard.Android;
using Flashcard.Portable;
using Xamarin.Forms;
using Xunit;

namespace Flashcard.Tests
{
	public class StartTests
	{
		[Fact]
		public void FirstStartCopiesTheDatabaseFindsNoPurchaseAndShowsHome()
		{
			var host = AppHost.Start();

			Assert.True(File.Exists(Path.Combine(host.DataFolder, Consts.DB_NAME)));
			Assert.False(new UserInfoItemDatabase().GetUserInfo().ads_removed);
			Assert.False(App.IsAdsRemoval);
			var root = Assert.IsType<RootPage>(((NavigationPage)Application.Current.MainPage).CurrentPage);
			var menu = ((MenuPage)root.Master).Menu.ItemsSource.Cast<OptionItem>().Select(o => o.Title);
			Assert.Equal(new[] { "Home", "Ads Removal", "System settings", "Contact Us" }, menu);
			var home = Assert.IsType<HomeMasterPage>(root.Detail);
			Assert.Equal(new[] { "Flashcards", "Progress", "Activities" }, home.Children.Select(c => c.Title));
			Assert.IsType<HomeXamlPage>(host.Top);
		}

		[Fact]
		public void SecondStartKeepsTheSavedData()
		{
			var first = AppHost.Start();
			new FolderItemDatabase().InsertItem(new folder { folder_name = "Kept" });

			// Passing the first host's Home starts again over the same data, so the folder
			// inserted just before must still be found by name.
			AppHost.Start(first.Home);

			Assert.NotNull(new FolderItemDatabase().GetItemByName("Kept"));
		}
	}
}
