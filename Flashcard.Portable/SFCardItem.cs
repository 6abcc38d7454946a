/*
 * Plain data holder for a card: numeric ID and Front, text Back and Icon.
 */
namespace Flashcard.Portable
{
    public class SFCardItem
    {
        public SFCardItem()
        {
        }

        public long ID { get; set; }

        public long Front { get; set; }

        public string Back { get; set; }

        public string Icon { get; set; }
    }
}
