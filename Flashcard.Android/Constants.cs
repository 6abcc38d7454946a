using System;
using Android.App;
using Android.Content;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Android.OS;

namespace Flashcard.Android
{
	/// <summary>
	/// Connection settings read by the push and cloud-service code; the key values here are
	/// placeholders to be replaced.
	/// </summary>
	public static class Constants
	{
		// Azure Notification Hub and Azure Mobile Service connection information
		public const string ApplicationURL = "https://mobile-service.example/";
		/// <summary>
		/// Values in this form are never valid keys and must be set before connecting.
		/// </summary>
		public const string ApplicationKey = "YOUR_APPLICATION_KEY";

		// Sender ID is the project number assigned by the Google Cloud Console
		public const string SenderID = "YOUR_SENDER_ID";
		// Azure notification key: the listen-only one, as the client only receives notifications
		public const string ConnectionString = "Endpoint=sb://notification-hub.example/;SharedAccessKeyName=DefaultListenSharedAccessSignature;SharedAccessKey=YOUR_SHARED_ACCESS_KEY";
		/// <summary>
		/// Only the hub name goes here; the endpoint is in ConnectionString.
		/// </summary>
		public const string NotificationHubPath = "mynotificationhub"; //put hub name here - not the entire URL
	}
}
