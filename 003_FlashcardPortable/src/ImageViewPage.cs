using System.Collections.Generic;
using Xamarin.Forms;

namespace Flashcard.Portable
{
	public class ImageViewPage : ContentPage
	{
		public ImageViewPage(int which)
		{
		}
	}
}
