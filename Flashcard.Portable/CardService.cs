/*
 * Keeps flashcards in a local database and mirrors them to a cloud service. Reads run the database
 * query on a background task. Writes go to the local database first and then to the cloud. The
 * in-memory is_dirty flag is cleared before each cloud call and set back to true if that call
 * throws. SyncCards first pushes dirty local cards, then pulls cloud cards into the local store.
 */
using StoreRating.Forms.Plugin.Abstractions;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Flashcard.Portable
{
    public class CardService : ICardService
    {

        CardItemDatabase db;
        /// <summary>
        /// Resolved from ServiceContainer in the constructor, so ICloudService must be registered
        /// before a CardService is created.
        /// </summary>
        readonly ICloudService azureService;
        UserInfoItemDatabase userDb = new UserInfoItemDatabase();

        public CardService()
        {
            db = new CardItemDatabase();
            azureService = ServiceContainer.Resolve<ICloudService>();
        }

        public Task<IEnumerable<sf_card>> GetCardsByCardsetId(int cardsetId)
        {
            // StartNew runs the database read off the calling thread; the returned task completes
            // with the query result.
            return Task.Factory.StartNew(() =>
            {
                return db.GetCardByCardsetId(cardsetId);
            });
        }

        public Task<IEnumerable<sf_card>> GetCards()
        {
            return Task.Factory.StartNew(() =>
            {
                return db.GetCards();
            });
        }

        /// <summary>
        /// For example, a cloud card with timestamp 5 matching a local card with timestamp 3
        /// overwrites the local row, while a timestamp of 3 or lower leaves the local row
        /// unchanged.
        /// </summary>
        public async Task<bool> SyncCards()
        {
            //Get local and azure cards, for now basically ignore user id
            var localItems = await GetCards();
            // The local list is read once before any pushing, so the is_dirty values checked here
            // are those from before the sync started.
            foreach(var item in localItems)
            {
                if(item.is_dirty)
                {
                    await SyncCardsToAzure();
                }
            }
            var cloudItems = await azureService.GetCardsAsync();
            foreach(var cloudItem in cloudItems)
            {
                // Cards are matched only by azure_id, so a local card with no azure_id never pairs
                // with a cloud card.
                if(!localItems.Any(item => item.azure_id == cloudItem.azure_id))
                {
                    //There is an azure item missing locally
                    //Assume it was just created from another device and create it locally
                    await InsertCard(cloudItem);
                }
                else
                {
                    //We have a local item for the azure one so update it locally
                    var localItem = localItems.First(item => item.azure_id == cloudItem.azure_id);
                    //If cloud change is newer then pull down
                    if(cloudItem.timestamp > localItem.timestamp)
                    {
                        // Carrying over the local key lets UpdateCard overwrite the existing row
                        // instead of adding a second copy.
                        cloudItem.card_id = localItem.card_id;
                        await UpdateCard(cloudItem);
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// If a cloud call throws, the exception propagates and db.UpdateItem is not reached for
        /// that card, so its stored row is not rewritten.
        /// </summary>
        public async Task<bool> SyncCardsToAzure()
        {
            var localItems = await GetCards();
            foreach(var item in localItems)
            {
                if(item.is_dirty)
                {
                    //Sync item to Azure DB
                    item.is_dirty = false;
        
                    // An empty azure_id marks a card the cloud has never seen, so it is inserted;
                    // otherwise the existing cloud record is updated.
                    if (String.IsNullOrEmpty(item.azure_id))
                        {
                        await azureService.InsertCardAsync(item);
                    }
                    else
                    {
                        await azureService.UpdateCardAsync(item);
                    }

                    db.UpdateItem(item);
                }
            }

            return true;
        }

        /// <summary>
        /// The value returned by InsertItem becomes card_id before the cloud push, so the later
        /// db.UpdateItem targets the new row.
        /// </summary>
        public async Task<sf_card> InsertCard(sf_card card)
        {
             await Task.Factory.StartNew(() =>
            {
                int result = db.InsertItem(card);
                card.card_id = result;
            });

            try
            {
                card.is_dirty = false;
                if (String.IsNullOrEmpty(card.azure_id))
                {
                    await azureService.InsertCardAsync(card);
                }
                else
                {
                    await azureService.UpdateCardAsync(card);
                }

                // This runs only after the cloud call succeeds, so the cleared flag is saved only
                // on success.
                db.UpdateItem(card);
            }
            catch(Exception ex)
            {
                //If this was succesful then is_dirty is false otherwise end up back at true
                card.is_dirty = true;
            }

            return card;
        }

        /// <summary>
        /// On a cloud failure, the row is rewritten with is_dirty true so the next SyncCardsToAzure
        /// pushes it again.
        /// </summary>
        public async Task<sf_card> UpdateCard(sf_card card)
        {
            await Task.Factory.StartNew(() =>
            {
                int result = db.UpdateItem(card);
                card.card_id = result;
            });

            try
            {
                card.is_dirty = false;
                await azureService.UpdateCardAsync(card);
            }
            catch(Exception ex)
            {
                card.is_dirty = true;
                db.UpdateItem(card);
            }

            return card;
        }

        /// <summary>
        /// The cloud delete runs first; the local row is removed only if it succeeds, and otherwise
        /// the method returns false and keeps the row.
        /// </summary>
        public async Task<bool> DeleteCard(sf_card card)
        {
            try
            {
                card.is_dirty = false;
                await azureService.DeleteCardAsync(card);
                db.DeleteItem(card.card_id);
                return true;
            }
            catch(Exception ex)
            {
                card.is_dirty = true;
                return false;
            }
        }
    }
}
