/*
 * An image cell with nothing added, used as the template for each menu row.
 */
using Xamarin.Forms;

namespace Flashcard.Portable
{
	public class DarkTextCell : ImageCell
	{
		public DarkTextCell()
		{
		}
	}
}
