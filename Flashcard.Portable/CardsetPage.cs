/*
 * Shows one cardset's details and is the launch point for its study modes. The constructor builds
 * the breadcrumb, the name, a status banner, four mode buttons and six box rows, and the box
 * labels read "Loading..." until the first refresh. OnAppearing refreshes only while
 * App.cardsetFlag is set. CountBoxNumber loads the cards once, fills the counts and the shared
 * ListCards, and returns the expired count. The refresh then sets the banner text, rebinds the tap
 * handlers, writes the forgot count and review time back to the cardset record, and clears the
 * flag. The button and row handlers pass ListCards, or a fresh database query, to the next page.
 */
using System.Threading.Tasks;
using Xamarin.Forms.Xaml;
using System;
using Plugin.Media;
using System.IO;
using System.Linq;
using FFImageLoading.Forms;
using Xamarin.Forms;
using SQLite;
using System.Collections.Generic;

namespace Flashcard.Portable
{
	/// <summary>
	/// A page for one cardset whose fields hold the loaded counts and the cards that every handler
	/// shares.
	/// </summary>
	public class CardsetPage : ContentPage
	{
		/// <summary>
		/// Each page creates its own database helpers; queries run on the UI thread.
		/// </summary>
		FolderItemDatabase folderItemDatabase;
		CardItemDatabase cardItemDatabase;
		CardsetItemDatabase cardsetItemDatabase;


		/// <summary>
		/// Only OnHome reads this, on platforms other than iOS and WinPhone: true pops one page,
		/// false pops to the root.
		/// </summary>
		bool fromHome;
		/// <summary>
		/// Used for card queries and the edit page; starts as App.currentCardsetID unless the
		/// two-argument constructor overrides it.
		/// </summary>
		int currentCardsetID;
		string currentCardsetName;
		string currentFolderName;

		CachedImage warning;
		Label homeLbl, hierarchyLbl, folderNameLbl;
		Label cardsetName;
		Label cardsetDescriptionLbl, infoCardset;

		Label neverStudiedlbl, box0lbl, box1lbl, box2lbl, box3lbl, box4lbl;
		Button studyBtn, slideshowBtn, quizBtn, matchingBtn;

		/// <summary>
		/// neverStudy and box0Count both count cards with box_number 0; they are split by whether
		/// last_review is null.
		/// </summary>
		int neverStudy, box0Count, box1Count, box2Count, box3Count, box4Count;
	
		StackLayout warningLayout, warningLayoutPad;

		UserInfoItemDatabase userInfoItemDatabase;

		/// <summary>
		/// Empty until CountBoxNumber replaces it, so a handler that runs before the first refresh
		/// passes an empty sequence.
		/// </summary>
		IEnumerable<sf_card> ListCards = new List<sf_card>();

		ScrollView sv;
		StackLayout layout;

		/// <summary>
		/// The chained constructor runs first and reads App.currentCardsetID; this body then
		/// overwrites the id, while the name and folder still come from App.
		/// </summary>
		public CardsetPage(int cardsetId, bool isFromHome) : this(isFromHome)
		{
			currentCardsetID = cardsetId;
		}

