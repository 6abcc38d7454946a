/*
 * Shows a list of cards and lets the user open one, add a new one, or react to hint and delete
 * messages. The constructor builds the controls and copies the given cards into an observable
 * collection. OnAppearing binds that collection to the list view and subscribes to two
 * MessagingCenter messages, and OnDisappearing removes both subscriptions. The back button and the
 * hardware back key share one rule: reload the cardset's cards from the database, then either move
 * forward or pop this page, depending on isFromCardset.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Xamarin.Forms;
using Flashcard.Portable;

namespace Flashcard.Portable
{
    public class ListCardBox : ContentPage
    {
        CardItemDatabase cardItemDatabase;
        CardsetItemDatabase cardsetItemDatabase;
        Button backPage;
        Label title;
        Button addNew;
        /// <summary>
        /// Chooses what both back paths do: when true they go on to the cardset page or to adding
        /// cards, otherwise they pop this page.
        /// </summary>
        bool isFromCardset = false;
     
        /// <summary>
        /// Read once from App.currentCardsetID in the constructor, so a later change to that value
        /// does not reach this page.
        /// </summary>
        int cardset_id;
        int box_number;

        /// <summary>
        /// Observable, so the Remove in the delete handler updates the list view without rebinding.
        /// </summary>
        ObservableCollection<sf_card> cards = new ObservableCollection<sf_card>();
        ListView listView = new ListView();
 
        public ListCardBox(IEnumerable<sf_card> itemCards)
        {

            cardItemDatabase = new CardItemDatabase();
            cardsetItemDatabase = new CardsetItemDatabase();
         
            backPage = new Button
            {
                Text = "Back",
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.StartAndExpand,
                BorderWidth = 0.5,
                BorderRadius = 10,
                WidthRequest = 100,
                BackgroundColor = Color.White,
                BorderColor = Color.FromHex("ffcc33")
            };

            title = new Label
            {
                Text = "List Cards",
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center,
                FontAttributes = FontAttributes.Bold,

            };

            addNew = new Button
            {
                Text = "Add",
				WidthRequest = 100,
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.EndAndExpand,
                BorderWidth = .5,
                BorderRadius = 10,
                BackgroundColor = Color.White,
                BorderColor = Color.FromHex("ffcc33")
            };

            Title = "List Cards";
            // The cards are copied into a new collection, so later changes to the caller's
            // sequence do not show here.
            cards = new ObservableCollection<sf_card>(itemCards);
            cardset_id = App.currentCardsetID;

            listView.ItemTemplate = new DataTemplate(typeof(CardItemCell));
            listView.HasUnevenRows = true;
            listView.SeparatorColor = Color.FromHex("#ddd");
            Content = new StackLayout
            {
                Padding = new Thickness(5, 5, 5, 5),
                Children = { addNew, listView }
            };

            //Add event handler
            backPage.Clicked += backPage_Clicked;
            listView.ItemTapped += listView_ItemTapped;
            addNew.Clicked += addNew_Clicked;
        }

        protected override void OnAppearing()
        {
            // Binding happens on each appearance, so the list view shows whatever collection the
            // cards field holds at that time.
            listView.ItemsSource = cards;

            // Other views send "AddHint" with the card as sender. The hint page gets both the card
            // id and the card as binding context. The page handles "AddHint" and "delete" only
            // while it is shown: OnDisappearing unsubscribes both.
            MessagingCenter.Subscribe<sf_card>(this, "AddHint",  (sf_card card) =>
            {
                // Any failure while building or pushing the hint page is swallowed, and the list
                // stays as it is.
                try
                {

                    // Windows Phone shows the page modally. Other platforms push it onto the
                    // navigation stack.
                    if (Device.OS == TargetPlatform.WinPhone)
                    {
                        HintNewPage hintPage = new HintNewPage(card.card_id);
                        hintPage.BindingContext = card;
                        Navigation.PushModalAsync(hintPage);
                    }
                    else
                    {
                        HintNewPage hintPage = new HintNewPage(card.card_id);
                        hintPage.BindingContext = card;
                        Navigation.PushAsync(hintPage);
                    }
                   
                }
                catch (Exception)
                {
                }
            });

            MessagingCenter.Subscribe<sf_card>(this, "delete", (sf_card card) => {
                // Remove finds the item by equality, so the sender must be a card held in cards
                // (or equal to one). If it is not, the database row is still deleted but the row
                // stays on screen.
                this.cards.Remove(card);
                this.cardItemDatabase.DeleteItem(card.card_id);
                App.cardsetFlag = true;
                App.cardsetListFlag = true;
            });
            base.OnAppearing();
        }

        protected override void OnDisappearing()
        {
            // Each OnAppearing subscribes again, so removing both subscriptions here keeps exactly
            // one handler per message.
            MessagingCenter.Unsubscribe<sf_card>(this, "AddHint");
            MessagingCenter.Unsubscribe<sf_card>(this, "delete");
            base.OnDisappearing();
        }

        private void addNew_Clicked(object sender, EventArgs e)
        {
            AddNewCardsPage addNewCardsPage = new AddNewCardsPage(cardset_id);
            Navigation.PushAsync(addNewCardsPage);
        }


        public async void listView_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            // This is an async void handler, so the catch also absorbs failures from the awaited
            // navigation, which would otherwise go unhandled.
            try
            {
                // don't do anything if we just de-selected the row
                if (e.Item == null) return;
                ((ListView)sender).SelectedItem = null; // de-select the row
                sf_card card = (sf_card)e.Item;
                // The card page receives the front, back and id as separate values, not the card
                // object.
                CardPage cardPage = new CardPage(card.front, card.back, card.card_id);
                if (Device.OS == TargetPlatform.WinPhone)
                {
                    await Navigation.PushModalAsync(cardPage);
                }
                else
                {
                    await Navigation.PushAsync(cardPage, true);
                }

            }
            catch (Exception){ }
        }

        public void backPage_Clicked(object sender, EventArgs e)
        {
            // This fresh database count decides where to go, not the displayed list. Replacing the
            // field does not rebind the list view until the next OnAppearing.
            cards = new ObservableCollection<sf_card>(cardItemDatabase.GetCardsByCardsetIdAndBoxNum(cardset_id, -1, false, false));
            if (isFromCardset)
            {
            
                if (cards.Count > 0)
                {
                this.Navigation.PushAsync(new CardsetPage(false));

                }
                else
                {
                    // The alert is not awaited, so the add page is pushed without waiting for OK.
                    DisplayAlert("Warning", "This Cardset have no card. Please add more card", "OK");
                    this.Navigation.PushAsync(new AddNewCardsPage(cardset_id));
                }

                
            }
            else
            {
                this.Navigation.PopAsync();

            }
        }

        /// <summary>
        /// Turns the three br tag forms into newlines and non-breaking spaces into plain spaces.
        /// Replace scans left to right without overlap, so "a&lt;br&gt;&lt;br&gt;&lt;br&gt;b"
        /// becomes "a\n\n\nb", then "a\n\nb", because only the first pair collapses. Four newlines
        /// become one. A null input throws.
        /// </summary>
        public string RemoveBrTag(string input)
        {
            var output = input.Replace("<br/>", "\n");
            output = output.Replace("<br>", "\n");
            output = output.Replace("</br>", "\n");
            output = output.Replace("\n\n\n\n", "\n");
            output = output.Replace("\n\n", "\n");
            output = output.Replace("\u00A0", " ");
            return output;

        }
        /// <summary>
        /// Follows the same steps as backPage_Clicked. Returning true tells Xamarin.Forms the press
        /// is handled, so it does not also pop the page itself.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            cards = new ObservableCollection<sf_card>(cardItemDatabase.GetCardsByCardsetIdAndBoxNum(cardset_id, -1, false, false));
            if (isFromCardset)
            {
                if (cards.Count > 0)
                {
                    this.Navigation.PushAsync(new CardsetPage(false));
                }
                else
                {
                    DisplayAlert("Warning", "This Cardset have no card. Please add more card", "OK");
                    this.Navigation.PushAsync(new AddNewCardsPage(cardset_id));
                }
            }
            else
            {
                this.Navigation.PopAsync();
              
            }
            return true;
        }
    }
}
