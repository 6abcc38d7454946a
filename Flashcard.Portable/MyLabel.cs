/*
 * Label subclass with a static CustomFont string shared by all instances.
 */
using Xamarin.Forms;

namespace Flashcard.Portable
{
    public class MyLabel : Label
    {
        public static string CustomFont { get; set; }

        public MyLabel()
        {
           
        }
    }
}
