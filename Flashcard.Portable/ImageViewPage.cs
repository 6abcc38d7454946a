using System.Collections.Generic;
using System.IO;
using Xamarin.Forms;

namespace Flashcard.Portable
{
	/// <summary>
	/// Shows the picture the card editor holds: 1 the front one (App.currentFrontImage), 3 the
	/// back one (App.currentBackImage).
	/// </summary>
	public class ImageViewPage : ContentPage
	{
		public ImageViewPage(int which)
		{
			Title = "View image";
			var imageData = (byte[])(which == 1 ? App.currentFrontImage : App.currentBackImage);
			Content = new Image { Aspect = Aspect.AspectFit, Source = ImageSource.FromStream (() => new MemoryStream (imageData)) };
		}
	}
}
