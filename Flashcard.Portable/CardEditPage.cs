using System;
using System.Collections.Generic;
using System.IO;
using Xamarin.Forms;
using System.ComponentModel;
using System.Linq;
using Media.Plugin;

namespace Flashcard.Portable
{
	public class CardEditPage : ContentPage
	{
		public Editor frontEtr;
		public Editor backEtr;
		private int currentCardId;
		CardItemDatabase cardItemDatabase = new CardItemDatabase();
		private Label addImageFrontLbl;
		private Label addImageBackLbl;

		public CardEditPage (int cardId)
		{
			Title = "Edit card";
			//Reset the global images before loading the ones of this card
			App.currentFrontImage = null;
			App.currentFrontHintImage = null;
			App.currentBackImage = null;
			App.currentBackHintImage = null;
			currentCardId = cardId;
			//Get existing card values based on card id
			var card = cardItemDatabase.GetItemById(cardId);
			App.currentFrontImage = card.front_image;
			App.currentFrontHintImage = card.front_hint_image;
			App.currentBackImage = card.back_image;
			App.currentBackHintImage = card.back_hint_image;
			NavigationPage.SetHasNavigationBar (this, true);
			RemoveBrTagConverter converter = new RemoveBrTagConverter ();
			//Edit card form UI component initialization and controlling steps
			frontEtr = new Editor{ VerticalOptions = LayoutOptions.StartAndExpand, 
				BackgroundColor=Color.White
			};
			frontEtr.SetBinding (Editor.TextProperty, "front", converter: converter);
			backEtr = new Editor { VerticalOptions = LayoutOptions.StartAndExpand,
				BackgroundColor=Color.White
			};
			backEtr.SetBinding (Editor.TextProperty, "back", converter: converter);
			ToolbarItem tbi = null;
			//if os is android
			if (Device.OS == TargetPlatform.Android) {
				tbi = new ToolbarItem ("Save", String.Empty, () => {
					//Save the edited card into database
					UpdateCard (cardId);
					App.cardsetFlag = true;
					Navigation.PopAsync ();
				}, 0, 0);
				//if os is iOS
			}else if (Device.OS == TargetPlatform.iOS) {
				tbi = new ToolbarItem("Save", null, () => {
					//Save the edited card into database
					UpdateCard (cardId);
					App.cardsetFlag = true;
					//Close the card editing page
					Navigation.PopAsync ();
				}, 0, 0);
			//if os is winphone
			}else if (Device.OS == TargetPlatform.WinPhone) {
				// On Windows Phone this page is shown modally, so it closes with PopModalAsync.
				// Unlike the other platforms, it does not set cardsetFlag.
				tbi = new ToolbarItem("Save", "Assets\\create.png" , () => {
					//Save the edited card into database
					UpdateCard (cardId);
					Navigation.PopModalAsync ();
				}, 0, 0);
			}
			// If the OS matches none of the three branches, tbi stays null and a null item is
			// added.
			ToolbarItems.Add(tbi);

			if (Device.OS != TargetPlatform.WinPhone) {
				addImageFrontLbl = new Label {
					Text = "Add Image",
					Font=Font.SystemFontOfSize(NamedSize.Small),
					TextColor=Color.FromHex("#00a4e4"),
					HorizontalOptions=LayoutOptions.EndAndExpand,
				};
				addImageBackLbl = new Label {
					Text = "Add Image",
					Font=Font.SystemFontOfSize(NamedSize.Small),
					TextColor=Color.FromHex("#00a4e4"),
					HorizontalOptions=LayoutOptions.EndAndExpand,
				};
			} else {
				App.FrontImagePicker = new Label {
					Text = "Add Image",
					Font=Font.SystemFontOfSize(NamedSize.Small),
					TextColor=Color.FromHex("#00a4e4"),
					HorizontalOptions=LayoutOptions.EndAndExpand,
				};
				App.BackImagePicker = new Label {
					Text = "Add Image",
					Font=Font.SystemFontOfSize(NamedSize.Small),
					TextColor=Color.FromHex("#00a4e4"),

					HorizontalOptions=LayoutOptions.EndAndExpand,
				};
			}
			//Card edit page layout initialization and controlling
			var grid = new Grid (){ VerticalOptions = LayoutOptions.StartAndExpand };
			grid.RowDefinitions.Add (new RowDefinition {Height = GridLength.Auto});
			grid.RowDefinitions.Add (new RowDefinition {Height = GridLength.Auto});
			grid.RowDefinitions.Add (new RowDefinition {Height = GridLength.Auto});
			grid.RowDefinitions.Add (new RowDefinition {Height = GridLength.Auto});
			grid.RowDefinitions.Add (new RowDefinition {Height = GridLength.Auto});
			// On Windows Phone an extra title row shifts the rest down by one. Five auto rows fit
			// this case; without the title only four are used.
			int row = 0;
			//IF os is WinPhone
			if (Device.OS == TargetPlatform.WinPhone) {
				grid.Children.Add (new Label {
					Text = "Edit card",
					Font = Font.SystemFontOfSize (NamedSize.Large,FontAttributes.Bold)
				}, 0, row);
				row++;
			}
			grid.Children.Add (new Label {
				Text = "front",
				Font=Font.SystemFontOfSize(NamedSize.Medium, FontAttributes.Bold),
			}, 0, row);

			if (Device.OS != TargetPlatform.WinPhone) {
				//Added front image chose label into edit form
				grid.Children.Add (addImageFrontLbl, 0, row);
			} else {
				grid.Children.Add (App.FrontImagePicker, 0, row);
			}
			row++;
			grid.Children.Add (frontEtr, 0, row);
			row++;
			grid.Children.Add (new Label {
				Text = "back",
				Font=Font.SystemFontOfSize(NamedSize.Medium, FontAttributes.Bold),
			}, 0, row);
			if (Device.OS != TargetPlatform.WinPhone) {
				//Added back image chose label into edit form
				grid.Children.Add (addImageBackLbl, 0, row);

			} else {
				grid.Children.Add (App.BackImagePicker, 0, row);
			}
			row++;
			grid.Children.Add (backEtr, 0, row);
			var scrollView = new ScrollView {
				VerticalOptions=LayoutOptions.StartAndExpand,
				Padding=new Thickness(20,20,20,20),
				Content = grid
			};
			//Edit form front image label on tapped event fired
			var frontImageTap = new TapGestureRecognizer ();
			frontImageTap.Tapped += frontImageTap_Tapped;
			if (Device.OS != TargetPlatform.WinPhone) {
				addImageFrontLbl.GestureRecognizers.Add (frontImageTap);
			} else {
				App.FrontImagePicker.GestureRecognizers.Add (frontImageTap);
			}
			//Edit form back image label on tapped event get fired.
			var backImageTap = new TapGestureRecognizer ();
			backImageTap.Tapped += backImageTap_Tapped;
			if (Device.OS != TargetPlatform.WinPhone) {
				addImageBackLbl.GestureRecognizers.Add (backImageTap);
			} else {
				App.BackImagePicker.GestureRecognizers.Add (backImageTap);
			}
			Content = scrollView;
		}

