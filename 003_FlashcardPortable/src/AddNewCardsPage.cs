using System.Collections.Generic;
using Xamarin.Forms;

namespace Flashcard.Portable
{
	public class AddNewCardsPage : ContentPage
	{
		public AddNewCardsPage(int cardsetId)
		{
		}
	}
}
