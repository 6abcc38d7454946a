/*
 * A Xamarin.Forms Button subclass whose constructor adds nothing to the base button.
 */
using Xamarin.Forms;

namespace Flashcard.Portable
{
    public class AddImageButton: Button
    {
        public AddImageButton()
        {
            
        }
    }
}
