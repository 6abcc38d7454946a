/*
 * Runs one study session over a set of flashcards. Each card is shown as a view that can be
 * switched between front, back and their hints, and the user answers it with "Got it" or "Forgot".
 * OnAppearing narrows the incoming cards for the two review modes and copies them into
 * displayCard, the cards of the current round, and remainCard, the cards not yet answered
 * correctly. ShowLayout then adds one view per card through CreateLayout. Each answer removes its
 * view and updates remainCard and cardsCount; only in the first round does it also write a
 * progress row and move the card between boxes with a new expiry date. When a round ends,
 * DisplayAlert either starts a new round from the forgotten cards or pops the page, and a
 * study-session row is written whenever the page disappears.
 */
using FFImageLoading.Forms;
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Refractored.Xam.TTS;
using Flashcard.Portable;

namespace Flashcard.Portable
{
    /// <summary>
    /// Page-wide session state lives in the fields below, while each card's shown side lives in a
    /// local captured by the handlers that CreateLayout attaches to that card.
    /// </summary>
    public class StudyModePageIOS : ContentPage
    {
        SettingItemDatabase settingItemDatabase;
        StudyProgressItemDatabase studyProgressItemDatabase;
        StudySessionItemDatabase studySessionItemDatabase;
        CardItemDatabase cardItemDatabase;
        UserInfoItemDatabase userInfoItemDatabase;
        Color frontTextColor;
        Color backTextColor;
        Color frontBackgroundColor;
        Color backBackgroundColor;
        setting currentSetting;
        study_session currentStudySession;
        Button shuffleBtn;
        Button boxPickerBtn,textSizebtn;
        Dictionary<string, NamedSize> nameToNamedSize;
        StackLayout pageLayout, layout, header;
        Xamarin.Forms.ScrollView scrollView;
        FileImageSource forgotImg, flipImg, gotitImg;
        /// <summary>
        /// Maps colour names stored in the setting row to Xamarin.Forms colours. The constructor
        /// indexes it directly, so a stored name missing here makes the page throw
        /// KeyNotFoundException while it is being built. That includes any spelling other than the
        /// key "Fuschia".
        /// </summary>
        Dictionary<string, Color> nameToColor;
        /// <summary>
        /// Number of cards answered in the current round; the round is over when it equals
        /// displayCard.Count.
        /// </summary>
        int cardsCount;
        int currentCardsetId;
        /// <summary>
        /// Box filter picked in the header: -1 stands for all boxes, 0 to 4 for a single box.
        /// </summary>
        int boxNum;
        bool isCardsetExpired;
        /// <summary>
        /// True until the user chooses to keep studying forgotten cards; answers reach the database
        /// only while it is true.
        /// </summary>
        bool isFirstCircle;
        bool isAllExpired;
        /// <summary>
        /// All cards of this session after the review filter; the box picker and OnAppearing build
        /// displayCard and remainCard from it.
        /// </summary>
        IEnumerable<sf_card> itemCards;
        /// <summary>
        /// The two lists are separate copies, so removing a card from remainCard leaves the length
        /// of the current round unchanged.
        /// </summary>
        List<sf_card> displayCard;
        List<sf_card> remainCard;
        AdmobPage admobPage;
        public StudyModePageIOS(IEnumerable<sf_card> listCards,bool isExpiredReview, bool isCardsetExpriedReview)
        {
            settingItemDatabase = new SettingItemDatabase();
            studyProgressItemDatabase = new StudyProgressItemDatabase();
            studySessionItemDatabase = new StudySessionItemDatabase();
            cardItemDatabase = new CardItemDatabase();
            userInfoItemDatabase = new UserInfoItemDatabase();
            currentSetting = new setting();
            currentStudySession = new study_session();
            shuffleBtn = new Button() { VerticalOptions = LayoutOptions.CenterAndExpand, Text = "Shuffle", HorizontalOptions = LayoutOptions.Fill,Font = Font.SystemFontOfSize(NamedSize.Medium) };
            boxPickerBtn = new Button() { Text = "All boxes", HorizontalOptions = LayoutOptions.Start,Font = Font.SystemFontOfSize(NamedSize.Medium) };
            nameToNamedSize = new Dictionary<string, NamedSize>()
            {
                {"Small",NamedSize.Small },{"Large",NamedSize.Large },{"Medium",NamedSize.Medium },{"Micro",NamedSize.Micro }
            };
            textSizebtn = new Button() { VerticalOptions = LayoutOptions.CenterAndExpand, Text="Size", HorizontalOptions = LayoutOptions.Fill,Font = Font.SystemFontOfSize(NamedSize.Medium) };
            pageLayout = new StackLayout() { Orientation = StackOrientation.Vertical };
            layout = new StackLayout() { Padding = new Thickness(0, 0, 0, 0) };
            scrollView = new Xamarin.Forms.ScrollView();
            // Device.OnPlatform takes the iOS, Android and Windows values in that order; only
            // Windows reads from the Assets folder, and its flip image has a different file name.
            forgotImg = new FileImageSource() { File = Device.OnPlatform<string>("forgotBtn.png", "forgotBtn.png", "Assets\\forgotBtn.png") };
            flipImg = new FileImageSource() { File = Device.OnPlatform<string>("flipBtn.png", "flipBtn.png", "Assets\\flip.png") };
            gotitImg = new FileImageSource() { File = Device.OnPlatform<string>("gotitBtn.png", "gotitBtn.png", "Assets\\gotitBtn.png") };
            nameToColor = new Dictionary<string, Color>()
            {
                {"Aqua",Color.Aqua},
                {"Black",Color.Black},
                {"Blue",Color.Blue},
                {"Fuschia",Color.Fuchsia},
                {"Gray",Color.Gray},
                {"Green",Color.Green},
                {"Lime",Color.Lime},
                {"Maroon",Color.Maroon},
                {"Navy",Color.Navy},
                {"Olive",Color.Olive},
                {"Purple",Color.Purple},
                {"Red",Color.Red},
                {"Silver",Color.Silver},
                {"Teal",Color.Teal},
                {"White",Color.White},
                {"Yellow",Color.Yellow},
                {"Transparent",Color.Transparent},
                {"Pink",Color.Pink},
            };
            itemCards = new List<sf_card>();
            displayCard = new List<sf_card>();
            remainCard = new List<sf_card>();
            admobPage = new AdmobPage();
            Title = "Study";
            isCardsetExpired = isCardsetExpriedReview;
            isAllExpired = isExpiredReview;
            itemCards = listCards;
            BackgroundColor = Color.Silver;
            currentCardsetId = App.currentCardsetID;
            // The setting row with id 1 supplies the card colours here and the box periods later
            // read by GetTimeSpanExpired.
            currentSetting = settingItemDatabase.GetItemById(1);
            frontTextColor = nameToColor[currentSetting.front_text_color];
            backTextColor = nameToColor[currentSetting.back_text_color];
            frontBackgroundColor = nameToColor[currentSetting.front_background];
            backBackgroundColor = nameToColor[currentSetting.back_background];
            header = new StackLayout
            {
                BackgroundColor = Color.White,
                Orientation = StackOrientation.Horizontal,
                Padding = new Thickness(10, 0, 10, 0),
                Children =
                {
                    boxPickerBtn,
                    new StackLayout
                    {
                        Orientation = StackOrientation.Horizontal,
                        HorizontalOptions = LayoutOptions.EndAndExpand,
                    }
                }
            };
            // The header with the box picker sits above a scroll view whose inner layout receives
            // one card view per card.
            pageLayout.Children.Add(header);
            scrollView.Content = layout;
            pageLayout.Children.Add(scrollView);
            Task.Delay(500);
            Content = pageLayout;
            // No card views are built here; OnAppearing fills the lists and starts ShowLayout.
            boxPickerBtn.Clicked += boxPickerBtn_Clicked;
        }
        async void boxPickerBtn_Clicked(object sender, EventArgs e)
        {
            // Cancel and destruction are passed as null, so only these six entries are offered;
            // any other result, "Cancel" included, leaves the page unchanged.
            var actionSheetListBox = new string[6] { "All boxes","Box 0", "Box 1", "Box 2", "Box 3", "Box 4" };
            try
            {
                var action = await DisplayActionSheet("Pick a box", null, null, actionSheetListBox);
                var isEmptyBox = false;
                switch (action)
                {
                    case "Cancel":
                        return;
                    case "All boxes":
                        // -1 makes the filter in bindingBoxValue keep every card.
                        boxNum = -1;
                        bindingBoxValue(action);

                        break;
                    case "Box 0":
                        boxNum = 0;
                        bindingBoxValue(action);
                        break;
                    case "Box 1":
                        boxNum = 1;
                        bindingBoxValue(action);
                        break;

                    case "Box 2":
                        boxNum = 2;
                        bindingBoxValue(action);
                        break;

                    case "Box 3":
                        boxNum = 3;
                        bindingBoxValue(action);
                        break;

                    case "Box 4":
                        boxNum = 4;
                        bindingBoxValue(action);
                        break;
                    default:
                        return;
                }
                // The filter reads each card's current box_number, which UpdateDatabase changes in
                // place, so a card answered in the first round is found in its new box. When
                // itemCards is the lazy expiry query from OnAppearing, that query runs again here.
                // A card whose expired_date UpdateDatabase has set to a time not earlier than the
                // query's moment no longer matches.
                void bindingBoxValue(string actionText)
                {
                    // A box with no cards changes neither the button nor the lists, which still
                    // hold the cards on screen.
                    isEmptyBox = !itemCards.Any(x => boxNum == -1 || x.box_number == boxNum);
                    if (isEmptyBox)
                        return;
                    boxPickerBtn.Text = actionText;
                    if (boxNum == -1)
                    {
                        displayCard = itemCards.ToList();
                        remainCard = itemCards.ToList();
                    }
                    else
                    {
                        displayCard = itemCards.Where(x => x.box_number == boxNum).ToList();
                        remainCard = itemCards.Where(x => x.box_number == boxNum).ToList();
                    }
                }
                // When the chosen box has no cards, the current layout and lists are kept.
                if (isEmptyBox)
                {
                    await DisplayAlert("This box contains no card!", "Please select another box.", "OK");
                }
                else
                {
                    // Old card views are cleared before the filtered set is shown again, so cards
                    // from the last filter do not stay on screen. The new set starts a round of its
                    // own, so answers given before it are not counted.
                    cardsCount = 0;
                    layout.Children.Clear();
                    ShowLayout();
                }
            }
            catch (Exception ex)
            {
                DisplayAlert("Something was wrong!", ex.Message, "OK");
            }

        }
        /// <summary>
        /// Cards are added one by one with a 200 ms pause between them. Because this method is
        /// async void, it returns to the caller at the first await, and any exception after that is
        /// not seen by the caller. A box picked meanwhile replaces displayCard, and this loop stops.
        /// </summary>
        public async void ShowLayout()
        {
                var cards = displayCard;
                foreach (var card in cards)
                {
                // This is a reference test. The box picker and OnAppearing replace displayCard
                // with new lists, which stops this loop, while DisplayAlert clears and refills the
                // same list.
                if (cards != displayCard)
                    return;
                CreateLayout(card);

                await Task.Delay(200);
                }
        }
        /// <summary>
        /// Builds one card view and wires its controls. The local state is captured by every
        /// handler, so each card switches sides on its own: 0 front, 1 back, 2 front hint, 3 back
        /// hint.
        /// </summary>
        public void CreateLayout(sf_card card)
        {
            // Create Button
            var state = 0;
            var forgotBtn = CreateButton("Forgot", LayoutOptions.StartAndExpand);
            var flipBtn = CreateButton("Flip", LayoutOptions.CenterAndExpand);
            var gotitBtn = CreateButton("Got it", LayoutOptions.EndAndExpand);

            // Forgot, Flip, Got it add ảnh
            forgotBtn.Image = forgotImg;
            flipBtn.Image = flipImg;
            gotitBtn.Image = gotitImg;

            CachedImage soundImg = new CachedImage()
            {
                Source = ImageSource.FromFile(Device.OnPlatform<string>("sound.png", "sound.png", "Assets\\sound.png")),
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.Start,
                WidthRequest = Device.OnPlatform<int>(40, 40, 60)

            };
            CachedImage hintImg = new CachedImage()
            {
                Source = ImageSource.FromFile(Device.OnPlatform<string>("hint.png", "hint.png", "Assets\\hint.png")),
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.Start,
                WidthRequest = Device.OnPlatform<int>(40, 40, 50)

            };
            CachedImage frontImg = new CachedImage()
            {
                Aspect = Aspect.Fill,
            };
            CachedImage backImg = new CachedImage()
            {
                Aspect = Aspect.Fill,
            };

            CachedImage frontHintImg = new CachedImage()
            {
                Aspect = Aspect.Fill,
            };
            CachedImage backHintImg = new CachedImage()
            {
                Aspect = Aspect.Fill,

            };
            // Create label front back front_hint back_hint
            var frontLbl = CreateLabel(card.front, Color.Black);
            // Only the front label starts in a visible colour. The four labels share one cell of
            // contentCardsGrid, so a side is shown by giving its label a visible colour and hidden
            // by ChangeLayoutLabel.
            var backLbl = CreateLabel(card.back, Color.Transparent);
            var frontHintLbl = CreateLabel(card.front_hint, Color.Transparent);
            var backHintLbl = CreateLabel(card.back_hint, Color.Transparent);
            // The padding keeps text-only content away from the hint and sound icons, which sit at
            // the top corners of the outer grid.
            var contentCardsGrid = new Grid
            {
                BackgroundColor = Color.Transparent,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Children =
                            {
                                frontLbl,
                                backLbl,
                                frontHintLbl,
                                backHintLbl,
                            },
                Padding = new Thickness(30, 60, 30, 60)

            };

            // Add Label , ImageView hint, ImageView sound to grid
            Grid grid;
            // The four images, the text grid and the icons share the outer grid's single cell, and
            // later children are drawn over earlier ones, so the icons stay on top. The sound icon
            // is added only when Contants.isQuizSound is true; otherwise the visibility calls
            // below act on an icon that is not on screen.
            if (Contants.isQuizSound == true)
            {
                grid = new Grid
                {
                    Children =
                    {
                        frontImg,
                        backImg,
                        frontHintImg,
                        backHintImg,
                        contentCardsGrid,
                        hintImg,
                        soundImg
                    }
                };
            }
            else
            {
                grid = new Grid
                {
                    Children =
                    {
                        frontImg,
                        backImg,
                        frontHintImg,
                        backHintImg,
                        contentCardsGrid,
                        hintImg,
                    }
                };
            }

            // Check Label hint is null or empty, when start study card
            CheckHintIsNullOrEmpty(frontHintLbl, hintImg);
            CheckSoundIsNullOrEmpty(soundImg, true);

            // Check Image, change layout
            if (card.front_image != null)
            {
                // The lambda makes a new MemoryStream over the image bytes each time the source
                // asks for a stream.
                frontImg.Source = ImageSource.FromStream(() => new MemoryStream(card.front_image));

                // With an image, the grid becomes a square of screen width and the label moves
                // over the image's lower edge; without one, the front colours from the settings
                // are applied.
                CheckImageSourceAndChangeLayout(frontImg, frontLbl, contentCardsGrid, grid);
            }
            else
            {
                ChangeLayoutWithoutImage(frontLbl, frontBackgroundColor, frontTextColor, grid);
            }
            // Add layout into Stack
            var cardView = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                Children =
                {
                    new StackLayout
                    {
                        Children=
                        {
                            grid
                        },
                        VerticalOptions=LayoutOptions.CenterAndExpand,
                        BackgroundColor=Color.White,
                    },
                    new StackLayout
                    {
                        Orientation=StackOrientation.Horizontal,
                        BackgroundColor=Color.White,
                        Children=
                        {
                            forgotBtn,flipBtn,gotitBtn
                        },
                        VerticalOptions=LayoutOptions.End
                    }
                }
            };
            // The answer handlers later remove this same view from the layout.
            layout.Children.Add(cardView);

