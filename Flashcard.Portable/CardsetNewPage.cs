/*
 * A page for creating or editing a cardset, with name and description entries, a button that opens
 * the card-adding page, and a list of the set's cards. A cardset id of 0 means a new set, and a
 * nonzero id loads the stored set into the entries. The toolbar button inserts or updates the set
 * through the cardset database, and the page is popped only when a nonzero id comes back. Each
 * time the page appears it reloads the cards for the current id and subscribes to messages that
 * open a hint page or delete a card, and it removes those subscriptions when it disappears.
 */
using System;
using Xamarin.Forms;
using System.Collections.ObjectModel;
using Plugin.Media;

namespace Flashcard.Portable
{
	public class CardsetNewPage : ContentPage
	{
		private Entry nameEtr;
		private Entry descriptionEtr;
		private Button addNewCard;
		private ListView cardListView = new ListView();
		public ObservableCollection<sf_card> cards { get; set; }

		CardsetItemDatabase cardsetDatabase = new CardsetItemDatabase ();
		CardItemDatabase cardItemDatabase = new CardItemDatabase ();

		sf_cardset currentCardset = new sf_cardset();
		/// <summary>
		/// Id of the cardset being edited. It stays 0 until the constructor loads a set or the
		/// add-card button inserts one, and both the card list and the add-card page key on it.
		/// </summary>
		private int currentCardsetId;

		/// <summary>
		/// Takes the folder from App.currentFolderID and uses id 0, so the page starts as a new
		/// cardset.
		/// </summary>
		public CardsetNewPage () : this (App.currentFolderID, 0)
		{
		}

		public CardsetNewPage (int folderId) : this (folderId, 0)
		{
		}

		/// <summary>
		/// With a nonzero cardsetId, the stored set is read here and its name and description fill
		/// the entries. With 0, nothing is read and the entries stay empty.
		/// </summary>
		public CardsetNewPage (int folderId, int cardsetId)
		{
			Title = "Edit cardset";
			NavigationPage.SetHasNavigationBar (this, true);

			nameEtr = new Entry ();
			nameEtr.Focus ();
			this.descriptionEtr = new Entry ();
			if (cardsetId != 0) {
				this.currentCardsetId = cardsetId;
				currentCardset = cardsetDatabase.GetItemById (cardsetId);
				nameEtr.Text = currentCardset.cardset_name;
				descriptionEtr.Text = currentCardset.cardset_description;
			}

			this.addNewCard = new Button { 
				Text = "Add new card",
				BorderWidth = 0.5,
			};

			addNewCard.HeightRequest = descriptionEtr.Height;
			addNewCard.Clicked += (object sender, EventArgs e) => {
				// A name of only spaces passes this test. For a new set, InsertCardset then
				// refuses it; for an existing set, the cards page opens.
				if (!string.IsNullOrEmpty (nameEtr.Text)) {
					if (currentCardsetId == 0) {
						// Cards need a stored cardset id, so a new set is inserted before its
						// cards page opens. If the insert is refused (blank or duplicate name) the
						// id stays 0 and the cards page does not open.
						currentCardsetId = InsertCardset (folderId);
						if (currentCardsetId == 0) {
							return;
						}
					}
					AddNewCardsPage addNewCardsPage = new AddNewCardsPage (currentCardsetId);
					Navigation.PushAsync(addNewCardsPage); 
				}
				else {
					this.DisplayAlert("Name field can not be null", "Please input cardset's name", "OK");
					nameEtr.Focus();
				}
			};

			cards = new ObservableCollection<sf_card>();
			DataTemplate cellTemplate = new DataTemplate (typeof(CardItemCell));

			cardListView.ItemTemplate = cellTemplate;
			cardListView.HasUnevenRows = true;
			cardListView.SeparatorColor = Color.FromHex ("#ddd");
			cardListView.ItemTapped += listView_ItemTapped;

			ToolbarItem addBtn = null;

			// The two branches differ only in the toolbar label and icon. Both handlers set the
			// same App flags and save in the same way.
			if (Device.OS != TargetPlatform.WinPhone) 
			{
				addBtn = new ToolbarItem ("Save", String.Empty, async () => {
					App.homepageFlag = true;
					App.cardsetListFlag = true;
					int savedId;
					if (currentCardsetId == 0) {
						// The returned id is not kept, so the save path never changes
						// currentCardsetId; the page is popped right after a save.
						savedId = InsertCardset(folderId);
					}
					else {
						savedId = UpdateCardset(folderId);
					}
					// A refused insert or update returns 0; the page then stays open with the
					// user's input beside the alert.
					if (savedId != 0) {
						await Navigation.PopAsync();
					}
				}, ToolbarItemOrder.Default, 0);

			}
			else {
				addBtn = new ToolbarItem ("Create", "Assets\\create.png", async () => {
					App.homepageFlag = true;
					App.cardsetListFlag = true;
					int savedId;
					if (currentCardsetId == 0) {
						savedId = InsertCardset(folderId);
					}
					else {
						savedId = UpdateCardset(folderId);
					}
					if (savedId != 0) {
						await Navigation.PopAsync();
					}
				}, ToolbarItemOrder.Default, 0);
			}
			ToolbarItems.Add (addBtn);
			var content = new StackLayout ();
			if (Device.OS == TargetPlatform.WinPhone) {
				content.Children.Add (new Label {
					Text = "New cardset",
					FontAttributes = FontAttributes.Bold,
					FontSize = Device.GetNamedSize (NamedSize.Large, typeof(Label))
				});
			}
			content.Orientation = StackOrientation.Vertical;
			content.Padding = new Thickness (20, 20, 20, 20);
			content.Spacing = 10;
			content.Children.Add (new Label { 
				Text = "name", 
				FontSize = Device.GetNamedSize (NamedSize.Small, typeof(Label))
			});
			content.Children.Add (nameEtr);
			content.Children.Add (new Label { 
				Text = "description", 
				FontSize = Device.GetNamedSize (NamedSize.Small, typeof(Label))
			});
			content.Children.Add (descriptionEtr);
			content.Children.Add (addNewCard);
			content.Children.Add (cardListView);
			Content = content;
		}

