/*
 * Shows one flashcard's details: one colored bar and one label for each recorded study attempt,
 * then a front panel and a back panel. The constructor reads the card's study history and the
 * setting row with id 1 once, builds the whole layout and wires the events. OnAppearing reloads
 * the card from the database each time the page shows, then styles each panel from its image or
 * from the setting colors. Edit opens CardEditPage with the loaded card bound to it. Speaker icons
 * send a panel's text to the platform's ITextToSpeech service.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Xamarin.Forms;

namespace Flashcard.Portable
{
	public class CardPage : ContentPage
	{
        /// <summary>
        /// The progress database is used only in the constructor; the card database is read again
        /// on every OnAppearing.
        /// </summary>
        private StudyProgressItemDatabase progressDatabase;
        private CardItemDatabase cardItemDatabase;
        private SettingItemDatabase settingItemDatabase;
        StackLayout layout = new StackLayout { Orientation=StackOrientation.Vertical, Padding = new Thickness(10, 10, 10, 10), Spacing = 10 };
        StackLayout header;
        /// <summary>
        /// AspectFill crops the picture to fill the panel rather than leaving empty bands.
        /// </summary>
        Image frontImage = new Image{Aspect=Aspect.AspectFill};
        Image backImage = new Image{Aspect=Aspect.AspectFill};
        Grid frontGrid;
        Grid backGrid;
        Button backPage = new Button { Text = "Back", VerticalOptions = LayoutOptions.Center, HorizontalOptions = LayoutOptions.StartAndExpand, BorderWidth = 0.5, BorderRadius=10, WidthRequest=100 };
        Button editPage = new Button { Text = "Edit", VerticalOptions = LayoutOptions.Center, HorizontalOptions = LayoutOptions.EndAndExpand,BorderWidth = 0.5,BorderRadius=10, WidthRequest=100 };
        Label title = new Label { Text = "Card Detail", VerticalOptions = LayoutOptions.Center,HorizontalOptions = LayoutOptions.Center};
        /// <summary>
        /// Set from the constructor argument; it is the key for reloading the card and for opening
        /// the editor.
        /// </summary>
        int card_id;
        Label description = new Label{ Text="Card study history", FontFamily = "HelveticaNeue-Medium", FontAttributes=FontAttributes.Bold, FontSize=Device.GetNamedSize(NamedSize.Medium, typeof(Label))};
        Label frontLbl = new Label{Text="Front",FontSize=Device.GetNamedSize(NamedSize.Micro, typeof(Label))};
        Label backLbl = new Label{Text="Back",FontSize=Device.GetNamedSize(NamedSize.Micro, typeof(Label))};
        Label frontText = new Label{VerticalOptions = LayoutOptions.FillAndExpand,FontSize=Device.GetNamedSize(NamedSize.Large, typeof(Label)),XAlign = TextAlignment.Center,YAlign=TextAlignment.Center };
        Label backText =  new Label{ VerticalOptions = LayoutOptions.FillAndExpand, TextColor = Color.Blue,FontSize=Device.GetNamedSize(NamedSize.Medium, typeof(Label)),XAlign = TextAlignment.Center,YAlign=TextAlignment.Center};
	    /// <summary>
	    /// Device.OnPlatform takes the iOS, Android and Windows Phone values in that order, so
	    /// Windows Phone loads the icon from Assets and draws it 70 wide instead of 40.
	    /// </summary>
	    Image soundfront = new Image{Source=ImageSource.FromFile(Device.OnPlatform("sound.png", "sound.png", "Assets\\sound.png")), VerticalOptions = LayoutOptions.StartAndExpand, HorizontalOptions=LayoutOptions.EndAndExpand, WidthRequest=Device.OnPlatform(40, 40, 70)};
	    Image soundback = new Image{Source=ImageSource.FromFile(Device.OnPlatform("sound.png", "sound.png", "Assets\\sound.png")), VerticalOptions = LayoutOptions.StartAndExpand, HorizontalOptions=LayoutOptions.EndAndExpand, WidthRequest=Device.OnPlatform(40, 40, 70)};
        /// <summary>
        /// Holds an empty card until OnAppearing loads the stored one; Edit binds whatever this
        /// holds when it is clicked.
        /// </summary>
        sf_card card = new sf_card();
        /// <summary>
        /// Read once in the constructor and not reloaded in OnAppearing.
        /// </summary>
        setting currentSetting;
        /// <summary>
        /// Turns color names stored in settings into Xamarin colors; a background or text-color
        /// setting that is not one of these keys makes the lookups in OnAppearing throw
        /// KeyNotFoundException.
        /// </summary>
        Dictionary<string, Color> nameToColor = new Dictionary<string, Color> {
            { "Aqua", Color.Aqua },
            { "Black", Color.Black },
            { "Blue", Color.Blue },
            { "Fuschia", Color.Fuchsia },
            { "Gray", Color.Gray },
            { "Green", Color.Green },
            { "Lime", Color.Lime },
            { "Maroon", Color.Maroon },
            { "Navy", Color.Navy },
            { "Olive", Color.Olive },
            { "Purple", Color.Purple },
            { "Red", Color.Red },
            { "Silver", Color.Silver },
            { "Teal", Color.Teal },
            { "White", Color.White },
            { "Yellow", Color.Yellow },
            { "Transparent", Color.Transparent },
            { "Pink", Color.Pink }
        };

        string frontLanguage;
        string backLanguage;

        /// <summary>
        /// The front and back arguments are not read; both texts come from the database in
        /// OnAppearing.
        /// </summary>
        public CardPage(string front, string back,int cardId)
		{
		    this.progressDatabase = new StudyProgressItemDatabase();
            this.cardItemDatabase = new CardItemDatabase();
            this.settingItemDatabase = new SettingItemDatabase();
            Title = "Card detail";
            // The history is read only here, so it is not refreshed when the page reappears after
            // editing.
            IEnumerable<study_progress> studyProgresses = progressDatabase.GetStudyProgressByCardID(cardId);
            currentSetting = settingItemDatabase.GetItemById(1);
            card_id = cardId;
            layout = new StackLayout();
            // On Windows Phone the page is closed with PopModalAsync and draws its own header with
            // Back and Edit; other platforms put Edit in the toolbar instead.
            if (Device.OS == TargetPlatform.WinPhone){
                header = new StackLayout{ WidthRequest = App.ScreenWidth / 1, Orientation = StackOrientation.Horizontal,  Children = { backPage, title, editPage} };
                layout.Children.Add(header);
            }else{
                ToolbarItem editToolbar = new ToolbarItem{ Text = "Edit" };
                editToolbar.Clicked += editPage_Clicked;
                ToolbarItems.Add(editToolbar);
            }
            layout.Children.Add(description);
            // The handlers are attached on every platform, but these buttons are only added to the
            // layout on Windows Phone.
            backPage.Clicked += backPage_Clicked;
            editPage.Clicked += editPage_Clicked;
            // The two rows run in parallel: the bar at index i in the first row and the label at
            // index i in the second describe the same attempt.
            StackLayout horizontalGridRight = new StackLayout { Orientation = StackOrientation.Horizontal, Padding = new Thickness(20, 10, 20, 10), Spacing = 20 };
            StackLayout horizontalGridWrong = new StackLayout { Orientation = StackOrientation.Horizontal, Padding = new Thickness(20, 10, 20, 10), Spacing = 20 };
          
		    // Example: attempts right, wrong, right give bars green, red, green above "Got it",
		    // "Forgot", "Got it"; an empty history leaves both rows empty.
		    foreach (var studyProgress in studyProgresses)
            {
                    if (studyProgress.right_answer)
                    {
                        horizontalGridRight.Children.Add(new Grid{BackgroundColor = Color.Green, HeightRequest=100, WidthRequest=50});
                        horizontalGridWrong.Children.Add(new Label{Text="Got it"});
                    }else{
                        horizontalGridRight.Children.Add(new Grid{BackgroundColor = Color.Red, HeightRequest=100, WidthRequest=50});
                        horizontalGridWrong.Children.Add(new Label{Text="Forgot"});
                    }
                
            }
            layout.Children.Add(horizontalGridRight);
            layout.Children.Add(horizontalGridWrong);

            // Children added without a row or column all share the single cell, so each later one
            // is drawn over the earlier: image at the back, then text, then the speaker icon.
            frontGrid = new Grid{ HeightRequest = 200 };
            frontGrid.Children.Add(frontImage);
            frontGrid.Children.Add(new ScrollView{Content=frontText, Padding=new Thickness(15, 25, 15, 15)});
            frontGrid.Children.Add(soundfront);
           
            backGrid = new Grid{ HeightRequest = 200 };
            backGrid.Children.Add(backImage);
            backGrid.Children.Add(new ScrollView{ Content=backText, Padding=new Thickness(15, 25, 15, 15)});
            backGrid.Children.Add(soundback);
           
            layout.Children.Add(frontLbl);
            layout.Children.Add(frontGrid);
            layout.Children.Add(backLbl);
            layout.Children.Add(backGrid);
            Content = new ScrollView { Content = layout };
            // Only a tap on the speaker icon speaks, not a tap anywhere on the panel.
            var frontTap = new TapGestureRecognizer();
            frontTap.Tapped += frontTapSound_Tapped;
            soundfront.GestureRecognizers.Add(frontTap);
            var backTap = new TapGestureRecognizer();
            backTap.Tapped += backTapSound_Tapped;
            soundback.GestureRecognizers.Add(backTap);
        }

        /// <summary>
        /// Resolves ITextToSpeech through DependencyService on each tap and speaks the label text
        /// as shown, after RemoveBrTag.
        /// </summary>
        void backTapSound_Tapped(object sender, EventArgs e)
        {
            Xamarin.Forms.DependencyService.Get<ITextToSpeech>().Speak(backText.Text);
        }

        void frontTapSound_Tapped(object sender, EventArgs e)
        {
            Xamarin.Forms.DependencyService.Get<ITextToSpeech>().Speak(frontText.Text);
        }

        /// <summary>
        /// Both branches open the same editor with the current card as binding context; they differ
        /// only in pushing modally on Windows Phone and onto the navigation stack elsewhere.
        /// </summary>
        void editPage_Clicked(object sender, EventArgs e)
        {
            if (Device.OS == TargetPlatform.WinPhone)
            {
                CardEditPage cardEditPage = new CardEditPage(card_id);
                cardEditPage.BindingContext = card;
                Navigation.PushModalAsync(cardEditPage);
            }else{
                CardEditPage cardEditPage = new CardEditPage(card_id);
                cardEditPage.BindingContext = card;
                Navigation.PushAsync(cardEditPage);
            }
        }

        /// <summary>
        /// Reachable only on Windows Phone, the one platform where this button is placed in the
        /// layout.
        /// </summary>
        void backPage_Clicked(object sender, EventArgs e)
        {
            Navigation.PopModalAsync();
        }

        /// <summary>
        /// Returning true suppresses the default back handling, so the hardware back closes the
        /// page the way it was opened: modally on Windows Phone, pushed elsewhere.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            if (Device.OS == TargetPlatform.WinPhone)
                Navigation.PopModalAsync();
            else
                Navigation.PopAsync();
            return true;
        }


        /// <summary>
        /// Runs every time the page shows, including on return from the editor, so edits to the
        /// card appear here.
        /// </summary>
        protected override void OnAppearing()
        {
            card = cardItemDatabase.GetItemById(card_id); 
            frontLanguage=currentSetting.front_language;
            backLanguage=currentSetting.back_language;
            // The speaker icon for a side is shown only when that side's language is exactly
            // "English".
            if (frontLanguage == "English")
            {
                soundfront.IsVisible = true;

            }
            else{
                soundfront.IsVisible = false;
            }
            if (backLanguage == "English")
            {
                soundback.IsVisible = true;
            }
            else{
                soundback.IsVisible = false;
            }
            card = cardItemDatabase.GetItemById(card_id);
            frontText.Text = RemoveBrTag(card.front);
            backText.Text = RemoveBrTag(card.back);
                // With an image, the picture fills the panel and the text moves to the bottom on a
                // half-transparent black strip in white, so it stays readable over any picture.
                if (card.front_image!=null)
                {
                    // The factory builds a new MemoryStream over the byte array each time the
                    // image source asks for one.
                    frontImage.Source = ImageSource.FromStream(() => new MemoryStream(card.front_image));
                    frontText.VerticalOptions = LayoutOptions.EndAndExpand;
                    frontText.TextColor = Color.White;
                    frontText.BackgroundColor = Color.Black.MultiplyAlpha(0.5);
                    frontGrid.BackgroundColor = Color.White;
                }
                else
                {
                    // Without an image, the text is centered and the panel and label take the
                    // background and text colors from settings.
                    frontText.VerticalOptions = LayoutOptions.CenterAndExpand;
                    frontGrid.BackgroundColor = nameToColor[currentSetting.front_background];
                    frontText.BackgroundColor = nameToColor[currentSetting.front_background];
                    frontText.TextColor = nameToColor[currentSetting.front_text_color];
                }

                if (card.back_image!=null)
                {
                    backImage.Source = ImageSource.FromStream(() => new MemoryStream(card.back_image));
                    backText.VerticalOptions = LayoutOptions.EndAndExpand;
                    backText.TextColor = Color.White;
                    backText.BackgroundColor = Color.Black.MultiplyAlpha(0.5);
                    backGrid.BackgroundColor = Color.White;
                }
                else
                {
                    backText.VerticalOptions = LayoutOptions.CenterAndExpand;
                    backGrid.BackgroundColor = nameToColor[currentSetting.back_background];
                    backText.BackgroundColor = nameToColor[currentSetting.back_background];
                    backText.TextColor = nameToColor[currentSetting.back_text_color];
                }
            base.OnAppearing ();  
        }
	    protected override void OnDisappearing ()
		{
		    base.OnDisappearing ();  
        }
        /// <summary>
        /// Turns HTML line breaks stored in card text into newlines for a Label and swaps
        /// non-breaking spaces for plain spaces.
        /// </summary>
        public string RemoveBrTag(string input)
        {
            // The replacements run left to right; for example "a<br/><br/><br/>b" becomes
            // "a\n\n\nb", the four-newline step finds nothing, and the two-newline step leaves
            // "a\n\nb".
            return input.Replace("<br/>", "\n").Replace("<br>", "\n").Replace("</br>", "\n").Replace("\n\n\n\n", "\n").Replace("\n\n", "\n").Replace("\u00A0", " ");
        }
	    		
	}
}
