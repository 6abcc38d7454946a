/*
 * Builds a study settings page that loads one setting record (id 1) from SettingItemDatabase. It
 * shows the record's fields as switches and pickers, and edits that record in memory as the user
 * changes each control. Every picker is filled from a fixed string list and starts on the entry
 * that matches the stored string; each selection writes the chosen list entry back into the same
 * record. Nothing reaches the database until the Save toolbar item calls UpdateItem, and then the
 * page pops itself off the navigation stack. Device.OS checks vary the heading, the background
 * wrapper and the toolbar icons by platform.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;

using System.Net.Http;
using System.Net.Http.Headers;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;


namespace Flashcard.Portable
{   
    public class StudySetting : ContentPage
    {
        /// <summary>
        /// Root vertical stack that holds the optional heading label and the settings panel; at the
        /// end of the constructor it is wrapped in a ScrollView and becomes the page content.
        /// </summary>
        StackLayout layout=new StackLayout () { Orientation = StackOrientation.Vertical };
		/// <summary>
		/// The same database instance reads the record during construction and writes it back when
		/// Save is tapped.
		/// </summary>
		SettingItemDatabase db=new SettingItemDatabase();

		public StudySetting ()
		{
			this.Title = "Study Setting";

			// Every handler below mutates this single object, so it has to be loaded before any
			// control is built or wired up.
			setting st=db.GetItemById(1);

			// Only WinPhone gets a large bold heading inside the page; the other platforms show
			// just the page Title.
			if (Device.OS == TargetPlatform.WinPhone) {

				layout.Children.Add (new Label () { Text = "Study Setting", Font = Font.SystemFontOfSize (NamedSize.Large, FontAttributes.Bold) });
			
			}



			//***leitner system
			Label leitnerLabel=new Label(){Text="Leitner system",Font=Font.SystemFontOfSize (NamedSize.Medium), HorizontalOptions =LayoutOptions.StartAndExpand, YAlign = TextAlignment.Center};
			Switch leitnerSystemSw =new Switch();
			// The initial value is set before the handler is attached, so loading the stored value
			// does not count as an edit.
			leitnerSystemSw.IsToggled=st.leitner_system;
			// PropertyChanged fires for any Switch property, not only IsToggled, but the handler
			// always copies the current IsToggled, so extra events just rewrite the same value.
			leitnerSystemSw.PropertyChanged +=(sender, e) => {
				st.leitner_system=leitnerSystemSw.IsToggled;
			};



			//***show front then back
			Label showFrontThenBackLabel=new Label(){Text="Show front then back",Font=Font.SystemFontOfSize (NamedSize.Medium), HorizontalOptions = LayoutOptions.StartAndExpand, YAlign = TextAlignment.Center};
			Switch showFrontThenBackSw =new Switch();
			showFrontThenBackSw.IsToggled=st.show_front_then_back;
			showFrontThenBackSw.PropertyChanged +=(sender, e) => {
				st.show_front_then_back=showFrontThenBackSw.IsToggled;
			};



			//***language
			Label frontLanguageLabel=new Label(){Text="Front language",Font=Font.SystemFontOfSize (NamedSize.Medium), HorizontalOptions = LayoutOptions.StartAndExpand, YAlign = TextAlignment.Center};
			Label backLanguageLabel=new Label(){Text="Back language",Font=Font.SystemFontOfSize (NamedSize.Medium), HorizontalOptions = LayoutOptions.StartAndExpand, YAlign = TextAlignment.Center};
			
			// languageList
			List<string> languageList=new List<string>();
			// List order defines the picker indexes: picker index i maps to languageList[i], so
			// "fr_FR" is index 2 both when selecting and when writing back.
			languageList.Add("None");
			languageList.Add("en_US");
			languageList.Add("fr_FR");
			languageList.Add("vi_VN");
			
			// The width is a third of App.ScreenWidth, and EndAndExpand pushes the picker to the
			// right end of its row while the label keeps the start.
			Picker frontLanguagePicker =new Picker { HorizontalOptions = LayoutOptions.EndAndExpand,WidthRequest=App.ScreenWidth/3};
			foreach (string lg in languageList) {
				frontLanguagePicker.Items.Add (lg);
			}

			Picker backLanguagePicker=new Picker{ HorizontalOptions=LayoutOptions.EndAndExpand, WidthRequest=App.ScreenWidth/3};
			foreach (string lg in languageList) {
				backLanguagePicker.Items.Add (lg);
			}

			// FindIndex compares with ==, which is exact and case-sensitive, and returns -1 when
			// the stored string is not in the list.
			int frontLanguageIndex=languageList.FindIndex (a => a == st.front_language);
			int backLanguageIndex=languageList.FindIndex (a => a == st.back_language);
			// The front picker takes the raw index, so a -1 lookup leaves it with nothing
			// selected.
			frontLanguagePicker.SelectedIndex = frontLanguageIndex;
			frontLanguagePicker.SelectedIndexChanged += (object sender, EventArgs e) => {
				// The handler maps the index back to its string, so the record stores a language
				// name rather than a position.
				st.front_language=languageList[frontLanguagePicker.SelectedIndex];
			};
			// The back picker falls back to index 0 ("None") when the stored value is not found;
			// the record keeps its old value until the user picks something.
			if (backLanguageIndex == -1) {
				backLanguagePicker.SelectedIndex = 0;
			} else {
				backLanguagePicker.SelectedIndex = backLanguageIndex;
			}
			backLanguagePicker.SelectedIndexChanged += (object sender, EventArgs e) => {
				st.back_language=languageList[backLanguagePicker.SelectedIndex];
			};



			//***font type
			Label frontFontTypeLabel=new Label(){Text="Front font type",Font=Font.SystemFontOfSize (NamedSize.Medium), HorizontalOptions = LayoutOptions.StartAndExpand, YAlign = TextAlignment.Center};
			Label backFontTypeLabel=new Label(){Text="Back font type",Font=Font.SystemFontOfSize (NamedSize.Medium), HorizontalOptions = LayoutOptions.StartAndExpand, YAlign = TextAlignment.Center};
			
			// fontTypeList
			List<string> fontTypeList=new List<string>();
			// Font family names share the same index-to-string mapping as the language pickers.
			fontTypeList.Add("Helvetica");
			fontTypeList.Add("Courier");
			fontTypeList.Add("Verdana");
			fontTypeList.Add("Cochin");
			fontTypeList.Add("ArialMT");
			Picker frontFontTypePicker =new Picker { HorizontalOptions = LayoutOptions.EndAndExpand,WidthRequest=App.ScreenWidth/3};
			foreach (string ft in fontTypeList) {
				frontFontTypePicker.Items.Add (ft);
			}
			Picker backFontTypePicker=new Picker{ HorizontalOptions=LayoutOptions.EndAndExpand, WidthRequest=App.ScreenWidth/3};
			
			foreach (string ft in fontTypeList) {
				backFontTypePicker.Items.Add (ft);
			}
			
			// This uses the same lookup as the languages, but neither font picker has a fallback,
			// so a -1 result goes straight into SelectedIndex.
			int frontFontTypeIndex=fontTypeList.FindIndex (a => a == st.front_font_type);
			int backFontTypeIndex=fontTypeList.FindIndex (a => a == st.back_font_type);
			frontFontTypePicker.SelectedIndex = frontFontTypeIndex;
			frontFontTypePicker.SelectedIndexChanged += (object sender, EventArgs e) => {
				st.front_font_type=fontTypeList[frontFontTypePicker.SelectedIndex];
			};
			backFontTypePicker.SelectedIndex = backFontTypeIndex;
			backFontTypePicker.SelectedIndexChanged += (object sender, EventArgs e) => {
				st.back_font_type=fontTypeList[backFontTypePicker.SelectedIndex];
			};



			//***background
			Label frontBackgroundLabel=new Label(){Text="Front background",Font=Font.SystemFontOfSize (NamedSize.Medium), HorizontalOptions = LayoutOptions.StartAndExpand, YAlign = TextAlignment.Center};
			Label backBackgroundLabel=new Label(){Text="Back background",Font=Font.SystemFontOfSize (NamedSize.Medium), HorizontalOptions = LayoutOptions.StartAndExpand, YAlign = TextAlignment.Center};
			Label frontTextColorLabel=new Label(){Text="Front text color",Font=Font.SystemFontOfSize (NamedSize.Medium), HorizontalOptions = LayoutOptions.StartAndExpand, YAlign = TextAlignment.Center};
			Label backTextColorLabel=new Label(){Text="Back text color",Font=Font.SystemFontOfSize (NamedSize.Medium), HorizontalOptions = LayoutOptions.StartAndExpand, YAlign = TextAlignment.Center};
			
			// colorList
			
			List<string> colorList=new List<string>();
			// One colorList feeds all four color pickers; for example, a stored "Teal" is found at
			// index 14 and is written back as "Teal".
			colorList.Add("Aqua");
			colorList.Add("Black");
			colorList.Add("Blue");
			colorList.Add("Fuschia");
			colorList.Add("Gray");
			colorList.Add("Green");
			colorList.Add("Lime");
			colorList.Add("Maroon");
			colorList.Add("Navy");
			colorList.Add("Olive");
			colorList.Add("Pink");
			colorList.Add("Purple");
			colorList.Add("Red");
			colorList.Add("Silver");
			colorList.Add("Teal");
			colorList.Add("Transparent");
			colorList.Add("White");
			colorList.Add("Yellow");
			
			Picker frontBackgroundPicker =new Picker { HorizontalOptions = LayoutOptions.EndAndExpand,WidthRequest=App.ScreenWidth/3};
			foreach (string c in colorList) {
				frontBackgroundPicker.Items.Add (c);
			}
			Picker backBackgroundPicker=new Picker{ HorizontalOptions=LayoutOptions.EndAndExpand, WidthRequest=App.ScreenWidth/3};
			
			foreach (string c in colorList) {
				backBackgroundPicker.Items.Add (c);
			}

			// The text color pickers are filled here, but their selections are set and wired
			// further down with the other color fields.
			Picker frontTextColorPicker =new Picker { HorizontalOptions = LayoutOptions.EndAndExpand,WidthRequest=App.ScreenWidth/3};
			foreach (string c in colorList) {
				frontTextColorPicker.Items.Add (c);
			}
			Picker backTextColorPicker=new Picker{ HorizontalOptions=LayoutOptions.EndAndExpand, WidthRequest=App.ScreenWidth/3};
			
			foreach (string c in colorList) {
				backTextColorPicker.Items.Add (c);
			}
			
			// Background lookups run after all four pickers are filled, so the index refers to
			// items that already exist.
			int frontBackgroundIndex=colorList.FindIndex (a => a == st.front_background);
			int backBackgroundIndex=colorList.FindIndex (a => a == st.back_background);
			frontBackgroundPicker.SelectedIndex = frontBackgroundIndex;
			frontBackgroundPicker.SelectedIndexChanged += (object sender, EventArgs e) => {
				st.front_background=colorList[frontBackgroundPicker.SelectedIndex];
			};
			backBackgroundPicker.SelectedIndex = backBackgroundIndex;
			backBackgroundPicker.SelectedIndexChanged += (object sender, EventArgs e) => {
				st.back_background=colorList[backBackgroundPicker.SelectedIndex];
			};



			//***font color
			int frontTextColorIndex=colorList.FindIndex (a => a == st.front_text_color);
			int backTextColorIndex=colorList.FindIndex (a => a == st.back_text_color);
			// As with the other pickers, the index is assigned before the handler is attached, so
			// the initial selection does not write back into the record.
			frontTextColorPicker.SelectedIndex = frontTextColorIndex;
			frontTextColorPicker.SelectedIndexChanged += (object sender, EventArgs e) => {
				st.front_text_color=colorList[frontTextColorPicker.SelectedIndex];
			};
			backTextColorPicker.SelectedIndex = backTextColorIndex;
			backTextColorPicker.SelectedIndexChanged += (object sender, EventArgs e) => {
				st.back_text_color=colorList[backTextColorPicker.SelectedIndex];
			};



			// The panel holds one horizontal row per setting, shown top to bottom in the order the
			// rows are added below.
			StackLayout panel = new StackLayout(){Orientation=StackOrientation.Vertical,
				//set the distance between children.
				//this is different from margins or paddings, which are about the cell itself
				Spacing = 10
			};
			
			//set padding for the StackLayout
			panel.Padding = new Thickness(20, 20, 20, 20);
			// Each row pairs a label (StartAndExpand) with its control (EndAndExpand), which puts
			// the label on the left and the control on the right.
			panel.Children.Add (new StackLayout () { Orientation = StackOrientation.Horizontal,
				Children = { leitnerLabel, leitnerSystemSw}		});
			panel.Children.Add (new StackLayout () { Orientation = StackOrientation.Horizontal,
				Children = { showFrontThenBackLabel, showFrontThenBackSw }		});
			panel.Children.Add (new StackLayout () { Orientation = StackOrientation.Horizontal,
				Children = { frontLanguageLabel, frontLanguagePicker }			});
			panel.Children.Add (new StackLayout () { Orientation = StackOrientation.Horizontal,
				Children = { backLanguageLabel, backLanguagePicker }			});
			panel.Children.Add (new StackLayout () { Orientation = StackOrientation.Horizontal,
				Children = { frontFontTypeLabel, frontFontTypePicker }			});
			panel.Children.Add (new StackLayout () { Orientation = StackOrientation.Horizontal,
				Children = { backFontTypeLabel, backFontTypePicker }			});
			panel.Children.Add (new StackLayout () { Orientation = StackOrientation.Horizontal,
				Children = { frontBackgroundLabel, frontBackgroundPicker }			});
			panel.Children.Add (new StackLayout () { Orientation = StackOrientation.Horizontal,
				Children = { backBackgroundLabel, backBackgroundPicker }			});
			panel.Children.Add (new StackLayout () { Orientation = StackOrientation.Horizontal,
				Children = { frontTextColorLabel, frontTextColorPicker }			});
			panel.Children.Add (new StackLayout () { Orientation = StackOrientation.Horizontal,
				Children = { backTextColorLabel, backTextColorPicker }			});

			layout.Children.Add (panel);

			// On WinPhone the layout sits inside a white-background Grid before scrolling; the
			// other platforms scroll the layout directly.
			if (Device.OS == TargetPlatform.WinPhone) {
				var smGrid=new Grid{BackgroundColor=Color.White};
				smGrid.Children.Add(layout);
				var smScroll=new ScrollView{Content=smGrid};
				this.Content = smScroll;
			} else {

				ScrollView sc=new ScrollView{Content=layout};
				this.Content = sc;
			}

			ToolbarItem addHomeButton=null;
			ToolbarItem saveButton=null;
			// Each platform branch builds its own Home and Save items, and they differ only in the
			// icon argument they pass.
			if (Device.OS == TargetPlatform.iOS) {
				// Home pushes a new HomeMasterPage without calling UpdateItem, so edits held in st
				// are not written to the database by this path.
				addHomeButton = new ToolbarItem ("Home", null, async () => {

					await Navigation.PushAsync (new HomeMasterPage ());
				}, ToolbarItemOrder.Default, 0);

				saveButton = new ToolbarItem ("Save", null, async () => {
					// The whole record is written in one UpdateItem call before the page pops back
					// to whatever page pushed it.
					db.UpdateItem(st);
					await Navigation.PopAsync ();
				}, ToolbarItemOrder.Default, 0);
			}
			if (Device.OS == TargetPlatform.Android) {
				addHomeButton = new ToolbarItem ("Home", "home", async () => {
					await Navigation.PushAsync (new HomeMasterPage ());
				}, ToolbarItemOrder.Default, 0);
				
				saveButton = new ToolbarItem ("Save", string.Empty, async() => {
					db.UpdateItem(st);
					await Navigation.PopAsync ();
				}, ToolbarItemOrder.Default, 0);
			}

			if (Device.OS == TargetPlatform.WinPhone) {
				// WinPhone icons are given as paths under its Assets folder, while Android uses a
				// resource name.
				addHomeButton = new ToolbarItem ("Home", "Assets\\home.png", async () => {
					await Navigation.PushAsync (new HomeMasterPage ());
				}, ToolbarItemOrder.Default, 0);
				
				saveButton = new ToolbarItem ("Save", "Assets\\save.png", async () => {
					db.UpdateItem(st);
					await Navigation.PopAsync ();
				}, ToolbarItemOrder.Default, 0);

				ToolbarItems.Add(addHomeButton);
			}


			// Save is added after the platform branches, so on WinPhone it appears after Home.
			ToolbarItems.Add(saveButton);
		}


	}

}
