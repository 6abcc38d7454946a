using System.Collections.Generic;
using Xamarin.Forms;

namespace Flashcard.Portable
{
	public class SlideShowPage : ContentPage
	{
		public SlideShowPage(IEnumerable<sf_card> cards)
		{
		}
	}
}
