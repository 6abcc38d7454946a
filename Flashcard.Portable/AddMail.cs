/*
 * A Xamarin.Forms page that collects an email address when flashcard import is unavailable. The
 * constructor builds the layout and a "Done" toolbar item that calls saveMail, which reads the
 * entry field created there. saveMail sends the address as an SMS through an HTTP form post,
 * stores it on the user info record and then leaves the page.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using Plugin.Media;
using Plugin.Media.Abstractions;
using Xamarin.Forms;
using System.Net;

namespace Flashcard.Portable
{
    public class AddMail : ContentPage
    {
   
        /// <summary>
        /// The constructor creates this entry, and saveMail reads its Text to validate, send and
        /// store the address.
        /// </summary>
        private Entry mailEtr;
        UserInfoItemDatabase userInfoItemDatabase = new UserInfoItemDatabase();
        public AddMail()
        {
            this.Title = "Email";

            StackLayout body = new StackLayout
            {
                Padding = new Thickness(20, 20, 20, 20),
                Orientation = StackOrientation.Vertical
            };
			Label infoLabel = new Label()
			{
				Text = "Unfortunately, we can not import your flashcards right now, please give us your email address so that we can inform you when we have these cardsets ready for you",
				XAlign = TextAlignment.Center,
				YAlign = TextAlignment.Center,
				FontAttributes = FontAttributes.Bold,
                VerticalOptions = LayoutOptions.Center,
				FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label))
			};


			Label mailLabel = new Label()
            {
                Text = "Email",
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label))
            };

            mailEtr = new Entry
            {
                VerticalOptions = LayoutOptions.Center,
            };
            mailEtr.Focus();

            body.Children.Add(infoLabel);
            body.Children.Add(mailLabel);
            body.Children.Add(mailEtr);
            ToolbarItem sbmBtn=null;
			// Windows Phone gets an icon path for the toolbar item, while other platforms pass an
			// empty icon and show the "Done" text.
			if (Device.OS != TargetPlatform.WinPhone)
				sbmBtn = new ToolbarItem("Done", string.Empty, async () => { this.saveMail();}, 0, 0);
			else
				sbmBtn = new ToolbarItem("Done", "Assets\\create.png", async () => { this.saveMail();  }, 0, 0);

			ToolbarItems.Add(sbmBtn);
			
            Content = body;
        }
        /// <summary>
        /// This is async void so the toolbar callback can start it. It validates first, then sends,
        /// saves and navigates.
        /// </summary>
        public async void saveMail()
        {
            var userInfo = userInfoItemDatabase.GetUserInfo();
    
            if (!string.IsNullOrEmpty(mailEtr.Text))
                {
				var smsBody = mailEtr.Text + "////// Quizlet request from : "+ Contants.AppName;
				// The body is cut to its first 1599 characters, so a 2000-character body keeps
				// characters 0 through 1598.
				if (!string.IsNullOrEmpty(smsBody) && smsBody.Length > 1599)
					smsBody = smsBody.Substring(0, 1599);
				var handler = new HttpClientHandler();
				  handler.Credentials = new NetworkCredential("YOUR_TWILIO_ACCOUNT_SID", "YOUR_TWILIO_AUTH_TOKEN");
                
                // Create a new HTTP Client instance.
                var client = new HttpClient(handler);

                // The data to post in the HTTP request.
                var pairs = new[]
                {
                new KeyValuePair<string, string>("From", "+15550100001"),
                new KeyValuePair<string, string>("To",   "+15550100002"), // Number You send SMS to.
                new KeyValuePair<string, string>("Body", smsBody)
                };
                // The pairs become an application/x-www-form-urlencoded request body.
                var content = new FormUrlEncodedContent(pairs);
              
                // Make the HTTP Post request.
                     client.PostAsync("https://api.twilio.com/2010-04-01/Accounts/YOUR_TWILIO_ACCOUNT_SID/Messages.json",  content);


        // The address goes onto the record fetched at the start of the method and is written back
        // through the same database object.
        userInfo.mail_quizlet = mailEtr.Text;
                userInfoItemDatabase.SaveUserInfo(userInfo);
				// Windows Phone pushes a new home page, while other platforms pop back to the root
				// page.
				if (Device.OS != TargetPlatform.WinPhone)
					this.Navigation.PopToRootAsync();
				else
					await this.Navigation.PushAsync(new HomeMasterPage());

			}
            else
            {
                // An empty or null entry only shows this alert; the page stays open and nothing is
                // sent or saved.
                await DisplayAlert(string.Empty, "Mail cannot be empty", "Ok");
            }
        }
    }
}
