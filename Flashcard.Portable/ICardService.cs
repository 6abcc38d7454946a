/*
 * Asynchronous contract for cards: fetch all of them or only those of one card set, sync them, and
 * insert, update or delete a single card. SyncCards and SyncCardsToAzure are two separate calls,
 * and each reports its outcome only as a bool.
 */
using Microsoft.WindowsAzure.MobileServices;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Flashcard.Portable
{
    public interface ICardService
    {
        Task<IEnumerable<sf_card>> GetCardsByCardsetId(int cardsetId);
        Task<IEnumerable<sf_card>> GetCards();
        Task<bool> SyncCards();
        Task<bool> SyncCardsToAzure();
        Task<sf_card> InsertCard(sf_card card);
        Task<sf_card> UpdateCard(sf_card card);
        Task<bool> DeleteCard(sf_card card);
    }
}
