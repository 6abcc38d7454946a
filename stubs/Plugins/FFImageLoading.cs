// Stand-in for FFImageLoading (Xamarin.FFImageLoading.Forms): the CachedImage view and the Android
// renderer's Init, as the app calls them. The view keeps Source and Aspect like Xamarin.Forms' Image;
// there is no cache or renderer behind it.
using Xamarin.Forms;

namespace FFImageLoading.Forms
{
	/// <summary>An image view; Source accepts a file name (string converts to ImageSource) or any ImageSource.</summary>
	public class CachedImage : View
	{
		public static readonly BindableProperty SourceProperty =
			BindableProperty.Create(nameof(Source), typeof(ImageSource), typeof(CachedImage), null);

		public static readonly BindableProperty AspectProperty =
			BindableProperty.Create(nameof(Aspect), typeof(Aspect), typeof(CachedImage), Aspect.AspectFit);

		public ImageSource Source
		{
			get { return (ImageSource)GetValue(SourceProperty); }
			set { SetValue(SourceProperty, value); }
		}

		public Aspect Aspect
		{
			get { return (Aspect)GetValue(AspectProperty); }
			set { SetValue(AspectProperty, value); }
		}
	}
}

namespace FFImageLoading.Forms.Droid
{
	public class CachedImageRenderer
	{
		/// <summary>The Android renderer registers itself here; with no Android there is nothing to set up.</summary>
		public static void Init()
		{
		}
	}
}
