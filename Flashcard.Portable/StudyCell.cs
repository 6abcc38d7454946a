/*
 * Shows one flashcard inside a list cell, with four faces: front, back, front hint and back hint.
 * Each face is a bound text label stacked over an optional image built from bound bytes. The
 * integer state records which face is showing. Flipping, tapping the hint icon and OnAppearing
 * each change the face the same way: ChangeLayoutLabel hides the current face, then
 * CheckImageSourceAndChangeLayout reveals the next one. The Forgot and Got it buttons send the
 * card id through MessagingCenter, and the sound icon speaks the text of the visible face.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

using Xamarin.Forms;
namespace Flashcard.Portable
{
	public class StudyCell : ViewCell
	{
		SettingItemDatabase settingItemDatabase;
		Label frontLbl;
		Label backLbl;
		Label frontHintLbl;
		Label backHintLbl;
		Button forgotBtn;
		Button flipBtn;
		Button gotitBtn;
		setting currentSetting;
		Image frontImg;
		Image backImg;
		Image frontHintImg;
		Image backHintImg;
		FFImageLoading.Forms.CachedImage soundImg;
		FFImageLoading.Forms.CachedImage hintImg;
		Color frontTextColor;
		Color backTextColor;
		Color frontBackgroundColor;
		Color backBackgroundColor;
		Grid contentCardsGrid;
		Grid grid;
		/// <summary>
		/// Which face is visible: 0 is front, 1 is back, 2 is front hint and 3 is back hint. Every
		/// handler branches on it and writes the new value after switching.
		/// </summary>
		int state = 0;

		/// <summary>
		/// Maps the color names stored in the settings row to Color values. Lookups are exact and
		/// case-sensitive, so a stored name that is not one of these keys throws
		/// KeyNotFoundException in the constructor.
		/// </summary>
		Dictionary<string, Color> nameToColor = new Dictionary<string, Color>
		{
			{ "Aqua",   Color.Aqua },
			{ "Black",  Color.Black },
			{ "Blue",   Color.Blue },
			{ "Fuschia",    Color.Fuchsia },
			{ "Gray",   Color.Gray },
			{ "Green",  Color.Green },
			{ "Lime",   Color.Lime },
			{ "Maroon",  Color.Maroon },
			{ "Navy",   Color.Navy },
			{ "Olive",  Color.Olive },
			{ "Purple", Color.Purple },
			{ "Red",    Color.Red },
			{ "Silver",     Color.Silver },
			{ "Teal",   Color.Teal },
			{ "White",  Color.White },
			{ "Yellow", Color.Yellow},
			{ "Transparent", Color.Transparent},
			{ "Pink", Color.Pink},
		};
		StackLayout layout = new StackLayout { VerticalOptions = LayoutOptions.FillAndExpand };

		public StudyCell ()
		{
			settingItemDatabase = new SettingItemDatabase();
			currentSetting = new setting();
			// The settings row with id 1 supplies the four face colors, and it is read each time a
			// cell is built.
			currentSetting = settingItemDatabase.GetItemById(1);
			frontTextColor = nameToColor[currentSetting.front_text_color];
			backTextColor = nameToColor[currentSetting.back_text_color];
			frontBackgroundColor = nameToColor[currentSetting.front_background];
			backBackgroundColor = nameToColor[currentSetting.back_background];

			forgotBtn = CreateButton ("Forgot", LayoutOptions.StartAndExpand);
			flipBtn = CreateButton ("Flip", LayoutOptions.CenterAndExpand);
			gotitBtn = CreateButton ("Got it", LayoutOptions.EndAndExpand);

			// Device.OnPlatform takes the iOS, Android and Windows Phone values in that order, so
			// only Windows Phone loads these files from Assets.
			forgotBtn.Image = new FileImageSource {File = Device.OnPlatform ("forgotBtn.png", "forgotBtn.png", "Assets\\forgotBtn.png")};
			flipBtn.Image = new  FileImageSource {File = Device.OnPlatform ("flipBtn.png", "flipBtn.png", "Assets\\flip.png")};
			gotitBtn.Image = new  FileImageSource {File = Device.OnPlatform ("gotitBtn.png", "gotitBtn.png", "Assets\\gotitBtn.png")};
			soundImg = new FFImageLoading.Forms.CachedImage {
				Source = ImageSource.FromFile(Device.OnPlatform("sound.png","sound.png","Assets\\sound.png")),
				HorizontalOptions = LayoutOptions.End,
				VerticalOptions = LayoutOptions.Start,
				WidthRequest = Device.OnPlatform(40,40,60),
			};
			hintImg = new FFImageLoading.Forms.CachedImage {
				Source =ImageSource.FromFile(Device.OnPlatform("hint.png","hint.png","Assets\\hint.png")),
				HorizontalOptions = LayoutOptions.Start,
				VerticalOptions = LayoutOptions.Start,
				WidthRequest = Device.OnPlatform(40,40,50),
			};
			frontImg = new Image {Aspect = Aspect.AspectFill};
			backImg = new Image {Aspect = Aspect.AspectFill};
			frontHintImg = new Image {Aspect = Aspect.AspectFill};
			backHintImg = new Image {Aspect = Aspect.AspectFill};

			// Each image binds to a byte-array property of the cell's BindingContext. Null bytes
			// leave Source null, which CheckImageSourceAndChangeLayout treats as a face without an
			// image.
			frontImg.SetBinding(Image.SourceProperty, new Binding("front_image", BindingMode.OneWay, new ByteArrayToImageConverter()));
			backImg.SetBinding(Image.SourceProperty, new Binding("back_image", BindingMode.OneWay, new ByteArrayToImageConverter()));
			frontHintImg.SetBinding(Image.SourceProperty, new Binding("front_hint_image", BindingMode.OneWay, new ByteArrayToImageConverter()));
			backHintImg.SetBinding(Image.SourceProperty, new Binding("back_hint_image", BindingMode.OneWay, new ByteArrayToImageConverter()));

			// The argument is a binding path. Only the front label starts with visible text, and
			// the other faces stay transparent until they are shown.
			frontLbl = CreateLabel ("front" , Color.Black);
			backLbl = CreateLabel ("back" , Color.Transparent);
			frontHintLbl = CreateLabel ("front_hint" , Color.Transparent);
			backHintLbl = CreateLabel ("back_hint" , Color.Transparent);
			// The card id kept in the front label's ClassId is what Forgot and Got it report.
			frontLbl.SetBinding (ClassIdProperty, "card_id");

			// All four labels sit in the same grid cell and overlap, so a face is hidden by making
			// its text transparent rather than by removing it.
			contentCardsGrid = new Grid {
				BackgroundColor = Color.Transparent,
				VerticalOptions = LayoutOptions.FillAndExpand,
				Padding = new Thickness(30,30,30,10),
				Children= { frontLbl,backLbl,frontHintLbl,backHintLbl,
				}
			};
			// The images, the label grid and the two icons share one cell, and children added
			// later draw on top.
			grid = new Grid
			{
				Children = {
					frontImg,backImg,frontHintImg,backHintImg,contentCardsGrid,hintImg,soundImg
				}
			};

			layout = new StackLayout {
				Orientation = StackOrientation.Vertical,
				Children = {
					new StackLayout {
						Children={grid},
						VerticalOptions = LayoutOptions.CenterAndExpand,
						BackgroundColor = Color.White,
					},
					new Label {
						HeightRequest =2,
						BackgroundColor = Color.Silver,
					},
					new StackLayout {
						Orientation = StackOrientation.Horizontal,
						BackgroundColor = Color.White,
						Children = {forgotBtn,flipBtn,gotitBtn},
						VerticalOptions=LayoutOptions.End,
					},
					new Label {
						HeightRequest =5,
						BackgroundColor = Color.Silver,
					},
				}
			};
			if (Device.OS == TargetPlatform.WinPhone) {
				layout.Padding = new Thickness (10, 0, 0, 0);
			}

			View = layout;


			flipBtn.Clicked += flipBtn_Clicked;
			gotitBtn.Clicked += gotitBtn_Clicked;
			forgotBtn.Clicked += forgotBtn_Clicked;

			var soundTap = new TapGestureRecognizer (); 
			soundTap.Tapped += soundTap_Tapped;
			soundImg.GestureRecognizers.Add (soundTap);
			var hintTap = new TapGestureRecognizer ();
			hintTap.Tapped += hintTap_Tapped;
			hintImg.GestureRecognizers.Add (hintTap);
		}


		/// <summary>
		/// Toggles between the current main face and its hint: 0 goes to 2 and back, 1 goes to 3
		/// and back. Hint faces always use black text on white.
		/// </summary>
		void hintTap_Tapped (object sender, EventArgs e)
		{
			DependencyService.Get<ITextToSpeech> ().StopSpeak ();
			if (state == 0) {
				ChangeLayoutLabel (frontLbl ,frontImg );
				CheckImageSourceAndChangeLayout(frontHintImg,frontHintLbl,Color.Black,Color.White);
				state = 2;
			} else if (state == 1) {
				ChangeLayoutLabel (backLbl ,backImg );
				CheckImageSourceAndChangeLayout(backHintImg,backHintLbl,Color.Black,Color.White);
				state = 3;
			} else if (state == 2) {
				ChangeLayoutLabel (frontHintLbl ,frontHintImg );
				CheckImageSourceAndChangeLayout(frontImg,frontLbl,frontTextColor,frontBackgroundColor);
				state = 0;
			} else {
				ChangeLayoutLabel (backHintLbl ,backHintImg );
				CheckImageSourceAndChangeLayout(backImg,backLbl,backTextColor,backBackgroundColor);
				state = 1;
			}
		}


		void soundTap_Tapped (object sender, EventArgs e)
		{

			PlayTTS ();
		}

		/// <summary>
		/// Stops any speech, then publishes the card id under "incorrect". ClassId stays null when
		/// the bound card_id is null, and then nothing is sent.
		/// </summary>
		void forgotBtn_Clicked (object sender, EventArgs e)
		{
			DependencyService.Get<ITextToSpeech> ().StopSpeak ();
			App.cardId = frontLbl.ClassId;
			if (App.cardId != null) {
				MessagingCenter.Send (App.cardId, "incorrect");
			}
		}

		/// <summary>
		/// Same as Forgot, but publishes under "correct".
		/// </summary>
		void gotitBtn_Clicked (object sender, EventArgs e)
		{
			DependencyService.Get<ITextToSpeech> ().StopSpeak ();
			App.cardId = frontLbl.ClassId;
			if (App.cardId != null) {
				MessagingCenter.Send (App.cardId, "correct");
			}
		}

		void flipBtn_Clicked (object sender, EventArgs e)
		{

			DependencyService.Get<ITextToSpeech> ().StopSpeak ();
			FlipCards ();

		}
		/// <summary>
		/// Reapplies the colors, image and caption of the current face. On the two main faces it
		/// also shows the hint icon only when that face's hint text is not blank.
		/// </summary>
		protected override void OnAppearing() 
		{
			if (state == 0) 
			{
				CheckImageSourceAndChangeLayout (frontImg,frontLbl,frontTextColor,frontBackgroundColor);
				CheckHintIsNullOrEmpty (frontHintLbl);
			} 
			else if (state == 1) 
			{
				CheckImageSourceAndChangeLayout (backImg,backLbl,backTextColor,backBackgroundColor);
				CheckHintIsNullOrEmpty (backHintLbl);
			} 
			else if (state == 2) 
			{
				CheckImageSourceAndChangeLayout (frontHintImg,frontHintLbl,Color.Black, Color.White);
			} 
			else
			{
				CheckImageSourceAndChangeLayout (backHintImg,backHintLbl,Color.Black, Color.White);
			}
			base.OnAppearing ();
		}

		/// <summary>
		/// Wraps the bound bytes in a fresh MemoryStream each time the image source opens its
		/// stream, and a null value yields no image.
		/// </summary>
		public class ByteArrayToImageConverter : IValueConverter
		{
			public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
			{
				if (value!=null) 
				{
					byte[] imageAsBytes = (byte[])value;
					return ImageSource.FromStream(() => new MemoryStream(imageAsBytes));
				}
				return null;
			}

			public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
			{
				// The bindings that use this converter are OneWay, so this direction is not used
				// by them.
				throw new NotImplementedException();
			}
		}
		//Create label with setting
		public Label CreateLabel(string text,Color color) 
		{
			// Gives every label the same large, centered, word-wrapped style, with the text coming
			// from the binding.
			Label label = new Label 
			{
				TextColor = color,
				FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Label)),
				VerticalOptions = LayoutOptions.Center,
				HorizontalOptions = LayoutOptions.Center,
				XAlign = TextAlignment.Center,
				YAlign = TextAlignment.Center,
				LineBreakMode = LineBreakMode.WordWrap,

			};
			label.SetBinding (Label.TextProperty, text);
			return label;
		}
		//Create button
		public Button CreateButton(string text,LayoutOptions layoutOption)
		{
			Button btn =  new Button {
				Text = Device.OnPlatform (text ?? "", text ?? "", text),
				FontAttributes = FontAttributes.Bold,
				FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
				BorderWidth = 1,
				BorderColor = Color.White,
				BorderRadius = 15,
				BackgroundColor = Color.White,
				VerticalOptions = LayoutOptions.Center,
				HorizontalOptions = layoutOption,                    
			};
			// Sizes the three buttons on iOS so they fit side by side across the screen.
			if (Device.OS == TargetPlatform.iOS) {
				btn.WidthRequest = App.ScreenWidth/3-5;
			}

			return btn;
		}
		/// <summary>
		/// Hides a face by making its text and background transparent and hiding its image. The
		/// label keeps its place in the layout.
		/// </summary>
		public void ChangeLayoutLabel(Label label,Image image)
		{
			label.TextColor=Color.Transparent;
			image.IsVisible = false;
			label.BackgroundColor = Color.Transparent;
		}

		/// <summary>
		/// Without an image, shows the label in the given text color and paints the whole card with
		/// the given background. In either case the text is then cleaned by RemoveBrTag, so the
		/// label's text must not be null.
		/// </summary>
		public void CheckImageSourceAndChangeLayout(Image image,Label label,Color textColor,Color backgroundColor)
		{
			if (image.Source == null) 
			{
				label.TextColor=textColor;
				grid.BackgroundColor = backgroundColor;
			} 
			else
			{
				image.IsVisible = true;
				// With an image, the label moves onto the image grid and becomes a caption: white
				// text on 50% black, at the bottom, over a square grid as wide as the screen.
				// A label already moved onto the image grid, on an earlier display, stays there.
				if (contentCardsGrid.Children.Remove (label))
					grid.Children.Add (label);
				grid.WidthRequest = App.ScreenWidth;
				grid.HeightRequest = App.ScreenWidth;
				label.VerticalOptions = LayoutOptions.EndAndExpand;
				label.HorizontalOptions = LayoutOptions.CenterAndExpand;
				label.TextColor = Color.White;
				label.BackgroundColor = Color.Black.MultiplyAlpha (0.5);
			}
			// Assigning Text directly replaces the bound text with the cleaned copy.
			label.Text = RemoveBrTag (label.Text);
		}
		public void CheckHintIsNullOrEmpty(Label label)
		{
			// The hint icon is shown only when the given hint label has non-blank text.
			if (string.IsNullOrEmpty (label.Text) || string.IsNullOrWhiteSpace (label.Text)) {
				hintImg.IsVisible = false;
			} else {
				hintImg.IsVisible = true;
			}
		}

		/// <summary>
		/// Turns HTML line breaks into newlines, collapses runs of newlines and changes U+00A0
		/// no-break spaces to plain spaces. For example, "a&lt;br&gt;&lt;br&gt;b" becomes "a\n\nb"
		/// and then "a\nb". Three newlines in a row end as two, because each Replace runs only
		/// once, left to right.
		/// </summary>
		public string RemoveBrTag(string input)
		{
			return  input.Replace("<br/>", "\n")
				.Replace("<br>", "\n")
				.Replace("</br>", "\n")
				.Replace("\n\n\n\n", "\n")
				.Replace("\n\n", "\n")
				.Replace((char) 160, ' ');
		}


		/// <summary>
		/// Flipping from a hint face goes to the opposite main face: 2 goes to 1 and 3 goes to 0.
		/// Afterwards the new state is always 0 or 1, so the hint icon is refreshed for that face.
		/// </summary>
		public void FlipCards()
		{
			if (state == 0) {
				ChangeLayoutLabel (frontLbl, frontImg);
				CheckImageSourceAndChangeLayout (backImg,backLbl,backTextColor,backBackgroundColor);
				state=1;
			} else if (state == 1) {
				ChangeLayoutLabel (backLbl, backImg);
				CheckImageSourceAndChangeLayout (frontImg,frontLbl,frontTextColor,frontBackgroundColor);
				state=0;
			} else if (state == 2) {
				ChangeLayoutLabel (frontHintLbl, frontHintImg);
				CheckImageSourceAndChangeLayout (backImg,backLbl,backTextColor,backBackgroundColor);
				state=1;
			} else {
				ChangeLayoutLabel (backHintLbl, backHintImg);
				CheckImageSourceAndChangeLayout (frontImg,frontLbl,frontTextColor,frontBackgroundColor);
				state=0;
			}


			if (state == 1) {
				CheckHintIsNullOrEmpty (backHintLbl);
			} else if (state == 0) {
				CheckHintIsNullOrEmpty (frontHintLbl);
			}

		}
		/// <summary>
		/// Both branches speak the text of the visible face. They differ only in what they write to
		/// App.handleTap: 1 on the first call and 2 on every call after that.
		/// </summary>
		public void PlayTTS()
		{
			if (App.handleTap == 0) {//this is for the first time clicking
				App.handleTap = 1;
				if (state == 0) {
					Speak (frontLbl.Text);
				} else if (state == 1) {
					Speak (backLbl.Text);
				} else if (state == 2) {
					Speak (frontHintLbl.Text);
				} else {
					Speak (backHintLbl.Text);
				}
				return;
			}
			//when  clicking after the first time
			App.handleTap = 2;
			if (state == 0) {
				Speak (frontLbl.Text);
			} else if (state == 1) {
				Speak (backLbl.Text);
			} else if (state == 2) {
				Speak (frontHintLbl.Text);
			} else {
				Speak (backHintLbl.Text);
			}

		}

		/// <summary>
		/// iOS speaks through the cross-platform TTS plugin, while the other platforms use the
		/// ITextToSpeech service. StopSpeak in the handlers reaches only that service.
		/// </summary>
		public void Speak(string text)
		{
			if (Device.OS == TargetPlatform.iOS) {
				Refractored.Xam.TTS.CrossTextToSpeech.Current.Speak (text);
			} else {
				DependencyService.Get<ITextToSpeech> ().Speak (text);
			}
		}
	}

}