            // gesture change side
            var gestureFlip = new TapGestureRecognizer();
            // Tapping the card flips between front and back. From a hint it goes to the opposite
            // main side: the front hint (2) leads to the back and the back hint (3) to the front.
            // Speech stops first, so text from the side being hidden is not read on.
            gestureFlip.Tapped += (object sender, EventArgs e) =>
            {

                DependencyService.Get<ITextToSpeech>().StopSpeak();
                if (state == 0)
                {

                    // Hides the side being left: its label turns transparent and its image is
                    // hidden.
                    ChangeLayoutLabel(frontLbl, frontImg);
                    // Check image
                    if (card.back_image != null)
                    {
                        backImg.Source = ImageSource.FromStream(() => new MemoryStream(card.back_image));

                        CheckImageSourceAndChangeLayout(backImg, backLbl, contentCardsGrid, grid);
                    }
                    else
                    {
                        ChangeLayoutWithoutImage(backLbl, backBackgroundColor, backTextColor, grid);
                    }
                    state = 1;


                }
                else if (state == 1)
                {
                    ChangeLayoutLabel(backLbl, backImg);
                    if (card.front_image != null)
                    {
                        frontImg.Source = ImageSource.FromStream(() => new MemoryStream(card.front_image));
                        CheckImageSourceAndChangeLayout(frontImg, frontLbl, contentCardsGrid, grid);
                    }
                    else
                    {
                        ChangeLayoutWithoutImage(frontLbl, frontBackgroundColor, frontTextColor, grid);
                    }
                    state = 0;
                }
                else if (state == 2)
                {
                    ChangeLayoutLabel(frontHintLbl, frontHintImg);
                    if (card.back_image != null)
                    {
                        backImg.Source = ImageSource.FromStream(() => new MemoryStream(card.back_image));
                        CheckImageSourceAndChangeLayout(backImg, backLbl, contentCardsGrid, grid);
                    }
                    else
                    {
                        ChangeLayoutWithoutImage(backLbl, backBackgroundColor, backTextColor, grid);
                    }
                    state = 1;

                }
                else
                {
                    ChangeLayoutLabel(backHintLbl, backHintImg);
                    if (card.front_image != null)
                    {
                        frontImg.Source = ImageSource.FromStream(() => new MemoryStream(card.front_image));
                        CheckImageSourceAndChangeLayout(frontImg, frontLbl, contentCardsGrid, grid);
                    }
                    else
                    {
                        ChangeLayoutWithoutImage(frontLbl, frontBackgroundColor, frontTextColor, grid);
                    }
                    state = 0;
                }

                // Check Label hint is null or empty, when flip card
                if (state == 1)
                {
                    // After a flip the state is always 0 or 1. The hint icon shows only if the new
                    // side has hint text, and the sound icon only if a language is set for that
                    // side.
                    CheckHintIsNullOrEmpty(backHintLbl, hintImg);
                    CheckSoundIsNullOrEmpty(soundImg, false);
                }
                else if (state == 0)
                {
                    CheckHintIsNullOrEmpty(frontHintLbl, hintImg);
                    CheckSoundIsNullOrEmpty(soundImg, true);
                }
            };
            grid.GestureRecognizers.Add(gestureFlip);

