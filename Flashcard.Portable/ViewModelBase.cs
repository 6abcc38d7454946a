using System.ComponentModel;

namespace Flashcard.Portable
{
	/// <summary>
	/// Base of the view models: change notification and a busy flag.
	/// </summary>
	public class ViewModelBase : INotifyPropertyChanged
	{
		bool isBusy;

		public event PropertyChangedEventHandler PropertyChanged;

		public bool IsBusy
		{
			get { return isBusy; }
			set
			{
				isBusy = value;
				OnPropertyChanged("IsBusy");
			}
		}

		protected void OnPropertyChanged(string propertyName)
		{
			PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
		}
	}
}
