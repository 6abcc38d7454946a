/*
 * One row of data for list views, combining folder, cardset, card and study-session fields.
 * ActivitiesXaml fills cardset_name, cardset_id, ImageState, dateStudy and timeStudy. The
 * constructor sets its strings to empty and its numbers to 0, but leaves name, total_child,
 * cardset_state and ImageState null.
 */
using Xamarin.Forms;
using SQLite;

namespace Flashcard.Portable
{
	public class infoFlashcard
	{
		public infoFlashcard()
		{
			this.folder_name = string.Empty;
			this.cardset_name = string.Empty;
			this.countCardset = 0;
			this.folder_id = 0;
			this.countCard = 0;
			this.cardset_id = 0;
			this.cardState = string.Empty;
			this.dateStudy = string.Empty;
			this.timeStudy = string.Empty;
			this.front = string.Empty;
			this.back = string.Empty;
			this.is_cardset = false;
		}

		[PrimaryKey, AutoIncrement]
		public int folder_id { get; set; }

		public int cardset_id { get; set; }

		public string name { get; set; }

		public string folder_name { get; set; }

		public string cardset_name { get; set; }

		public ImageSource ImageState { get; set; }

		public string total_child { get; set; }

		public int countCardset { get; set; }

		public int countCard { get; set; }

		public string cardset_state { get; set; }
		public bool is_cardset { get; set; }

		public string cardState { get; set; }

		public string dateStudy { get; set; }

		public string timeStudy { get; set; }

		public string front { get; set; }

		public string back { get; set; }
	}
}
