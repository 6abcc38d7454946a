/*
 * Asynchronous contract for study progress records. GetStudyProgresses is overloaded to return
 * either every record or only those of one card id. Unlike the other services, it declares a
 * single sync call and no delete.
 */
using Microsoft.WindowsAzure.MobileServices;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Flashcard.Portable
{
    public interface IStudyProgressService
    {
        Task<IEnumerable<study_progress>> GetStudyProgresses(int cardId);
        Task<IEnumerable<study_progress>> GetStudyProgresses();
        Task<bool> SyncStudyProgresses();
        Task<study_progress> InsertStudyProgress(study_progress study_progress);
        Task<study_progress> UpdateStudyProgress(study_progress study_progress);
    }
}
