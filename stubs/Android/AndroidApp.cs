// Stand-in for Mono.Android's Android.App: activities, the application context and the start of
// the app as Android does it (the launcher activity named in AndroidManifest.xml is created and
// runs OnCreate, then resumes).
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Android.Content;
using Android.OS;

namespace Android.App
{
	public enum Result
	{
		Canceled = 0,
		Ok = -1
	}

	[AttributeUsage(AttributeTargets.Class)]
	public sealed class ActivityAttribute : Attribute
	{
		public string Label { get; set; }
		public bool MainLauncher { get; set; }
		public string Theme { get; set; }
		public global::Android.Content.PM.ScreenOrientation ScreenOrientation { get; set; }
	}

	public class Application : Context
	{
		static readonly Application context = new Application();

		public static new Context Context
		{
			get { return context; }
		}
	}

	public class Activity : Context
	{
		public Intent Intent { get; set; } = new Intent();

		public Application Application
		{
			get { return (Application)Application.Context; }
		}

		public bool IsFinishing { get; private set; }

		protected virtual void OnCreate(Bundle savedInstanceState)
		{
		}

		protected virtual void OnNewIntent(Intent intent)
		{
		}

		protected virtual void OnResume()
		{
		}

		protected virtual void OnPostResume()
		{
		}

		protected virtual void OnActivityResult(int requestCode, Result resultCode, Intent data)
		{
		}

		public virtual void Finish()
		{
			IsFinishing = true;
		}

		public void StartActivityFromChild(Activity child, Intent intent, int requestCode)
		{
			StartActivity(intent);
		}

		/// <summary>Creates the activity and runs its lifecycle, as Android does when it is launched.</summary>
		internal static Activity Launch(Type type, Intent intent)
		{
			// The app's data folder (SpecialFolder.Personal) exists on a device from install on.
			Environment.GetFolderPath(Environment.SpecialFolder.Personal, Environment.SpecialFolderOption.Create);
			var activity = (Activity)Activator.CreateInstance(type);
			activity.Intent = intent ?? new Intent();
			Console.WriteLine("Activity started: " + type.Name);
			activity.OnCreate(null);
			activity.OnResume();
			activity.OnPostResume();
			return activity;
		}

		/// <summary>
		/// Starts the app as the launcher does: the activity whose intent filter in AndroidManifest.xml
		/// has the MAIN action and the LAUNCHER category.
		/// </summary>
		public static Activity StartLauncherActivity()
		{
			XNamespace android = "http://schemas.android.com/apk/res/android";
			var launcher = Manifest.Descendants("activity").First(a => a.Descendants("intent-filter").Any(f =>
				f.Elements("action").Any(x => (string)x.Attribute(android + "name") == "android.intent.action.MAIN") &&
				f.Elements("category").Any(x => (string)x.Attribute(android + "name") == "android.intent.category.LAUNCHER")));
			string name = (string)launcher.Attribute(android + "name");
			var type = Directory.GetFiles(AppContext.BaseDirectory, "*.dll")
				.Select(f => Path.GetFileNameWithoutExtension(f))
				.SelectMany(n => { try { return Assembly.Load(n).GetTypes(); } catch (Exception) { return new Type[0]; } })
				.First(t => string.Equals(t.FullName, name, StringComparison.OrdinalIgnoreCase) && typeof(Activity).IsAssignableFrom(t));
			return Launch(type, new Intent("android.intent.action.MAIN"));
		}
	}
}
