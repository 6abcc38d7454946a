/*
 * Editor subclass that adds no members of its own.
 */
using Xamarin.Forms;

namespace Flashcard.Portable
{
    public class MyEditor: Editor
    {
        public MyEditor()
        {
        }
    }
}