		public CardsetPage(bool isFromHome)
		{
			folderItemDatabase = new FolderItemDatabase();
			cardItemDatabase = new CardItemDatabase();
			cardsetItemDatabase = new CardsetItemDatabase();

			// Read once at construction, so later changes to these App values do not reach this
			// page.
			currentCardsetID = App.currentCardsetID;
			currentCardsetName = App.currentCardsetName;
			currentFolderName = App.currentFolderName;

			// Stays hidden until OnAppearing finds expired cards; Device.OnPlatform takes the iOS,
			// Android and WinPhone values in that order.
			warning = new CachedImage
			{
				WidthRequest = Device.OnPlatform(30, 30, 50),
				HeightRequest = Device.OnPlatform(30, 30, 50),
				VerticalOptions = LayoutOptions.Center,
				HorizontalOptions = LayoutOptions.Center,
				BackgroundColor = Color.FromHex("#a5acaf"),
				Source = Device.OnPlatform("warning.png", "warning.png", "Assets\\warning.png"),
				IsVisible = false
			};
				
				
			homeLbl = new Label
			{
				Text = "Home",
				FontFamily = "HelveticaNeue-Medium",
				FontAttributes = FontAttributes.Bold,
				FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
				LineBreakMode = LineBreakMode.NoWrap,
			};

			hierarchyLbl = new Label
			{
				Text = ">",
				FontFamily = "HelveticaNeue-Medium",
				FontAttributes = FontAttributes.Bold,
				FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
			};
			folderNameLbl = new Label
			{
				FontFamily = "HelveticaNeue-Medium",
				FontAttributes = FontAttributes.Bold,
				FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
			};
			cardsetName = new Label
			{
				FontFamily = "HelveticaNeue-Medium",
				FontAttributes = FontAttributes.Bold,
				FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
				LineBreakMode = LineBreakMode.WordWrap
			};

			cardsetDescriptionLbl = new Label
			{
				FontFamily = "HelveticaNeue-Medium",
				FontAttributes = FontAttributes.Bold,
				FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
				LineBreakMode = LineBreakMode.TailTruncation,
				WidthRequest = App.ScreenWidth - 10,
			};

			// Matches the never-studied message OnAppearing sets, so the banner reads correctly
			// before the first refresh.
			infoCardset = new Label
			{
				Text = "You have never studied any cards in this cardset. Study them to move them to different boxes.",
				FontAttributes = FontAttributes.Bold,
				FontSize = Device.GetNamedSize(Device.OnPlatform(NamedSize.Micro, NamedSize.Small, NamedSize.Small), typeof(Label)),
			};


			//Initialize Label
			neverStudiedlbl = CreateLabelBox();
			// All six count labels show "Loading..." until CountBoxNumber writes their counts.
			box0lbl = CreateLabelBox();
			box1lbl = CreateLabelBox();
			box2lbl = CreateLabelBox();
			box3lbl = CreateLabelBox();
			box4lbl = CreateLabelBox();

			userInfoItemDatabase = new UserInfoItemDatabase();

			Title = "Cardset Details";
			fromHome = isFromHome;

			if(Device.OS == TargetPlatform.Android)
			{
				
				BackgroundColor = Color.White;
			}


			studyBtn = CreateButtonGames("Study");
			slideshowBtn = CreateButtonGames("Listening");
			quizBtn = CreateButtonGames("Quiz");
			matchingBtn = CreateButtonGames("Matching");

			studyBtn.Image = new FileImageSource { File = Device.OnPlatform("study.png", "studybtn.png", "Assets\\studybtn.png") };
			slideshowBtn.Image = new FileImageSource { File = Device.OnPlatform("slideshow.png", "slideshowbtn.png", "Assets\\slideshowbtn.png") };
			quizBtn.Image = new FileImageSource { File = Device.OnPlatform("quiz.png", "quizbtn.png", "Assets\\quizbtn.png") };
			matchingBtn.Image = new FileImageSource { File = Device.OnPlatform("matching.png", "matchingbtn.png", "Assets\\matchingbtn.png") };










			studyBtn.Clicked += studyBtn_Clicked;
			slideshowBtn.Clicked += slideshowBtn_Clicked;
			quizBtn.Clicked += quizBtn_Clicked;
			matchingBtn.Clicked += matchingBtn_Clicked;

			folderNameLbl.Text = currentFolderName;
			cardsetName.Text = currentCardsetName;
			cardsetDescriptionLbl.Text = "";

		

			// A single-row breadcrumb, Home > folder, where the star column gives the folder name
			// the width that remains.
			var grid = new Grid
			{
				RowDefinitions =
				{
					new RowDefinition { Height = GridLength.Auto },
				},
				ColumnDefinitions = 
				{
					new ColumnDefinition { Width = GridLength.Auto },
					new ColumnDefinition { Width = GridLength.Auto },
					new ColumnDefinition { Width = new GridLength (1, GridUnitType.Star) },
					new ColumnDefinition { Width = GridLength.Auto },
					new ColumnDefinition { Width = GridLength.Auto },
				}
			};



			grid.Children.Add(homeLbl, 0, 0);
			grid.Children.Add(hierarchyLbl, 1, 0);
			grid.Children.Add(folderNameLbl, 2, 0);

			//STACK CONTAINER

			layout = new StackLayout
			{
				Orientation = StackOrientation.Vertical,
				Padding = new Thickness(10, 10, 10, 10),
				Spacing = 10

			};







			layout.Children.Add(grid);
			layout.Children.Add(cardsetName);

			if (!string.IsNullOrEmpty(cardsetDescriptionLbl.Text))
				layout.Children.Add(cardsetDescriptionLbl);

			warningLayout = new StackLayout
			{
				Orientation = StackOrientation.Horizontal,
				Children = {
					warning, 
					infoCardset
				}
			};

			// A padded wrapper whose background OnAppearing turns silver while cards are expired
			// and resets otherwise.
			warningLayoutPad = new StackLayout
			{
				Padding = new Thickness(5, 5, 5, 5),
				Children  = {
					warningLayout
				}
			};

			layout.Children.Add(warningLayoutPad);

			layout.Children.Add(new StackLayout
				{
					Orientation = StackOrientation.Horizontal,
					HorizontalOptions = LayoutOptions.CenterAndExpand,
					Children = {
						studyBtn,
						slideshowBtn,
					}
				});

			layout.Children.Add(new StackLayout
				{
					Orientation = StackOrientation.Horizontal,
					HorizontalOptions = LayoutOptions.FillAndExpand,
					Children = {
						quizBtn,
						matchingBtn,
					}
				});

		

			// A boxNumber of -1 marks the never-studied row; the tap handler turns it into a
			// filter on box_number 0.
			var neverStudiedTap = CreateBannerAndGestureRecognizers("neverStudied", "Never Studied", -1, neverStudiedlbl);
			var box0Tap = CreateBannerAndGestureRecognizers("box0", "Box 0(Forgot)", 0, box0lbl);
			var box1Tap = CreateBannerAndGestureRecognizers("box1", "Box 1(1 Got it)", 1, box1lbl);
			var box2Tap = CreateBannerAndGestureRecognizers("box2", "Box 2(2 Got it)", 2, box2lbl);
			var box3Tap = CreateBannerAndGestureRecognizers("box3", "Box 3(3 Got it)", 3, box3lbl);
			var box4Tap = CreateBannerAndGestureRecognizers("box4", "Box 4(4 Got it)", 4, box4lbl);

			layout.Children.Add(neverStudiedTap);
			layout.Children.Add(box0Tap);
			layout.Children.Add(box1Tap);
			layout.Children.Add(box2Tap);
			layout.Children.Add(box3Tap);
			layout.Children.Add(box4Tap);



			sv = new ScrollView
			{
				Content = layout
			};

			Content = sv;




			var home_tap = new TapGestureRecognizer();
			home_tap.Tapped += (s, e) =>
			{
				OnHome(s, e);
			};
			homeLbl.GestureRecognizers.Add(home_tap);

			var cardsetName_tap = new TapGestureRecognizer();
			cardsetName_tap.Tapped += editCardset_Tapped;
			cardsetName.GestureRecognizers.Add(cardsetName_tap);

			folderNameLbl.WidthRequest = App.ScreenWidth - homeLbl.Width - hierarchyLbl.Width - 25;
		}

