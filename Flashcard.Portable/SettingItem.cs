/*
 * A SQLite row for one setting with an auto-increment id, an image path, a name and a description;
 * the strings start empty.
 */
using Xamarin.Forms;
using SQLite;

namespace Flashcard.Portable
{
	public class SettingItem
	{
		public SettingItem()
		{
			this.imagePath = string.Empty;
			this.nameSetting = string.Empty;
			this.descriptionSetting = string.Empty;
			settingId = 0;
		}

		[PrimaryKey, AutoIncrement]
		public int settingId { get; set; }

		public string imagePath { get; set; }

		public string nameSetting { get; set; }

		public string descriptionSetting { get; set; }
	}
}
