/*
 * Builds a spelling screen for one card set: each time the page appears, it reloads that set's
 * cards, clears the page and draws the card at the current position. The card's front text is
 * shown with a sound icon in a white panel. One bordered square button is added per non-whitespace
 * character of the card's back, and each button gets a sequential ClassId from a counter shared
 * between OnAppearing and CreateLayout.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using FFImageLoading.Forms;

namespace Flashcard.Portable
{
    public class SpellingModePage : ContentPage
    {
        CardItemDatabase cardItemDatabase = new CardItemDatabase();
        /// <summary>
        /// Replaced wholesale with a fresh list on every appearance, so it never holds cards from
        /// an earlier load.
        /// </summary>
        List<sf_card> displayCards = new List<sf_card>();
        /// <summary>
        /// Set once as the page Content in the constructor; only its children are rebuilt
        /// afterwards.
        /// </summary>
        StackLayout layout = new StackLayout { Orientation = StackOrientation.Vertical };
        int currentCardsetId;
        int index;
        /// <summary>
        /// Running tile number used as each button's ClassId; OnAppearing resets it to 0 before
        /// CreateLayout consumes it.
        /// </summary>
        int classIdBtn;
        public SpellingModePage(int cardsetId)
        {
            Title = "Spelling";
            BackgroundColor = Color.Silver;
            currentCardsetId = cardsetId;
            Content = layout;
        }

        /// <summary>
        /// Appends to layout without clearing it, so callers must clear first or panels accumulate.
        /// </summary>
        public void CreateLayout(sf_card card)
        {
            StackLayout secondStack = new StackLayout { Orientation = StackOrientation.Horizontal, BackgroundColor = Color.FromHex("#2b82ad") };
            StackLayout firstStack = new StackLayout { Orientation = StackOrientation.Vertical };
            Label myWord = new Label
            {
                Text = card.front,
                TextColor = Color.Black,
                FontAttributes = FontAttributes.Bold,
                FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Label)),
                XAlign = TextAlignment.Center,
                YAlign = TextAlignment.Center,
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center,
                BackgroundColor = Color.Transparent,
            };

            CachedImage imgSoundBtn = new CachedImage
            {
                Source = ImageSource.FromFile(Device.OnPlatform("sound.png", "sound.png", "Assets\\sound.png")),
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.End,
                WidthRequest = Device.OnPlatform(30, 30, 50),
            };

            // Label and icon share the grid's single cell, so the icon overlaps the word, pinned
            // to the bottom-right corner.
            Grid overlayGrid = new Grid { HeightRequest = (App.ScreenHeight / 3), WidthRequest = App.ScreenWidth, BackgroundColor = Color.White, Children = { myWord, imgSoundBtn } };

            layout.Children.Add(overlayGrid);

            // For a back of "to go", the space is skipped and four buttons get ClassIds "0"
            // through "3".
            foreach (var c in card.back.ToCharArray())
            {
                
                if (char.IsWhiteSpace(c))
                    continue;

                Button button = CreateGridStoreCharacters(c, classIdBtn.ToString());
                secondStack.Children.Add(button);
                // Incremented only after the id is used, so numbering has no gaps across skipped
                // spaces.
                classIdBtn += 1;
            }

            firstStack.Children.Add(secondStack);
            Grid grid = new Grid { BackgroundColor = Color.White, WidthRequest = App.ScreenWidth / 2, Children = { firstStack } };
            layout.Children.Add(grid);
        }

        public Button CreateGridStoreCharacters(char character, string classId)
        {
            // The returned value is not stored, and no button Text is set here.
            char.ToUpper(character);
            var button = new Button
            {
                BackgroundColor = Color.White,
                ClassId = classId,
                WidthRequest = Device.OnPlatform(50, 50, 70),
                HeightRequest = Device.OnPlatform(50, 50, 70),
                HorizontalOptions = LayoutOptions.Center,
                BorderWidth = 1,
                BorderRadius = 15,
            };
            return button;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Cards are fetched on every appearance rather than in the constructor, and the
            // layout and tile ids start again each time.
            var cards = cardItemDatabase.GetCardByCardsetId(currentCardsetId);
            displayCards = cards.ToList();
            // Clearing before rebuilding keeps repeated appearances from stacking duplicate
            // panels.
            layout.Children.Clear();
            classIdBtn = 0;

            // index starts at 0, so the first card of the deck is shown; an empty deck shows
            // nothing.
            if (displayCards.Count > index)
                CreateLayout(displayCards[index]);
        }
    }
}
