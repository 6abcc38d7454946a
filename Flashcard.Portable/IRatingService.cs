/*
 * Opens an app store page, given an optional id and a flag that selects the Amazon store.
 */
namespace Flashcard.Portable
{
    public interface IRatingService
    {
        void ShowStore(string id = "", bool IsAmazon = false);
    }
}
