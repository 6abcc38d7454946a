/*
 * Builds the side menu. Each option item works out its label and icon file from its own type name.
 * MenuPage lists four of these items in a ListView whose row template binds to those derived
 * properties. RootPage reads the Menu list, and it picks pages by matching these titles.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;

namespace Flashcard.Portable
{
	public abstract class OptionItem
	{
		/// <summary>
		/// Drops the last ten characters, the length of "OptionItem", and turns underscores into
		/// spaces. For example, "Contact_UsOptionItem" gives "Contact Us". A subclass name shorter
		/// than ten characters makes Substring throw.
		/// </summary>
		public virtual string Title {
			get {
				var typeName = GetType ().Name;
				return typeName.Substring (0, typeName.Length - 10).Replace ("_", " ");
			}
		}

		public virtual int Count { get; set; }

		public virtual bool Selected{ get; set;}

		/// <summary>
		/// Reverses the title rule, so "Contact Us" becomes "contact_us.png" and "Home" becomes
		/// "home.png".
		/// </summary>
		public virtual string Icon{ 
			get{
				return Title.ToLower ().Replace (" ", "_") + ".png";
			}
		}

		public ImageSource IconSource{ 
			get{
				return ImageSource.FromFile (Icon);
			}
		}
	}

	public class HomeOptionItem : OptionItem {
	}
	public class Data_BackupOptionItem : OptionItem {
	}
	public class Ads_RemovalOptionItem : OptionItem {
	}
	public class Text_to_SpeechOptionItem : OptionItem {
	}
	public class System_settingsOptionItem : OptionItem {
	}
	public class Contact_UsOptionItem : OptionItem {
	}

	public class MenuPage:ContentPage
	{
		public ListView Menu { get; set; }

		/// <summary>
		/// The list order sets the menu order. RootPage treats the first item as home and the last
		/// as the feedback page.
		/// </summary>
		readonly List<OptionItem> OptionItems = new List<OptionItem>();

		public MenuPage ()
		{
			OptionItems.Add (new HomeOptionItem ());
			OptionItems.Add (new Ads_RemovalOptionItem ());
			OptionItems.Add (new System_settingsOptionItem ());
			OptionItems.Add (new Contact_UsOptionItem ());

			BackgroundColor = Color.FromHex ("333333");
			var layout = new StackLayout {
				VerticalOptions = LayoutOptions.FillAndExpand,
				Children = {
					new ContentView {
						Padding = new Thickness (10, 36, 0, 5),
						Content = new Label {
							TextColor = Color.Silver,
							Text = "MENU"
						}
					}
				}
			};
			// Gets the label back out of the layout so that the platform-specific font size can be
			// set after it is built.
			var lbl  = (Label)((ContentView)layout.Children [0]).Content;
			Device.OnPlatform (iOS: () => {
				lbl.FontSize = Device.GetNamedSize (NamedSize.Micro, lbl);
			}, Android: () => {
				lbl.FontSize = Device.GetNamedSize (NamedSize.Medium, lbl);
			});


			Menu = new ListView {
				ItemsSource = OptionItems,
				VerticalOptions = LayoutOptions.FillAndExpand,
				BackgroundColor = Color.Transparent,
				SeparatorVisibility = SeparatorVisibility.None
			};
			// ImageCell derives from TextCell, so the text bindings below apply to it as well as
			// the image binding.
			Menu.ItemTemplate = new DataTemplate (typeof(DarkTextCell));
			Menu.ItemTemplate.SetBinding (TextCell.TextProperty, "Title");
			Menu.ItemTemplate.SetValue (TextCell.TextColorProperty, Color.Silver);
			Menu.ItemTemplate.SetBinding (ImageCell.ImageSourceProperty, "IconSource");
			Menu.ItemTemplate.SetValue (BackgroundColorProperty, Color.Transparent);

			layout.Children.Add (Menu);


			Content = layout;
		}
	}
}
