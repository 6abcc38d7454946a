/*
 * Asynchronous contract for card sets, matching the card contract in shape. Lookups filter by a
 * folder id instead of a card set id, there are two separate sync calls, and no delete operation
 * is declared.
 */
using Microsoft.WindowsAzure.MobileServices;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Flashcard.Portable
{
    public interface ICardsetService
    {
        Task<IEnumerable<sf_cardset>> GetcCardsetsByFolderId(int folderId);
        Task<IEnumerable<sf_cardset>> GetCardsets();
        Task<bool> SyncCardsets();
        Task<bool> SyncCardsetsToAzure();
        Task<sf_cardset> InsertCardset(sf_cardset cardset);
        Task<sf_cardset> UpdateCardset(sf_cardset cardset);
    }
}
