/*
 * A view model exposing all folders from the local folder database as a bindable collection,
 * loaded once at construction.
 */
using System.Collections.ObjectModel;

namespace Flashcard.Portable
{
    public class FolderViewModel : ViewModelBase {
        ObservableCollection<folder> folders;
		FolderItemDatabase folderDatabase = new FolderItemDatabase();

		public FolderViewModel ()
        {
			Folders = new ObservableCollection<folder>(folderDatabase.GetFolders());
        }

        public ObservableCollection<folder> Folders
        {
            get { return folders; }
            set 
			{ 
                // Equals here compares references, so only a different collection instance raises
                // the change, and a null value throws.
                if( value.Equals(folders))
                {
                    return;
                }

                folders = value;
                OnPropertyChanged( "Folders" );
            }
        }
    }
}
