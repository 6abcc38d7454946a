/*
 * Gathers the app's page names as string constants, each equal to its own identifier. Code that
 * refers to a page can share one spelling instead of repeating the literal.
 */
namespace Flashcard.Portable {
	public static class ViewName {
		public const string HomePage = "HomePage";
		public const string ProgressPage = "ProgressPage";
		public const string ActivitiesPage = "ActivitiesPage";
		public const string LoginPage = "LoginPage";
		public const string SyncDataPage = "SyncDataPage";
		public const string SystemSettingPage = "SystemSettingPage";
		public const string AboutPage = "AboutPage";
		public const string PremiumFeaturesPage = "PremiumFeaturesPage";
		/// <summary>
		/// The remaining names cover card sets, the study modes and single cards.
		/// </summary>
		public const string CardsetListPage = "CardsetListPage";
		public const string CardsetEditPage = "CardsetEditPage";
		public const string CardsetDetailPage = "CardsetDetailPage";
		public const string StudyPage = "StudyPage";
		public const string SlideShowPage = "SlideShowPage";
		public const string QuizPage = "QuizPage";
		public const string MatchingPage = "MatchingPage";
		public const string CardListPage = "CardListPage";
		public const string CardPage = "CardPage";
	}
}
