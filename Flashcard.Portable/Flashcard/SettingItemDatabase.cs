using System.Linq;
using SQLite;
using Flashcard.Portable;
using Xamarin.Forms;

namespace Flashcard
{
	/// <summary>
	/// Study settings live in one row, id 1, which the bundled database ships with.
	/// </summary>
	public class SettingItemDatabase
	{
		private SQLiteConnection database;
		static object locker = new object();

		public SettingItemDatabase()
		{
			database = DependencyService.Get<ISQLite>().GetConnection();
		}

		/// <summary>
		/// Returns null when no row has that id.
		/// </summary>
		public setting GetItemById(int id)
		{
			lock (locker)
			{
				return database.Table<setting>().Where(x => x.id == id).FirstOrDefault();
			}
		}

		/// <summary>
		/// Overwrites every column of the row with the item's id.
		/// </summary>
		public int UpdateItem(setting item)
		{
			lock (locker)
			{
				database.Update(item);
				return item.id;
			}
		}
	}
}
