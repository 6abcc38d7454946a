/*
 * Shows the cardsets of the folder held in App.currentFolderID and App.currentFolderName on a
 * Xamarin.Forms page, with a Home > folder header, a list and a two-step rating prompt. The
 * constructor builds the layout and subscribes to the "editCardset" and "deleteCardset" messages.
 * OnAppearing reloads the list from the database only while App.cardsetListFlag is set, then
 * decides whether to show the prompt from the stored user info and App.GameCount. Tapping a
 * cardset first runs an upgrade check, then opens either the study page or the add-cards page. The
 * two prompt buttons share isFirstRound and isEnjoyed to decide what a click means.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Flashcard.Portable
{
	public class CardsetListPage : ContentPage
	{
		CardsetItemDatabase cardsetItemDatabase;
		CardItemDatabase cardItemDatabase;
		UserInfoItemDatabase userdatabase;
		ListView listView;
		/// <summary>
		/// Bound to listView as its ItemsSource; replaced wholesale on reload, while a delete
		/// message removes single items from it.
		/// </summary>
		ObservableCollection<infoFlashcard> listviewSource;
		bool isEnjoyed;
		/// <summary>
		/// Set true only in the constructor, so each page instance walks the prompt's two rounds
		/// once.
		/// </summary>
		bool isFirstRound;
		/// <summary>
		/// Copied from App once at construction, so a later change to App.currentFolderID does not
		/// affect this page.
		/// </summary>
		int folderID;
		String folderName;
		Label titleRate;
		Button accept;
		Button declined;
		StackLayout alert;
		StackLayout alertPadding;
		StackLayout buttonLayout;
		Label homeLbl;
		Label hierarchyLbl;
		Label FolderLbl;
		StackLayout layout;
		public CardsetListPage()
		{
			cardsetItemDatabase = new CardsetItemDatabase ();
			cardItemDatabase = new CardItemDatabase ();
			userdatabase = new UserInfoItemDatabase ();
			this.listView = new ListView ();
			this.listviewSource = new ObservableCollection<infoFlashcard> ();
			isFirstRound = true;
			folderID = App.currentFolderID;
			folderName = App.currentFolderName;

			titleRate = new Label {
				HorizontalOptions = LayoutOptions.Center,
				VerticalOptions = LayoutOptions.Center,
				TextColor = Color.White,
				FontSize = Device.GetNamedSize (NamedSize.Medium, typeof(Label)),
				XAlign = TextAlignment.Center,
				YAlign = TextAlignment.Center,
			};
			accept = new Button {
				BorderColor = Color.White,
				BorderWidth = 1,
				HorizontalOptions = LayoutOptions.EndAndExpand,
				VerticalOptions = LayoutOptions.Start,
				TextColor = Color.White,
				BackgroundColor = Color.FromHex ("#2ad2c9"),
				WidthRequest = Device.OnPlatform(App.ScreenWidth/2 - 40,150,200),
			};

			declined = new Button {
				BorderColor = Color.White,
				BorderWidth = 1,
				HorizontalOptions = LayoutOptions.Start,
				VerticalOptions = LayoutOptions.Center,
				TextColor = Color.White,
				BackgroundColor = Color.FromHex ("#2ad2c9"),
				WidthRequest = App.ScreenWidth/2 - 40,
			};

			// Hidden until OnAppearing shows it; after a second-round click removes it from
			// layout, setting IsVisible no longer brings it back.
			alert = new StackLayout{ 
				Orientation=StackOrientation.Vertical, 
				IsVisible = false,
				Padding = new Thickness(0, 10, 0, 0),
				BackgroundColor =  Color.FromHex ("#2ad2c9")
			};
			alertPadding = new StackLayout{ Orientation = StackOrientation.Vertical, BackgroundColor =  Color.FromHex ("#2ad2c9")};
			buttonLayout = new StackLayout{ 
				Orientation=StackOrientation.Horizontal,
				Padding = new Thickness(10, 10, 10, 10),
			};
			homeLbl = new Label{ 
				Text="Home",
				FontFamily = "HelveticaNeue-Medium",
				FontAttributes = FontAttributes.Bold,
				FontSize=Device.GetNamedSize(NamedSize.Medium,typeof(Label)),
				LineBreakMode = LineBreakMode.NoWrap,
			} ;
			hierarchyLbl = new Label{ 
				Text=">",
				FontFamily = "HelveticaNeue-Medium",
				FontAttributes = FontAttributes.Bold,
				FontSize=Device.GetNamedSize(NamedSize.Medium,typeof(Label)),
			};
			FolderLbl = new Label{
				FontFamily = "HelveticaNeue-Medium",
				FontAttributes = FontAttributes.Bold,
				FontSize=Device.GetNamedSize(NamedSize.Medium,typeof(Label)),

			};
			layout = new StackLayout {
				Padding = new Thickness (10, 10, 10, 0),
			};
			Title = "List Cardsets";
			if (Device.OS == TargetPlatform.Android) {
				BackgroundColor = Color.White;
			}
			buttonLayout.Children.Add (declined);
			buttonLayout.Children.Add (accept);

			alertPadding.Children.Add (titleRate);
			alertPadding.Children.Add (buttonLayout);
			alert.Children.Add (alertPadding);

			var listTemplate = new DataTemplate (typeof(ListCardsetCell));
			listView.ItemTemplate = listTemplate;
			listView.HasUnevenRows = true;

			var headerView = new Grid {
				RowDefinitions = { 
					new RowDefinition { Height = GridLength.Auto } },
				ColumnDefinitions = { new ColumnDefinition{ Width = GridLength.Auto },
					new ColumnDefinition{ Width = GridLength.Auto },
					new ColumnDefinition { Width = new GridLength (1, GridUnitType.Star) },
				}
			};
			headerView.Children.Add (homeLbl, 0, 0);
			headerView.Children.Add (hierarchyLbl, 1, 0);
			headerView.Children.Add (FolderLbl, 2, 0);
			listView.ItemTapped += listView_ItemTapped;
			FolderLbl.Text = folderName;

			layout.Children.Add (headerView);
			layout.Children.Add (listView);
			layout.Children.Add (alert);

			var homeTap = new TapGestureRecognizer ();

			homeTap.Tapped += homeTap_Tapped;
			homeLbl.GestureRecognizers.Add (homeTap);

			// Subscribe to editCardset event.
			MessagingCenter.Subscribe<infoFlashcard>(this, "editCardset", async (cardset) => {
				try {
					if (Device.OS == TargetPlatform.WinPhone) {
						var page = new CardsetNewPage(cardset.folder_id, cardset.cardset_id);
						Navigation.PushModalAsync (page);
					} else {
						var page = new CardsetNewPage (cardset.folder_id, cardset.cardset_id);
						await Task.Yield ();
						Navigation.PushAsync (page);
					}
				} catch(Exception e) {}
			});

			// Subscribe to deleteCardset event.
			MessagingCenter.Subscribe<infoFlashcard>(this, "deleteCardset", (cardset) => {
				try {
					cardsetItemDatabase.DeleteItem (cardset.cardset_id);

					foreach (var item in cardItemDatabase.GetCardByCardsetId(cardset.cardset_id)) {
						cardItemDatabase.DeleteItem (item.card_id);
					}
					this.listviewSource.Remove (cardset);
				} catch(Exception e) {}
			});

			accept.Clicked += accept_Clicked;
			declined.Clicked += declined_Clicked;

			Content = layout;
		}

		/// <summary>
		/// First round ("Not really") switches the prompt to a feedback question and stores "no".
		/// Second round resets cards_studied and stores "later" if the user had said they enjoyed
		/// the app (the button then reads "Later"), else "no", and hides the prompt. The user info
		/// is saved in both rounds.
		/// </summary>
		void declined_Clicked (object sender, EventArgs e)
		{
			var user = userdatabase.GetUserInfo ();
			if (isFirstRound == true) {
				titleRate.Text = "Would you mind giving us some feedback?";
				accept.Text = "Ok, Sure";
				declined.Text = "No, Thanks";
				isEnjoyed = false;
				isFirstRound = false;
				user.check_rate = "no";
			} else {
				user.cards_studied = 0;
				if (isEnjoyed == true) {
					user.check_rate = "later";
				} else {
					user.check_rate = "no";
				}
				layout.Children.Remove (alert);
			}
			userdatabase.SaveUserInfo (user);
		}

		/// <summary>
		/// First round ("Yes!") only changes the texts and records isEnjoyed; nothing is saved.
		/// Second round: an enjoying user goes to RatingPage, or to the store review page on iOS,
		/// and "yes" is stored; otherwise AboutPage opens for feedback and "no" is stored.
		/// </summary>
		void accept_Clicked (object sender, EventArgs e)
		{
			if (isFirstRound == true) {
				titleRate.Text = "How about a rating on the App Store, then?";
				accept.Text = "Ok, Sure";
				declined.Text = "Later";
				isEnjoyed = true;
				isFirstRound = false;
			} else {
				var user = userdatabase.GetUserInfo ();
				user.cards_studied = 0;
				if (isEnjoyed == true) {
					if (Device.OS != TargetPlatform.iOS) {
						Navigation.PushModalAsync (new RatingPage ());
					} else {
						Device.OpenUri (new Uri ("http://itunes.apple.com/WebObjects/MZStore.woa/wa/viewContentsUserReviews?id=" + Contants.iOSAppId + "&pageNumber=0& sortOrdering=1&type=Purple+Software&mt=8"));
					}
					user.check_rate = "yes";
				} else {
					Navigation.PushAsync (new AboutPage ());
					user.check_rate = "no";
				}
				userdatabase.SaveUserInfo (user);
				layout.Children.Remove (alert);
			}
		}

		/// <summary>
		/// The upgrade check runs only when ads are not removed and GameCount exceeds AdsLimit.
		/// Below NoMore the prompt is optional and "Later" goes on to open the cardset; from NoMore
		/// up the cardset never opens. For example, with AdsLimit 5 and NoMore 10, a GameCount of 7
		/// asks, and 12 forces the subscription page.
		/// </summary>
		async void listView_ItemTapped (object sender, ItemTappedEventArgs e)
		{
			if (App.IsAdsRemoval == false && App.GameCount > App.AdsLimit) {
				if (App.GameCount < App.NoMore) {
					var allLimited = await DisplayAlert ("Upgrade", "Upgrade now for unlimited flashcards and no ads", "Yes", "Later");
					if (allLimited) {
						await App.Navigation.PushModalAsync (new SubscribedPage ());
						return;
					}
				} else {
					await DisplayAlert ("Upgrade", "To continue study flashcards, please Upgrade for unlimited flashcards and no ads", "OK");
					await App.Navigation.PushModalAsync (new SubscribedPage ());
					return;
				}
			}

			try {
				if (e.Item != null) {
					((ListView)sender).SelectedItem = null;
					var currentCardset = e.Item as infoFlashcard;
					// Set before either page is pushed, so it holds the tapped cardset whichever
					// branch follows.
					App.currentCardsetID = currentCardset.cardset_id;
					App.currentCardsetName = currentCardset.cardset_name;

					// A cardset with zero cards gets a warning, then AddNewCardsPage for that
					// cardset instead of the study page.
					if (cardItemDatabase.GetCardByCardsetId (currentCardset.cardset_id).Count () > 0) {
						CardsetPage pageCard = new Portable.CardsetPage (false);
						if (Device.OS == TargetPlatform.WinPhone) {
							await Navigation.PushAsync (pageCard);
						} else {
							await Navigation.PushAsync (pageCard);
						}
						pageCard = null;
					} else {
						await DisplayAlert ("Warning", "Cardset " + currentCardset.cardset_name + " have no card. Please add more card", "OK");
						await Navigation.PushAsync (new AddNewCardsPage (currentCardset.cardset_id));
					}
					currentCardset = null;
				}
			} catch(Exception ex) {
			}
		}

		protected override void OnDisappearing ()
		{
			base.OnDisappearing ();
		}

		/// <summary>
		/// Maps each cardset of folderID to a list item. The state text is "Never studies" when
		/// last_review is null or empty, else the forgotten count, e.g. 3 gives "3 Forgot Cards".
		/// There is no await inside, so the work runs synchronously.
		/// </summary>
		async Task<ObservableCollection<infoFlashcard>> GetListSource()
		{
			var collectionSource = new ObservableCollection<infoFlashcard> ();
			foreach (var item in cardsetItemDatabase.GetCardsetByFolderId(folderID)) {
				var innerItemSorce = new infoFlashcard () {
					cardset_name = item.cardset_name,
					countCard = item.total_cards,
					folder_id = item.folder_id,
					cardset_id = item.cardset_id
				};
				if (String.IsNullOrEmpty (item.last_review)) {
					innerItemSorce.cardset_state = "Never studies";
				} else {
					innerItemSorce.cardset_state = item.total_forgot_cards + " Forgot Cards";
				}
				collectionSource.Add (innerItemSorce);
			}

			return collectionSource;
		}

		/// <summary>
		/// Task.Yield lets the page finish appearing before the database load. The flag is cleared
		/// after reloading, so later appearances keep the current list until something sets
		/// App.cardsetListFlag again.
		/// </summary>
		protected async override void OnAppearing ()
		{
			base.OnAppearing ();
			App.cardsetFlag = true;
			await Task.Yield ();
			if (App.cardsetListFlag) {
				this.listviewSource = await GetListSource();
				this.listView.ItemsSource = this.listviewSource;
				App.cardsetListFlag = false;
			}

			var user = userdatabase.GetUserInfo ();
			// The prompt shows for "later" or "never" once GameCount exceeds 2, so a user who
			// stored "later" is asked again on a later page instance.
			if ((user.check_rate == "later" || user.check_rate == "never") && App.GameCount > 2) {
				alert.IsVisible = true;
				titleRate.Text = "Enjoying superflashcard?";
				accept.Text = "Yes!";
				declined.Text = "Not really";
			}
		}

		protected override bool OnBackButtonPressed ()
		{
			return base.OnBackButtonPressed ();
		}

		/// <summary>
		/// Builds the same items as GetListSource and binds them at once, but leaves
		/// App.cardsetListFlag unchanged.
		/// </summary>
		public void LoadDatabase()
		{
			var collectionSource = new ObservableCollection<infoFlashcard> ();
			foreach (var item in new ObservableCollection<sf_cardset>(cardsetItemDatabase.GetCardsetByFolderId(folderID))) {
				var innerItemSorce = new infoFlashcard () {
					cardset_name = item.cardset_name,
					countCard = item.total_cards,
					folder_id = item.folder_id,
					cardset_id = item.cardset_id
				};
				if (String.IsNullOrEmpty (item.last_review)) {
					innerItemSorce.cardset_state = "Never studies";
				} else {
					innerItemSorce.cardset_state = item.total_forgot_cards + " Forgot Cards";
				}
				collectionSource.Add (innerItemSorce);
			}
			listviewSource = collectionSource;
			this.listView.ItemsSource = this.listviewSource;
		}

		/// <summary>
		/// On WinPhone it pushes App.Root, falling back to a new HomeMasterPage if the push throws
		/// straight away. Elsewhere it pops back, falling back to pushing a new RootPage without
		/// animation.
		/// </summary>
		private void homeTap_Tapped(object sender, EventArgs e) {
			if (Device.OS == TargetPlatform.WinPhone) {
				try {
					Navigation.PushAsync (App.Root);
				} catch(Exception ex) {
					Navigation.PushAsync (new HomeMasterPage ());
				}
			} else {
				try {
					Navigation.PopAsync ();
				} catch(Exception ex) {
					Navigation.PushAsync (new RootPage (false), false);
				}
			}
		}
	}
}
