/*
 * Reads and writes folder rows in SQLite, each call under a static lock shared by all instances.
 * It offers the full list sorted by name, a count, lookups by id or exact name, insert and update.
 */
using System.Collections.Generic;
using System.Linq;
using SQLite;
using Flashcard.Portable;
using Xamarin.Forms;

namespace Flashcard
{
	public class FolderItemDatabase
	{
		private SQLiteConnection database;
		static object locker = new object();

		public FolderItemDatabase()
		{
			database = DependencyService.Get<ISQLite>().GetConnection();
		}

		public IEnumerable<folder> GetFolders()
		{
			lock (locker)
			{
				string query = "SELECT * FROM folder order by folder_name;";
				return database.Query<folder>(query);
			}
		}

		public int CountFolders()
		{
			lock (locker)
			{
				return database.Table<folder>().Count();
			}
		}

		public folder GetItemById(int folderId)
		{
			lock (locker)
			{
				return database.Table<folder>().Where(x => x.folder_id == folderId).FirstOrDefault();
			}
		}

		public folder GetItemByName(string folderName)
		{
			lock (locker)
			{
				// Needs an exact name match. With duplicate names the first row returned wins; no
				// match gives null.
				return database.Table<folder>().Where(x => x.folder_name == folderName).FirstOrDefault();
			}
		}

		public int InsertItem(folder item)
		{
			lock (locker)
			{
				database.Insert(item);
				// Returns folder_id as read from the item after Insert, not Insert's own return
				// value.
				return item.folder_id;
			}
		}

		public int UpdateItem(folder item)
		{
			lock (locker)
			{
				database.Update(item);
				return item.folder_id;
			}
		}
	}
}
