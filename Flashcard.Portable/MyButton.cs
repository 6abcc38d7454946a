/*
 * Subclasses the Xamarin.Forms Button without adding any behavior of its own.
 */
using Xamarin.Forms;

namespace Flashcard.Portable
{
    public class MyButton:Button
    {
        public MyButton()
        {
        }
    }
}
