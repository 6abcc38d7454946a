/*
 * Edits the five review periods stored in settings row 1. It reads each stored TimeSpan string and
 * shows only its whole days in an entry. Save checks all five entries and writes a copy of the row
 * back, then pushes a new RootPage. Cancel pushes a new RootPage without writing anything.
 */
using System;
using Xamarin.Forms;

namespace Flashcard.Portable
{
	public class ProgressSettingPage:ContentPage
	{
		public ProgressSettingPage ()
		{
			SettingItemDatabase db = new SettingItemDatabase ();
			// Settings live in the row with id 1, and Save writes back to that same id.
			setting settingitem = db.GetItemById (1);

			Title = "Settings";
			NavigationPage.SetHasNavigationBar (this, true);
			var box0Label = new Label { Text = "Box 0", YAlign = TextAlignment.Center };
			var box1Label = new Label { Text = "Box 1", YAlign = TextAlignment.Center };
			var box2Label = new Label { Text = "Box 2", YAlign = TextAlignment.Center };
			var box3Label = new Label{ Text = "Box 3", YAlign = TextAlignment.Center };
			var box4Label = new Label{ Text = "Box 4", YAlign = TextAlignment.Center };

			var box0LabelDays = new Label { Text = "days", YAlign = TextAlignment.Center };
			var box1LabelDays = new Label{ Text = "days", YAlign = TextAlignment.Center };
			var box2LabelDays = new Label { Text = "days", YAlign = TextAlignment.Center };
			var box3LabelDays = new Label { Text = "days", YAlign = TextAlignment.Center };
			var box4LabelDays = new Label { Text = "days", YAlign = TextAlignment.Center };

			var box0Etr = new Entry{ HorizontalOptions = LayoutOptions.Fill, WidthRequest = 100 };
			// TimeSpan.Parse throws if the stored string is not a TimeSpan. Only the Days part is
			// shown, so "7.00:00:00" shows as "7". "1.12:00:00" shows as "1", and after a Save it
			// is stored as "1.00:00:00".
			box0Etr.Text = TimeSpan.Parse (settingitem.box0_period).Days.ToString();
			var box1Etr = new Entry{ HorizontalOptions = LayoutOptions.Fill, WidthRequest = 100  };
			box1Etr.Text = TimeSpan.Parse (settingitem.box1_period).Days.ToString();
			var box2Etr = new Entry{ HorizontalOptions = LayoutOptions.Fill, WidthRequest = 100  };
			box2Etr.Text =  TimeSpan.Parse (settingitem.box2_period).Days.ToString();
			var box3Etr = new Entry{ HorizontalOptions = LayoutOptions.Fill,WidthRequest = 100 };
			box3Etr.Text =  TimeSpan.Parse (settingitem.box3_period).Days.ToString();		
			var box4Etr = new Entry{ HorizontalOptions = LayoutOptions.Fill,WidthRequest = 100 };
			box4Etr.Text =  TimeSpan.Parse (settingitem.box4_period).Days.ToString();	

			// Cancel discards the entries and pushes a fresh RootPage onto the navigation stack
			// rather than going back.
			ToolbarItems.Add(new ToolbarItem("Cancel", null, () => {
				RootPage mainpage= new RootPage(false);
				Navigation.PushAsync(mainpage);
			}));
			ToolbarItems.Add(new ToolbarItem("Save", null, () => {
				setting setting_new=new setting(settingitem);
				setting_new.id=1;
				// TimeSpan.TryParse reads a bare integer as days, so "7" is stored as "7.00:00:00".
				// Empty or non-numeric text in any box saves no box: the page asks for the days.
				TimeSpan box0, box1, box2, box3, box4;
				// The checks stop at the first entry that fails. Text with a colon is read as
				// hours and minutes, so "1:30" is stored as "01:30:00", not as days.
				if (!TimeSpan.TryParse(box0Etr.Text, out box0) || !TimeSpan.TryParse(box1Etr.Text, out box1) || !TimeSpan.TryParse(box2Etr.Text, out box2)
					|| !TimeSpan.TryParse(box3Etr.Text, out box3) || !TimeSpan.TryParse(box4Etr.Text, out box4)) {
					// The alert is not awaited. The return keeps the user on the page with the
					// entries unchanged.
					DisplayAlert ("Days must be a number", "Please input the days of each box", "OK");
					return;
				}
				// TimeSpan.ToString writes the constant format that TimeSpan.Parse reads back when
				// the page opens again.
				setting_new.box0_period=box0.ToString();
				setting_new.box1_period=box1.ToString();
				setting_new.box2_period=box2.ToString();
				setting_new.box3_period=box3.ToString();
				setting_new.box4_period=box4.ToString();
				// The new row is a copy of the stored one with the five periods changed, so the
				// colours, fonts and languages are kept.
				db.UpdateItem(setting_new);
				// Like Cancel, a successful save pushes a new RootPage instead of popping this
				// page.
				RootPage mainpage= new RootPage(false);
				Navigation.PushAsync (mainpage);

			}));

			// Stacks one horizontal row per box, each row being a label, then the entry, then
			// "days".
			Content = new StackLayout {
				Orientation=StackOrientation.Vertical,
				Padding=new Thickness(20,20,20,20),
				HorizontalOptions = LayoutOptions.CenterAndExpand,
				Children = { 
					new StackLayout{ 
						Orientation=StackOrientation.Horizontal,
						Children={box0Label,box0Etr,box0LabelDays}
					},
					new StackLayout{ 
						Orientation=StackOrientation.Horizontal,
						Children={box1Label,box1Etr,box1LabelDays}
					},
					new StackLayout{ 
						Orientation=StackOrientation.Horizontal,
						Children={box2Label,box2Etr,box2LabelDays}
					},
					new StackLayout{ 
						Orientation=StackOrientation.Horizontal,
						Children={box3Label,box3Etr,box3LabelDays}
					},
					new StackLayout{ 
						Orientation=StackOrientation.Horizontal,
						Children={box4Label,box4Etr,box4LabelDays}
					}
				}
			};
		}
		void  goToMenuPage ()
		{
			RootPage mainpage= new RootPage(false);
			Navigation.PushAsync(mainpage);
		}
	}
}