		/// <summary>
		/// Opens the edit page with the folder id from App and this page's cardset id.
		/// </summary>
		void editCardset_Tapped(object sender, EventArgs e)
		{

			Navigation.PushAsync(new CardsetNewPage(App.currentFolderID, currentCardsetID));
		}

		/// <summary>
		/// Builds one tappable row: an icon named after nameImage, the title over the count label,
		/// and a tap hint. Tapping it filters ListCards to the row's box.
		/// </summary>
		public StackLayout CreateBannerAndGestureRecognizers(string nameImage, string text, int boxNumber, Label boxArealbl)
		{

			var layout = new StackLayout
			{
				Orientation = StackOrientation.Horizontal,
				HorizontalOptions = LayoutOptions.FillAndExpand,
				Children = {
					new CachedImage{ 
								// For example, "box2" gives "box2.png" on iOS and Android and
								// "Assets\\box2.png" on WinPhone.
								Source = Device.OnPlatform(nameImage +".png", nameImage +".png", "Assets\\"+ nameImage +".png"),
								HeightRequest = 40,
								WidthRequest = 40
					},
					new StackLayout
					{
						Orientation = StackOrientation.Vertical,
						HorizontalOptions = LayoutOptions.FillAndExpand,
						Children = {
							new Label 
							{ 
								Text = text,
								FontAttributes = FontAttributes.Bold,
								FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label))
							},
							new StackLayout
							{
								Orientation = StackOrientation.Horizontal,
								HorizontalOptions = LayoutOptions.FillAndExpand,
								Children = {
									boxArealbl
								}
							}
						}
					},
					new CachedImage {
						Source = Device.OnPlatform("tap.png", "tap.png", "Assets\\tap.png"),
						HeightRequest = Device.OnPlatform(30, 30, 40),
						WidthRequest = Device.OnPlatform(30, 30, 40),
						HorizontalOptions = LayoutOptions.End
					}
				}
			};