		/// <summary>
		/// Returns the new cardset's id, or returns 0 after an alert when the name is blank or
		/// already used. The local object shadows the field, so the field keeps its earlier value.
		/// The id is read from that object after InsertItem, so the result depends on the insert
		/// filling in cardset_id.
		/// </summary>
		protected int InsertCardset(int folderId) {
			if (string.IsNullOrWhiteSpace (nameEtr.Text)) {
				this.DisplayAlert("Name field can not be null", "Please input cardset's name", "OK");
				nameEtr.Focus();
				return 0;
			}

			// Trailing spaces are trimmed for the lookup and for the stored name, so "Spanish " is
			// refused if "Spanish" exists, and is otherwise saved as "Spanish".
			if (cardsetDatabase.CheckCardsetNameExist (nameEtr.Text.TrimEnd())) {
				this.DisplayAlert("This cardset name is already exists", "Please input another name", "OK");
				nameEtr.Focus();
				return 0;
			}

			sf_cardset currentCardset = new sf_cardset ();
			currentCardset.folder_id = folderId;
			currentCardset.cardset_name = nameEtr.Text.TrimEnd();
			currentCardset.cardset_description = descriptionEtr.Text;
			// The current local time is stored as text in a sortable, 24-hour form.
			currentCardset.last_review = DateTime.Now.ToString ("yyyy-MM-dd HH:mm:ss");
			cardsetDatabase.InsertItem (currentCardset);

			if (nameEtr.IsFocused) {
				nameEtr.Unfocus ();
			}

			if (descriptionEtr.IsFocused) {
				descriptionEtr.Unfocus ();
			}
			
			return currentCardset.cardset_id;
		}

