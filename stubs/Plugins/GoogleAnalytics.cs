// Stand-in for Google Play services Analytics (Xamarin.GooglePlayServices.Analytics): a tracker per
// tracking id that prints each hit it is sent, e.g. `Analytics: screen view "CardPage"`.
// The real library nests ScreenViewBuilder in a class HitBuilders; here HitBuilders is a namespace,
// so that both `using Android.Gms.Analytics.HitBuilders;` + `new ScreenViewBuilder()` and
// `new global::Android.Gms.Analytics.HitBuilders.ScreenViewBuilder()` compile.
using System;
using System.Collections.Generic;
using Android.Content;

namespace Android.Gms.Analytics
{
	public class GoogleAnalytics
	{
		static readonly GoogleAnalytics instance = new GoogleAnalytics();

		public static GoogleAnalytics GetInstance(Context context)
		{
			return instance;
		}

		public Tracker NewTracker(string trackingId)
		{
			return new Tracker(trackingId);
		}
	}

	public class Tracker
	{
		internal Tracker(string trackingId)
		{
			TrackingId = trackingId;
		}

		public string TrackingId { get; }

		/// <summary>The screen name that later hits are reported under.</summary>
		public string ScreenName { get; private set; }

		public void SetScreenName(string screenName)
		{
			ScreenName = screenName;
		}

		/// <summary>Sends one hit built by a HitBuilders builder; the stand-in prints it.</summary>
		public void Send(IDictionary<string, string> hit)
		{
			string type;
			hit.TryGetValue("&t", out type);
			if (type == "screenview")
				Console.WriteLine("Analytics: screen view \"" + ScreenName + "\"");
			else
				Console.WriteLine("Analytics: " + type + " hit on screen \"" + ScreenName + "\"");
		}
	}
}

namespace Android.Gms.Analytics.HitBuilders
{
	public class ScreenViewBuilder
	{
		/// <summary>The hit's parameters; "&amp;t" is the hit type.</summary>
		public IDictionary<string, string> Build()
		{
			return new Dictionary<string, string> { { "&t", "screenview" } };
		}
	}
}

namespace Android.Gms.Plus.Model.People
{
	// A file writes `using Android.Gms.Plus.Model.People;` but calls nothing from it.
	internal class NamespacePlaceholder
	{
	}
}
