/*
 * Provides a save command for cards on a view model that gets its card service from the service
 * container when it is constructed. The command is built on first read and runs the save method
 * asynchronously.
 */
using GalaSoft.MvvmLight.Command;
using System;
using System.Threading.Tasks;
using System.Windows.Input;

namespace Flashcard.Portable
{
   public class CardViewModel : ViewModelBase
    {
       ICardService cardService;
               
       public CardViewModel()
       {
           this.cardService = ServiceContainer.Resolve<ICardService>();
           this.NeedsUpdate = true;
       }

       public bool NeedsUpdate { get; set; }

       #region Save card

       RelayCommand saveCardCommand;
       public ICommand SaveCardCommand
       {
           // The command is created on first access and cached, so every later read returns the
           // same instance.
           get { return saveCardCommand ?? (saveCardCommand = new RelayCommand(async () => await this.ExecuteSaveCardCommand())); }
       }

       public async Task ExecuteSaveCardCommand()
       {

           try
           {
              
           }
           catch (Exception ex)
           {
               var s = ex.Message + ex.StackTrace;
           }

       }
       #endregion
    }
}
