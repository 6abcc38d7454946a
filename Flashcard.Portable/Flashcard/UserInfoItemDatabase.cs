using System.Linq;
using SQLite;
using Flashcard.Portable;
using Xamarin.Forms;

namespace Flashcard
{
	/// <summary>
	/// The app keeps a single user row, uid 1, which the bundled database ships with.
	/// </summary>
	public class UserInfoItemDatabase
	{
		private SQLiteConnection database;
		static object locker = new object();

		public UserInfoItemDatabase()
		{
			database = DependencyService.Get<ISQLite>().GetConnection();
		}

		/// <summary>
		/// Returns null when the row is missing.
		/// </summary>
		public sf_users GetUserInfo()
		{
			lock (locker)
			{
				return database.Table<sf_users>().Where(x => x.uid == 1).FirstOrDefault();
			}
		}

		/// <summary>
		/// Updates the stored row with the same uid; returns the number of rows changed, so 0
		/// means no row had that uid and nothing was written.
		/// </summary>
		public int SaveUserInfo(sf_users item)
		{
			lock (locker)
			{
				return database.Update(item);
			}
		}
	}
}
