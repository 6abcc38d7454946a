/*
 * Asynchronous operations to get, sync, insert and update sf_users records, each returning a task.
 */
using System.Threading.Tasks;

namespace Flashcard.Portable
{
	public interface IUsersService
	{
		Task<sf_users>   GetUsers();
		Task<bool>   SyncUsers();
		Task<sf_users>    InsertUsers(sf_users user);
		Task<sf_users>   UpdateUsers(sf_users user);
	}
}
