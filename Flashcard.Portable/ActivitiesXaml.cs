/*
 * Shows a list of past study sessions for the recently used cardsets and opens a cardset when a
 * row is tapped. The constructor builds a ListView with the ListRecentCardset cell template.
 * OnAppearing rebuilds its ItemsSource each time the page shows, turning every study session of
 * every recent cardset into one infoFlashcard row with an icon, a start time and a short duration.
 * Tapping a row writes the cardset id and name into App's static fields and pushes CardsetPage.
 * RemoveItemFromCollection and editItemFromCollection act on the same listViewSource that backs
 * the list.
 */
using System;
using Xamarin.Forms;
using System.Collections.Generic;
using Newtonsoft.Json;
using System.Collections.ObjectModel;

namespace Flashcard.Portable
{
	public class ActivitiesXaml : ContentPage
	{
		private ObservableCollection<sf_cardset> recentCardsets;

		private CardsetItemDatabase cardsetItemDatabase = new CardsetItemDatabase();
		private StudySessionItemDatabase sessionItemDatabase = new StudySessionItemDatabase();
		private CardItemDatabase cardItemDatabase = new CardItemDatabase();
		private StudyProgressItemDatabase studyProgressItemDatabase = new StudyProgressItemDatabase();

		private infoFlashcard infoFlashcard = new infoFlashcard();
		private ObservableCollection<infoFlashcard> listViewSource = new ObservableCollection<infoFlashcard>();

		ListView listView = new ListView();

		public ActivitiesXaml()
		{
			// attach an event
			listView.ItemTapped += listView_ItemTapped;
			listView.HasUnevenRows = true;
			DataTemplate cell = new DataTemplate(typeof(ListRecentCardset));
			listView.ItemTemplate = cell;
			this.Content = listView;
		}

		protected override void OnAppearing()
		{
			base.OnAppearing();
			// A fresh collection each time, so rows from an earlier visit are not kept.
			listViewSource = new ObservableCollection<infoFlashcard>();
			RecentCardsets = new ObservableCollection<sf_cardset>(cardsetItemDatabase.GetRecentCardsets());
			// Rows come out grouped by cardset, in GetRecentCardsets order, then in the session
			// order returned for each cardset.
			foreach (sf_cardset sc in RecentCardsets)
			{
				var listSession = sessionItemDatabase.GetStudySessionByCardsetId(sc.cardset_id);
				foreach (var ss in listSession)
				{
					infoFlashcard = new infoFlashcard();
					infoFlashcard.cardset_name = sc.cardset_name;
					var listCard = cardItemDatabase.GetCardByCardsetId(sc.cardset_id);
					// study_type picks the icon: 1 study, 2 slideshow, 3 quiz, 4 matching,
					// anything else the generic cardset icon. The third OnPlatform argument is the
					// Windows Phone path under Assets.
					if (ss.study_type == 1)
					{
						infoFlashcard.ImageState = Device.OnPlatform("study.png", "study.png", "Assets\\study.png");
					}
					else if (ss.study_type == 3)
					{
						infoFlashcard.ImageState = Device.OnPlatform("quiz.png", "quiz.png", "Assets\\quiz.png");
					}
					else if (ss.study_type == 2)
					{
						infoFlashcard.ImageState = Device.OnPlatform("slideshow.png", "slideshow.png", "Assets\\slideshow.png");
					}
					else if (ss.study_type == 4)
					{
						infoFlashcard.ImageState = Device.OnPlatform("matching.png", "matching.png", "Assets\\matching.png");
					}
					else
					{
						infoFlashcard.ImageState = Device.OnPlatform("cardset.png", "cardset.png", "Assets\\cardset.png");
					}
					// Without both timestamps, timeStudy keeps the constructor's empty string. Up
					// to 60 seconds shows seconds. Longer spans show minutes rounded by
					// Convert.ToInt32, switching to rounded hours at 60 minutes or more: 45 s
					// gives "45s", 90 s is 1.5 min and gives "2m", 3600 s is 60 min and gives
					// "1h".
					if (!string.IsNullOrEmpty(ss.start_time) && !string.IsNullOrEmpty(ss.end_time))
					{
						var d1 = Convert.ToDateTime(ss.start_time);
						var d2 = Convert.ToDateTime(ss.end_time);

						var duration = d2.Subtract(d1);

						int t = Convert.ToInt32(duration.TotalSeconds);
						if (t <= 60)
						{
							infoFlashcard.timeStudy = t + "s";
						}
						else
						{
							t = Convert.ToInt32(duration.TotalMinutes);
							infoFlashcard.timeStudy = t + "m";
							if (t >= 60)
							{
								t = Convert.ToInt32(duration.TotalHours);
								infoFlashcard.timeStudy = t + "h";
							}
						}
						
					}
					infoFlashcard.dateStudy = ss.start_time;
					infoFlashcard.cardset_id = sc.cardset_id;
					listViewSource.Add(infoFlashcard);
				}			
			}
			this.listView.ItemsSource = listViewSource;
		}

		async void listView_ItemTapped(object sender, ItemTappedEventArgs e)
		{
			if (e.Item == null) return;
			try
			{
				((ListView)sender).SelectedItem = null;
				infoFlashcard infoFlashcard = (infoFlashcard)e.Item;
				// These shared static fields are set before CardsetPage is built.
				App.currentCardsetID = infoFlashcard.cardset_id;
				App.currentCardsetName = infoFlashcard.cardset_name;
				App.cardsetFlag = true;
				var page = new CardsetPage(true);

				// Windows Phone pushes with animation; other platforms push without it.
				if (Device.OS == TargetPlatform.WinPhone)
				await this.Navigation.PushAsync(page);
				else
				await this.Navigation.PushAsync(page,false);
				page = null;
			}
			catch (Exception)
			{
			}
		}

		public ObservableCollection<sf_cardset> RecentCardsets
		{
			get { return recentCardsets; }
			set
			{
				// ObservableCollection keeps reference equality, so only the very same instance is
				// skipped. OnAppearing always passes a new one and so always raises the
				// notification.
				if (value.Equals(this.recentCardsets))
					return;

				this.recentCardsets = value;
				this.OnPropertyChanged("RecentCardsets");

			}
		}

		public void RemoveItemFromCollection(infoFlashcard item)
		{
			try
			{
				this.listViewSource.Remove(item);
			}
			catch (Exception)
			{

			}
		}

		/// <summary>
		/// Rows built in OnAppearing keep folder_id 0 from the infoFlashcard constructor, so that
		/// is what CardsetNewPage receives for them. Windows Phone shows the page modally and other
		/// platforms push it onto the stack. Any exception is swallowed.
		/// </summary>
		public void editItemFromCollection(infoFlashcard item)
		{
			try
			{
				if (Device.OS == TargetPlatform.WinPhone)
				{
					var pageModal = new CardsetNewPage(item.folder_id, item.cardset_id);
					this.Navigation.PushModalAsync(pageModal);
				}
				else
				{
					var page = new CardsetNewPage(item.folder_id, item.cardset_id);
					this.Navigation.PushAsync(page);
				}
			}
			catch (Exception)
			{

			}
		}
	}

}
