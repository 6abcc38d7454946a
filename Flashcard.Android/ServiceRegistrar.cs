using Flashcard.Portable;
using StoreRating.Forms.Plugin.Droid;
using Xamarin.Forms;

namespace Flashcard.Android
{
	/// <summary>
	/// Registers the Android implementations of the services the shared code takes from
	/// DependencyService. Runs after Forms.Init, so Forms.Context is the main activity.
	/// </summary>
	public static class ServiceRegistrar
	{
		public static void Startup()
		{
			DependencyService.RegisterSingleton<ISQLite>((MainActivity)Forms.Context);
			DependencyService.Register<ITextToSpeech, TextToSpeechRenderer_ANR>();
			DependencyService.Register<IImagePicker, ImagePicker>();
			DependencyService.Register<ISyncDataService, SyncDataService>();
			DependencyService.Register<IRatingService, RatingService>();
			DependencyService.Register<ISendMailService, SendMailService>();
		}
	}
}
