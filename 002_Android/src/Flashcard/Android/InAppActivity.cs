using Android.App;
using Android.OS;

namespace Flashcard.Android
{
	[Activity(Label = "Ads Removal")]
	public class InAppActivity : Activity
	{
		protected override void OnCreate(Bundle bundle)
		{
			base.OnCreate(bundle);
		}
	}
}
