namespace Flashcard.Portable
{
	/// <summary>
	/// App-wide values; the store and ad ids and the feedback address are placeholders to be replaced.
	/// </summary>
	public static class Contants
	{
		public const string AppName = "Flashcard";
		public const string iOSAppId = "000000000";
		public const string AdmobAndoirId = "ca-app-pub-0000000000000000/0000000000";
		public const string FeedbackMail = "feedback@example.com";
		public static bool isQuizSound = true;
		public static string frontLanguage = "en_US";
		public static string backLanguage = "en_US";
	}
}
