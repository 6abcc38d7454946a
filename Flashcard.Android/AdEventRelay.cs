/*
 * Turns the ad SDK's listener callbacks for load, open and close into C# events, raising any
 * subscribed handler before the base callback runs.
 */
using Android.Gms.Ads;

namespace Flashcard.Android
{
	internal class AdEventRelay: AdListener
	{
		public delegate void AdLoadedHandler ();
		public delegate void AdClosedHandler ();
		public delegate void AdOpenedHandler ();

		public event AdLoadedHandler AdLoaded;
		public event AdClosedHandler AdClosed;
		public event AdOpenedHandler AdOpened;

		public AdEventRelay ()
		{
		}

		public override void OnAdLoaded ()
		{
			// The null check skips raising when nothing has subscribed, since invoking an empty
			// event would throw.
			if (AdLoaded != null) {
				AdLoaded ();
			}
			base.OnAdLoaded ();
		}

		public override void OnAdClosed ()
		{
			if (AdClosed != null) {
				AdClosed ();
			}
			base.OnAdClosed ();
		}

		public override void OnAdOpened ()
		{
			if (AdOpened != null) {
				AdOpened ();
			}
			base.OnAdOpened ();
		}
	}
}
