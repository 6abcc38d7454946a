/*
 * A plain data holder for a card entry: an id, a parent id, a name, a numeric type and an icon
 * string.
 */
using System;

namespace Flashcard.Portable
{
    public class CardItem
    {
        public CardItem()
        {
        }
        public long ID { get; set; }

        public long ParentID { get; set; }

        public string Name { get; set; }

        public int Type { get; set; }

        public string Icon { get; set; }
    }
}
