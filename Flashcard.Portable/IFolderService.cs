/*
 * Asynchronous contract for folders. They can be fetched all at once or filtered by a parent id,
 * and synced by two separate calls. Insert and update each return the resulting folder, and no
 * delete is declared.
 */
using Microsoft.WindowsAzure.MobileServices;
using System.Collections;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Flashcard.Portable
{
    public interface IFolderService
    {
        Task<IEnumerable<folder>> GetFoldersByParentId(int parentId);
        Task<IEnumerable<folder>> GetFolders();
        Task<bool> SyncFolders();
        Task<bool> SyncFoldersToAzure();
        Task<folder> InsertFolder(folder folder);
        Task<folder> UpdateFolder(folder folder);
    }
}
