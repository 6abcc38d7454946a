namespace Flashcard.Android
{
	/// <summary>
	/// Names the Android app uses: the bundled database, the push payload key, the ads-removal
	/// product ids (added to the package name) and the four parts of the billing licence key,
	/// which are placeholders to be replaced.
	/// </summary>
	public static class Consts
	{
		public const string DB_NAME = "flashcard.db";
		public const string kDataPush = "data_push";
		public const string ADS_REMOVED = ".ads_removed";
		public const string FULL_VOCAB_ADS_REMOVED = ".full_vocab_ads_removed";

		public const string Part1 = "YOUR_LICENSE_KEY_PART_1";
		public const string Part2 = "YOUR_LICENSE_KEY_PART_2";
		public const string Part3 = "YOUR_LICENSE_KEY_PART_3";
		public const string Part4 = "YOUR_LICENSE_KEY_PART_4";
	}
}
