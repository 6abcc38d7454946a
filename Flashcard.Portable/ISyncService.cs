/*
 * Declares folder operations with the same signatures as their counterparts in IFolderService. It
 * omits the separate to-Azure sync call, so an implementer may satisfy both contracts with shared
 * code.
 */
using Microsoft.WindowsAzure.MobileServices;
using SQLite.Net.Interop;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Flashcard.Portable
{
    public interface ISyncService
    {
        Task<folder> UpdateFolder(folder folder);

        Task<IEnumerable<folder>> GetFoldersByParentId(int parentId);

        Task<IEnumerable<folder>> GetFolders();

        Task<bool> SyncFolders();

        Task<folder> InsertFolder(folder folder);
    }
}