		private async void frontImageTap_Tapped (object sender, EventArgs e)
		{
			//Open gallery to chose front image (Controlled based on front image label text.
			//If it is add image, it will open the image picker
			//Else it will display chosen image
			if (Device.OS == TargetPlatform.iOS || Device.OS == TargetPlatform.Android) {
				// This comparison must match exactly the text set in the constructor and in
				// OnAppearing. Changing one of these strings without the others would make the tap
				// always open the viewer, or always the picker.
				if (addImageFrontLbl.Text == "Add Image") {
					byte[] imageData = null;
					//get image as stream
					if (!CrossMedia.Current.IsPickPhotoSupported)
					{
						DisplayAlert ("Photos Not Supported", ":( Permission not granted to photos.", "OK");
					} else {
						var file = await CrossMedia.Current.PickPhotoAsync();
						// A cancelled pick returns null. The label and the stored image are then
						// left unchanged.
						if (file == null)
							return;
						//convert stream to byte array so that we can store it in SQLite or Azure
						MemoryStream memoryStream = new MemoryStream ();
						file.GetStream().CopyTo(memoryStream);
						file.Dispose();
						imageData = memoryStream.ToArray();
						//compress the image
						imageData = DependencyService.Get<IImagePicker> ().ResizeImage (imageData, 320f, 320f);
						//store the image data in global varible
						App.currentFrontImage = imageData;
						addImageFrontLbl.Text = "View Image";
					}
				} else {
					// Index 1 selects the front image in ImageViewPage, and 3 is used for the back
					// image below. The same numbers are passed to OpenPicker on Windows Phone.
					Navigation.PushAsync (new ImageViewPage (1));
				}
			} else {
				if (App.FrontImagePicker.Text == "Add Image") {
					// On Windows Phone the picker is opened here but the result arrives elsewhere.
					// That is why the label is a shared App field rather than a private one.
					DependencyService.Get<IImagePicker> ().OpenPicker (1);
				} else {
					Navigation.PushModalAsync (new ImageViewPage (1));
				}
			}
		}