			// The filter reads ListCards when the row is tapped, not when it is built, so it uses
			// the latest refresh. Where is lazy, so ListCardBox receives a query that has not run
			// yet.
			var click_tap = new TapGestureRecognizer();
			click_tap.Tapped += (s, e) =>
			{
				IEnumerable<sf_card> tempCards = new List<sf_card>();


				// -1 and 0 both select box_number 0 and differ on last_review, as CountBoxNumber
				// does; any other number matches box_number exactly.
				if (boxNumber == -1)
				{
					tempCards = ListCards.Where(x => x.box_number == 0 && x.last_review == null);
				}
				else if (boxNumber == 0)
				{
					
					tempCards = ListCards.Where(x => x.box_number == 0 && x.last_review != null);
				}
				else
				{
					tempCards = ListCards.Where(x => x.box_number == boxNumber);
				}

				ListCardBox cardPage = new ListCardBox(tempCards);
				Navigation.PushAsync(cardPage);
			};
			layout.GestureRecognizers.Add(click_tap);

			return layout;
		}

		/// <summary>
		/// Half the screen minus 15 lets two buttons share a row within the page padding; a
		/// 360-wide screen gives 165 each.
		/// </summary>
		public Button CreateButtonGames(string text)
		{
			return new Button
			{
				Text = text,
				WidthRequest = App.ScreenWidth / 2 - 15,
				BorderWidth = 1,
				FontAttributes = FontAttributes.Bold,
				FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
				BorderRadius = 15,
				BorderColor = Color.FromHex("ffcc33"),
				BackgroundColor = Color.FromHex("ffcc33"),
			};
		}

		public Label CreateLabelBox()
		{
			return new Label
			{
				Text = "Loading...",
				FontAttributes = FontAttributes.Bold,
				FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
				TextColor = Color.FromHex("#666")
			};
		}

		/// <summary>
		/// Makes one database query and derives all six counts from it. It stores the cards in
		/// ListCards, writes the count labels, and returns how many cards have an expired_date
		/// earlier than now.
		/// </summary>
		async Task<int> CountBoxNumber()
		{
			var allCards = cardItemDatabase.GetCardByCardsetId(currentCardsetID);

			// Example: cards (box 0, reviewed), (box 0, never reviewed) and (box 2) give box0Count
			// 1, neverStudy 1 and box2Count 1.
			box0Count = allCards.Where(x => x.box_number == 0 && x.last_review != null).Count();
			neverStudy = allCards.Where(x => x.box_number == 0 && x.last_review == null).Count();
			box1Count = allCards.Where(x => x.box_number == 1).Count();
			box2Count = allCards.Where(x => x.box_number == 2).Count();
			box3Count = allCards.Where(x => x.box_number == 3).Count();
			box4Count = allCards.Where(x => x.box_number == 4).Count();
			ListCards = allCards;

			// Now is formatted to the second and parsed back, so both sides of the comparison are
			// parsed the same way. A card due at exactly this second is not counted as expired.
			var now = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
			// A card never studied has no expired_date and never counts as expired here.
			var expiredCardsByCardsetId = allCards.Where(x => x.expired_date != null && (Convert.ToDateTime(x.expired_date) < Convert.ToDateTime(now))).Count();
			neverStudiedlbl.Text = neverStudy + " Cards";
			box0lbl.Text = box0Count + " Cards";
			box1lbl.Text = box1Count + " Cards";
			box2lbl.Text = box2Count + " Cards";
			box3lbl.Text = box3Count + " Cards";
			box4lbl.Text = box4Count + " Cards";

			return expiredCardsByCardsetId;
		}

		/// <summary>
		/// Runs each time the page shows, but reloads only while App.cardsetFlag is true; returning
		/// from a child page does not reload unless something sets the flag again.
		/// </summary>
		protected async override void OnAppearing()
		{
			base.OnAppearing();

			if (App.cardsetFlag)
			{
				
				// Hands control back first so the page can finish appearing before the database
				// work continues.
				await Task.Yield();

				int expiredCardsByCardsetId = await CountBoxNumber();
				// Sums only boxes 0 to 4 and never-studied cards, so cards with any other
				// box_number are left out of the total and the percentage.
				int countAllCards = box0Count + box1Count + box2Count + box3Count + box4Count + neverStudy;
				int correspondingBoxCards = box1Count + box2Count + box3Count + box4Count;

				int percentage = 0;
				if (countAllCards != 0)
				{
					// The zero check prevents dividing by zero on an empty cardset. Example: 3 of
					// 8 gives 37.5, which Convert.ToInt32 rounds to the even 38.
					percentage = Convert.ToInt32((correspondingBoxCards * 100d) / countAllCards);
				}

				// The warning icon and silver band show only while cards are expired.
				warning.IsVisible = false;
				warningLayoutPad.BackgroundColor = Color.Default;
				// Checked first, so an empty cardset (0 == 0) also gets the never-studied message;
				// expired cards are checked only after that.
				if (neverStudy == countAllCards)
				{
					infoCardset.Text = "You have never studied any cards in this cardset. Study them to move them to different boxes.";
				}
				else if (expiredCardsByCardsetId == 0)
				{
					infoCardset.Text = "You \"got it\" " + correspondingBoxCards + "/" + countAllCards + " ~ " + percentage + "% of cards. You still have " + neverStudy + " never studied cards. Study them now!";
				}
				else
				{
					warning.IsVisible = true;
					infoCardset.Text = "You have " + expiredCardsByCardsetId + " expired cards and " + neverStudy + " never studied cards. Study them now before you forget.";
					warningLayoutPad.BackgroundColor = Color.Silver;
				}



				// The recognizers added by an earlier refresh are replaced, so one tap runs one handler.
				var infocardset_tap = new TapGestureRecognizer();
				// Captures this refresh's expired count as the gate, but builds the card list
				// again against the current time and the current ListCards when tapped.
				infocardset_tap.Tapped += (s, e) =>
				{

					if (expiredCardsByCardsetId != 0)
					{
						var now1 = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
						var dataExpired = ListCards.Where(x => x.expired_date != null && Convert.ToDateTime(x.expired_date) < Convert.ToDateTime(now1)).ToList();
	

						StudyModePageIOS studyPageIOS = new StudyModePageIOS(dataExpired, false, false);
						Navigation.PushAsync(studyPageIOS);
					}
					
				};
				infoCardset.GestureRecognizers.Clear();
				infoCardset.GestureRecognizers.Add(infocardset_tap);

				var folderName_tap = new TapGestureRecognizer();
				// Tapping the folder name goes back one page.
				folderName_tap.Tapped += (s, e) =>
				{
					Navigation.PopAsync();
				};
				folderNameLbl.GestureRecognizers.Clear();
				folderNameLbl.GestureRecognizers.Add(folderName_tap);

				//Update Total forgot cards
				var dataCardset = cardsetItemDatabase.GetItemById(App.currentCardsetID);
				// Only studied-and-forgotten cards count as forgot; the record is looked up by
				// App.currentCardsetID, and its last_review is stamped on every refresh.
				dataCardset.total_forgot_cards = box0Count;
				dataCardset.last_review = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");

				cardsetItemDatabase.UpdateItem(dataCardset);



				// Cleared after the record is saved, so the next appearance skips the reload.
				App.cardsetFlag = false;
			}

		}

		protected override void OnDisappearing()
		{
			base.OnDisappearing();


		}

		/// <summary>
		/// On WinPhone it pushes App.Root, or a new HomeMasterPage if that push throws; on other
		/// platforms it pops without animation. Returning true marks the press as handled.
		/// </summary>
		protected override bool OnBackButtonPressed()
		{
			if (Device.OS == TargetPlatform.WinPhone)
			{
				try
				{
					Navigation.PushAsync(App.Root);
				}
				catch (Exception)
				{
					Navigation.PushAsync(new HomeMasterPage());
				}
			}
			else
			{
				Navigation.PopAsync(false);
			}

			return true;
		}

		/// <summary>
		/// Both branches open the same page with the cards from the last refresh.
		/// </summary>
		void slideshowBtn_Clicked(object sender, EventArgs e)
		{
			SlideShowPage listeningPage;
			if (Device.OS == TargetPlatform.WinPhone)
			{
				listeningPage = new SlideShowPage(ListCards);
				Navigation.PushAsync(listeningPage);
				return;
			}

			var slideIOSPage = new SlideShowPage(ListCards);
			Navigation.PushAsync(slideIOSPage);
		}

		/// <summary>
		/// Counts a fresh query to decide whether a quiz is possible, but the quiz page receives
		/// ListCards.
		/// </summary>
		void quizBtn_Clicked(object sender, EventArgs e)
		{
			List<sf_card> listCards = new List<sf_card>();
			foreach (var item in cardItemDatabase.GetCardByCardsetId(currentCardsetID))
			{
				listCards.Add(item);
			}

			// Three or fewer cards, for example exactly 3, show the alert and open nothing.
			if (listCards.Count <= 3)
			{
				DisplayAlert("Warning", "Not enough card for quiz\nPlease add more card", "Ok");
				return;
			}

			if (Device.OS == TargetPlatform.WinPhone)
			{
				QuizMode quizPage = new QuizMode(ListCards);
				Navigation.PushAsync(quizPage);
				return;
			}

			var quizPageIOS = new QuizMode(ListCards);
			Navigation.PushAsync(quizPageIOS);
		}

		/// <summary>
		/// WinPhone studies a fresh database query; other platforms use ListCards from the last
		/// refresh.
		/// </summary>
		void studyBtn_Clicked(object sender, EventArgs e)
		{
			StudyModePageIOS studyPage;
			if (Device.OS == TargetPlatform.WinPhone)
			{
				studyPage = new StudyModePageIOS(cardItemDatabase.GetCardByCardsetId(currentCardsetID), false, false);
				Navigation.PushAsync(studyPage);
				return;
			}

			var studyPageIOS = new StudyModePageIOS(ListCards, false, false);
			Navigation.PushAsync(studyPageIOS);

		}

		void matchingBtn_Clicked(object sender, EventArgs e)
		{
			List<sf_card> listCards = new List<sf_card>();

			foreach (var item in cardItemDatabase.GetCardByCardsetId(currentCardsetID))
			{
				listCards.Add(item);
			}

			// Matching needs at least three cards; two or fewer show the alert.
			if (listCards.Count <= 2)
			{
				DisplayAlert("Warning", "Not enough card for matching\nPlease add more card", "Ok");
				return;
			}


			if (Device.OS == TargetPlatform.WinPhone)
			{
				MatchingPage matchingPage = new MatchingPage(ListCards);
				Navigation.PushAsync(matchingPage);
				return;
			}

			var matchingPageIOS = new MatchingPage(ListCards);
			Navigation.PushAsync(matchingPageIOS);
		}

		/// <summary>
		/// WinPhone pushes the root page with a HomeMasterPage fallback, and iOS pops with a
		/// RootPage fallback if the pop throws. Other platforms pop once when the page was opened
		/// from home and pop to the root otherwise.
		/// </summary>
		public void OnHome(object sender, EventArgs e)
		{
			if (Device.OS == TargetPlatform.WinPhone)
			{
				try
				{
					Navigation.PushAsync(App.Root);
				}
				catch (Exception)
				{
					Navigation.PushAsync(new HomeMasterPage());
				}

				return;
			}


			if (Device.OS == TargetPlatform.iOS)
			{
				try
				{
					Navigation.PopAsync();
				}
				catch (Exception)
				{
					Navigation.PushAsync(new RootPage(false), false);
				}
				return;
			}

			if (fromHome)
				Navigation.PopAsync(false);
			else
				Navigation.PopToRootAsync(false);

		}


		/// <summary>
		/// Opens the same edit page as tapping the cardset name.
		/// </summary>
		public void OnCardsetDetail(object sender, EventArgs e)
		{

			Navigation.PushAsync(new CardsetNewPage(App.currentFolderID, currentCardsetID));
		}

		/// <summary>
		/// Always studies a fresh database query rather than ListCards, so it works before the
		/// first refresh.
		/// </summary>
		public void OnStudy(object sender, EventArgs e)
		{
			var studyPage = new StudyModePageIOS(cardItemDatabase.GetCardByCardsetId(currentCardsetID), false, false);
			Navigation.PushAsync(studyPage);
		}
	}
}
