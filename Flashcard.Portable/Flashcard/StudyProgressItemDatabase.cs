using System.Collections.Generic;
using SQLite;
using Flashcard.Portable;
using Xamarin.Forms;

namespace Flashcard
{
	/// <summary>
	/// One row per answer given while studying. Calls are serialized on a static lock shared
	/// only with other StudyProgressItemDatabase instances.
	/// </summary>
	public class StudyProgressItemDatabase
	{
		private SQLiteConnection database;
		static object locker = new object();

		public StudyProgressItemDatabase()
		{
			database = DependencyService.Get<ISQLite>().GetConnection();
		}

		public IEnumerable<study_progress> GetStudyProgresses()
		{
			lock (locker)
			{
				string query = "SELECT * FROM study_progress order by study_date ASC, study_id ASC;";
				return database.Query<study_progress>(query);
			}
		}

		/// <summary>
		/// Oldest answer first. study_date is stored as "yyyy-MM-dd HH:mm:ss", so text order is
		/// time order.
		/// </summary>
		public IEnumerable<study_progress> GetStudyProgressByCardID(int cardId)
		{
			lock (locker)
			{
				string query = "SELECT * FROM study_progress WHERE card_id = ? order by study_date ASC, study_id ASC;";
				return database.Query<study_progress>(query, cardId);
			}
		}

		/// <summary>
		/// Returns the new study_id, which is also written back onto the item.
		/// </summary>
		public int InsertItem(study_progress item)
		{
			lock (locker)
			{
				database.Insert(item);
				return item.study_id;
			}
		}

		public int UpdateItem(study_progress item)
		{
			lock (locker)
			{
				database.Update(item);
				return item.study_id;
			}
		}
	}
}
