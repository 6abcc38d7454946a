/*
 * Shows an editable settings screen for one stored setting record and writes the record back when
 * Save is tapped. The constructor loads the record with id 1 and builds two switches and eight
 * pickers. It lays them out as label/control rows inside a scrolling stack, then fills each picker
 * from a fixed string list and preselects the entry equal to the stored value. Every control
 * handler copies its new value into that same in-memory record, so the database only changes when
 * the toolbar Save handler calls UpdateItem before popping the page. Leaving the page by other
 * means never reaches UpdateItem.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;

namespace Flashcard.Portable
{
    public class StudySettingPage : ContentPage
    {
        /// <summary>
        /// The page keeps no fields: all state lives in the local db and currentSetting, which the
        /// control handlers and the Save handlers capture as closures, so every edit lands on one
        /// shared object.
        /// </summary>
        public StudySettingPage()
        {
            var db = new SettingItemDatabase();
            // The id is fixed at 1, and the returned object is dereferenced immediately below, so
            // a record with that id has to exist before the page is built.
            var currentSetting = db.GetItemById(1);

            Title = "Settings";
            // The Save button added at the end is a toolbar item, and toolbar items are shown in
            // the navigation bar, so the bar is kept visible.
            NavigationPage.SetHasNavigationBar(this, true);

            var leitnerSystemSw = new Switch
            {
                IsToggled = currentSetting.leitner_system,
            };
            // PropertyChanged fires for any property of the switch, not only IsToggled; the
            // handler just re-reads IsToggled each time, so unrelated firings rewrite the same
            // value harmlessly.
            leitnerSystemSw.PropertyChanged += (sender, e) => currentSetting.leitner_system = leitnerSystemSw.IsToggled;

            var showFrontThenBackSw = new Switch
            {
                IsToggled = currentSetting.show_front_then_back,
            };
            showFrontThenBackSw.PropertyChanged += (sender, e) => currentSetting.show_front_then_back = showFrontThenBackSw.IsToggled;

            // Each picker asks for a third of the screen width, e.g. a width of 360 gives 120, and
            // EndAndExpand pushes it to the right end of its row while the label takes the
            // remaining space on the left.
            var frontLanguagePicker = new Picker
            {
                HorizontalOptions = LayoutOptions.EndAndExpand,
                WidthRequest = App.ScreenWidth/3d,
            };
            var backLanguagePicker = new Picker
            {
                HorizontalOptions = LayoutOptions.EndAndExpand,
                WidthRequest = App.ScreenWidth/3d,
            };
            var frontFontTypePicker = new Picker
            {
                HorizontalOptions = LayoutOptions.EndAndExpand,
                WidthRequest = App.ScreenWidth/3d,
            };
            var backFontTypePicker = new Picker
            {
                HorizontalOptions = LayoutOptions.EndAndExpand,
                WidthRequest = App.ScreenWidth/3d,
            };
            var frontBackgroundPicker = new Picker
            {
                HorizontalOptions = LayoutOptions.EndAndExpand,
                WidthRequest = App.ScreenWidth/3d,
            };
            var backBackgroundPicker = new Picker
            {
                HorizontalOptions = LayoutOptions.EndAndExpand,
                WidthRequest = App.ScreenWidth/3d,
            };
            var frontTextColorPicker = new Picker
            {
                HorizontalOptions = LayoutOptions.EndAndExpand,
                WidthRequest = App.ScreenWidth/3d,
            };
            var backTextColorPicker = new Picker
            {
                HorizontalOptions = LayoutOptions.EndAndExpand,
                WidthRequest = App.ScreenWidth/3d,
            };

            // The order of Children here is the on-screen order of the ten rows, top to bottom;
            // the pickers are only filled afterwards, which works because the controls are
            // referenced, not copied, into the layout.
            var layout = new Xamarin.Forms.StackLayout
            {
                Orientation = StackOrientation.Vertical,
                Spacing = 10,
                Padding = new Thickness(20, 20, 20, 20),
                Children = {
                    new Xamarin.Forms.StackLayout
                    {
                        // Every row repeats this shape: a large label expanding from the start,
                        // vertically centred, followed by the control it describes.
                        Orientation = StackOrientation.Horizontal,
                        Children =
                        {
                            new Label() {
                                Text = "Leitner system",
                                Font = Font.SystemFontOfSize (NamedSize.Large),
                                HorizontalOptions = LayoutOptions.StartAndExpand,
                                YAlign = TextAlignment.Center
                            },
                            leitnerSystemSw
                        }
                    },
                    new Xamarin.Forms.StackLayout
                    {
                        Orientation = StackOrientation.Horizontal,
                        Children =
                        {
                            new Label() {
                                Text = "Show front then back",
                                Font = Font.SystemFontOfSize (NamedSize.Large),
                                HorizontalOptions = LayoutOptions.StartAndExpand,
                                YAlign = TextAlignment.Center
                            },
                            showFrontThenBackSw
                        }
                    },
                    new Xamarin.Forms.StackLayout
                    {
                        Orientation = StackOrientation.Horizontal,
                        Children =
                        {
                            new Label() {
                                Text = "Front language",
                                Font = Font.SystemFontOfSize (NamedSize.Large),
                                HorizontalOptions = LayoutOptions.StartAndExpand,
                                YAlign = TextAlignment.Center
                            },
                            frontLanguagePicker
                        }
                    },
                    new Xamarin.Forms.StackLayout
                    {
                        Orientation = StackOrientation.Horizontal,
                        Children =
                        {
                            new Label() {
                                Text = "Back language",
                                Font = Font.SystemFontOfSize (NamedSize.Large),
                                HorizontalOptions = LayoutOptions.StartAndExpand,
                                YAlign = TextAlignment.Center
                            },
                            backLanguagePicker
                        }
                    },
                    new Xamarin.Forms.StackLayout
                    {
                        Orientation = StackOrientation.Horizontal,
                        Children =
                        {
                            new Label() {
                                Text = "Front font type",
                                Font = Font.SystemFontOfSize (NamedSize.Large),
                                HorizontalOptions = LayoutOptions.StartAndExpand,
                                YAlign = TextAlignment.Center
                            },
                            frontFontTypePicker
                        }
                    },
                    new Xamarin.Forms.StackLayout
                    {
                        Orientation = StackOrientation.Horizontal,
                        Children =
                        {
                            new Label() {
                                Text = "Back font type",
                                Font = Font.SystemFontOfSize (NamedSize.Large),
                                HorizontalOptions = LayoutOptions.StartAndExpand,
                                YAlign = TextAlignment.Center
                            },
                            backFontTypePicker
                        }
                    },
                    new Xamarin.Forms.StackLayout
                    {
                        Orientation = StackOrientation.Horizontal,
                        Children =
                        {
                            new Label() {
                                Text = "Front background",
                                Font = Font.SystemFontOfSize (NamedSize.Large),
                                HorizontalOptions = LayoutOptions.StartAndExpand,
                                YAlign = TextAlignment.Center
                            },
                            frontBackgroundPicker
                        }
                    },
                    new Xamarin.Forms.StackLayout
                    {
                        Orientation = StackOrientation.Horizontal,
                        Children =
                        {
                            new Label() {
                                Text = "Back background",
                                Font = Font.SystemFontOfSize (NamedSize.Large),
                                HorizontalOptions = LayoutOptions.StartAndExpand,
                                YAlign = TextAlignment.Center
                            },
                            backBackgroundPicker
                        }
                    },
                    new Xamarin.Forms.StackLayout
                    {
                        Orientation = StackOrientation.Horizontal,
                        Children =
                        {
                            new Label() {
                                Text = "Front text color",
                                Font = Font.SystemFontOfSize (NamedSize.Large),
                                HorizontalOptions = LayoutOptions.StartAndExpand,
                                YAlign = TextAlignment.Center
                            },
                            frontTextColorPicker
                        }
                    },
                    new Xamarin.Forms.StackLayout
                    {
                        Orientation = StackOrientation.Horizontal,
                        Children =
                        {
                            new Label() {
                                Text = "Back text color",
                                Font = Font.SystemFontOfSize (NamedSize.Large),
                                HorizontalOptions = LayoutOptions.StartAndExpand,
                                YAlign = TextAlignment.Center
                            },
                            backTextColorPicker
                        }
                    },
                }
            };

			// A picker's item positions match this list's positions because items are added in
			// list order; the selection code and handlers below rely on that to convert between a
			// picker index and a stored string.
			var fontTypeList = new List<string>();
			fontTypeList.Add("Helvetica");
			fontTypeList.Add("Courier");
			fontTypeList.Add("Verdana");
			fontTypeList.Add("Cochin");
			fontTypeList.Add("ArialMT");

			// Front and back pickers share one list but each has its own Items collection, so both
			// must be filled.
			foreach (var fontType in fontTypeList)
			{
				frontFontTypePicker.Items.Add(fontType);
				backFontTypePicker.Items.Add(fontType);
			}

			// FindIndex compares with ==, which is exact and case-sensitive, and returns -1 when
			// the stored string is not in the list, e.g. a stored "helvetica" gives -1 and the
			// picker starts with nothing selected.
			var frontFontTypeIndex = fontTypeList.FindIndex(a => a == currentSetting.front_font_type);
			var backFontTypeIndex = fontTypeList.FindIndex(a => a == currentSetting.back_font_type);
			// The selection is set before the handler is attached, so this initial assignment does
			// not raise SelectedIndexChanged and write a value back into the record.
			frontFontTypePicker.SelectedIndex = frontFontTypeIndex;
			frontFontTypePicker.SelectedIndexChanged += (sender, e) => {
				// Maps the chosen position back through the same list, e.g. index 1 stores
				// "Courier".
				currentSetting.front_font_type = fontTypeList[frontFontTypePicker.SelectedIndex];
			};
			backFontTypePicker.SelectedIndex = backFontTypeIndex;
			// Same pattern as the front font picker: select first, then subscribe, so only user
			// changes update back_font_type.
			backFontTypePicker.SelectedIndexChanged += (sender, e) =>currentSetting.back_font_type = fontTypeList[backFontTypePicker.SelectedIndex];

			// Language values are stored as these display strings; index 0 stores "English" and
			// index 1 stores the literal string "None".
			var languageList = new List<string>();
			languageList.Add("English");
			languageList.Add("None");

			foreach (var language in languageList)
			{
				frontLanguagePicker.Items.Add(language);
				backLanguagePicker.Items.Add(language);
			}

			// As with fonts, a stored language missing from the list yields -1 and leaves that
			// picker unselected.
			var frontLanguageIndex = languageList.FindIndex(a => a == currentSetting.front_language);
			var backLanguageIndex = languageList.FindIndex(a => a == currentSetting.back_language);
			frontLanguagePicker.SelectedIndex = frontLanguageIndex;
			// The handler rewrites front_language from the list entry at the new index, so only
			// "English" or "None" can be written back by this page.
			frontLanguagePicker.SelectedIndexChanged += (sender, e) =>currentSetting.front_language = languageList[frontLanguagePicker.SelectedIndex];
			backLanguagePicker.SelectedIndex = backLanguageIndex;
			backLanguagePicker.SelectedIndexChanged += (sender, e) =>currentSetting.back_language=languageList[backLanguagePicker.SelectedIndex];

			// This one list of 18 names serves both background pickers and both text-color
			// pickers, so its order defines the index mapping for all four.
			var colorList = new List<string>();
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

			foreach (var color in colorList)
			{
				frontBackgroundPicker.Items.Add(color);
				backBackgroundPicker.Items.Add(color);
			}
			// Stored colors must match these names exactly, including spelling and case, for a
			// picker to start with a selection.
			var frontBackgroundIndex = colorList.FindIndex(a => a == currentSetting.front_background);
			var backBackgroundIndex = colorList.FindIndex(a => a == currentSetting.back_background);
			// Selecting before attaching the handler keeps the initial load from rewriting
			// front_background.
			frontBackgroundPicker.SelectedIndex = frontBackgroundIndex;
			frontBackgroundPicker.SelectedIndexChanged += (sender, e) =>
			{
				// Converts the picked position back to its name, e.g. index 2 stores "Blue".
				currentSetting.front_background = colorList[frontBackgroundPicker.SelectedIndex];
			};
			backBackgroundPicker.SelectedIndex = backBackgroundIndex;
			backBackgroundPicker.SelectedIndexChanged += (sender, e) =>
			{
				currentSetting.back_background = colorList[backBackgroundPicker.SelectedIndex];
			};
			// The text-color pickers get their own copies of the same entries, so index positions
			// line up with colorList exactly as for the background pickers.
			foreach (var color in colorList)
			{
				frontTextColorPicker.Items.Add(color);
				backTextColorPicker.Items.Add(color);
			}
			// Lookup for the text colors works the same way as for backgrounds: -1 when the stored
			// name is absent from colorList.
			var frontTextColorIndex = colorList.FindIndex(a => a == currentSetting.front_text_color);
			var backTextColorIndex = colorList.FindIndex(a => a == currentSetting.back_text_color);
			// Again, select first and subscribe afterwards so only user picks change
			// front_text_color and back_text_color.
			frontTextColorPicker.SelectedIndex = frontTextColorIndex;
			frontTextColorPicker.SelectedIndexChanged += (sender, e) =>
			{
				currentSetting.front_text_color = colorList[frontTextColorPicker.SelectedIndex];
			};
			backTextColorPicker.SelectedIndex = backTextColorIndex;
			backTextColorPicker.SelectedIndexChanged += (sender, e) =>
			{
				currentSetting.back_text_color = colorList[backTextColorPicker.SelectedIndex];
			};

            // The three platform branches build the same Save action and differ only in the icon
            // argument: none on iOS, "save" on Android and an asset path on Windows Phone.
            ToolbarItem saveButton = null;
            if (Device.OS == TargetPlatform.iOS)
            {
                saveButton = new Xamarin.Forms.ToolbarItem("Save", null, async () =>
                {
                    // UpdateItem writes the whole record, carrying every change made through the
                    // switches and pickers since the page opened; it runs before PopAsync so the
                    // record is saved before the page is left.
                    db.UpdateItem(currentSetting);
                    await Navigation.PopAsync();
                });
            }
            if (Device.OS == TargetPlatform.Android)
            {
                saveButton = new Xamarin.Forms.ToolbarItem("Save", "save", async () =>
                {
                    // Same save-then-pop sequence as the iOS branch, with the Android icon.
                    db.UpdateItem(currentSetting);
                    await Navigation.PopAsync();
                });
            }
            if (Device.OS == TargetPlatform.WinPhone)
            {
                saveButton = new Xamarin.Forms.ToolbarItem("Save", "Assets\\save.png", async () =>
                {
                    // Same save-then-pop sequence, using the Windows Phone image path as the icon.
                    db.UpdateItem(currentSetting);
                    await Navigation.PopAsync();
                });
            }
			// This single toolbar item is the only place on the page that saves the edited record.
			ToolbarItems.Add(saveButton);


            // The ten rows of controls are wrapped in a ScrollView so they stay reachable when the
            // stack is taller than the screen.
            this.Content = new Xamarin.Forms.ScrollView()
            {
                Content = layout
            };
        }
    }
}
