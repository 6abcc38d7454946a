// Stand-in for Xamarin.Forms.Platform.Android: Forms.Init and the activity that shows the app's
// pages. Showing a page does what the Android platform does for the app's code: the page is
// enabled, its [assembly: ExportRenderer] renderer is created and handed the page, and it gets
// SendAppearing; a page that is hidden gets SendDisappearing. Alerts and action sheets are
// printed; whoever drives the app answers them through MessagingCenter.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Android.Content;
using Android.OS;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms
{
	/// <summary>Registers a renderer for the elements of a type: [assembly: ExportRenderer(typeof(Page), typeof(Renderer))].</summary>
	[AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
	public sealed class ExportRendererAttribute : HandlerAttribute
	{
		public ExportRendererAttribute(Type handler, Type target) : base(handler, target)
		{
		}
	}

	public static class Forms
	{
		public static Context Context { get; private set; }

		public static bool IsInitialized { get; private set; }

		public static void Init(Context activity, Bundle bundle)
		{
			Context = activity;
			Device.PlatformServices = new Platform.Android.AndroidPlatformServices();
			Device.Info = new Platform.Android.AndroidDeviceInfo();
			DependencyService.Register<ISystemResourcesProvider, Platform.Android.SystemResourcesProvider>();
			Registrar.RegisterAll(new[] { typeof(ExportRendererAttribute) });
			IsInitialized = true;
		}
	}
}

namespace Xamarin.Forms.Platform.Android
{
	public class ElementChangedEventArgs<TElement> : EventArgs where TElement : Element
	{
		public ElementChangedEventArgs(TElement oldElement, TElement newElement)
		{
			OldElement = oldElement;
			NewElement = newElement;
		}

		public TElement OldElement { get; }
		public TElement NewElement { get; }
	}

	public interface IVisualElementRenderer : IRegisterable
	{
		void SetElement(VisualElement element);
	}

	public class VisualElementRenderer<TElement> : IVisualElementRenderer where TElement : VisualElement
	{
		/// <summary>The activity the renderer draws in, set when the renderer is created.</summary>
		protected Context Context { get; } = Forms.Context;

		public TElement Element { get; private set; }

		public void SetElement(VisualElement element)
		{
			var old = Element;
			Element = (TElement)element;
			OnElementChanged(new ElementChangedEventArgs<TElement>(old, Element));
		}

		protected virtual void OnElementChanged(ElementChangedEventArgs<TElement> e)
		{
		}
	}

	public class PageRenderer : VisualElementRenderer<Page>
	{
	}

	public class ViewRenderer : VisualElementRenderer<View>
	{
	}

	/// <summary>The activity that hosts the Xamarin.Forms application and shows its pages.</summary>
	public class FormsApplicationActivity : global::Android.App.Activity
	{
		// The activity on screen; one started later takes over printing the alerts.
		static FormsApplicationActivity current;
		readonly List<Page> visible = new List<Page>();
		readonly HashSet<Element> watched = new HashSet<Element>();
		readonly ConditionalWeakTable<Page, IVisualElementRenderer> renderers = new ConditionalWeakTable<Page, IVisualElementRenderer>();
		Application application;

		protected override void OnCreate(Bundle savedInstanceState)
		{
			base.OnCreate(savedInstanceState);
		}

		protected void LoadApplication(Application application)
		{
			this.application = application;
			Xamarin.Forms.Application.SetCurrentApplication(application);
			if (current != null)
			{
				MessagingCenter.Unsubscribe<Page, AlertArguments>(current, Page.AlertSignalName);
				MessagingCenter.Unsubscribe<Page, ActionSheetArguments>(current, Page.ActionSheetSignalName);
			}
			current = this;
			MessagingCenter.Subscribe<Page, AlertArguments>(this, Page.AlertSignalName, (page, a) =>
				Console.WriteLine("Alert: " + a.Title + " | " + a.Message + " [" + a.Accept + "] [" + a.Cancel + "]"));
			MessagingCenter.Subscribe<Page, ActionSheetArguments>(this, Page.ActionSheetSignalName, (page, a) =>
				Console.WriteLine("Action sheet: " + a.Title + " [" + string.Join("] [", a.Buttons) + "] [" + a.Cancel + "]"));
			application.PropertyChanged += OnContainerChanged;
			application.ModalPushed += (s, e) => Refresh();
			application.ModalPopped += (s, e) => Refresh();
			Refresh();
		}

		void OnContainerChanged(object sender, PropertyChangedEventArgs e)
		{
			if (e.PropertyName == "MainPage" || e.PropertyName == "CurrentPage" || e.PropertyName == "Detail")
				Refresh();
		}

		/// <summary>Works out which pages are on screen now, and shows and hides pages to match.</summary>
		void Refresh()
		{
			var modal = application.NavigationProxy.ModalStack;
			var now = new List<Page>();
			Collect(modal.Count > 0 ? modal[modal.Count - 1] : application.MainPage, now);
			foreach (var page in visible.Where(p => !now.Contains(p)).Reverse().ToList())
				page.SendDisappearing();
			var shown = now.Where(p => !visible.Contains(p)).ToList();
			visible.Clear();
			visible.AddRange(now);
			foreach (var page in shown)
				Show(page);
		}

		void Collect(Page page, List<Page> pages)
		{
			if (page == null)
				return;
			pages.Add(page);
			if (watched.Add(page))
			{
				page.PropertyChanged += OnContainerChanged;
				if (page is TabbedPage tabbed)
					tabbed.CurrentPageChanged += (s, e) => Refresh();
			}
			if (page is NavigationPage navigation)
				Collect(navigation.CurrentPage, pages);
			else if (page is MasterDetailPage masterDetail)
			{
				Collect(masterDetail.Master, pages);
				Collect(masterDetail.Detail, pages);
			}
			else if (page is TabbedPage tabbed)
				Collect(tabbed.CurrentPage, pages);
		}

		void Show(Page page)
		{
			page.IsPlatformEnabled = true;
			if (!renderers.TryGetValue(page, out _))
			{
				var type = Registrar.Registered.GetHandlerType(page.GetType());
				if (type != null && typeof(IVisualElementRenderer).IsAssignableFrom(type))
				{
					var renderer = (IVisualElementRenderer)Activator.CreateInstance(type);
					renderers.Add(page, renderer);
					renderer.SetElement(page);
				}
			}
			page.SendAppearing();
		}
	}

	class AndroidDeviceInfo : DeviceInfo
	{
		/// <summary>
		/// Fixed sizes here; on Android these come from the device's display metrics.
		/// </summary>
		public override Size PixelScreenSize => new Size(1080, 1920);
		public override Size ScaledScreenSize => new Size(360, 640);
		public override double ScalingFactor => 3;
	}

	class SystemResourcesProvider : ISystemResourcesProvider
	{
		public IResourceDictionary GetSystemResources()
		{
			return new ResourceDictionary();
		}
	}

	/// <summary>The device's side of Xamarin.Forms: the platform is Android, and every thread is the main thread.</summary>
	class AndroidPlatformServices : IPlatformServices
	{
		public bool IsInvokeRequired => false;

		public string RuntimePlatform => Device.Android;

		/// <summary>
		/// Always Light here; on Android it follows the system's night mode setting.
		/// </summary>
		public OSAppTheme RequestedTheme => OSAppTheme.Light;

		public void BeginInvokeOnMainThread(Action action)
		{
			// Runs the action at once on the calling thread; Xamarin.Forms on Android posts it to
			// the UI thread's looper and returns before it runs.
			action();
		}

		public Ticker CreateTicker()
		{
			return new ThreadTicker();
		}

		public Assembly[] GetAssemblies()
		{
			return AppDomain.CurrentDomain.GetAssemblies();
		}

		public string GetHash(string input)
		{
			return GetMD5Hash(input);
		}

		public string GetMD5Hash(string input)
		{
			return string.Concat(MD5.HashData(Encoding.UTF8.GetBytes(input)).Select(b => b.ToString("x2")));
		}

		public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes)
		{
			switch (size)
			{
				case NamedSize.Micro: return 10;
				case NamedSize.Small: return 14;
				case NamedSize.Large: return 22;
				default: return 18;
			}
		}

		public Color GetNamedColor(string name)
		{
			return Color.Default;
		}

		public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken)
		{
			// Gives a null stream without any download, unlike Android, which fetches the URI.
			return Task.FromResult<Stream>(null);
		}

		public IIsolatedStorageFile GetUserStoreForApplication()
		{
			// Throws in this stub, unlike Xamarin.Forms on Android, which returns the app's
			// isolated storage store.
			throw new NotSupportedException();
		}

		public void OpenUriAction(Uri uri)
		{
			Console.WriteLine("Open: " + uri);
		}

		public void StartTimer(TimeSpan interval, Func<bool> callback)
		{
			Timer timer = null;
			timer = new Timer(state =>
			{
				if (!callback())
					timer.Dispose();
			}, null, interval, interval);
		}

		public void QuitApplication()
		{
		}

		public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint)
		{
			// Every view measures 100 by 40 here, whatever the constraints; on Android the native
			// view is measured.
			return new SizeRequest(new Size(100, 40));
		}
	}

	/// <summary>Drives animations from a background thread, about 60 frames a second.</summary>
	class ThreadTicker : Ticker
	{
		volatile bool enabled;

		protected override void EnableTimer()
		{
			if (enabled)
				return;
			enabled = true;
			new Thread(() =>
			{
				while (enabled)
				{
					Thread.Sleep(16);
					// Signals arrive on this background thread, unlike Android, where the ticker
					// runs on the UI thread.
					SendSignals();
				}
			}) { IsBackground = true }.Start();
		}

		protected override void DisableTimer()
		{
			enabled = false;
		}
	}
}
