using System.Collections.Generic;
using Xamarin.Forms;

namespace Flashcard.Portable
{
	public class ProgressPage : ContentPage
	{

	}
}
