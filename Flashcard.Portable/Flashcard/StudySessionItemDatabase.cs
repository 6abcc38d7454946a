using System.Collections.Generic;
using SQLite;
using Flashcard.Portable;
using Xamarin.Forms;

namespace Flashcard
{
	/// <summary>
	/// Calls are serialized on a static lock shared only with other StudySessionItemDatabase
	/// instances.
	/// </summary>
	public class StudySessionItemDatabase
	{
		private SQLiteConnection database;
		static object locker = new object();

		public StudySessionItemDatabase()
		{
			database = DependencyService.Get<ISQLite>().GetConnection();
		}

		public IEnumerable<study_session> GetStudySession()
		{
			lock (locker)
			{
				string query = "SELECT * FROM study_session order by start_time DESC, session_id DESC;";
				return database.Query<study_session>(query);
			}
		}

		/// <summary>
		/// Newest session first. start_time is stored as "yyyy-MM-dd HH:mm:ss", so text order is
		/// time order.
		/// </summary>
		public IEnumerable<study_session> GetStudySessionByCardsetId(int cardsetId)
		{
			lock (locker)
			{
				string query = "SELECT * FROM study_session WHERE cardset_id = ? order by start_time DESC, session_id DESC;";
				return database.Query<study_session>(query, cardsetId);
			}
		}

		/// <summary>
		/// Always adds a new row, because the auto-increment key is not part of the insert, and
		/// returns the new session_id, which is also written back onto the item. Inserting the
		/// same item again therefore adds a second row.
		/// </summary>
		public int InsertItem(study_session item)
		{
			lock (locker)
			{
				database.Insert(item);
				return item.session_id;
			}
		}

		public int UpdateItem(study_session item)
		{
			lock (locker)
			{
				database.Update(item);
				return item.session_id;
			}
		}
	}
}
