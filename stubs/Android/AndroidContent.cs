// Stand-in for Mono.Android's Android.Content, Android.OS, Android.Net, Android.Content.PM and
// Android.Content.Res: a context that launches activities and prints the other intents it starts,
// the app's assets folder and the package name from the app's AndroidManifest.xml.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace Android.Content
{
	[Flags]
	public enum ActivityFlags
	{
		NewTask = 0x10000000,
		ClearTop = 0x04000000,
		SingleTop = 0x20000000
	}

	public class Context : Java.Lang.Object
	{
		static XDocument manifest;

		/// <summary>The app's AndroidManifest.xml, copied beside the assemblies.</summary>
		internal static XDocument Manifest
		{
			get
			{
				if (manifest == null)
					manifest = XDocument.Load(Path.Combine(AppContext.BaseDirectory, "AndroidManifest.xml"));
				return manifest;
			}
		}

		public virtual string PackageName
		{
			get { return (string)Manifest.Root.Attribute("package"); }
		}

		public virtual Context ApplicationContext
		{
			get { return global::Android.App.Application.Context; }
		}

		public Res.AssetManager Assets { get; } = new Res.AssetManager();

		public Res.Resources Resources { get; } = new Res.Resources();

		/// <summary>
		/// An intent for an activity class of the app creates that activity and runs its lifecycle;
		/// any other intent is printed, as the app that would answer it is not here.
		/// </summary>
		public virtual void StartActivity(Intent intent)
		{
			if (intent.Component != null)
			{
				global::Android.App.Activity.Launch(intent.Component, intent);
				return;
			}
			Console.WriteLine("Intent: " + intent);
		}
	}

	public class Intent : Java.Lang.Object
	{
		public const string ActionView = "android.intent.action.VIEW";
		public const string ActionSend = "android.intent.action.SEND";
		public const string ExtraEmail = "android.intent.extra.EMAIL";
		public const string ExtraCc = "android.intent.extra.CC";
		public const string ExtraBcc = "android.intent.extra.BCC";
		public const string ExtraSubject = "android.intent.extra.SUBJECT";
		public const string ExtraText = "android.intent.extra.TEXT";

		public Intent()
		{
		}

		public Intent(string action)
		{
			Action = action;
		}

		public Intent(Context context, Type type)
		{
			Component = type;
		}

		public string Action { get; set; }
		public Type Component { get; }
		public global::Android.Net.Uri Data { get; private set; }
		public string Type { get; private set; }
		public ActivityFlags Flags { get; private set; }
		public global::Android.OS.Bundle Extras { get; private set; }

		public Intent SetData(global::Android.Net.Uri data)
		{
			Data = data;
			return this;
		}

		public Intent SetType(string type)
		{
			Type = type;
			return this;
		}

		public Intent SetFlags(ActivityFlags flags)
		{
			Flags = flags;
			return this;
		}

		public Intent PutExtra(string name, string value)
		{
			return Put(name, value);
		}

		public Intent PutExtra(string name, string[] value)
		{
			return Put(name, value);
		}

		Intent Put(string name, object value)
		{
			if (Extras == null)
				Extras = new global::Android.OS.Bundle();
			Extras.Values[name] = value;
			return this;
		}

		public override string ToString()
		{
			var parts = new List<string> { "action=" + Action };
			if (Data != null)
				parts.Add("data=" + Data);
			if (Type != null)
				parts.Add("type=" + Type);
			if (Extras != null)
				parts.AddRange(Extras.Values.Select(e => e.Key + "=" + (e.Value is string[] a ? string.Join(",", a) : e.Value)));
			return string.Join(" ", parts);
		}
	}
}

namespace Android.Content.PM
{
	public enum ScreenOrientation
	{
		Unspecified = -1,
		Landscape = 0,
		Portrait = 1
	}
}

namespace Android.Content.Res
{
	/// <summary>Reads the app's Assets folder, copied beside the assemblies.</summary>
	public class AssetManager
	{
		public Stream Open(string fileName)
		{
			return File.OpenRead(Path.Combine(AppContext.BaseDirectory, "Assets", fileName));
		}
	}

	public class Resources
	{
		public DisplayMetrics DisplayMetrics { get; } = new DisplayMetrics();
	}

	/// <summary>A 1080 x 1920 phone screen at density 3.</summary>
	public class DisplayMetrics
	{
		public int WidthPixels { get; set; } = 1080;
		public int HeightPixels { get; set; } = 1920;
		public float Density { get; set; } = 3f;
	}
}

namespace Android.OS
{
	public class Bundle : Java.Lang.Object
	{
		internal Dictionary<string, object> Values { get; } = new Dictionary<string, object>();

		public string GetString(string key)
		{
			return Values.TryGetValue(key, out var value) ? value as string : null;
		}
	}
}

namespace Android.Net
{
	public class Uri : Java.Lang.Object
	{
		readonly string text;

		Uri(string text)
		{
			this.text = text;
		}

		public static Uri Parse(string uriString)
		{
			return new Uri(uriString);
		}

		public override string ToString()
		{
			return text;
		}
	}
}