            // The Flip button follows the same transitions as tapping the card.
            flipBtn.Clicked += (object sender, EventArgs e) =>
            {
                DependencyService.Get<ITextToSpeech>().StopSpeak();
                if (state == 0)
                {

                    ChangeLayoutLabel(frontLbl, frontImg);
                    // Check image
                    if (card.back_image != null)
                    {
                        backImg.Source = ImageSource.FromStream(() => new MemoryStream(card.back_image));

                        CheckImageSourceAndChangeLayout(backImg, backLbl, contentCardsGrid, grid);
                    }
                    else
                    {
                        ChangeLayoutWithoutImage(backLbl, backBackgroundColor, backTextColor, grid);
                    }
                    state = 1;


                }
                else if (state == 1)
                {
                    ChangeLayoutLabel(backLbl, backImg);
                    if (card.front_image != null)
                    {
                        frontImg.Source = ImageSource.FromStream(() => new MemoryStream(card.front_image));
                        CheckImageSourceAndChangeLayout(frontImg, frontLbl, contentCardsGrid, grid);
                    }
                    else
                    {
                        ChangeLayoutWithoutImage(frontLbl, frontBackgroundColor, frontTextColor, grid);
                    }
                    state = 0;
                }
                else if (state == 2)
                {
                    ChangeLayoutLabel(frontHintLbl, frontHintImg);
                    if (card.back_image != null)
                    {
                        backImg.Source = ImageSource.FromStream(() => new MemoryStream(card.back_image));
                        CheckImageSourceAndChangeLayout(backImg, backLbl, contentCardsGrid, grid);
                    }
                    else
                    {
                        ChangeLayoutWithoutImage(backLbl, backBackgroundColor, backTextColor, grid);
                    }
                    state = 1;

                }
                else
                {
                    ChangeLayoutLabel(backHintLbl, backHintImg);
                    if (card.front_image != null)
                    {
                        frontImg.Source = ImageSource.FromStream(() => new MemoryStream(card.front_image));
                        CheckImageSourceAndChangeLayout(frontImg, frontLbl, contentCardsGrid, grid);
                    }
                    else
                    {
                        ChangeLayoutWithoutImage(frontLbl, frontBackgroundColor, frontTextColor, grid);
                    }
                    state = 0;
                }

                // Check Label hint is null or empty, when flip card
                if (state == 1)
                {
                    CheckHintIsNullOrEmpty(backHintLbl, hintImg);
                    CheckSoundIsNullOrEmpty(soundImg, false);
                }
                else if (state == 0)
                {
                    CheckHintIsNullOrEmpty(frontHintLbl, hintImg);
                    CheckSoundIsNullOrEmpty(soundImg, true);
                }
            };

