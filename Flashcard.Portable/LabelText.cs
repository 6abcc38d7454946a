/*
 * A Label preset to center its text both ways, wrap by word and fill the available width.
 */
using Xamarin.Forms;

namespace Flashcard.Portable
{
    public class LabelText: Label
    {
        public LabelText()
        {
            XAlign = TextAlignment.Center;
            YAlign = TextAlignment.Center;
            LineBreakMode = LineBreakMode.WordWrap;
            HorizontalOptions = LayoutOptions.FillAndExpand;
            VerticalOptions = LayoutOptions.CenterAndExpand;
        }
    }
}
