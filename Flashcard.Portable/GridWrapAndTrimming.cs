/*
 * A Xamarin.Forms Grid subclass that adds nothing beyond an empty constructor.
 */
using Flashcard.Portable;
using Xamarin.Forms;

namespace Flashcard.Portable
{
    public class GridWrapAndTrimming : Grid
    {
        public GridWrapAndTrimming()
        {
        }
    }
}
