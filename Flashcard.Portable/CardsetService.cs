/*
 * Wraps local cardset storage and a cloud service behind async calls. Reads run the database query
 * on a background task. Writes save locally first, then push to the cloud; any exception there is
 * swallowed and the returned cardset has is_dirty set to mark it unsynced.
 */
using System.Threading.Tasks;
using System.Collections.Generic;

namespace Flashcard.Portable
{
    public class CardsetService : ICardsetService
    {

		CardsetItemDatabase db;
		UserInfoItemDatabase userDb = new UserInfoItemDatabase();
		readonly ICloudService azureService;

        public CardsetService()
        {
			db = new CardsetItemDatabase();
			userDb = new UserInfoItemDatabase();
            // The cloud service is resolved from ServiceContainer, so one must be registered
            // before this service is built.
            azureService = ServiceContainer.Resolve<ICloudService>();
        }


   
		public Task<IEnumerable<sf_cardset>> GetcCardsetsByFolderId(int folderId)
		{
            return Task.Factory.StartNew(() =>
            {
                return db.GetCardsetByFolderId(folderId);
            });
		}

		public Task<IEnumerable<sf_cardset>> GetCardsets()
        {
            return Task.Factory.StartNew(() =>
            {
                return db.GetCardsets();
            });
        }

        public async Task<sf_cardset> InsertCardset(sf_cardset cardset)
        {
            await Task.Factory.StartNew(() => {
				int id = db.InsertItem(cardset);
				cardset.cardset_id = id;
            });

            try{
                cardset.is_dirty = false;
                // A blank azure_id means the cloud has no record of this cardset yet, so it is
                // inserted there; otherwise the existing cloud record is updated.
                if (string.IsNullOrWhiteSpace(cardset.azure_id))
                {
					await azureService.InsertCardsetAsync(cardset);
                }
                else
                {
					await azureService.UpdateCardsetAsync(cardset);
                }

                // This second local save runs only after the cloud call succeeds, so the stored
                // row gets is_dirty false.
                db.UpdateItem(cardset);
            }
            catch(System.Exception)
            {
                cardset.is_dirty = true;
            }

            return cardset;
        }

        public async Task<sf_cardset> UpdateCardset(sf_cardset cardset)
        {
            await Task.Factory.StartNew(() =>
            {
                int id = db.UpdateItem(cardset);
                cardset.cardset_id = id;
            });

			try
			{
                cardset.is_dirty = false;
				await azureService.UpdateCardsetAsync(cardset);
			}
			catch (System.Exception)
			{
				// The local row is rewritten with the dirty flag too.
				cardset.is_dirty = true;
				db.UpdateItem(cardset);
			}


			return cardset;
        }
    }
}
