using Android.Content;
using Android.Gms.Ads;

namespace Flashcard.Android
{
	/// <summary>
	/// Builds full-page ads for the renderers: the ad is made with its unit id first, and loads
	/// only when CustomBuild is called, after the caller has set its listener.
	/// </summary>
	public static class AdWrapper
	{
		public static InterstitialAd ConstructFullPageAdd(Context context, string unitId)
		{
			var ad = new InterstitialAd(context);
			ad.AdUnitId = unitId;
			return ad;
		}

		public static InterstitialAd CustomBuild(InterstitialAd ad)
		{
			ad.LoadAd(new AdRequest.Builder().Build());
			return ad;
		}
	}
}
