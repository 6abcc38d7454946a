/*
 * Holds two bindable cardset lists read from the local database: those with folder id 1 and the
 * recent ones. Both load in the constructor and are rebuilt after each delete, with IsBusy
 * guarding the delete.
 */
using System;
using System.Threading.Tasks;
using System.Collections.ObjectModel;
using Newtonsoft.Json;
using Xamarin.Forms;

namespace Flashcard.Portable
{
	public class FoldersViewModel: ViewModelBase
	{
		CardsetItemDatabase cardsetItemDatabase;
		sf_cardset currentCardset;
        private ObservableCollection<sf_cardset> cardsets;
		private ObservableCollection<sf_cardset> recentCardsets;

        public FoldersViewModel()
        {
            IsBusy = true;

			cardsetItemDatabase = new CardsetItemDatabase();
			Cardsets = new ObservableCollection<sf_cardset>(cardsetItemDatabase.GetCardsetByFolderId(1));
            RecentCardsets = new ObservableCollection<sf_cardset>(cardsetItemDatabase.GetRecentCardsets());

            IsBusy = false;
        }
			
		public ObservableCollection<sf_cardset> Cardsets
        {
            get { return cardsets; }
            set 
			{ 
                // Reassigning the same collection instance raises no notification, and a null
                // value throws here.
                if( value.Equals(cardsets))
                {
                    return;
                }

                cardsets = value;
                OnPropertyChanged( "Cardsets" );
            }
        }

		public ObservableCollection<sf_cardset> RecentCardsets
		{
			get { return recentCardsets; }
			set 
			{ 
				if (value.Equals(recentCardsets))
				{
					return;
				}

				recentCardsets = value;
				OnPropertyChanged("RecentCardsets");
			}
		}


		public async Task ExecuteDeleteCardsetCommand(int cardsetId)
		{
            // A call that arrives while another delete is running is dropped silently, not queued.
            if (IsBusy) return;
            if (currentCardset == null)
                currentCardset = new sf_cardset();

            try
            {
                IsBusy = true;

                cardsetItemDatabase.DeleteItem(cardsetId);

                // New collections are built rather than edited in place, so the setters fire
                // change notifications and bound views reload both lists.
                Cardsets = new ObservableCollection<sf_cardset>(cardsetItemDatabase.GetCardsetByFolderId(1));
                RecentCardsets = new ObservableCollection<sf_cardset>(cardsetItemDatabase.GetRecentCardsets());

            }
            catch (Exception)
            {
                // The failure goes on to the caller.
                throw;
            }
            finally
            {
                // This is cleared in finally so a failed delete does not leave the model stuck
                // busy and refusing later calls.
                IsBusy = false;
            }
		}
	}
}
