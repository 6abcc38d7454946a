/*
 * Builds the app's tabbed root page with Home, Notification, Progress and Contact tabs, all using
 * the same icon. The tabs are added in that order, which sets their order on screen, and Home is
 * selected first. Each tab page is kept in a public property so other code can reach it.
 */
using System;
using Xamarin.Forms;

namespace Flashcard.Portable
{
  public class WP_RootPage : TabbedPage
  {
    public HomeXamlPage Home { get; set; }
    public NotificationPage Notification { get; set; }
    public ProgressPage Progress { get; set; }
    public AboutPage About { get; set; }   
    

    public WP_RootPage()
    {

      this.SetValue(Page.TitleProperty, "Supper Flashcard");
      this.Home = new HomeXamlPage { Title = "Home", Icon = "list.png" };
      this.Notification = new NotificationPage { Title = "Notification", Icon = "list.png" };
      this.Progress = new ProgressPage { Title = "Progress", Icon = "list.png" };
      this.About = new AboutPage { Title = "Contact", Icon = "list.png" };

      this.Children.Add(this.Home);
      this.Children.Add(this.Notification);
      this.Children.Add(this.Progress);
      this.Children.Add(this.About);

      this.CurrentPage = this.Home;
    }
  }
}