            // gesture speak
            var gestureSound = new TapGestureRecognizer();
            // Reads the visible side aloud, with the front and front hint in the front language
            // and the back and back hint in the back language. App.language changes only when that
            // language is not empty; otherwise the last value stays. App.handleTap becomes 1 when
            // it was 0 and 2 otherwise, and both branches speak the same way.
            gestureSound.Tapped += (object sender, EventArgs e) =>
            {
                if (App.handleTap == 0)
                {
                    App.handleTap = 1;
                    if (state == 0)
                    {
                        if (Contants.frontLanguage != "")
                            App.language = Contants.frontLanguage;
                        Speak(frontLbl.Text);

                    }
                    else if (state == 1)
                    {
                        if (Contants.backLanguage != "")
                            App.language = Contants.backLanguage;
                        Speak(backLbl.Text);
                    }
                    else if (state == 2)
                    {
                        if (Contants.frontLanguage != "")
                            App.language = Contants.frontLanguage;
                        Speak(frontHintLbl.Text);
                    }
                    else
                    {
                        if (Contants.backLanguage != "")
                            App.language = Contants.backLanguage;
                        Speak(backHintLbl.Text);
                    }
                }
                else
                {
                    App.handleTap = 2;
                    if (state == 0)
                    {
                        if (Contants.frontLanguage != "")
                            App.language = Contants.frontLanguage;
                        Speak(frontLbl.Text);

                    }
                    else if (state == 1)
                    {
                        if (Contants.backLanguage != "")
                            App.language = Contants.backLanguage;
                        Speak(backLbl.Text);
                    }
                    else if (state == 2)
                    {
                        if (Contants.frontLanguage != "")
                            App.language = Contants.frontLanguage;
                        Speak(frontHintLbl.Text);
                    }
                    else
                    {
                        if (Contants.backLanguage != "")
                            App.language = Contants.backLanguage;
                        Speak(backHintLbl.Text);
                    }
                }
            };
            soundImg.GestureRecognizers.Add(gestureSound);

