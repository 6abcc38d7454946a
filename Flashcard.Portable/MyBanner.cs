/*
 * Empty View subclass with no properties or rendering of its own.
 */
using Xamarin.Forms;

namespace Flashcard.Portable{
	public class MyBanner:View
	{

		public MyBanner(){}

	}
}
