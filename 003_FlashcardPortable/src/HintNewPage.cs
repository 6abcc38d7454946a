using System.Collections.Generic;
using Xamarin.Forms;

namespace Flashcard.Portable
{
	public class HintNewPage : ContentPage
	{
		public HintNewPage(int cardId)
		{
		}
	}
}