            var gestureHint = new TapGestureRecognizer();
            // Switches between a main side and its hint: 0 to 2, 1 to 3, then back from 2 to 0 and
            // from 3 to 1. The icon's visibility is not rechecked here, so it stays shown on a
            // hint and can always lead back. A hint without an image uses a fixed white background
            // and black text rather than the setting colours.
            gestureHint.Tapped += (object sender, EventArgs e) =>
            {
                DependencyService.Get<ITextToSpeech>().StopSpeak();
                if (state == 0)
                {
                    ChangeLayoutLabel(frontLbl, frontImg);
                    if (card.front_hint_image != null)
                    {
                        frontHintImg.Source = ImageSource.FromStream(() => new MemoryStream(card.front_hint_image));
                        CheckImageSourceAndChangeLayout(frontHintImg, frontHintLbl, contentCardsGrid, grid);
                    }
                    else
                    {
                        ChangeLayoutWithoutImage(frontHintLbl, Color.White, Color.Black, grid);
                    }
                    state = 2;
                }
                else if (state == 1)
                {
                    ChangeLayoutLabel(backLbl, backImg);
                    if (card.back_hint_image != null)
                    {
                        backHintImg.Source = ImageSource.FromStream(() => new MemoryStream(card.back_hint_image));
                        CheckImageSourceAndChangeLayout(backHintImg, backHintLbl, contentCardsGrid, grid);
                    }
                    else
                    {
                        ChangeLayoutWithoutImage(backHintLbl, Color.White, Color.Black, grid);
                    }
                    state = 3;
                }
                else if (state == 2)
                {
                    ChangeLayoutLabel(frontHintLbl, frontHintImg);
                    // The image source set when this side was last shown is reused, so no new
                    // stream is created on the way back from a hint.
                    if (card.front_image != null)
                    {
                        CheckImageSourceAndChangeLayout(frontImg, frontLbl, contentCardsGrid, grid);
                    }
                    else
                    {
                        ChangeLayoutWithoutImage(frontLbl, frontBackgroundColor, frontTextColor, grid);
                    }
                    state = 0;
                }
                else
                {
                    ChangeLayoutLabel(backHintLbl, backHintImg);
                    if (card.back_image != null)
                    {
                        CheckImageSourceAndChangeLayout(backImg, backLbl, contentCardsGrid, grid);
                    }
                    else
                    {
                        ChangeLayoutWithoutImage(backLbl, backBackgroundColor, backTextColor, grid);
                    }
                    state = 1;
                }
            };
            hintImg.GestureRecognizers.Add(gestureHint);


