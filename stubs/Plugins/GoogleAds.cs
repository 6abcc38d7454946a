// Stand-in for Google Play services Ads (Xamarin.GooglePlayServices.Ads): interstitial ads with
// their listener and request builder. Ads load, show and print: LoadAd marks the ad loaded and calls
// the listener's OnAdLoaded; Show prints and calls OnAdOpened.
using System;
using System.Collections.Generic;
using Android.Content;

namespace Android.Gms.Ads
{
	/// <summary>Receives an ad's events; subclasses override the ones they need.</summary>
	public class AdListener : Java.Lang.Object
	{
		public virtual void OnAdLoaded()
		{
		}

		public virtual void OnAdOpened()
		{
		}

		public virtual void OnAdClosed()
		{
		}
	}

	public class AdRequest
	{
		AdRequest(IList<string> testDevices)
		{
			TestDevices = testDevices;
		}

		public IList<string> TestDevices { get; }

		public class Builder
		{
			readonly List<string> testDevices = new List<string>();

			public Builder AddTestDevice(string deviceId)
			{
				testDevices.Add(deviceId);
				return this;
			}

			public AdRequest Build()
			{
				return new AdRequest(testDevices.ToArray());
			}
		}
	}

	/// <summary>A full-screen ad: load it with LoadAd, then Show it once IsLoaded.</summary>
	public class InterstitialAd : Java.Lang.Object
	{
		public InterstitialAd(Context context)
		{
		}

		public string AdUnitId { get; set; }

		public AdListener AdListener { get; set; }

		public bool IsLoaded { get; private set; }

		public void LoadAd(AdRequest request)
		{
			Console.WriteLine("Ads: interstitial " + AdUnitId + " loaded");
			IsLoaded = true;
			if (AdListener != null)
				AdListener.OnAdLoaded();
		}

		/// <summary>Shows a loaded ad; an ad is shown once, and an unloaded one not at all.</summary>
		public void Show()
		{
			if (!IsLoaded)
			{
				Console.WriteLine("Ads: interstitial " + AdUnitId + " not loaded, not shown");
				return;
			}
			IsLoaded = false;
			Console.WriteLine("Ads: interstitial " + AdUnitId + " shown");
			if (AdListener != null)
				AdListener.OnAdOpened();
		}
	}
}

namespace Android.Gms.Ads.Mediation
{
	// Files write `using Android.Gms.Ads.Mediation;` but call nothing from it.
	internal class NamespacePlaceholder
	{
	}
}

namespace Android.Gms.Ads.Mediation.Admob
{
	// Files write `using Android.Gms.Ads.Mediation.Admob;` but call nothing from it.
	internal class NamespacePlaceholder
	{
	}
}
