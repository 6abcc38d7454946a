/*
 * A content view that shows only a fixed greeting label.
 */
using Xamarin.Forms;

namespace Flashcard.Portable {
	public class RatingView:ContentView {
		public RatingView() {
			this.Content = new Label{ Text="Hello ContentView" };
		}
	}
}
