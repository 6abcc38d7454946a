/*
 * Runs a multiple-choice quiz over one card set: the front of the current card sits above four
 * answer tiles, which hold the back of that card and of three other distinct cards from the set,
 * in random order. Tapping a tile colors it green or red and, on a wrong pick, reveals the right
 * tile. tabNext then waits a second, moves i to the next card and rebuilds the tiles; after the
 * last card the user can restart or leave. Texts of 150 characters or more are cut, and a look
 * icon shows the full text in an alert. The page records a study session from appearing to
 * disappearing, and on leaving may show a subscription page, rating and feedback prompts, or ads.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using Refractored.Xam.Settings.Abstractions;
using Refractored.Xam.Settings;
using Xamarin.Forms;
using Flashcard.Portable;
using Refractored.Xam.TTS;

namespace Flashcard.Portable
{
	public class QuizPage:ContentPage
	{
		/// <summary>
		/// Shared by every instance; used to draw the indexes of the extra answer cards.
		/// </summary>
		static Random random = new Random();
		/// <summary>
		/// Index into cards of the card being asked. It starts at 0, tabNext advances it, and it
		/// wraps back to 0 after the last card.
		/// </summary>
		int i;
		/// <summary>
		/// Last random index drawn while filling quiz.
		/// </summary>
		int r;
		CardItemDatabase cardItemDatabase = new CardItemDatabase ();
		UserInfoItemDatabase userInfoItemDatabase = new UserInfoItemDatabase ();
		StudySessionItemDatabase studySessionItemDatabase = new StudySessionItemDatabase ();
		study_session currentStudySession = new study_session ();
		int currentCardsetId;
		/// <summary>
		/// Count of answer taps that tabNext has not yet settled. Only the tap that raises it to 1
		/// is graded, so taps during the one-second pause change no colors.
		/// </summary>
		int tabHandle;
		/// <summary>
		/// Count of tabNext calls in flight. Only the call that raises it to 1 advances the card;
		/// the others just undo their own increments.
		/// </summary>
		int tabcount;
		/// <summary>
		/// All cards of the set, in the order the database returns them; the quiz walks this list
		/// front to back.
		/// </summary>
		List<sf_card> cards = new List<sf_card> ();
		/// <summary>
		/// The four answer choices for the current card. Index k feeds tile k+1 (gridBack1 to
		/// gridBack4), and the tap handlers grade a tap by comparing quiz[k] with cards[i].
		/// </summary>
		List<sf_card> quiz = new List<sf_card> ();
		List<int> listNumber = new List<int> ();
		StackLayout layout = new StackLayout ();
		StackLayout layout1 = new StackLayout ();
		StackLayout layout2 = new StackLayout ();

		Stopwatch stopwatch = new Stopwatch ();
		LabelText front = new LabelText ();
		LabelText back1 = new LabelText ();
		LabelText back2 = new LabelText ();
		LabelText back3 = new LabelText ();
		LabelText back4 = new LabelText ();

		Grid gridFront=new GridWrapAndTrimming ();
		Grid gridBack1 = new GridWrapAndTrimming ();
		Grid gridBack2 = new GridWrapAndTrimming ();
		Grid gridBack3 = new GridWrapAndTrimming ();
		Grid gridBack4 = new GridWrapAndTrimming ();

		Image correct = new Image ();
		Image incorrect = new Image ();
		Image lookFront = new Image ();
		Image lookBack1 = new Image ();
		Image lookBack2 = new Image ();
		Image lookBack3 = new Image ();
		Image lookBack4 = new Image ();

		Image soundImage = new Image ();

		/// <summary>
		/// Label texts after RemoveBrTag and, when long, after TruncateAtWord.
		/// </summary>
		string newFront=String.Empty;
		string newBack1 = String.Empty;
		string newBack2 = String.Empty;
		string newBack3 = String.Empty;
		string newBack4 = String.Empty;

		/// <summary>
		/// Full cleaned texts kept from before truncation; the look icons show these in their
		/// alerts.
		/// </summary>
		string frontShow;
		string back1Show;
		string back2Show;
		string back3Show;
		string back4Show;

		sf_users user;

		TapGestureRecognizer soundGestureRecognizer;

		MyBanner myBanner = new MyBanner ();
		AdmobPage admobPage = new AdmobPage ();
		/// <summary>
		/// Loads the cards of cardsetId and builds the first question for card 0. The set needs at
		/// least four cards: the draw loop below ends only once quiz holds four distinct cards, and
		/// an empty set fails at cards[i].
		/// </summary>
		public QuizPage (int cardsetId)
		{
			Title = "Quiz";

			user = userInfoItemDatabase.GetUserInfo ();
			currentCardsetId = cardsetId;
			var list = cardItemDatabase.GetCardByCardsetId (currentCardsetId);
			BackgroundColor = Color.Silver;

			// Windows Phone loads images from the Assets folder; the other platforms load them by
			// bare file name.
			if (Device.OS == TargetPlatform.WinPhone) {
				correct = new Image {
					Source = ImageSource.FromFile ("Assets\\done.png"),

					HorizontalOptions = LayoutOptions.End,
					VerticalOptions = LayoutOptions.Start,
					WidthRequest = 50,
				};
			} else {
				correct = new Image {
					Source = ImageSource.FromFile ("save.png"),

					HorizontalOptions = LayoutOptions.End,
					VerticalOptions = LayoutOptions.Start,
					WidthRequest = 50,
				};
			}

			if (Device.OS == TargetPlatform.WinPhone) {
				incorrect = new Image {
					Source = ImageSource.FromFile ("Assets\\close.png"),

					HorizontalOptions = LayoutOptions.End,
					VerticalOptions = LayoutOptions.Start,
					WidthRequest = 50,
				};
			} else {
				incorrect = new Image {
					Source = ImageSource.FromFile ("close.png"),

					HorizontalOptions = LayoutOptions.End,
					VerticalOptions = LayoutOptions.Start,
					WidthRequest = Device.OnPlatform (50, 30, 50),
				};
			}

			// Device.OnPlatform picks the iOS, Android or Windows Phone value, in that order.
			lookFront = new Image {
				Source = ImageSource.FromFile (Device.OnPlatform ("look.png", "look.png", "Assets\\look.png")),

				HorizontalOptions = LayoutOptions.Start,
				VerticalOptions = LayoutOptions.End,
				WidthRequest = 50,
			};


			lookBack1 = new Image {
				Source = ImageSource.FromFile (Device.OnPlatform ("look.png", "look.png", "Assets\\look.png")),

				HorizontalOptions = LayoutOptions.Start,
				VerticalOptions = LayoutOptions.End,
				WidthRequest = 50,
			};

			lookBack2 = new Image {
				Source = ImageSource.FromFile (Device.OnPlatform ("look.png", "look.png", "Assets\\look.png")),

				HorizontalOptions = LayoutOptions.Start,
				VerticalOptions = LayoutOptions.End,
				WidthRequest = 50,
			};

			lookBack3 = new Image {
				Source = ImageSource.FromFile (Device.OnPlatform ("look.png", "look.png", "Assets\\look.png")),

				HorizontalOptions = LayoutOptions.Start,
				VerticalOptions = LayoutOptions.End,
				WidthRequest = 50,
			};

			lookBack4 = new Image {
				Source = ImageSource.FromFile (Device.OnPlatform ("look.png", "look.png", "Assets\\look.png")),

				HorizontalOptions = LayoutOptions.Start,
				VerticalOptions = LayoutOptions.End,
				WidthRequest = 50,
			};

			foreach (var card in list) {
				cards.Add (card);
			}
			// The correct card goes in first (i is 0 here), before the other choices are drawn.
			quiz.Add (cards [i]);
			// Draws random indexes until three more cards are in quiz. A draw that hits a card
			// already present, including the correct one, is discarded and drawn again.
			do {
				r = random.Next (cards.Count);
				if (!quiz.Exists (element => element == cards [r])) {
					quiz.Add (cards [r]);
				}
			} while (quiz.Count < 4);

			// Ordering by fresh Guids shuffles the four choices, so the correct answer can land on
			// any tile.
			quiz = quiz.OrderBy (a => Guid.NewGuid ()).ToList ();
		

			newFront = RemoveBrTag (cards [i].front);
			newBack1 = RemoveBrTag (quiz [0].back);
			newBack2 = RemoveBrTag (quiz [1].back);
			newBack3 = RemoveBrTag (quiz [2].back);
			newBack4 = RemoveBrTag (quiz [3].back);

			// These copies keep the untruncated text, because the newX strings may be cut below.
			frontShow = newFront;
			back1Show = newBack1;
			back2Show = newBack2;
			back3Show = newBack3;
			back4Show = newBack4;

			front = new LabelText () { 
				TextColor = Color.Black, 
				FontAttributes = FontAttributes.Bold, 
				FontSize = Device.GetNamedSize (NamedSize.Large, typeof(Label)) 
			};
			soundImage=new Image {
				Source = ImageSource.FromFile (Device.OnPlatform ("sound.png", "sound.png", "Assets\\sound.png")),

				HorizontalOptions = LayoutOptions.End,
				VerticalOptions = LayoutOptions.End,
				WidthRequest = Device.OnPlatform (30, 30, 50),
			};
			back1 = new LabelText () { 
				TextColor = Color.Black, 
				FontSize = Device.GetNamedSize (NamedSize.Default, typeof(Label)) 
			};
			back2 = new LabelText () { 
				TextColor = Color.Black, 
				FontSize = Device.GetNamedSize (NamedSize.Default, typeof(Label)) 
			};
			back3 = new LabelText () { 
				TextColor = Color.Black, 
				FontSize = Device.GetNamedSize (NamedSize.Default, typeof(Label)) 
			};
			back4 = new LabelText () { 
				TextColor = Color.Black, 
				FontSize = Device.GetNamedSize (NamedSize.Default, typeof(Label)) 
			};
			
			// The front spans the full width and each answer tile half of it. All of them get a
			// third of the screen height, so the front and two rows of answers fill the screen in
			// thirds.
			gridFront = new GridWrapAndTrimming(){ HeightRequest = App.ScreenHeight / 3, WidthRequest = App.ScreenWidth, BackgroundColor = Color.White};
			gridBack1 = new GridWrapAndTrimming(){ HeightRequest = App.ScreenHeight / 3,WidthRequest=App.ScreenWidth/2, BackgroundColor = Color.White};
			gridBack2 = new GridWrapAndTrimming(){ HeightRequest = App.ScreenHeight / 3,WidthRequest=App.ScreenWidth/2, BackgroundColor = Color.White};
			gridBack3 = new GridWrapAndTrimming(){ HeightRequest = App.ScreenHeight / 3,WidthRequest=App.ScreenWidth/2, BackgroundColor = Color.White};
			gridBack4 = new GridWrapAndTrimming(){ WidthRequest=App.ScreenWidth/2,HeightRequest = App.ScreenHeight / 3, BackgroundColor = Color.White};

			// A text of 150 characters or more is cut at a word and gets a look icon. For example,
			// a 300-character back becomes its words up to the last space at or before index 150,
			// followed by " ...".
			if (newFront.Length >= 150) {
				newFront = TruncateAtWord (newFront, 150);
				gridFront.Children.Add (lookFront);

			}
				
			if (newBack1.Length >= 150) {
				newBack1 = TruncateAtWord (newBack1, 150);
				gridBack1.Children.Add (lookBack1);

			}
			if (newBack2.Length >= 150) {
				newBack2 = TruncateAtWord (newBack2, 150);
				gridBack2.Children.Add (lookBack2);

			}

			if (newBack3.Length >= 150) {
				newBack3 = TruncateAtWord (newBack3, 150);
				gridBack3.Children.Add (lookBack3);

			}

			if (newBack4.Length >= 150) {
				newBack4 = TruncateAtWord (newBack4, 150);
				gridBack4.Children.Add (lookBack4);

			}


			front.Text = newFront;
			back1.Text = newBack1;
			back2.Text = newBack2;
			back3.Text = newBack3;
			back4.Text = newBack4;

			gridFront.Children.Add (soundImage);
			gridFront.Children.Add (front);
			gridBack1.Children.Add (back1);
			gridBack2.Children.Add (back2);
			gridBack3.Children.Add (back3);
			gridBack4.Children.Add (back4);

			if (newFront.Length >= 150) {
				gridFront.Children.Add (lookFront);

			}
				
			if (newBack1.Length >= 150) {
				gridBack1.Children.Add (lookBack1);

			}
			if (newBack2.Length >= 150) {
				gridBack2.Children.Add (lookBack2);

			}

			if (newBack3.Length >= 150) {
				gridBack3.Children.Add (lookBack3);

			}

			if (newBack4.Length >= 150) {
				gridBack4.Children.Add (lookBack4);

			}

			// The two horizontal rows form a 2x2 grid: tiles 1 and 2 on top, tiles 3 and 4 below.
			layout1 = new StackLayout{
				Orientation=StackOrientation.Horizontal,
				Children={gridBack1,gridBack2}
			};
			layout2 = new StackLayout{
				Orientation=StackOrientation.Horizontal,
				Children={gridBack3,gridBack4}
			};

			var tapGestureRecognizerBack1 = new TapGestureRecognizer ();
			var tapGestureRecognizerBack2 = new TapGestureRecognizer ();
			var tapGestureRecognizerBack3 = new TapGestureRecognizer ();
			var tapGestureRecognizerBack4 = new TapGestureRecognizer ();




		
			// Handler for tile 1. Each tap adds to tabHandle, and only the first tap on a question
			// is graded. A right pick turns this tile green with the correct image. A wrong pick
			// turns it red with the incorrect image and turns whichever tile holds cards[i] green.
			// Every tap, graded or not, calls tabNext, which brings tabHandle back down.
			tapGestureRecognizerBack1.Tapped += async(object sender, EventArgs e) => {
				tabHandle += 1;
				if (tabHandle <= 1) {
					if (quiz [0] == cards [i]) {
						gridBack1.BackgroundColor = Color.Green; 
						gridBack1.Children.Add (correct);
					} else {
						gridBack1.BackgroundColor =Color.Red;
						gridBack1.Children.Add (incorrect);
						if (quiz [1] == cards [i]) {
							gridBack2.BackgroundColor = Color.Green; 
							gridBack2.Children.Add (correct);
						}
						if (quiz [2] == cards [i]) {
							gridBack3.BackgroundColor = Color.Green;
							gridBack3.Children.Add (correct);
						}
						if (quiz [3] == cards [i]) {
							gridBack4.BackgroundColor = Color.Green; 
							gridBack4.Children.Add (correct);
						}
					}
				}
				await tabNext();
			};

			// Same scheme as tile 1, with quiz[1] as the picked choice.
			tapGestureRecognizerBack2.Tapped += async(object sender, EventArgs e) => {
				tabHandle += 1;
				if (tabHandle <= 1) {
					if (quiz [1] == cards [i]) {
						gridBack2.BackgroundColor = Color.Green; 
						gridBack2.Children.Add (correct);
					} else {
						gridBack2.BackgroundColor =Color.Red;
						gridBack2.Children.Add (incorrect);
						if (quiz [0] == cards [i]) {
							gridBack1.BackgroundColor = Color.Green; 
							gridBack1.Children.Add (correct);
						}
						if (quiz [2] == cards [i]) {
							gridBack3.BackgroundColor = Color.Green;
							gridBack3.Children.Add (correct);
						}
						if (quiz [3] == cards [i]) {
							gridBack4.BackgroundColor = Color.Green; 
							gridBack4.Children.Add (correct);
						}
					}
				}
				await tabNext();
			};

			// Same scheme as tile 1, with quiz[2] as the picked choice.
			tapGestureRecognizerBack3.Tapped += async(object sender, EventArgs e) => {
				tabHandle += 1;
				if (tabHandle <= 1) {
					if (quiz [2] == cards [i]) {
						gridBack3.BackgroundColor = Color.Green; 
						gridBack3.Children.Add (correct);
					} else {
						gridBack3.BackgroundColor =Color.Red;
						gridBack3.Children.Add (incorrect);
						if (quiz [0] == cards [i]) {
							gridBack1.BackgroundColor = Color.Green; 
							gridBack1.Children.Add (correct);
						}
						if (quiz [1] == cards [i]) {
							gridBack2.BackgroundColor = Color.Green;
							gridBack2.Children.Add (correct);
						}
						if (quiz [3] == cards [i]) {
							gridBack4.BackgroundColor = Color.Green; 
							gridBack4.Children.Add (correct);
						}
					}
				}
				await tabNext();
			};

			// Same scheme as tile 1, with quiz[3] as the picked choice.
			tapGestureRecognizerBack4.Tapped += async(object sender, EventArgs e) => {
				tabHandle += 1;
				if (tabHandle <= 1) {
					if (quiz [3] == cards [i]) {
						gridBack4.BackgroundColor = Color.Green; 
						gridBack4.Children.Add (correct);
					} else {
						gridBack4.BackgroundColor =Color.Red;
						gridBack4.Children.Add (incorrect);
						if (quiz [0] == cards [i]) {
							gridBack1.BackgroundColor = Color.Green; 
							gridBack1.Children.Add (correct);
						}
						if (quiz [1] == cards [i]) {
							gridBack2.BackgroundColor = Color.Green;
							gridBack2.Children.Add (correct);
						}
						if (quiz [2] == cards [i]) {
							gridBack3.BackgroundColor = Color.Green; 
							gridBack3.Children.Add (correct);
						}
					}
				}
				await tabNext();
			};

			// Speaks front.Text, which holds the cut text followed by " ..." when the front was
			// long.
			soundGestureRecognizer = new TapGestureRecognizer ();
			soundGestureRecognizer.Tapped+= async(object sender, EventArgs e) => {
				Speak(front.Text);
			};
			soundImage.GestureRecognizers.Add (soundGestureRecognizer);

			// The look icons open alerts showing the untruncated xShow text of their tile.
			var lookFronttapGestureRecognizer = new TapGestureRecognizer ();
			lookFronttapGestureRecognizer.Tapped+=async(object sender, EventArgs e) => {
				await DisplayAlert ("Front", frontShow, "Ok");
			};
			lookFront.GestureRecognizers.Add (lookFronttapGestureRecognizer);

			var lookBack1tapGestureRecognizer = new TapGestureRecognizer ();
			lookBack1tapGestureRecognizer.Tapped+=async(object sender, EventArgs e) => {
				await DisplayAlert ("Answer 1", back1Show, "Ok");
			};
			lookBack1.GestureRecognizers.Add (lookBack1tapGestureRecognizer);

			var lookBack2tapGestureRecognizer = new TapGestureRecognizer ();
			lookBack2tapGestureRecognizer.Tapped+=async(object sender, EventArgs e) => {
				await DisplayAlert ("Answer 2", back2Show, "Ok");
			};
			lookBack2.GestureRecognizers.Add (lookBack2tapGestureRecognizer);

			var lookBack3tapGestureRecognizer = new TapGestureRecognizer ();
			lookBack3tapGestureRecognizer.Tapped+=async(object sender, EventArgs e) => {
				await DisplayAlert ("Answer 3", back3Show, "Ok");
			};
			lookBack3.GestureRecognizers.Add (lookBack3tapGestureRecognizer);

			var lookBack4tapGestureRecognizer = new TapGestureRecognizer ();
			lookBack4tapGestureRecognizer.Tapped+=async(object sender, EventArgs e) => {
				await DisplayAlert ("Answer 4", back4Show, "Ok");
			};
			lookBack4.GestureRecognizers.Add (lookBack4tapGestureRecognizer);

			// The recognizers sit on the whole tiles, so a tap anywhere on a tile answers with it.
			gridBack1.GestureRecognizers.Add (tapGestureRecognizerBack1);
			gridBack2.GestureRecognizers.Add (tapGestureRecognizerBack2);
			gridBack3.GestureRecognizers.Add (tapGestureRecognizerBack3);
			gridBack4.GestureRecognizers.Add (tapGestureRecognizerBack4);
			layout.Children.Add (gridFront);
			layout.Children.Add (layout1);
			layout.Children.Add (layout2);
			Content = layout;
		}

		/// <summary>
		/// Android calls the ITextToSpeech dependency with an empty string. The other platforms
		/// call CrossTextToSpeech with "hello" and a final argument of 0f, where Speak passes 1f.
		/// The session then gets its start time, type and card set, and OnDisappearing completes
		/// and stores it.
		/// </summary>
		protected override void OnAppearing ()
		{
			if (Device.OS == TargetPlatform.Android) {
				DependencyService.Get<ITextToSpeech> ().Speak ("");

			} else {
				CrossTextToSpeech.Current.Speak ("hello", false, null, 1f, 0.1f, 0f);

			}
			// Stored as local time in text form, yyyy-MM-dd HH:mm:ss, the same format end_time
			// uses.
			currentStudySession.start_time = DateTime.Now.ToString ("yyyy-MM-dd HH:mm:ss");
			currentStudySession.study_type = 3;//quiz
			currentStudySession.cardset_id = currentCardsetId;

			base.OnAppearing ();
		}

		protected override void OnDisappearing ()
		{
			// The returned Task is not awaited. ReviewAndFeedBack runs until its first await, and
			// the end time is stamped and the session inserted right after, without waiting for
			// the user to answer any prompt.
			ReviewAndFeedBack ();
	
			currentStudySession.end_time = DateTime.Now.ToString ("yyyy-MM-dd HH:mm:ss");

			studySessionItemDatabase.InsertItem (currentStudySession);

			base.OnDisappearing ();
		}


		/// <summary>
		/// Called after every answer tap. The first call in flight waits one second so the grade
		/// colors stay visible, then advances i and rebuilds the question: a new quiz, cleaned and
		/// cut texts, look icons, labels, a fresh sound recognizer, and white tiles with no grade
		/// images. Calls arriving during the pause skip all of that. Each call undoes its own
		/// increments at the end, so once the first call returns, tabHandle and tabcount are both 0
		/// and the next tap is graded.
		/// </summary>
		public async Task tabNext(){
			tabcount+=1;
			if(tabcount<=1){
				await Task.Delay(1000);

				i=i+1;
				// Checked after the increment. With 10 cards, the prompt appears when i reaches 10,
				// after the tenth card is answered.
				if(i==cards.Count){
					var ok=await DisplayAlert("Quiz","Quiz done","Ok","Quiz again");
					// "Ok" leaves for the card set page, with the quiz set back to card 0 for a
					// return. "Quiz again" restarts from card 0.
					if (ok) {
						// i is reset before the page is pushed, so a later return to this page
						// starts from card 0.
						i = 0;
						var cardsetPage = new CardsetPage (currentCardsetId, false);
						await Navigation.PushAsync (cardsetPage);
					} else {
						i = 0;
						front.Text = cards [0].front;
						quiz = new List<sf_card> ();
						listNumber = new List<int> ();
						quiz.Add (cards [i]);
						do {
							r = random.Next (cards.Count);
							if (!quiz.Exists (element => element == cards [r])) {
								quiz.Add (cards [r]);
							}
						} while (quiz.Count < 4);

						quiz = quiz.OrderBy (a => Guid.NewGuid ()).ToList ();

						newFront = RemoveBrTag (cards [i].front);
						newBack1 = RemoveBrTag (quiz [0].back);
						newBack2 = RemoveBrTag (quiz [1].back);
						newBack3 = RemoveBrTag (quiz [2].back);
						newBack4 = RemoveBrTag (quiz [3].back);

						frontShow = newFront;
						back1Show = newBack1;
						back2Show = newBack2;
						back3Show = newBack3;
						back4Show = newBack4;

						// The look icons are removed first and re-added only for texts that are
						// still long, so a short new text shows no icon.
						gridFront.Children.Remove (lookFront);
						gridBack1.Children.Remove (lookBack1);
						gridBack2.Children.Remove (lookBack2);
						gridBack3.Children.Remove (lookBack3);
						gridBack4.Children.Remove (lookBack4);

						if (newFront.Length >= 150) {
							newFront = TruncateAtWord (newFront, 150);
							gridFront.Children.Add (lookFront);

						}

						if (newBack1.Length >= 150) {
							newBack1 = TruncateAtWord (newBack1, 150);
							gridBack1.Children.Add (lookBack1);

						}
						if (newBack2.Length >= 150) {
							newBack2 = TruncateAtWord (newBack2, 150);
							gridBack2.Children.Add (lookBack2);

						}

						if (newBack3.Length >= 150) {
							newBack3 = TruncateAtWord (newBack3, 150);
							gridBack3.Children.Add (lookBack3);

						}

						if (newBack4.Length >= 150) {
							newBack4 = TruncateAtWord (newBack4, 150);
							gridBack4.Children.Add (lookBack4);

						}

						front.Text = newFront;
						back1.Text = newBack1;
						back2.Text = newBack2;
						back3.Text = newBack3;
						back4.Text = newBack4;


						// Clears the grade colors and images left from the last tap.
						gridBack1.BackgroundColor = Color.White;
						gridBack2.BackgroundColor = Color.White;
						gridBack3.BackgroundColor = Color.White;
						gridBack4.BackgroundColor = Color.White;

						gridBack1.Children.Remove (correct);
						gridBack1.Children.Remove (incorrect);
						gridBack2.Children.Remove (correct);
						gridBack2.Children.Remove (incorrect);
						gridBack3.Children.Remove (correct);
						gridBack3.Children.Remove (incorrect);
						gridBack4.Children.Remove (correct);
						gridBack4.Children.Remove (incorrect);
					}
				}

				// Runs for every advance. After the quiz-done prompt i is 0, so this draws card
				// 0's question again and replaces the one built in the Quiz again branch. The
				// labels and the sound image come off here and go back on once their texts are
				// set.
				gridFront.Children.Remove (front);
				gridFront.Children.Remove (soundImage);

				gridBack1.Children.Remove (back1);
				gridBack2.Children.Remove (back2);
				gridBack3.Children.Remove (back3);
				gridBack4.Children.Remove (back4);

				// Same draw as in the constructor: the correct card first, then three distinct
				// others, then a shuffle.
				quiz = new List<sf_card> ();
				quiz.Add (cards [i]);
				do {
					r = random.Next (cards.Count);
					if (!quiz.Exists (element => element == cards [r])) {
						quiz.Add (cards [r]);
					}
				} while (quiz.Count < 4);

				quiz = quiz.OrderBy (a => Guid.NewGuid ()).ToList ();

				newFront = RemoveBrTag (cards [i].front);
				newBack1 = RemoveBrTag (quiz [0].back);
				newBack2 = RemoveBrTag (quiz [1].back);
				newBack3 = RemoveBrTag (quiz [2].back);
				newBack4 = RemoveBrTag (quiz [3].back);

				frontShow = newFront;
				back1Show = newBack1;
				back2Show = newBack2;
				back3Show = newBack3;
				back4Show = newBack4;

				// Same as in the constructor, except the icons are removed first so that only long
				// texts keep one.
				gridFront.Children.Remove (lookFront);
				gridBack1.Children.Remove (lookBack1);
				gridBack2.Children.Remove (lookBack2);
				gridBack3.Children.Remove (lookBack3);
				gridBack4.Children.Remove (lookBack4);

				if (newFront.Length >= 150) {
					newFront = TruncateAtWord (newFront, 150);
					gridFront.Children.Add (lookFront);

				}

				if (newBack1.Length >= 150) {
					newBack1 = TruncateAtWord (newBack1, 150);
					gridBack1.Children.Add (lookBack1);

				}
				if (newBack2.Length >= 150) {
					newBack2 = TruncateAtWord (newBack2, 150);
					gridBack2.Children.Add (lookBack2);

				}

				if (newBack3.Length >= 150) {
					newBack3 = TruncateAtWord (newBack3, 150);
					gridBack3.Children.Add (lookBack3);

				}

				if (newBack4.Length >= 150) {
					newBack4 = TruncateAtWord (newBack4, 150);
					gridBack4.Children.Add (lookBack4);

				}


				front.Text = newFront;
				back1.Text = newBack1;
				back2.Text = newBack2;
				back3.Text = newBack3;
				back4.Text = newBack4;

				gridFront.Children.Add (front);
				gridFront.Children.Add (soundImage);
				gridBack1.Children.Add (back1);
				gridBack2.Children.Add (back2);
				gridBack3.Children.Add (back3);
				gridBack4.Children.Add (back4);

				// The old sound recognizer is detached and a new one attached; it reads front.Text
				// when tapped.
				soundImage.GestureRecognizers.Remove (soundGestureRecognizer);
				soundGestureRecognizer = new TapGestureRecognizer ();
				soundGestureRecognizer.Tapped += (sender, e) => {
					Speak(front.Text);
				};
				soundImage.GestureRecognizers.Add (soundGestureRecognizer);
				gridBack1.BackgroundColor = Color.White;
				gridBack2.BackgroundColor = Color.White;
				gridBack3.BackgroundColor = Color.White;
				gridBack4.BackgroundColor = Color.White;

				// Removes the grade images from every tile; calling Remove on a grid that does not
				// hold the image leaves it unchanged.
				gridBack1.Children.Remove (correct);
				gridBack1.Children.Remove (incorrect);
				gridBack2.Children.Remove (correct);
				gridBack2.Children.Remove (incorrect);
				gridBack3.Children.Remove (correct);
				gridBack3.Children.Remove (incorrect);
				gridBack4.Children.Remove (correct);
				gridBack4.Children.Remove (incorrect);

			}
			// Every call, whether it advanced the card or not, undoes its own increments here.
			tabcount-=1;
			tabHandle=tabHandle-1;

		}

		/// <summary>
		/// Turns &lt;br/&gt; into newlines, shrinks runs of newlines, and turns non-breaking spaces
		/// into plain spaces. Each Replace is one left-to-right pass: "a&lt;br/&gt;&lt;br/&gt;b"
		/// becomes "a\n\nb" and then "a\nb", while a run of three newlines comes out as two. A null
		/// input throws at the first Replace.
		/// </summary>
		public string RemoveBrTag (string input)
		{
			return input.Replace ("<br/>", "\n").Replace ("\n\n\n\n", "\n").Replace("\n\n","\n").Replace ("\u00A0"," ");
		}

		/// <summary>
		/// iOS speaks through CrossTextToSpeech and every other platform through the ITextToSpeech
		/// dependency service. Each call then counts one sound click through CheckSoundUpgrade.
		/// </summary>
		public void Speak(string text){
			if (Device.OS != TargetPlatform.iOS) {
				DependencyService.Get<ITextToSpeech> ().Speak (text);

			} else {
				CrossTextToSpeech.Current.Speak (text, false, null, 1f, 0.1f, 1f);

			}
			CheckSoundUpgrade ();
		}

		/// <summary>
		/// Reads the user record fresh, adds one to sound_clicked_count and saves it, so the count
		/// grows with every spoken text.
		/// </summary>
		public void CheckSoundUpgrade()
		{
			var user=userInfoItemDatabase.GetUserInfo();
			user.sound_clicked_count+=1;
			userInfoItemDatabase.SaveUserInfo (user);
			if (!user.sound_upgraded) {
				if (user.sound_clicked_count == 50 && user.check_first_sound == 0) {

				}

				if (user.sound_clicked_count == 20&&user.check_first_sound==1) {

				}
			}
		}

		/// <summary>
		/// Returns the input unchanged when it is null or shorter than length. Otherwise it
		/// searches backward from index length for a space and cuts there; it cuts at length when
		/// no space is found or the only one is at index 0. The result is then trimmed and " ..."
		/// appended. Example with length 150: a 200-character text whose last space at or before
		/// 150 is at index 142 becomes its first 142 characters, trimmed, plus " ...".
		/// </summary>
		private static string TruncateAtWord(string input, int length)
		{
			if (input == null || input.Length < length)
				return input;
			int iNextSpace = input.LastIndexOf(" ", length);
			return string.Format("{0} ...", input.Substring(0, (iNextSpace > 0) ? iNextSpace : length).Trim());
		}

		/// <summary>
		/// Decides what follows when the user leaves the quiz. totalDays counts days since
		/// first_open_date, rounded by Convert.ToInt32, so 2.6 days becomes 3. A user with
		/// card_reviewed_count -1, ads not removed and at least 100 reviewed cards sees the
		/// subscription page once, because the count is then set to 0.
		/// </summary>
		public async Task ReviewAndFeedBack()
		{
			userInfoItemDatabase = new UserInfoItemDatabase ();
			var user = userInfoItemDatabase.GetUserInfo ();
			DateTime now = DateTime.Now;
			TimeSpan ts = now - Convert.ToDateTime(user.first_open_date);
			int totalDays = Convert.ToInt32(ts.TotalDays);


			var totalReviewedCount=cardItemDatabase.CountAllCardsHasLastReviewed();
			if (user.card_reviewed_count == -1&&!user.ads_removed &&totalReviewedCount>=100) {
				// The modal push is not awaited, so the count is saved while the page is still
				// opening.
				Navigation.PushModalAsync (new SubscribedPage ());

				user.card_reviewed_count = 0;
				userInfoItemDatabase.SaveUserInfo (user);

			} else if(user.card_reviewed_count == 0&&!user.ads_removed&&user.card_reviewed_count >= 50) {
				Navigation.PushModalAsync (new SubscribedPage ());
			}else{

				// Rating prompts come only while check_rate is "never", and only after 200 studied
				// cards and at least 3 days since first open; otherwise the ad path is taken.
				if (user.check_rate == "never") {
					if (user.cards_studied >= 200 && totalDays >= 3) {
						var answer = await DisplayAlert (
							             "Enjoying superflashcard?", string.Empty, "Yes", "Not really");
						// "Yes" leads to the rating request. "Not really" sets check_rate to "No",
						// so the user is not asked again, and then offers feedback through
						// AboutPage.
						if (answer) {
							var okRate = await DisplayAlert ("How about a rating on the App Store, then?", string.Empty, "Ok, sure", "No, thanks");

							// Agreeing sets check_rate to "Yes". Declining only resets
							// cards_studied to 0, so check_rate stays "never" and the prompt can
							// return after another 200 cards.
							if (okRate) {
				
								// Platforms other than iOS get RatingPage; iOS opens the store
								// review page.
								if (Device.OS != TargetPlatform.iOS)
								{
									await Navigation.PushModalAsync (new RatingPage ());
								}
								else
								{
									OpenRateThisApp();
								}


								user.check_rate = "Yes";

								userInfoItemDatabase.SaveUserInfo (user);

							} else {
								user.cards_studied = 0;
								userInfoItemDatabase.SaveUserInfo (user);

							}
						}
						else {
							user.check_rate = "No";
							userInfoItemDatabase.SaveUserInfo (user);
							var okFeedBack = await DisplayAlert ("Would you mind giving us some feedback?", string.Empty, "Ok, sure", "No, thanks");

							if (okFeedBack) {

								await Navigation.PushAsync (new AboutPage ());

							}
						}
					} else {
						ShowGoogleAds (user);
					}

				} else {
					ShowGoogleAds (user);
				}

			}
		}


		/// <summary>
		/// Shows an ad only when App.WillShowAds() allows it and the user has not removed ads.
		/// Android and Windows Phone replace this page's Content with the banner, so the quiz
		/// layout is no longer shown; other platforms push the ad page modally. Both paths record
		/// the time in App.LastTimeAdsShowed.
		/// </summary>
		public void ShowGoogleAds(sf_users user){
			if (App.WillShowAds () &&user.ads_removed==false) {
				if (Device.OS == TargetPlatform.Android||Device.OS==TargetPlatform.WinPhone) {
					Content = myBanner;
					App.LastTimeAdsShowed = DateTime.Now;
				} else {
					Navigation.PushModalAsync (admobPage);
					App.LastTimeAdsShowed = DateTime.Now;
				}
			} 
		}

		/// <summary>
		/// Builds the review page URI from Contants.iOSAppId and passes it to Device.OpenUri, which
		/// hands it to the system to open.
		/// </summary>
		public void OpenRateThisApp()
		{
			var uri = new Uri ("http://itunes.apple.com/WebObjects/MZStore.woa/wa/viewContentsUserReviews?id=" +Contants.iOSAppId+ "&pageNumber=0& sortOrdering=1&type=Purple+Software&mt=8");

			Device.OpenUri (uri);
		}


	}
}
