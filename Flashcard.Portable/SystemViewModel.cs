/*
 * Holds observable lists of folders, card sets, cards, study progress and study sessions, along
 * with commands that sync them through their services and then reload the lists. The constructor
 * takes its services from the service container. Each command checks and sets IsBusy, so a call
 * made while a run is in flight does nothing. After syncing, each affected list is cleared and
 * refilled from its service, whether or not the sync succeeded, and IsSynced then reports the
 * outcome. The lists are changed in place, so bound views see item changes without a property
 * change.
 */
using GalaSoft.MvvmLight.Command;
using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Windows.Input;

namespace Flashcard.Portable
{
   public class SystemViewModel : ViewModelBase
    {
       IFolderService folderService;
       ICardsetService cardsetService;
       ICardService cardService;
       IStudyProgressService studyProgressService;
       ICloudService cloudService;
       ISyncService syncService;
       IStudySessionService studySessionService;
               
       /// <summary>
       /// Each collection is created once and refilled in place by its Update method. Assigning a
       /// new instance through its property setter raises a change notification.
       /// </summary>
       ObservableCollection<folder> folders = new ObservableCollection<folder>();
       ObservableCollection<sf_cardset> cardsets = new ObservableCollection<sf_cardset>();
       ObservableCollection<sf_card> cards = new ObservableCollection<sf_card>();
       ObservableCollection<study_progress> studyProgresses = new ObservableCollection<study_progress>();
       ObservableCollection<study_session> studySesions = new ObservableCollection<study_session>();
       
       public SystemViewModel()
       {
           this.folderService = ServiceContainer.Resolve<IFolderService>();
           this.cardsetService = ServiceContainer.Resolve<ICardsetService>();
           this.cardService = ServiceContainer.Resolve<ICardService>();
           this.studyProgressService = ServiceContainer.Resolve<IStudyProgressService>();
           this.syncService = ServiceContainer.Resolve<ISyncService>();
           this.studySessionService = ServiceContainer.Resolve<IStudySessionService>();
           this.NeedsUpdate = true;
       }     
              
       public bool NeedsUpdate { get; set; }
       public bool IsSynced { get; set; }

       public ObservableCollection<folder> Folders
       {
           get { return folders; }
           set
           {
               this.folders = value;
               OnPropertyChanged("Folders");
           }

       }       
       /// <summary>
       /// Clears the list first, then adds each folder the service returns one at a time. Bound
       /// views therefore get a reset followed by one add per item. If the service call throws, the
       /// list stays empty and the exception reaches the caller.
       /// </summary>
       private async Task UpdateFolders()
       {
           folders.Clear();
           foreach (var s in await folderService.GetFolders())
           {
               this.folders.Add(s);
           }
       }

       public ObservableCollection<sf_cardset> Cardsets
       {
           get { return cardsets; }
           set
           {
               this.cardsets = value;
               OnPropertyChanged("Cardsets");
           }
       }

       private async Task UpdateCardsets()
       {
           cardsets.Clear();
           foreach (var s in await cardsetService.GetCardsets())
           {
               this.cardsets.Add(s);
           }
       }

       public ObservableCollection<sf_card> Cards
       {
           get { return cards; }
           set
           {
               this.cards = value;
               OnPropertyChanged("Cards");
           }
       }

       private async Task UpdateCards()
       {
           Cards.Clear();
           foreach (var s in await cardService.GetCards())
           {
               this.Cards.Add(s);
           }
       }

       public ObservableCollection<study_progress> StudyProgresses
       {
           get { return studyProgresses; }
           set
           {
               this.studyProgresses = value;
               OnPropertyChanged("StudyProgresses");
           }
       }

       private async Task UpdateStudyProgresses()
       {
           StudyProgresses.Clear();
           foreach (var s in await studyProgressService.GetStudyProgresses())
           {
               this.StudyProgresses.Add(s);
           }
       }

       public ObservableCollection<study_session> StudySesions
       {

           get { return studySesions; }
           set
           {
               this.studySesions = value;
               OnPropertyChanged("StudySesions");
           }
       }

       private async Task UpdateStudySession()
       {
           StudySesions.Clear();
           foreach (var s in await studySessionService.GetStudySessions())
           {
               this.StudySesions.Add(s);
           }
       }

       #region SyncData
       RelayCommand syncDataCommand;
       public ICommand SyncDataCommand
       {
           // The command is built lazily and cached like the other commands. The async lambda lets
           // RelayCommand run the sync without blocking the caller.
           get { return syncDataCommand ?? (syncDataCommand = new RelayCommand(async () => await this.ExecuteSyncDataCommand())); }
       }

       public async Task ExecuteSyncDataCommand()
       {

           // A call made while another sync or reload is running returns at once and leaves
           // IsSynced as it was.
           if (IsBusy)
               return;
           // IsSynced is cleared before the work starts, so anything that reads it during the run
           // does not see the previous result.
           IsSynced = false;
           this.IsBusy = true;

           // Entity types sync in a fixed order: folders, card sets, cards, study progress, study
           // sessions. A step that throws skips every later step, because all five share one try
           // block; a step that throws or returns false leaves the run not synced.
           bool synced = false;
           try
           {
               synced = await folderService.SyncFolders();
               // The compound &= on bool always evaluates its right side, so a false result does
               // not stop later steps from running. For example, folders returning false and card
               // sets returning true gives false & true = false, and cards still sync.
               synced &= await cardsetService.SyncCardsets();
               synced &= await cardService.SyncCards();
               synced &= await studyProgressService.SyncStudyProgresses();
               synced &= await studySessionService.SyncStudySession();
           }
           catch (Exception ex)
           {
               // The exception text is built and then dropped; the failure shows as IsSynced
               // staying false.
               var s = ex.Message + ex.StackTrace;
           }

           // The reload runs outside the try block, so the lists are refreshed from the services
           // even when the sync failed or threw.
           await UpdateFolders();
           await UpdateCardsets();
           await UpdateCards();
           await UpdateStudyProgresses();
           await UpdateStudySession();

           this.IsBusy = false;
           // IsSynced becomes true only when every sync step succeeded. Neither flag raises a
           // change notification from this class.
           IsSynced = synced;
       }
       #endregion

       #region SyncCardset

       RelayCommand syncCardsetCommand;
       public ICommand SyncCardsetCommand
       {
           get { return syncCardsetCommand ?? (syncCardsetCommand = new RelayCommand(async () => await this.ExecuteSyncCardsetCommand())); }
       }

       public async Task ExecuteSyncCardsetCommand()
       {

           // This uses the same IsBusy guard as the full sync, so neither command starts while the
           // other one is running.
           if (IsBusy)
               return;
           IsSynced = false;
           this.IsBusy = true;

           bool synced = false;
           try
           {
               // Only card sets are synced and reloaded here; the other lists keep their current
               // contents.
               synced = await cardsetService.SyncCardsets();

           }
           catch (Exception ex)
           {
               var s = ex.Message + ex.StackTrace;
           }
           
           await UpdateCardsets();
           
           this.IsBusy = false;
           // This is true only when the card set sync returned true without throwing.
           IsSynced = synced;
       }
       #endregion

    }
}