            // Got it and Forgot differ only in the flag they pass on. The database is updated in
            // the first round only, the lists in every round, and the view is removed before
            // DisplayAlert checks whether the round is over.
            gotitBtn.Clicked += (object sender, EventArgs e) =>
            {
                DependencyService.Get<ITextToSpeech>().StopSpeak();
                if (isFirstCircle) UpdateDatabase(true, card);
                UpdateListCard(true, card);
                layout.Children.Remove(cardView);
                DisplayAlert();
            };
            forgotBtn.Clicked += (object sender, EventArgs e) =>
            {
                DependencyService.Get<ITextToSpeech>().StopSpeak();
                if (isFirstCircle) UpdateDatabase(false, card);
                UpdateListCard(false, card);
                layout.Children.Remove(cardView);
                DisplayAlert();
            };
        }
        // Check Image
        public void CheckHintIsNullOrEmpty(Label label, CachedImage image)
        {
            // The icon shows only when the hint has visible text, so a hint that has only an image
            // keeps the icon hidden.
            if (string.IsNullOrEmpty(label.Text) || string.IsNullOrWhiteSpace(label.Text))
            {
                image.IsVisible = false;
            }
            else
            {
                image.IsVisible = true;
            }
        }
        /// <summary>
        /// Shows the sound icon for the front or the back only when that side's language string is
        /// not empty.
        /// </summary>
        public void CheckSoundIsNullOrEmpty(CachedImage image, bool isFront)
        {
            if (isFront)
            {
                if (Contants.frontLanguage == "")
                {
                    image.IsVisible = false;
                }
                else
                {
                    image.IsVisible = true;
                }
            }
            else
            {
                if (Contants.backLanguage == "")
                {
                    image.IsVisible = false;
                }
                else
                {
                    image.IsVisible = true;
                }
            }
        }
        // Quay ve man hinh xem cardset
        public async Task NavigationGoBack()
        {
            
            // Both branches pop this page from the navigation stack, returning to the page below
            // it.
            if (Device.OS == TargetPlatform.WinPhone)
            {
                await Navigation.PopAsync();
            }
            else
            {
                await Navigation.PopAsync();
            }
        }
        #region On appearing and On Disappearing
        /// <summary>
        /// Runs each time the page appears. It resets the box filter and the first-round flag,
        /// starts the session record, narrows itemCards for the review modes and starts a round
        /// with every remaining card.
        /// </summary>
        protected override void OnAppearing()
        {
            // add bien
            boxNum = -1;
            isFirstCircle = true;
            App.cardsetFlag = true;
            App.cardsetListFlag = true;
            // Luu database
            currentStudySession.start_time = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
            currentStudySession.study_type = 1;
            currentStudySession.cardset_id = currentCardsetId;
            if (isCardsetExpired == true)
            {
                var timeNow = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
                // Where is lazy, so this query runs each time itemCards is enumerated, always
                // against the timeNow captured here. Example: a card that expired an hour before
                // timeNow is kept, and one expiring after it is dropped.
                itemCards = itemCards.Where(x => Convert.ToDateTime(x.expired_date) < Convert.ToDateTime(timeNow));
            }
            else if (isAllExpired == true)
            {
                // In all-expired mode the incoming list is replaced by a new database query for
                // this cardset; when both flags are set, the cardset flag wins.
                itemCards = cardItemDatabase.GetCardsByCardsetIdAndBoxNum(currentCardsetId, -1, false, true);
            }

            // Add bien
            displayCard = itemCards.ToList();
            remainCard = itemCards.ToList();
            // Show layout
            base.OnAppearing();
            // ShowLayout returns at its first await, so card views keep being added after
            // OnAppearing has finished.
            ShowLayout();
        }
        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            DependencyService.Get<ITextToSpeech>().StopSpeak();
            App.handleTap = 1;
            // Each disappearance inserts currentStudySession again, with the newest end time and
            // the start time last set by OnAppearing.
            currentStudySession.end_time = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
            studySessionItemDatabase.InsertItem(currentStudySession);
        }
        #endregion

        #region BỎ thẻ > <br> <br/> </br>
        /// <summary>
        /// Turns the three break-tag spellings into newlines, shortens runs of newlines, and turns
        /// non-breaking spaces into plain spaces. Replace works left to right without overlap:
        /// "a&lt;br&gt;&lt;br&gt;b" becomes "a\n\nb" and then "a\nb". Three tags give "\n\n\n",
        /// which the two-newline step turns into "\n\n". The input must not be null.
        /// </summary>
        public string RemoveBrTag(string input)
        {
            return input.Replace("<br/>", "\n")
                    .Replace("<br>", "\n")
                    .Replace("</br>", "\n")
                .Replace("\n\n\n\n", "\n")
                .Replace("\n\n", "\n")
                .Replace("\u00A0", " ");
        }
        #endregion

        // Get timespan
        public TimeSpan GetTimeSpanExpired(int boxNumber)
        {
            // Boxes 0 to 3 read their own period from the setting row; any other number, 4 and
            // negatives included, reads box4_period. TimeSpan.Parse throws FormatException if the
            // stored text is not a valid span.
            if (boxNumber == 0)
            {
                return TimeSpan.Parse(currentSetting.box0_period);
            }
            else if (boxNumber == 1)
            {
                return TimeSpan.Parse(currentSetting.box1_period);
            }
            else if (boxNumber == 2)
            {
                return TimeSpan.Parse(currentSetting.box2_period);
            }
            else if (boxNumber == 3)
            {
                return TimeSpan.Parse(currentSetting.box3_period);
            }
            else
            {
                return TimeSpan.Parse(currentSetting.box4_period);
            }
        }
        // ad sound upgrade

        public void checkSoundUpgrade()
        {
            // The tap is counted and saved before the checks, so the count also grows after an
            // upgrade.
            var user = userInfoItemDatabase.GetUserInfo();
            user.sound_clicked_count++;
            userInfoItemDatabase.SaveUserInfo(user);
            if(user.sound_upgraded == false)
            {
                // Because these are equality tests, the upgrade page opens only on exactly the
                // 20th counted tap when check_first_sound is 0, or the 10th when it is 1. The push
                // is not awaited.
                if(user.sound_clicked_count == 20 && user.check_first_sound == 0)
                {
                    Navigation.PushModalAsync(new SoundUpgradePage());
                }
                if (user.sound_clicked_count == 10 && user.check_first_sound == 1)
                {
                    Navigation.PushModalAsync(new SoundUpgradePage());
                }
                
            }    
        }

        // Update database
        public void UpdateDatabase(bool isCorrect, sf_card card)
        {

            // The progress row keeps the box the card was in before this answer.
            var newItemProgress = new study_progress()
            {
                study_date = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"),
                right_answer = isCorrect,
                box_number = card.box_number,
                card_id = card.card_id,
            };
            studyProgressItemDatabase.InsertItem(newItemProgress);

            // Check value correct or not
            if (isCorrect == true)
            {
                // Example: a correct answer moves box 2 to 3 and box 3 to 4, box 4 stays 4, and a
                // negative box goes to 1. A wrong answer always sends the card to box 0.
                if (card.box_number <= 3 & card.box_number >= 0)
                {
                    card.box_number = (card.box_number) + 1;

                }
                else if (card.box_number < 0)
                {
                    card.box_number = 1;
                }

            }
            else
            {
                card.box_number = 0;
            }
            card.last_review = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");

            // The new expiry is the review time plus the period of the newly assigned box; a card
            // moved to box 1 expires box1_period after last_review. The card object is changed in
            // place, so later filters over itemCards see its new box and date.
            card.expired_date = Convert.ToDateTime(card.last_review).Add(GetTimeSpanExpired(card.box_number)).ToString("yyyy-MM-dd HH:mm:ss");


            cardItemDatabase.UpdateItem(card);
        }
        public void UpdateUserInfo() {
            // Adds one to cards_studied; card_reviewed_count only goes from 0 to 1 and is never
            // raised further here.
            var user = userInfoItemDatabase.GetUserInfo();
            user.cards_studied++;
            if (user.card_reviewed_count == 0) user.card_reviewed_count++;
            userInfoItemDatabase.SaveUserInfo(user);
        }
        public void UpdateListCard(bool isCorrect, sf_card card)
        {
            // Only Got it removes the card, so a forgotten card stays in remainCard for the next
            // round; Remove drops the first entry equal to card. cardsCount grows for both
            // answers.
            if (isCorrect == true) { remainCard.Remove(card); }
            cardsCount++;
        }
        // Alert done card
        public async void DisplayAlert()
        {
            // A round ends once every card in displayCard has been answered. Example: with 5
            // cards, 3 Got it and 2 Forgot, after the fifth answer cardsCount is 5 and remainCard
            // holds 2, so the prompt reads "Have 2 cards forgot". Before the last answer neither
            // branch applies. With no cards this never runs, because only the answer buttons call
            // it.
            if (remainCard.Count > 0 && cardsCount == displayCard.Count)
            {
                var keepStudying = await DisplayAlert("Have " + remainCard.Count + " cards forgot", string.Empty, "Keep study", "Cancel");
                if (keepStudying)
                {

                    // The next round refills displayCard in place with the remaining cards, and
                    // isFirstCircle set to false stops further database updates.
                    cardsCount = 0;

                    displayCard.Clear();
                    foreach (var card in remainCard)
                    {
                        displayCard.Add(card);
                    }
                    isFirstCircle = false;
                    ShowLayout();
                }

                // set view
                else
                {
                    // Cancel returns false and leads here; the pop is not awaited.
                    NavigationGoBack();
                }
            }
            else if (remainCard.Count == 0 && cardsCount == displayCard.Count)
            {
                await DisplayAlert("Study done", string.Empty, "Ok");
                await NavigationGoBack();
            }
        }

        // Layout
        #region CreateLayout
        public Label CreateLabel(string text, Color color)
        {
            // Large, centred text that wraps at word boundaries.
            return new Label()
            {
                Text = text,
                TextColor = color,
                FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Label)),
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center,
                XAlign = TextAlignment.Center,
                YAlign = TextAlignment.Center,
                LineBreakMode = LineBreakMode.WordWrap

            };
        }
        public Button CreateButton(string text, LayoutOptions layoutOption)
        {
            // On iOS and Android a null text becomes empty; the Windows value is passed as given.
            Button btn= new Button()
            {
                Text = Device.OnPlatform<string>(text ?? "", text ?? "", text),
                FontAttributes = FontAttributes.Bold,
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                BorderWidth = 1,
                BorderColor = Color.White,
                BorderRadius = 15,
                BackgroundColor = Color.White,
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = layoutOption,
            };
            if (Device.OS == TargetPlatform.iOS)
            {
                // On iOS each button asks for a third of the screen width less 5, so the three
                // answer buttons fit in one row.
                btn.WidthRequest = (App.ScreenWidth / 3) - 5;
            }
            return btn;
        }
        /// <summary>
        /// The label stays in its place but becomes invisible through transparent text and
        /// background, and its image is hidden.
        /// </summary>
        public void ChangeLayoutLabel(Label label, CachedImage image)
        {
            label.TextColor = Color.Transparent;
            image.IsVisible = false;
            label.BackgroundColor = Color.Transparent;
        }
        public void CheckImageSourceAndChangeLayout(CachedImage image, Label label, Grid contentCardsGrid, Grid grid)
        {
            image.IsVisible = true;
            // The label moves only the first time; a label already in the outer grid stays there.
            if (contentCardsGrid.Children.Remove(label))
                grid.Children.Add(label);
            // Setting both sizes to the screen width makes every image side a square.
            grid.WidthRequest = App.ScreenWidth;
            grid.HeightRequest = App.ScreenWidth;
            label.VerticalOptions = LayoutOptions.EndAndExpand;
            label.HorizontalOptions = LayoutOptions.CenterAndExpand;
            // White text on half-transparent black is laid over the lower part of the image.
            label.TextColor = Color.White;
           
            label.BackgroundColor = Color.Black.MultiplyAlpha(0.5);
            label.Text = RemoveBrTag(label.Text);

        }
        /// <summary>
        /// On a text-only side the label stays centred in contentCardsGrid, and the whole outer
        /// grid takes that side's background colour.
        /// </summary>
        public void ChangeLayoutWithoutImage(Label label, Color backgroundColor, Color textColor, Grid grid)
        {
            label.TextColor = textColor;
            grid.BackgroundColor = backgroundColor;
            label.Text = RemoveBrTag(label.Text);
        }
        public void Speak(string text)
        {
            if (Device.OS == TargetPlatform.iOS)
            {
                // iOS speaks through the CrossTextToSpeech plugin, and other platforms through the
                // ITextToSpeech service that the handlers also use to stop speech.
                CrossTextToSpeech.Current.Speak(text);
            }
            else
            {
                DependencyService.Get<ITextToSpeech>().Speak(text);
            }
        }
        #endregion



    }
}
