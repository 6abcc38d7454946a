using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Flashcard.Portable
{
    public partial class StudyProgressService : IStudyProgressService
    {
        /// <summary>
        /// Local SQLite store for study progress records; the sync pass reads it and writes back to
        /// it.
        /// </summary>
        StudyProgressItemDatabase db;
        readonly ICloudService azureService;
        UserInfoItemDatabase userDb = new UserInfoItemDatabase();

        public StudyProgressService()
        {
            db = new StudyProgressItemDatabase();
            azureService = ServiceContainer.Resolve<ICloudService>();
        }

        public Task<IEnumerable<study_progress>> GetStudyProgresses()
        {
            return Task.Factory.StartNew(() =>
            {
                return db.GetStudyProgresses();
            });
        }

        /// <summary>
        /// Pushes dirty local records first, then pulls cloud records, so a local edit is uploaded
        /// before the cloud copy can overwrite it.
        /// </summary>
        public async Task<bool> SyncStudyProgresses()
        {
            var localItems = await GetStudyProgresses();
            foreach (var item in localItems)
            {
                if (item.is_dirty)
                {
                    await SyncStudyProgressToAzure(item);
                }
            }
            var cloudItems = await azureService.GetStudyProgressAsync();
            foreach (var cloudItem in cloudItems)
            {
                // Records are matched only by azure_id, so a local record that never reached the
                // cloud cannot match and a cloud copy is inserted beside it.
                if(!localItems.Any(item => item.azure_id == cloudItem.azure_id))
                {
                    //There is an azure item missing locally
                    //Assume it was just created from another device and create it locally
                    await InsertStudyProgress(cloudItem);
                }
                else
                {
                    //We have a local item for the azure one so update it locally
                    var localItem = localItems.First(item => item.azure_id == cloudItem.azure_id);
                    //If cloud change is newer then pull down
                    if (cloudItem.timestamp > localItem.timestamp)
                    {
                        // Keeps the local primary key so the update overwrites the existing row
                        // instead of addressing the cloud object's own key.
                        cloudItem.study_id = localItem.study_id;
                        await UpdateStudyProgress(cloudItem);
                    }
                }
            }

            return true;
        }

        public async Task<study_progress> InsertStudyProgress(study_progress item)
        {
            // Insert runs on a background task; the returned row key becomes study_id before any
            // cloud call.
            await Task.Factory.StartNew(() =>
            {
                int id = db.InsertItem(item);
                item.study_id = id;
            });

            try
            {
                // Cleared before the cloud call so a successful upload is saved as clean; the
                // catch turns it back on.
                item.is_dirty = false;
                if(String.IsNullOrWhiteSpace(item.azure_id))
                {
                    //azure id is empty which means this is a new item and needs to be inserted
                    await azureService.InsertStudyProgressAsync(item);
                }

                // Saves the clean flag and any azure_id set by the insert call.
                db.UpdateItem(item);
            }
            catch(Exception ex)
            {
                // The row is stored dirty too, so the next sync pushes it.
                item.is_dirty = true;
                db.UpdateItem(item);
            }

            return item;
        }
    }
}
