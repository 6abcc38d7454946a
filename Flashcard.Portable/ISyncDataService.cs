/*
 * Database backups: list their names, make one, or copy one back.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Flashcard.Portable
{
	public interface ISyncDataService
	{
		Task<List<string>> GetListBackUp();
		Task<bool> BackUpData();
		Task<bool> RestoreData(string name);
	}
}