		private async void backImageTap_Tapped (object sender, EventArgs e)
		{
			//Open gallery to chose back image (Controlled based on back image label text.
			//If it is add image, it will open the image picker
			//Else it will display chosen image
			if (Device.OS == TargetPlatform.iOS || Device.OS == TargetPlatform.Android) {
				if (addImageBackLbl.Text == "Add Image") {
					byte[] imageData = null;
					//get image as stream
					if (!CrossMedia.Current.IsPickPhotoSupported)
					{
						DisplayAlert ("Photos Not Supported", ":( Permission not granted to photos.", "OK");
					} else {
						var file = await CrossMedia.Current.PickPhotoAsync();
						if (file == null)
							return;
						//convert stream to byte array so that we can store it in SQLite or Azure
						MemoryStream memoryStream = new MemoryStream ();
						file.GetStream().CopyTo(memoryStream);
						file.Dispose();
						imageData = memoryStream.ToArray();
						//compress the image
						imageData = DependencyService.Get<IImagePicker> ().ResizeImage (imageData, 320f, 320f);
						//store the image data in global varible
						App.currentBackImage = imageData;
						addImageBackLbl.Text = "View Image";
					}
				} else {
					Navigation.PushAsync (new ImageViewPage (3));
				}
			} else {
				if (App.BackImagePicker.Text == "Add Image") {
					DependencyService.Get<IImagePicker> ().OpenPicker (3);
				} else {
					Navigation.PushModalAsync (new ImageViewPage (3));
				}
			}
		}

		protected override void OnAppearing()
		{
			base.OnAppearing ();
			//Get the selected card item
			var items = cardItemDatabase.GetItemById (currentCardId);
			//Focus edit form
			frontEtr.Focus ();
			// The label text is the only state the tap handlers check to choose between picking
			// and viewing. Recomputing it on every appearance keeps it in step after ImageViewPage
			// or the platform picker has changed the globals.
			if (App.currentFrontImage != null) {
				if (Device.OS != TargetPlatform.WinPhone) {
					addImageFrontLbl.Text = "View Image";
				} else {
					App.FrontImagePicker.Text = "View Image";
				}
			} else {
				if (Device.OS != TargetPlatform.WinPhone) {
					addImageFrontLbl.Text = "Add Image";
				} else {
					App.FrontImagePicker.Text = "Add Image";
				}
			}
			if (App.currentBackImage != null) {
				if (Device.OS != TargetPlatform.WinPhone) {
					addImageBackLbl.Text = "View Image";
				} else {
					App.BackImagePicker.Text = "View Image";
				}
			} else {
				if (Device.OS != TargetPlatform.WinPhone) {
					addImageBackLbl.Text = "Add Image";
				} else {
					App.BackImagePicker.Text = "Add Image";
				}
			}
		}
		//Update selected card with the edit form values
		public void UpdateCard(int cardId)
		{
			sf_card cardItem = cardItemDatabase.GetItemById (cardId);
			// Only a card with no recorded review is sent back to box 0. A card that has been
			// reviewed keeps its box number when its text or images are edited.
			if (string.IsNullOrEmpty (cardItem.last_review)) {
				cardItem.box_number = 0;
			}
			cardItem.front = frontEtr.Text;
			cardItem.back = backEtr.Text;
			// All four image fields are written from the App globals, so a null global clears that
			// image in the store. The constructor loads all four from this card.
			cardItem.front_image = (byte[])App.currentFrontImage;
			cardItem.front_hint_image = (byte[])App.currentFrontHintImage;
			cardItem.back_image = (byte[])App.currentBackImage;
			cardItem.back_hint_image = (byte[])App.currentBackHintImage;
			cardItemDatabase.UpdateItem (cardItem);
		}
		public string RemoveBrTag(string input)
		{
			// The double-newline pass runs after the four-newline pass. Three newlines therefore
			// become two, and five become one.
			return input.Replace ("<br/>", "\n").Replace ("<br>", "\n").Replace ("</br>", "\n").Replace ("\n\n\n\n", "\n").Replace ("\n\n", "\n");
		}
		//Windows phone and android back operation
		protected override bool OnBackButtonPressed ()
		{
			// The close method must match how the page was opened: modal on Windows Phone, pushed
			// elsewhere. Returning true stops the default back handling so the page is not popped
			// twice.
			if (Device.OS == TargetPlatform.WinPhone) {
				Navigation.PopModalAsync ();
			} else {
				Navigation.PopAsync ();
			}
			return true;
		}
	}
}