		/// <summary>
		/// Writes the entries over the stored set whose id is currentCardsetId and returns that id.
		/// It returns 0 with an alert when the name is blank or already taken by another set.
		/// </summary>
		protected int UpdateCardset(int folderId) {
			if (string.IsNullOrWhiteSpace (nameEtr.Text)) {
				this.DisplayAlert("Name field can not be null", "Please input cardset's name", "OK");
				nameEtr.Focus();
				return 0;
			}

			// The set is read again from the database, so the comparison uses the stored name and
			// the update writes the stored row. Both names are trimmed before comparing, so
			// keeping the same name with other trailing spaces skips the lookup.
			var currentCardset = cardsetDatabase.GetItemById (currentCardsetId);
			// A new name is refused when another cardset has it, as on insert.
			if (nameEtr.Text.TrimEnd() != currentCardset.cardset_name?.TrimEnd() && cardsetDatabase.CheckCardsetNameExist (nameEtr.Text.TrimEnd())) {
				this.DisplayAlert("This cardset name is already exists", "Please input another name", "OK");
				nameEtr.Focus();
				return 0;
			}
			currentCardset.cardset_name = nameEtr.Text.TrimEnd();
			currentCardset.cardset_description = descriptionEtr.Text;
			currentCardset.last_review = DateTime.Now.ToString ("yyyy-MM-dd HH:mm:ss");
			cardsetDatabase.UpdateItem (currentCardset);

			if (nameEtr.IsFocused) {
				nameEtr.Unfocus ();
			}

			if (descriptionEtr.IsFocused) {
				descriptionEtr.Unfocus ();
			}

			return currentCardset.cardset_id;
		}

		protected override void OnAppearing ()
		{
			base.OnAppearing ();
			// Read again on each appearance, so cards added on the cards page are listed on return.
			cards = new ObservableCollection<sf_card> (cardItemDatabase.GetCardByCardsetId (currentCardsetId));
			cardListView.ItemsSource = cards;

			// The subscriptions are keyed to this page instance and last while it is shown;
			// OnDisappearing removes them.
			MessagingCenter.Subscribe<sf_card> (this, "AddHint", card => {
				try{
					// The card comes in as the message sender. It becomes the hint page's binding
					// context, and its id is passed as well.
					var hintPage = new HintNewPage(card.card_id);
					hintPage.BindingContext = card;
					if (Device.OS == TargetPlatform.WinPhone) {
						// Windows Phone opens the page modally, and other platforms push it onto
						// the navigation stack.
						Navigation.PushModalAsync (hintPage);
					} else {
						Navigation.PushAsync (hintPage);
					}
				}catch(Exception ex){
				}
			},null);

			MessagingCenter.Subscribe<sf_card> (this, "delete", card => {
				// Removing the card from the bound collection updates the list at once, and the
				// database row is then deleted by card_id.
				cards.Remove (card);
				cardItemDatabase.DeleteItem(card.card_id);
			},null);
		}

		protected override void OnDisappearing ()
		{
			// These calls pair with the subscriptions made in OnAppearing, so the messages reach
			// this page only while it is shown.
			MessagingCenter.Unsubscribe<sf_card> (this, "AddHint");
			MessagingCenter.Unsubscribe<sf_card> (this, "delete");
			base.OnDisappearing ();
		}

		/// <summary>
		/// Opens the tapped card in a CardPage built from its front, back and id, using the same
		/// modal-or-push split as the hint page. SelectedItem is set to null first, which clears
		/// the row's selection.
		/// </summary>
		public async void listView_ItemTapped(object sender, ItemTappedEventArgs e) {
			try{
				if (e.Item != null) {
					((ListView)sender).SelectedItem = null;
					var singleCardPage = new CardPage (((sf_card)e.Item).front, ((sf_card)e.Item).back, ((sf_card)e.Item).card_id);

					if (Device.OS == TargetPlatform.WinPhone) {
						await Navigation.PushModalAsync (singleCardPage);
					} else {
						await Navigation.PushAsync (singleCardPage, true);
					}

					singleCardPage = null;
				}
			}catch(Exception ex){
			}
		}
	}
}
