/*
 * An empty content page whose constructor sets no content.
 */
using Xamarin.Forms;

namespace Flashcard.Portable {
	public class SubscribedPage: ContentPage {
		public SubscribedPage () {
		}
	}
}
