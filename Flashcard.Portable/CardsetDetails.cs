/*
 * A table cell that shows one key and value pair as a single horizontal row, with the key pushed
 * to the start, the value to the end and both in white text.
 */
using Xamarin.Forms;

namespace Flashcard.Portable
{
    public class CardsetDetails: ViewCell
    {
        public CardsetDetails(string key, string value)
        {
            StackLayout sl = new StackLayout
            {
                Padding = new Thickness(15, 10),
                Orientation = StackOrientation.Horizontal,
                VerticalOptions = LayoutOptions.Center,
                Children = 
                {
                    new Label
                    {
                        Text = key,
                        TextColor = Color.White,
                        HorizontalOptions = LayoutOptions.StartAndExpand
                    },
                    new Label
                    {
                        Text = value,
						TextColor = Color.White,
                        HorizontalOptions = LayoutOptions.EndAndExpand
                    },
                }
            };

            // Assigning View makes the layout the cell's content; a ViewCell with no View shows
            // nothing.
            View = sl;
        }
    }
}
