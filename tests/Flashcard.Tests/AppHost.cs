using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using Flashcard;
using Flashcard.Android;
using Flashcard.Portable;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Flashcard.Tests
{
	/// <summary>
	/// Starts the app as Android does (the launcher activity through the stand-in) in a data folder
	/// of its own, collects the alerts and action sheets its pages raise, and finds what is on screen.
	/// </summary>
	public sealed class AppHost
	{
		static readonly Dictionary<FieldInfo, object> initialStatics = typeof(App).GetFields(BindingFlags.Public | BindingFlags.Static)
			.Where(f => !f.IsLiteral && !f.IsInitOnly).ToDictionary(f => f, f => f.GetValue(null));
		static AppHost current;

		readonly StringWriter output = new StringWriter();
		TextWriter console;
		public readonly List<AlertArguments> Alerts = new List<AlertArguments>();
		public readonly List<ActionSheetArguments> Sheets = new List<ActionSheetArguments>();
		public string Home { get; private set; }
		public MainActivity Activity { get; private set; }

		/// <summary>Starts the app with a new, empty data folder, or again with the folder of an earlier start.</summary>
		public static AppHost Start(string home = null)
		{
			if (current != null)
			{
				MessagingCenter.Unsubscribe<Page, AlertArguments>(current, Page.AlertSignalName);
				MessagingCenter.Unsubscribe<Page, ActionSheetArguments>(current, Page.ActionSheetSignalName);
			}
			foreach (var field in initialStatics)
				field.Key.SetValue(null, field.Value);
			var host = current = new AppHost { Home = home ?? Directory.CreateTempSubdirectory("flashcard").FullName };
			Environment.SetEnvironmentVariable("HOME", host.Home);
			Console.SetOut(host.console = TextWriter.Synchronized(host.output));
			MessagingCenter.Subscribe<Page, AlertArguments>(host, Page.AlertSignalName, (p, a) => host.Alerts.Add(a));
			MessagingCenter.Subscribe<Page, ActionSheetArguments>(host, Page.ActionSheetSignalName, (p, a) => host.Sheets.Add(a));
			host.Activity = (MainActivity)global::Android.App.Activity.StartLauncherActivity();
			return host;
		}

		public string DataFolder => Environment.GetFolderPath(Environment.SpecialFolder.Personal);

		/// <summary>What the app and the stand-ins printed since this start: intents, hits, ads, toasts, speech.</summary>
		public string Printed
		{
			get { lock (console) return output.ToString(); }
		}

		/// <summary>Runs the action and returns what was printed meanwhile.</summary>
		public string PrintedDuring(Action action)
		{
			int from = Printed.Length;
			action();
			return Printed.Substring(from);
		}

		/// <summary>Opens the default folder as the user does: a tap on its row in the Flashcards tab.</summary>
		public CardsetListPage OpenFolder()
		{
			var folders = Showing<HomeXamlPage>().Descendants().OfType<ListView>().First();
			folders.NotifyRowTapped(folders.ItemsSource.Cast<folder>().ToList().FindIndex(f => f.folder_id == 1), null);
			return Showing<CardsetListPage>();
		}

		/// <summary>Taps the row of a cardset in the open folder's list; a cardset page that opens has counted its boxes.</summary>
		public void OpenCardset(string name)
		{
			WaitFor(() => !App.cardsetListFlag);
			var cardsets = Find<ListView>();
			cardsets.NotifyRowTapped(cardsets.ItemsSource.Cast<infoFlashcard>().ToList().FindIndex(c => c.cardset_name == name), null);
			if (Top is CardsetPage)
				WaitFor(() => !App.cardsetFlag);
		}

		/// <summary>Taps the view as a user does: every tap recognizer it holds fires.</summary>
		public static void Tap(View view)
		{
			foreach (var tap in view.GestureRecognizers.OfType<TapGestureRecognizer>().ToList())
				tap.SendTapped(view);
		}

		/// <summary>The page in front: the top modal page, else the main page, followed down its containers.</summary>
		public Page Top
		{
			get
			{
				var modal = Application.Current.NavigationProxy.ModalStack;
				var page = modal.Count > 0 ? modal[modal.Count - 1] : Application.Current.MainPage;
				while (true)
				{
					var next = page is NavigationPage nav ? nav.CurrentPage : page is MasterDetailPage md ? md.Detail : page is TabbedPage tabs ? tabs.CurrentPage : null;
					if (next == null)
						return page;
					page = next;
				}
			}
		}

		public T Showing<T>() where T : Page
		{
			return Assert.IsType<T>(Top);
		}

		/// <summary>The first element of the page in front that is of type T and matches.</summary>
		public T Find<T>(Func<T, bool> match = null) where T : Element
		{
			return Top.Descendants().OfType<T>().First(e => match == null || match(e));
		}

		public Button Button(string text)
		{
			return Find<Button>(b => b.Text == text);
		}

		/// <summary>Answers the last alert, checking its title.</summary>
		public void Answer(string title, bool accept)
		{
			var alert = WaitFor(() => Alerts.LastOrDefault(a => a.Title == title && !a.Result.Task.IsCompleted));
			alert.SetResult(accept);
		}

		/// <summary>Picks a button of the last action sheet.</summary>
		public void Choose(string button)
		{
			var sheet = WaitFor(() => Sheets.LastOrDefault(s => !s.Result.Task.IsCompleted));
			sheet.SetResult(button);
		}

		/// <summary>Waits up to five seconds for what a page does on a timer or after an animation.</summary>
		public static T WaitFor<T>(Func<T> probe)
		{
			for (int i = 0; i < 250; i++)
			{
				var value = probe();
				if (value != null && !value.Equals(false))
					return value;
				Thread.Sleep(20);
			}
			throw new TimeoutException("Nothing came in five seconds");
		}
	}
}
