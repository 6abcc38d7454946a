/*
 * Empty ContentPage subclass whose constructor adds no content or behavior.
 */
using Xamarin.Forms;

namespace Flashcard.Portable
{
	public class AdmobPage:ContentPage
	{
		public AdmobPage ()
		{
		}
	}
}
