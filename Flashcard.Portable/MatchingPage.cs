/*
 * Runs a matching game over flashcards: each round draws three cards at random from the pool,
 * spreads their six front and back texts in random order over a grid of six tiles (three rows of
 * two), and lets the user tap two tiles to pair them. The constructor builds the tiles and the
 * first round. Each tile's tap handler records the pick in listCheck and calls Check, which
 * compares the two picks against the per-card answer lists listCheck1 to listCheck3, locks matched
 * tiles through the tabHandle flags, and flashes a wrong pair for one second. After every accepted
 * tap, nextMatch reads the matched-pair count; at three it either deals a new round through
 * changeData or, with fewer than three cards left, shows a closing alert and pops the page.
 * OnAppearing and OnDisappearing fill one study_session record with start and end times and store
 * it.
 */
using FFImageLoading.Forms;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Flashcard.Portable
{
    public class MatchingPage : ContentPage
    {
        /// <summary>
        /// The card set id, read from App when the page is built and written into the session
        /// record in OnAppearing.
        /// </summary>
        int currentCardsetID;
        CardItemDatabase cardItemDatabase;
        UserInfoItemDatabase userInfoItemDatabase;
        /// <summary>
        /// Stores the session record when the page disappears.
        /// </summary>
        StudySessionItemDatabase studySessionItemDatabase;
        /// <summary>
        /// One session record for the page's lifetime: OnAppearing fills its start fields, and
        /// OnDisappearing sets end_time and passes it to the database.
        /// </summary>
        study_session currentStudySession;
        /// <summary>
        /// Pool of cards not yet dealt. Each round removes its three cards from here and they never
        /// return, so its Count decides in nextMatch whether another round can start.
        /// </summary>
        List<sf_card> cards;
        List<sf_card> lastCards;
        /// <summary>
        /// The six texts of the current round (front and back of three cards), first in draw order,
        /// then shuffled before being copied into List.
        /// </summary>
        List<string> randomList;
        /// <summary>
        /// Texts by tile position: index 0, 1 and 2 go to front1, front2 and front3, and index 3, 4
        /// and 5 go to back1, back2 and back3. Positions are random, so a "front" tile can show a
        /// card's back text and the reverse.
        /// </summary>
        List<string> List;
        /// <summary>
        /// Texts of the tiles picked in the current attempt. Check judges only when it holds
        /// exactly two, and every judged pair ends with it cleared, so it never grows past two.
        /// </summary>
        List<string> listCheck;
        /// <summary>
        /// Answer key: listCheck1, listCheck2 and listCheck3 each hold the front and back of one
        /// dealt card. Two picks match when both texts are in the same one of these lists.
        /// </summary>
        List<string> listCheck1;
        List<string> listCheck2;
        List<string> listCheck3;
        /// <summary>
        /// Texts of tiles already matched this round. After a wrong pair, it decides which tiles
        /// stay locked and silver.
        /// </summary>
        List<string> lastList;

        List<int> listNumber;
        Random random;
        /// <summary>
        /// count is the number of pairs matched this round, from 0 to 3. elementNumber is the pool
        /// index of the card being drawn.
        /// </summary>
        int elementNumber, count;
        /// <summary>
        /// One tap recognizer per tile, in the same order as List: 1 to 3 belong to gridfront1 to
        /// gridfront3, and 4 to 6 belong to gridback1 to gridback3.
        /// </summary>
        TapGestureRecognizer tabLabel1, tabLabel2, tabLabel3, tabLabel4, tabLabel5, tabLabel6;
        /// <summary>
        /// Lock flags per tile: a tap handler acts only while its flag is 0. Check makes them
        /// nonzero for matched tiles, and for all six during the one-second wrong-pair pause.
        /// </summary>
        int tabHandle1, tabHandle2, tabHandle3, tabHandle4, tabHandle5, tabHandle6;
        /// <summary>
        /// Set to 1 while that tile is the current pick, so a second tap on the same tile undoes
        /// the pick instead of pairing the tile with itself.
        /// </summary>
        int selected1, selected2, selected3, selected4, selected5, selected6;
        /// <summary>
        /// layout is the page content; layout1 to layout3 are its three rows of two tiles.
        /// </summary>
        StackLayout layout, layout1, layout2, layout3;
        /// <summary>
        /// Check and cross icons per tile, numbered like the tap recognizers. They are created
        /// hidden, and Check shows one of them.
        /// </summary>
        CachedImage correct1, correct2, correct3, correct4, correct5, correct6, incorrect1, incorrect2, incorrect3, incorrect4, incorrect5, incorrect6;
        /// <summary>
        /// One text label per tile. The names follow tile position, not card side.
        /// </summary>
        Label front1, front2, front3, back1, back2, back3;
        /// <summary>
        /// The six tiles. The background shows the state: white when free, red when picked or
        /// wrong, silver when matched.
        /// </summary>
        Grid gridfront1, gridfront2, gridfront3, gridback1, gridback2, gridback3;
        /// <summary>
        /// One shared image that the constructor and changeData add to tiles whose text is cut
        /// short. Tapping it raises alerts with the full texts through the recognizers that
        /// ShowFull adds.
        /// </summary>
        CachedImage imageShow;
        MyBanner myBanner;
        Label title;
        /// <summary>
        /// User info read once; its user_id, or the device id when that is empty, goes into the
        /// session record.
        /// </summary>
        sf_users user;
        AdmobPage admobPage;
        /// <summary>
        /// Builds the page from the given cards: copies them into the pool, deals the first round,
        /// creates the six tiles and wires their tap handlers. The deal loop expects at least three
        /// cards in itemCards, since each pass takes one card and the loop stops only at six texts.
        /// </summary>
        public MatchingPage(IEnumerable<sf_card> itemCards)
        {
            cardItemDatabase = new CardItemDatabase();
            userInfoItemDatabase = new UserInfoItemDatabase();
            studySessionItemDatabase = new StudySessionItemDatabase();
            currentStudySession = new study_session();
            cards = new List<sf_card>();
            lastCards = new List<sf_card>();
            randomList = new List<string>();
            List = new List<string>();

            listCheck = new List<string>();
            listCheck1 = new List<string>();
            listCheck2 = new List<string>();
            listCheck3 = new List<string>();
            lastList = new List<string>();
            listNumber = new List<int>();
            random = new Random();
            tabLabel1 = new TapGestureRecognizer();
            tabLabel2 = new TapGestureRecognizer();
            tabLabel3 = new TapGestureRecognizer();
            tabLabel4 = new TapGestureRecognizer();
            tabLabel5 = new TapGestureRecognizer();
            tabLabel6 = new TapGestureRecognizer();
            layout = new StackLayout();
            layout1 = new StackLayout();
            layout2 = new StackLayout();
            layout3 = new StackLayout();
            correct1 = new CachedImage();
            correct2 = new CachedImage();
            correct3 = new CachedImage();
            correct4 = new CachedImage();
            correct5 = new CachedImage();
            correct6 = new CachedImage();
            incorrect1 = new CachedImage();
            incorrect2 = new CachedImage();
            incorrect3 = new CachedImage();
            incorrect4 = new CachedImage();
            incorrect5 = new CachedImage();
            incorrect6 = new CachedImage();
            front1 = new Label();
            front2 = new Label();
            front3 = new Label();
            back1 = new Label();
            back2 = new Label();
            back3 = new Label();
            gridfront1 = new Grid();
            gridfront2 = new Grid();
            gridfront3 = new Grid();
            gridback1 = new Grid();
            gridback2 = new Grid();
            gridback3 = new Grid();
            // Device.OnPlatform takes the iOS, Android and Windows Phone values in that order, so
            // only Windows Phone loads the image from the Assets folder.
            imageShow = new CachedImage() { Source = ImageSource.FromFile(Device.OnPlatform("look.png", "look.png", @"Assets\look.png")), HorizontalOptions = LayoutOptions.Start, VerticalOptions = LayoutOptions.End, WidthRequest = 50 };
            myBanner = new MyBanner();
            title = new Label()
            {
                Text = "Matching",
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center,
                BackgroundColor = Color.White,
                FontAttributes = FontAttributes.Bold,
                FontSize = 25,
                XAlign = TextAlignment.Center,
                YAlign = TextAlignment.Center
            };

            admobPage = new AdmobPage();
            Title = "Matching";
            StackLayout stacklayoutTop = new StackLayout { BackgroundColor = Color.White, HeightRequest = 70 };
            stacklayoutTop.Children.Add(title);
            // The card set id and the user are read once here; OnAppearing uses both later.
            currentCardsetID = App.currentCardsetID;
            user = userInfoItemDatabase.GetUserInfo();

            // The in-page title row goes in only on Windows; elsewhere only the page Title set
            // above names the page.
            if (Device.OS == TargetPlatform.Windows)
            {
                layout.Children.Add(stacklayoutTop);
            }
            
            // The cards are copied into a separate list because the deal removes cards from it;
            // the caller's sequence is left as given.
            foreach (var item in itemCards)
            {
                cards.Add(item);
            }
            BackgroundColor = Color.Silver;
            // Each pass takes one random card out of the pool and adds its front then its back.
            // After three passes, randomList holds six texts, with each card's pair at indexes
            // 0-1, 2-3 and 4-5.
            do
            {
                elementNumber = random.Next(cards.Count);
                randomList.Add(cards[elementNumber].front);
                randomList.Add(cards[elementNumber].back);
                cards.Remove(cards[elementNumber]);
            } while (randomList.Count < 6);

            // The answer key is built before the shuffle, while each card's two texts still sit
            // next to each other.
            listCheck1.Add(randomList[0]);
            listCheck1.Add(randomList[1]);
            listCheck2.Add(randomList[2]);
            listCheck2.Add(randomList[3]);
            listCheck3.Add(randomList[4]);
            listCheck3.Add(randomList[5]);

            // Sorting by a fresh Guid per item gives a random order. For example, [f1, b1, f2, b2,
            // f3, b3] may become [b2, f1, f3, b1, f2, b3], placing b2 on front1 and f1 on front2.
            randomList = randomList.OrderBy(a => Guid.NewGuid()).ToList();
            List.Add(randomList[0]);
            List.Add(randomList[1]);
            List.Add(randomList[2]);
            List.Add(randomList[3]);
            List.Add(randomList[4]);
            List.Add(randomList[5]);

            // Windows Phone loads the check icon from Assets\done.png, while other platforms use
            // save.png. Every check icon starts hidden and sits at the top right of its tile.
            if (Device.OS == TargetPlatform.WinPhone)
            {
                correct1 = new CachedImage() { Source = ImageSource.FromFile(@"Assets\done.png"), HorizontalOptions = LayoutOptions.End, VerticalOptions = LayoutOptions.Start, IsVisible = false, HeightRequest = 50 };
                correct2 = new CachedImage() { Source = ImageSource.FromFile(@"Assets\done.png"), HorizontalOptions = LayoutOptions.End, VerticalOptions = LayoutOptions.Start, IsVisible = false, HeightRequest = 50 };
                correct3 = new CachedImage() { Source = ImageSource.FromFile(@"Assets\done.png"), HorizontalOptions = LayoutOptions.End, VerticalOptions = LayoutOptions.Start, IsVisible = false, HeightRequest = 50 };
                correct4 = new CachedImage() { Source = ImageSource.FromFile(@"Assets\done.png"), HorizontalOptions = LayoutOptions.End, VerticalOptions = LayoutOptions.Start, IsVisible = false, HeightRequest = 50 };
                correct5 = new CachedImage() { Source = ImageSource.FromFile(@"Assets\done.png"), HorizontalOptions = LayoutOptions.End, VerticalOptions = LayoutOptions.Start, IsVisible = false, HeightRequest = 50 };
                correct6 = new CachedImage() { Source = ImageSource.FromFile(@"Assets\done.png"), HorizontalOptions = LayoutOptions.End, VerticalOptions = LayoutOptions.Start, IsVisible = false, HeightRequest = 50 };
            }
            else
            {
                correct1 = new CachedImage() { Source = ImageSource.FromFile(@"save.png"), HorizontalOptions = LayoutOptions.End, VerticalOptions = LayoutOptions.Start, IsVisible = false, HeightRequest = 50 };
                correct2 = new CachedImage() { Source = ImageSource.FromFile(@"save.png"), HorizontalOptions = LayoutOptions.End, VerticalOptions = LayoutOptions.Start, IsVisible = false, HeightRequest = 50 };
                correct3 = new CachedImage() { Source = ImageSource.FromFile(@"save.png"), HorizontalOptions = LayoutOptions.End, VerticalOptions = LayoutOptions.Start, IsVisible = false, HeightRequest = 50 };
                correct4 = new CachedImage() { Source = ImageSource.FromFile(@"save.png"), HorizontalOptions = LayoutOptions.End, VerticalOptions = LayoutOptions.Start, IsVisible = false, HeightRequest = 50 };
                correct5 = new CachedImage() { Source = ImageSource.FromFile(@"save.png"), HorizontalOptions = LayoutOptions.End, VerticalOptions = LayoutOptions.Start, IsVisible = false, HeightRequest = 50 };
                correct6 = new CachedImage() { Source = ImageSource.FromFile(@"save.png"), HorizontalOptions = LayoutOptions.End, VerticalOptions = LayoutOptions.Start, IsVisible = false, HeightRequest = 50 };
            }
            // The cross icon differs by platform in its path and in whether its size is set by
            // height (Windows Phone) or by width (the others).
            if (Device.OS == TargetPlatform.WinPhone)
            {
                incorrect1 = new CachedImage() { Source = ImageSource.FromFile(@"Assets\close.png"), HorizontalOptions = LayoutOptions.End, VerticalOptions = LayoutOptions.Start, IsVisible = false, HeightRequest = 50 };
                incorrect2 = new CachedImage() { Source = ImageSource.FromFile(@"Assets\close.png"), HorizontalOptions = LayoutOptions.End, VerticalOptions = LayoutOptions.Start, IsVisible = false, HeightRequest = 50 };
                incorrect3 = new CachedImage() { Source = ImageSource.FromFile(@"Assets\close.png"), HorizontalOptions = LayoutOptions.End, VerticalOptions = LayoutOptions.Start, IsVisible = false, HeightRequest = 50 };
                incorrect4 = new CachedImage() { Source = ImageSource.FromFile(@"Assets\close.png"), HorizontalOptions = LayoutOptions.End, VerticalOptions = LayoutOptions.Start, IsVisible = false, HeightRequest = 50 };
                incorrect5 = new CachedImage() { Source = ImageSource.FromFile(@"Assets\close.png"), HorizontalOptions = LayoutOptions.End, VerticalOptions = LayoutOptions.Start, IsVisible = false, HeightRequest = 50 };
                incorrect6 = new CachedImage() { Source = ImageSource.FromFile(@"Assets\close.png"), HorizontalOptions = LayoutOptions.End, VerticalOptions = LayoutOptions.Start, IsVisible = false, HeightRequest = 50 };
            }
            else
            {
                incorrect1 = new CachedImage() { Source = ImageSource.FromFile(@"close.png"), HorizontalOptions = LayoutOptions.End, VerticalOptions = LayoutOptions.Start, IsVisible = false, WidthRequest = 50 };
                incorrect2 = new CachedImage() { Source = ImageSource.FromFile(@"close.png"), HorizontalOptions = LayoutOptions.End, VerticalOptions = LayoutOptions.Start, IsVisible = false, WidthRequest = 50 };
                incorrect3 = new CachedImage() { Source = ImageSource.FromFile(@"close.png"), HorizontalOptions = LayoutOptions.End, VerticalOptions = LayoutOptions.Start, IsVisible = false, WidthRequest = 50 };
                incorrect4 = new CachedImage() { Source = ImageSource.FromFile(@"close.png"), HorizontalOptions = LayoutOptions.End, VerticalOptions = LayoutOptions.Start, IsVisible = false, WidthRequest = 50 };
                incorrect5 = new CachedImage() { Source = ImageSource.FromFile(@"close.png"), HorizontalOptions = LayoutOptions.End, VerticalOptions = LayoutOptions.Start, IsVisible = false, WidthRequest = 50 };
                incorrect6 = new CachedImage() { Source = ImageSource.FromFile(@"close.png"), HorizontalOptions = LayoutOptions.End, VerticalOptions = LayoutOptions.Start, IsVisible = false, WidthRequest = 50 };
            }
            // The six labels show the tile texts with br tags turned into newlines; long texts are
            // shortened further down.
            front1 = new Label()
            {
                Text = RemoveBrTag(List[0]),
                TextColor = Color.Black,
                FontSize = Device.GetNamedSize(NamedSize.Default, typeof(Label)),
                LineBreakMode = LineBreakMode.WordWrap,
                XAlign = TextAlignment.Center,
                YAlign = TextAlignment.Center,
                VerticalOptions = LayoutOptions.CenterAndExpand,
            };
            front2 = new Label()
            {
                Text = RemoveBrTag(List[1]),
                TextColor = Color.Black,
                FontSize = Device.GetNamedSize(NamedSize.Default, typeof(Label)),
                LineBreakMode = LineBreakMode.WordWrap,
                XAlign = TextAlignment.Center,
                YAlign = TextAlignment.Center,
                VerticalOptions = LayoutOptions.Center,
            };
            front3 = new Label()
            {
                Text = RemoveBrTag(List[2]),
                TextColor = Color.Black,
                FontSize = Device.GetNamedSize(NamedSize.Default, typeof(Label)),
                LineBreakMode = LineBreakMode.WordWrap,
                XAlign = TextAlignment.Center,
                YAlign = TextAlignment.Center,
                VerticalOptions = LayoutOptions.Center,
            };
            back1 = new Label()
            {
                Text = RemoveBrTag(List[3]),
                TextColor = Color.Black,
                FontSize = Device.GetNamedSize(NamedSize.Default, typeof(Label)),
                LineBreakMode = LineBreakMode.WordWrap,
                XAlign = TextAlignment.Center,
                YAlign = TextAlignment.Center,
                VerticalOptions = LayoutOptions.Center,
            };
            back2 = new Label()
            {
                Text = RemoveBrTag(List[4]),
                TextColor = Color.Black,
                FontSize = Device.GetNamedSize(NamedSize.Default, typeof(Label)),
                LineBreakMode = LineBreakMode.WordWrap,
                XAlign = TextAlignment.Center,
                YAlign = TextAlignment.Center,
                VerticalOptions = LayoutOptions.Center,
            };
            back3 = new Label()
            {
                Text = RemoveBrTag(List[5]),
                TextColor = Color.Black,
                FontSize = Device.GetNamedSize(NamedSize.Default, typeof(Label)),
                LineBreakMode = LineBreakMode.WordWrap,
                XAlign = TextAlignment.Center,
                YAlign = TextAlignment.Center,
                VerticalOptions = LayoutOptions.Center
            };
            // Each tile asks for half the screen width and a third of its height, so three rows of
            // two fill the page. On a 360 by 640 screen, a tile requests 180 by about 213.
            gridfront1 = new Grid()
            {
                WidthRequest = App.ScreenWidth / 2,
                HeightRequest = App.ScreenHeight / 3,
                BackgroundColor = Color.White,
            };
            // The label and both icons share the grid's only cell, so the icons overlay the label
            // in its top right corner.
            gridfront1.Children.Add(front1);
            gridfront1.Children.Add(correct1);
            gridfront1.Children.Add(incorrect1);
            gridfront2 = new Grid()
            {
                WidthRequest = App.ScreenWidth / 2,
                HeightRequest = App.ScreenHeight / 3,
                BackgroundColor = Color.White,
            };
            gridfront2.Children.Add(front2);
            gridfront2.Children.Add(correct2);
            gridfront2.Children.Add(incorrect2);
            gridfront3 = new Grid()
            {
                WidthRequest = App.ScreenWidth / 2,
                HeightRequest = App.ScreenHeight / 3,
                BackgroundColor = Color.White,
            };
            gridfront3.Children.Add(front3);
            gridfront3.Children.Add(correct3);
            gridfront3.Children.Add(incorrect3);
            gridback1 = new Grid()
            {
                WidthRequest = App.ScreenWidth / 2,
                HeightRequest = App.ScreenHeight / 3,
                BackgroundColor = Color.White,
            };
            gridback1.Children.Add(back1);
            gridback1.Children.Add(correct4);
            gridback1.Children.Add(incorrect4);
            gridback2 = new Grid()
            {
                WidthRequest = App.ScreenWidth / 2,
                HeightRequest = App.ScreenHeight / 3,
                BackgroundColor = Color.White,
            };
            gridback2.Children.Add(back2);
            gridback2.Children.Add(correct5);
            gridback2.Children.Add(incorrect5);
            gridback3 = new Grid()
            {
                WidthRequest = App.ScreenWidth / 2,
                HeightRequest = App.ScreenHeight / 3,
                BackgroundColor = Color.White,
            };
            gridback3.Children.Add(back3);
            gridback3.Children.Add(correct6);
            gridback3.Children.Add(incorrect6);

            // The 150-character test uses the raw text, but truncation works on the text after
            // RemoveBrTag, which can be shorter. In that case TruncateAtWord returns the text
            // whole, yet the image and its alert tap are still added. Each long text adds one more
            // tap recognizer to the shared image.
            if (List[0].Length >= 150)
            {
                front1.Text = TruncateAtWord(RemoveBrTag(List[0]), 150);
                gridfront1.Children.Add(imageShow);
                ShowFull(RemoveBrTag(List[0]));
            }
            if (List[1].Length >= 150)
            {
                front2.Text = TruncateAtWord(RemoveBrTag(List[1]), 150);
                gridfront2.Children.Add(imageShow);
                ShowFull(RemoveBrTag(List[1]));
            }
            if (List[2].Length >= 150)
            {
                front3.Text = TruncateAtWord(RemoveBrTag(List[2]), 150);
                gridfront3.Children.Add(imageShow);
                ShowFull(RemoveBrTag(List[2]));
            }
            if (List[3].Length >= 150)
            {
                back1.Text = TruncateAtWord(RemoveBrTag(List[3]), 150);
                gridback1.Children.Add(imageShow);
                ShowFull(RemoveBrTag(List[3]));
            }
            if (List[4].Length >= 150)
            {
                back2.Text = TruncateAtWord(RemoveBrTag(List[4]), 150);
                gridback2.Children.Add(imageShow);
                ShowFull(RemoveBrTag(List[4]));
            }
            if (List[5].Length >= 150)
            {
                back3.Text = TruncateAtWord(RemoveBrTag(List[5]), 150);
                gridback3.Children.Add(imageShow);
                ShowFull(RemoveBrTag(List[5]));
            }
            // Three horizontal rows: the first holds gridfront1 and gridfront2, the second
            // gridfront3 and gridback1, and the third gridback2 and gridback3.
            layout1 = new StackLayout() { Orientation = StackOrientation.Horizontal };
            layout1.Children.Add(gridfront1);
            layout1.Children.Add(gridfront2);

            layout2 = new StackLayout() { Orientation = StackOrientation.Horizontal };
            layout2.Children.Add(gridfront3);
            layout2.Children.Add(gridback1);

            layout3 = new StackLayout() { Orientation = StackOrientation.Horizontal };
            layout3.Children.Add(gridback2);
            layout3.Children.Add(gridback3);

            // Tap handler for tile 1 (gridfront1, List[0]), ignored while the tile is locked.
            // Otherwise it clears the other tiles' selected flags, then either picks this tile
            // (red, text into listCheck, then Check) or, if the tile was already the pick, undoes
            // it and empties listCheck.
            tabLabel1.Tapped += async (sender, e) =>
            {
                if (tabHandle1 == 0)
                {
                    // Only the flags are cleared here; listCheck keeps the earlier pick, which is
                    // how a tap on a second tile forms a pair for Check.
                    selected2 = 0;
                    selected3 = 0;
                    selected4 = 0;
                    selected5 = 0;
                    selected6 = 0;
                    if (selected1 == 0)
                    {
                        gridfront1.BackgroundColor = Color.Red;
                        listCheck.Add(List[0]);
                        selected1 = 1;
                        // With one pick, Check does nothing. With two, it judges the pair, and on
                        // a wrong pair it holds this handler for the one-second pause.
                        await Check();
                    }
                    else
                    {
                        gridfront1.BackgroundColor = Color.White;
                        // Deselecting empties all of listCheck, which at this point holds only
                        // this tile's text.
                        listCheck.Clear();
                        selected1 = 0;
                    }
                    // Runs after every accepted tap, pick or undo; it acts only once count reaches
                    // 3.
                    await nextMatch();
                }
            };
            // Same flow as tile 1, for gridfront2 and List[1].
            tabLabel2.Tapped += async (sender, e) =>
            {
                if (tabHandle2 == 0)
                {
                    selected1 = 0;
                    selected3 = 0;
                    selected4 = 0;
                    selected5 = 0;
                    selected6 = 0;
                    if (selected2 == 0)
                    {
                        gridfront2.BackgroundColor = Color.Red;
                        listCheck.Add(List[1]);
                        selected2 = 1;
                        await Check();
                    }
                    else
                    {
                        gridfront2.BackgroundColor = Color.White;
                        listCheck.Clear();
                        selected2 = 0;
                    }
                    await nextMatch();
                }
            };
            // Same flow for gridfront3 and List[2].
            tabLabel3.Tapped += async (sender, e) =>
            {
                if (tabHandle3 == 0)
                {
                    selected2 = 0;
                    selected1 = 0;
                    selected4 = 0;
                    selected5 = 0;
                    selected6 = 0;
                    if (selected3 == 0)
                    {
                        gridfront3.BackgroundColor = Color.Red;
                        listCheck.Add(List[2]);
                        selected3 = 1;
                        await Check();
                    }
                    else
                    {
                        gridfront3.BackgroundColor = Color.White;
                        listCheck.Clear();
                        selected3 = 0;
                    }
                    await nextMatch();
                }
            };
            // Same flow for gridback1 and List[3].
            tabLabel4.Tapped += async (sender, e) =>
            {
                if (tabHandle4 == 0)
                {
                    selected2 = 0;
                    selected3 = 0;
                    selected1 = 0;
                    selected5 = 0;
                    selected6 = 0;
                    if (selected4 == 0)
                    {
                        gridback1.BackgroundColor = Color.Red;
                        listCheck.Add(List[3]);
                        selected4 = 1;
                        await Check();
                    }
                    else
                    {
                        gridback1.BackgroundColor = Color.White;
                        listCheck.Clear();
                        selected4 = 0;
                    }
                    await nextMatch();
                }
            };
            // Same flow for gridback2 and List[4].
            tabLabel5.Tapped += async (sender, e) =>
            {
                if (tabHandle5 == 0)
                {
                    selected2 = 0;
                    selected3 = 0;
                    selected4 = 0;
                    selected1 = 0;
                    selected6 = 0;
                    if (selected5 == 0)
                    {
                        gridback2.BackgroundColor = Color.Red;
                        listCheck.Add(List[4]);
                        selected5 = 1;
                        await Check();
                    }
                    else
                    {
                        gridback2.BackgroundColor = Color.White;
                        listCheck.Clear();
                        selected5 = 0;
                    }
                    await nextMatch();
                }
            };
            // Same flow for gridback3 and List[5].
            tabLabel6.Tapped += async (sender, e) =>
            {
                if (tabHandle6 == 0)
                {
                    selected2 = 0;
                    selected3 = 0;
                    selected4 = 0;
                    selected5 = 0;
                    selected1 = 0;
                    if (selected6 == 0)
                    {
                        gridback3.BackgroundColor = Color.Red;
                        listCheck.Add(List[5]);
                        selected6 = 1;
                        await Check();
                    }
                    else
                    {
                        gridback3.BackgroundColor = Color.White;
                        listCheck.Clear();
                        selected6 = 0;
                    }
                    await nextMatch();
                }
            };

            // Each recognizer goes on its tile's grid, in the same index order that the handlers
            // use for List.
            gridfront1.GestureRecognizers.Add(tabLabel1);
            gridfront2.GestureRecognizers.Add(tabLabel2);
            gridfront3.GestureRecognizers.Add(tabLabel3);
            gridback1.GestureRecognizers.Add(tabLabel4);
            gridback2.GestureRecognizers.Add(tabLabel5);
            gridback3.GestureRecognizers.Add(tabLabel6);

            // Page content from top to bottom: the title row, where added, then the three rows of
            // tiles.
            layout.Children.Add(layout1);
            layout.Children.Add(layout2);
            layout.Children.Add(layout3);

            Content = layout;
        }

        /// <summary>
        /// Pops this page off the navigation stack; both platform branches do the same.
        /// </summary>
        public async Task NavigationGoBack()
        {
            if (Device.OS == TargetPlatform.WinPhone)
            {
                await Navigation.PopAsync();
            }
            else
            {
                await Navigation.PopAsync();
            }
        }

        /// <summary>
        /// Starts the session record with the local time as "yyyy-MM-dd HH:mm:ss", study type 4,
        /// the card set id, and the user's id, or App.DeviceID when that id is null or empty. Each
        /// appearance overwrites the start time on the same record.
        /// </summary>
        protected override void OnAppearing()
        {
            currentStudySession.start_time = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
            currentStudySession.study_type = 4;
            currentStudySession.cardset_id = currentCardsetID;
            currentStudySession.user_id = string.IsNullOrEmpty(user.user_id) ? App.DeviceID : user.user_id;
            base.OnAppearing();
        }

        /// <summary>
        /// Stamps the end time and passes the record to studySessionItemDatabase.InsertItem each
        /// time the page disappears.
        /// </summary>
        protected override void OnDisappearing()
        {
            currentStudySession.end_time = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
            studySessionItemDatabase.InsertItem(currentStudySession);
            base.OnDisappearing();
        }

        /// <summary>
        /// Judges the current pair by text value. Two picks match when both texts sit in the same
        /// answer list; for example, listCheck2 = ["dog", "perro"] with picks "perro" then "dog".
        /// Every tile whose text equals a picked text is treated as picked, so equal texts on two
        /// tiles change together.
        /// </summary>
        public async Task Check()
        {
            if (listCheck.Count == 2)
            {
                if (listCheck1.Exists(element => element == listCheck[0]) && listCheck1.Exists(element => element == listCheck[1]))
                {
                    // One more of the round's three pairs is found; the tap handler calls
                    // nextMatch right after this method returns.
                    count++;
                    // All six tiles are tested, so both tiles of the pair get locked (tabHandle
                    // from 0 to 1), shown with the check icon on silver, and recorded in lastList.
                    if (listCheck.Exists(element => element == List[0]))
                    {
                        tabHandle1++;
                        correct1.IsVisible = true;
                        gridfront1.BackgroundColor = Color.Silver;
                        lastList.Add(List[0]);
                    }
                    if (listCheck.Exists(element => element == List[1]))
                    {
                        tabHandle2++;
                        correct2.IsVisible = true;
                        gridfront2.BackgroundColor = Color.Silver;
                        lastList.Add(List[1]);
                    }
                    if (listCheck.Exists(element => element == List[2]))
                    {
                        tabHandle3++;
                        correct3.IsVisible = true;
                        gridfront3.BackgroundColor = Color.Silver;
                        lastList.Add(List[2]);
                    }
                    if (listCheck.Exists(element => element == List[3]))
                    {
                        tabHandle4++;
                        correct4.IsVisible = true;
                        gridback1.BackgroundColor = Color.Silver;
                        lastList.Add(List[3]);
                    }
                    if (listCheck.Exists(element => element == List[4]))
                    {
                        tabHandle5++;
                        correct5.IsVisible = true;
                        gridback2.BackgroundColor = Color.Silver;
                        lastList.Add(List[4]);
                    }
                    if (listCheck.Exists(element => element == List[5]))
                    {
                        tabHandle6++;
                        correct6.IsVisible = true;
                        gridback3.BackgroundColor = Color.Silver;
                        lastList.Add(List[5]);
                    }   
                    // Cleared so the next tap starts a new pair. The unmatched tiles were never
                    // locked, so no pause follows a correct pair.
                    listCheck.Clear();
                }
                else if (listCheck2.Exists(element => element == listCheck[0]) && listCheck2.Exists(element => element == listCheck[1]))
                {
                    count++;
                    if (listCheck.Exists(element => element == List[0]))
                    {
                        tabHandle1++;
                        correct1.IsVisible = true;
                        gridfront1.BackgroundColor = Color.Silver;
                        lastList.Add(List[0]);
                    }
                    if (listCheck.Exists(element => element == List[1]))
                    {
                        tabHandle2++;
                        correct2.IsVisible = true;
                        gridfront2.BackgroundColor = Color.Silver;
                        lastList.Add(List[1]);
                    }
                    if (listCheck.Exists(element => element == List[2]))
                    {
                        tabHandle3++;
                        correct3.IsVisible = true;
                        gridfront3.BackgroundColor = Color.Silver;
                        lastList.Add(List[2]);
                    }
                    if (listCheck.Exists(element => element == List[3]))
                    {
                        tabHandle4++;
                        correct4.IsVisible = true;
                        gridback1.BackgroundColor = Color.Silver;
                        lastList.Add(List[3]);
                    }
                    if (listCheck.Exists(element => element == List[4]))
                    {
                        tabHandle5++;
                        correct5.IsVisible = true;
                        gridback2.BackgroundColor = Color.Silver;
                        lastList.Add(List[4]);
                    }
                    if (listCheck.Exists(element => element == List[5]))
                    {
                        tabHandle6++;
                        correct6.IsVisible = true;
                        gridback3.BackgroundColor = Color.Silver;
                        lastList.Add(List[5]);
                    }
                    listCheck.Clear();
                }
                else if (listCheck3.Exists(element => element == listCheck[0]) && listCheck3.Exists(element => element == listCheck[1]))
                {
                    count++;
                    if (listCheck.Exists(element => element == List[0]))
                    {
                        tabHandle1++;
                        correct1.IsVisible = true;
                        gridfront1.BackgroundColor = Color.Silver;
                        lastList.Add(List[0]);
                    }
                    if (listCheck.Exists(element => element == List[1]))
                    {
                        tabHandle2++;
                        correct2.IsVisible = true;
                        gridfront2.BackgroundColor = Color.Silver;
                        lastList.Add(List[1]);
                    }
                    if (listCheck.Exists(element => element == List[2]))
                    {
                        tabHandle3++;
                        correct3.IsVisible = true;
                        gridfront3.BackgroundColor = Color.Silver;
                        lastList.Add(List[2]);
                    }
                    if (listCheck.Exists(element => element == List[3]))
                    {
                        tabHandle4++;
                        correct4.IsVisible = true;
                        gridback1.BackgroundColor = Color.Silver;
                        lastList.Add(List[3]);
                    }
                    if (listCheck.Exists(element => element == List[4]))
                    {
                        tabHandle5++;
                        correct5.IsVisible = true;
                        gridback2.BackgroundColor = Color.Silver;
                        lastList.Add(List[4]);
                    }
                    if (listCheck.Exists(element => element == List[5]))
                    {
                        tabHandle6++;
                        correct6.IsVisible = true;
                        gridback3.BackgroundColor = Color.Silver;
                        lastList.Add(List[5]);
                    }
                    listCheck.Clear();
                }
                else
                {
                    // Wrong pair: all six tiles are locked first, so no tap counts during the
                    // pause. The one-second delay and the unlock that follow sit inside this
                    // branch only, so a correct pair never waits here.
                    tabHandle1 = 1;
                    tabHandle2 = 1;
                    tabHandle3 = 1;
                    tabHandle4 = 1;
                    tabHandle5 = 1;
                    tabHandle6 = 1;
                    // Only the picked tiles turn red and show the cross; matched tiles keep their
                    // silver background and check.
                    if (listCheck.Exists(element => element == List[0]))
                    {
                        gridfront1.BackgroundColor = Color.Red;
                        incorrect1.IsVisible = true;
                    }
                    if (listCheck.Exists(element => element == List[1]))
                    {
                        gridfront2.BackgroundColor = Color.Red;
                        incorrect2.IsVisible = true;
                    }
                    if (listCheck.Exists(element => element == List[2]))
                    {
                        gridfront3.BackgroundColor = Color.Red;
                        incorrect3.IsVisible = true;
                    }
                    if (listCheck.Exists(element => element == List[3]))
                    {
                        gridback1.BackgroundColor = Color.Red;
                        incorrect4.IsVisible = true;
                    }
                    if (listCheck.Exists(element => element == List[4]))
                    {
                        gridback2.BackgroundColor = Color.Red;
                        incorrect5.IsVisible = true;
                    }
                    if (listCheck.Exists(element => element == List[5]))
                    {
                        gridback3.BackgroundColor = Color.Red;
                        incorrect6.IsVisible = true;
                    }

                // Every judged pair, right or wrong, holds the screen for one second before tiles
                // unlock. Matched tiles (in lastList) stay locked.
                await Task.Delay(1000);
                // After the pause, the attempt is reset: no tile is selected, and each tile is
                // unlocked unless its text is in lastList.
                listCheck.Clear();
                selected1 = selected2 = selected3 = selected4 = selected5 = selected6 = 0;
                tabHandle1 = lastList.Exists(element => element == List[0]) ? 1 : 0;
                tabHandle2 = lastList.Exists(element => element == List[1]) ? 1 : 0;
                tabHandle3 = lastList.Exists(element => element == List[2]) ? 1 : 0;
                tabHandle4 = lastList.Exists(element => element == List[3]) ? 1 : 0;
                tabHandle5 = lastList.Exists(element => element == List[4]) ? 1 : 0;
                tabHandle6 = lastList.Exists(element => element == List[5]) ? 1 : 0;
                    // Unmatched tiles go back to white with the cross hidden; matched tiles stay
                    // silver with their check.
                    if (!lastList.Exists(element => element == List[0]))
                    {
                        gridfront1.BackgroundColor = Color.White;
                        incorrect1.IsVisible = false;
                    }
                    if (!lastList.Exists(element => element == List[1]))
                    {
                        gridfront2.BackgroundColor = Color.White;
                        incorrect2.IsVisible = false;
                    }
                    if (!lastList.Exists(element => element == List[2]))
                    {
                        gridfront3.BackgroundColor = Color.White;
                        incorrect3.IsVisible = false;
                    }
                    if (!lastList.Exists(element => element == List[3]))
                    {
                        gridback1.BackgroundColor = Color.White;
                        incorrect4.IsVisible = false;
                    }
                    if (!lastList.Exists(element => element == List[4]))
                    {
                        gridback2.BackgroundColor = Color.White;
                        incorrect5.IsVisible = false;
                    }
                    if (!lastList.Exists(element => element == List[5]))
                    {
                        gridback3.BackgroundColor = Color.White;
                        incorrect6.IsVisible = false;
                    }
                }
            }
        }

        /// <summary>
        /// Deals the next round on the same six tiles. It waits one second so the last match stays
        /// visible, removes every child from the grids, draws three more cards from the pool, and
        /// rebuilds texts, icons and colours. Like the constructor, the draw expects at least three
        /// cards left, which nextMatch checks before calling.
        /// </summary>
        public async Task changeData()
        {
            // During the delay all six tiles are still locked from the last match, so no tap can
            // raise count again before the new round.
            count = 0;
            await Task.Delay(1000);

            // Labels and icons come out of every grid here and go back in below, after imageShow
            // has been added to tiles with long texts.
            gridfront1.Children.Remove(front1);
            gridfront2.Children.Remove(front2);
            gridfront3.Children.Remove(front3);
            gridback1.Children.Remove(back1);
            gridback2.Children.Remove(back2);
            gridback3.Children.Remove(back3);

            gridfront1.Children.Remove(correct1);
            gridfront2.Children.Remove(correct2);
            gridfront3.Children.Remove(correct3);
            gridback1.Children.Remove(correct4);
            gridback2.Children.Remove(correct5);
            gridback3.Children.Remove(correct6);

            gridfront1.Children.Remove(incorrect1);
            gridfront2.Children.Remove(incorrect2);
            gridfront3.Children.Remove(incorrect3);
            gridback1.Children.Remove(incorrect4);
            gridback2.Children.Remove(incorrect5);
            gridback3.Children.Remove(incorrect6);

            // imageShow may sit in any tile from the last round. Removing it from all six grids
            // and dropping its taps clears it before it is added again for this round's long texts.
            gridfront1.Children.Remove(imageShow);
            gridfront2.Children.Remove(imageShow);
            gridfront3.Children.Remove(imageShow);
            gridback1.Children.Remove(imageShow);
            gridback2.Children.Remove(imageShow);
            gridback3.Children.Remove(imageShow);
            imageShow.GestureRecognizers.Clear();

            // Fresh lists for the round; with lastList empty, no tile counts as matched.
            elementNumber = 0;
            listNumber = new List<int>();
            randomList = new List<string>();
            List = new List<string>();
            listCheck = new List<string>();
            listCheck1 = new List<string>();
            listCheck2 = new List<string>();
            listCheck3 = new List<string>();
            lastList = new List<string>();

            // Same draw as in the constructor: three random cards leave the pool, and their texts
            // sit paired at 0-1, 2-3 and 4-5 for the answer key.
            do
            {
                elementNumber = random.Next(cards.Count);

                randomList.Add(cards[elementNumber].front);
                randomList.Add(cards[elementNumber].back);

                cards.Remove(cards[elementNumber]);
            } while (randomList.Count < 6);

            listCheck1.Add(randomList[0]);
            listCheck1.Add(randomList[1]);
            listCheck2.Add(randomList[2]);
            listCheck2.Add(randomList[3]);
            listCheck3.Add(randomList[4]);
            listCheck3.Add(randomList[5]);

            // Shuffled into tile order, as in the constructor.
            randomList = randomList.OrderBy(a => Guid.NewGuid()).ToList();
            List.Add(randomList[0]);
            List.Add(randomList[1]);
            List.Add(randomList[2]);
            List.Add(randomList[3]);
            List.Add(randomList[4]);
            List.Add(randomList[5]);

            // New texts go on the existing labels before the long-text check may shorten them.
            front1.Text = RemoveBrTag(List[0]);
            front2.Text = RemoveBrTag(List[1]);
            front3.Text = RemoveBrTag(List[2]);
            back1.Text = RemoveBrTag(List[3]);
            back2.Text = RemoveBrTag(List[4]);
            back3.Text = RemoveBrTag(List[5]);

            // Same long-text rule as in the constructor: a raw length of 150 or more shortens the
            // label and adds imageShow with a new alert tap.
            if (List[0].Length >= 150)
            {
                front1.Text = TruncateAtWord(RemoveBrTag(List[0]), 150);
                gridfront1.Children.Add(imageShow);
                ShowFull(RemoveBrTag(List[0]));
            }
            if (List[1].Length >= 150)
            {
                front2.Text = TruncateAtWord(RemoveBrTag(List[1]), 150);
                gridfront2.Children.Add(imageShow);
                ShowFull(RemoveBrTag(List[1]));
            }
            if (List[2].Length >= 150)
            {
                front3.Text = TruncateAtWord(RemoveBrTag(List[2]), 150);
                gridfront3.Children.Add(imageShow);
                ShowFull(RemoveBrTag(List[2]));
            }
            if (List[3].Length >= 150)
            {
                back1.Text = TruncateAtWord(RemoveBrTag(List[3]), 150);
                gridback1.Children.Add(imageShow);
                ShowFull(RemoveBrTag(List[3]));
            }
            if (List[4].Length >= 150)
            {
                back2.Text = TruncateAtWord(RemoveBrTag(List[4]), 150);
                gridback2.Children.Add(imageShow);
                ShowFull(RemoveBrTag(List[4]));
            }
            if (List[5].Length >= 150)
            {
                back3.Text = TruncateAtWord(RemoveBrTag(List[5]), 150);
                gridback3.Children.Add(imageShow);
                ShowFull(RemoveBrTag(List[5]));
            }


            // Re-added in the constructor's order of label, check icon and cross icon, after any
            // imageShow added above.
            gridfront1.Children.Add(front1);
            gridfront2.Children.Add(front2);
            gridfront3.Children.Add(front3);
            gridback1.Children.Add(back1);
            gridback2.Children.Add(back2);
            gridback3.Children.Add(back3);


            gridfront1.Children.Add(correct1);
            gridfront2.Children.Add(correct2);
            gridfront3.Children.Add(correct3);
            gridback1.Children.Add(correct4);
            gridback2.Children.Add(correct5);
            gridback3.Children.Add(correct6);

            gridfront1.Children.Add(incorrect1);
            gridfront2.Children.Add(incorrect2);
            gridfront3.Children.Add(incorrect3);
            gridback1.Children.Add(incorrect4);
            gridback2.Children.Add(incorrect5);
            gridback3.Children.Add(incorrect6);
            
            // Clears the red and silver of the last round and hides every icon.
            gridfront1.BackgroundColor = Color.White;
            gridfront2.BackgroundColor = Color.White;
            gridfront3.BackgroundColor = Color.White;
            gridback1.BackgroundColor = Color.White;
            gridback2.BackgroundColor = Color.White;
            gridback3.BackgroundColor = Color.White;

            correct1.IsVisible = false;
            correct2.IsVisible = false;
            correct3.IsVisible = false;
            correct4.IsVisible = false;
            correct5.IsVisible = false;
            correct6.IsVisible = false;

            incorrect1.IsVisible = false;
            incorrect2.IsVisible = false;
            incorrect3.IsVisible = false;
            incorrect4.IsVisible = false;
            incorrect5.IsVisible = false;
            incorrect6.IsVisible = false;
            // Unlocks all six tiles for the new round, none of them selected.
            tabHandle1 = 0;
            tabHandle2 = 0;
            tabHandle3 = 0;
            tabHandle4 = 0;
            tabHandle5 = 0;
            tabHandle6 = 0;
            selected1 = selected2 = selected3 = selected4 = selected5 = selected6 = 0;
        }

        /// <summary>
        /// Ends a round once all three pairs are found. With fewer than three cards left in the
        /// pool, it shows a closing alert and leaves the page; otherwise it deals the next round.
        /// Below three matches, it does nothing.
        /// </summary>
        public async Task nextMatch()
        {
            if (count == 3)
            {
                // Three is what one deal takes. For example, starting with 10 cards, the rounds
                // leave 7, 4 and then 1, so after the third round 1 < 3 ends the game, and one
                // card is never shown.
                if (cards.Count < 3)
                {
                    await DisplayAlert("Matching done", "Study more and try again later!", "Ok");
                    await NavigationGoBack();
                }
                else
                {
                    await changeData();
                }
            }
        }

        /// <summary>
        /// Turns "&lt;br/&gt;", "&lt;br&gt;" and "&lt;/br&gt;" into newlines, then shortens newline
        /// runs and turns non-breaking spaces into plain spaces. Each Replace is one left-to-right
        /// pass, so four newlines become one, two become one, and three become two. List keeps the
        /// raw text, and matching compares only that raw text.
        /// </summary>
        public string RemoveBrTag(string input)
        {
            return input.Replace("<br/>", "\n").Replace("<br>", "\n").Replace("</br>", "\n").Replace("\n\n\n\n", "\n").Replace("\n\n", "\n").Replace("\u00A0", " ");
        }

        /// <summary>
        /// Shortens input to at most length characters at a word boundary and appends " ...". Null
        /// or text shorter than length comes back unchanged, with no ellipsis.
        /// </summary>
        private static string TruncateAtWord(string input, int length)
        {
            if (input == null || input.Length < length)
                return input;
            // LastIndexOf searches backward from index length, so it finds the last space at or
            // before that index.
            int iNextSpace = input.LastIndexOf(" ", length);
            // For example, a 200-character text whose last space up to index 150 is at 142 becomes
            // its first 142 characters, trimmed, plus " ...". With no space found (-1), or only
            // one at index 0, it cuts at exactly length characters.
            return string.Format("{0} ...", input.Substring(0, (iNextSpace > 0) ? iNextSpace : length).Trim());
        }

        /// <summary>
        /// Adds a tap to imageShow that shows text in an alert. Recognizers from earlier calls in
        /// the same round stay on the same image, so a tap can raise more than one alert.
        /// </summary>
        public void ShowFull(string text)
        {
            // The lambda keeps the text passed to this call, so each recognizer shows its own text
            // no matter what later calls add.
            var tap = new TapGestureRecognizer();
            tap.Tapped += (sender, e) =>
            {
                DisplayAlert(string.Empty, text, "Ok");
            };
            imageShow.GestureRecognizers.Add(tap);
        }
    }
}
