using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Flashcard.Portable;

namespace Flashcard.Android
{
	/// <summary>
	/// Backs up the database as a copy beside it named with the time, e.g.
	/// "flashcard.db_2015-03-01-09-30", lists those copies and copies one back.
	/// </summary>
	public class SyncDataService : ISyncDataService
	{
		static string DataFolder => System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal);
		static string DbPath => Path.Combine(DataFolder, Consts.DB_NAME);

		/// <summary>
		/// File names, oldest first; SyncPage reverses them to show the newest first.
		/// </summary>
		public Task<List<string>> GetListBackUp()
		{
			return Task.FromResult(Directory.GetFiles(DataFolder, Consts.DB_NAME + "_*").Select(Path.GetFileName).OrderBy(name => name).ToList());
		}

		public Task<bool> BackUpData()
		{
			return Copy(DbPath, DbPath + "_" + DateTime.Now.ToString("yyyy-MM-dd-HH-mm"));
		}

		/// <summary>
		/// The backup is copied over the database file in place (not a new file in its stead), so
		/// the connections the *ItemDatabase instances already hold read the restored data too.
		/// </summary>
		public Task<bool> RestoreData(string name)
		{
			return Copy(Path.Combine(DataFolder, name), DbPath);
		}

		static Task<bool> Copy(string from, string to)
		{
			try
			{
				File.Copy(from, to, true);
				return Task.FromResult(true);
			}
			catch (IOException)
			{
				return Task.FromResult(false);
			}
		}
	}
}
