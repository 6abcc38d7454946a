// Starts the app as Android does at launch (the launcher activity from AndroidManifest.xml, through
// the Android stand-in in stubs/) and prints what it shows: the titles of the visible pages and the
// texts of the page in front.
using System;
using System.Collections;
using System.Linq;
using Xamarin.Forms;

static class Program
{
	static void Main()
	{
		Android.App.Activity.StartLauncherActivity();
		var page = Application.Current.MainPage;
		while (page != null)
		{
			Console.WriteLine("Page: " + page.GetType().Name + " \"" + page.Title + "\"");
			if (page is MasterDetailPage root)
				Print(root.Master);
			if (page is TabbedPage tabs)
				Console.WriteLine("  tabs: " + string.Join(", ", tabs.Children.Select(c => c.Title)));
			var next = page is NavigationPage nav ? nav.CurrentPage : page is MasterDetailPage md ? md.Detail : page is TabbedPage tp ? tp.CurrentPage : null;
			if (next == null)
				Print(page);
			page = next;
		}
	}

	/// <summary>Prints the texts a page shows: labels, buttons, entries and list rows.</summary>
	static void Print(Page page)
	{
		foreach (var element in page.Descendants())
		{
			switch (element)
			{
				case Label label when !string.IsNullOrEmpty(label.Text):
					Console.WriteLine("  label: " + label.Text);
					break;
				case Button button:
					Console.WriteLine("  button: " + button.Text);
					break;
				case Entry entry:
					Console.WriteLine("  entry: " + entry.Placeholder + " = " + entry.Text);
					break;
				case ListView list when list.ItemsSource != null:
					foreach (var item in (IEnumerable)list.ItemsSource)
						Console.WriteLine("  row: " + (item.GetType().GetProperty("Title")?.GetValue(item) ?? item.GetType().GetProperty("folder_name")?.GetValue(item) ?? item));
					break;
			}
		}
	}
}
