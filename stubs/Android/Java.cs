// Stand-in for the Java side of Mono.Android (Java.Lang, Java.Util): only the members the app calls.
namespace Java.Lang
{
	public class Object : System.IDisposable
	{
		public void Dispose()
		{
		}
	}
}

namespace Java.Util
{
	/// <summary>Like java.util.Locale: the language is kept lower-case as given, the country upper-case.</summary>
	public class Locale
	{
		public Locale(string language) : this(language, string.Empty)
		{
		}

		public Locale(string language, string country)
		{
			Language = (language ?? string.Empty).ToLowerInvariant();
			Country = (country ?? string.Empty).ToUpperInvariant();
		}

		public string Language { get; }
		public string Country { get; }

		public override string ToString()
		{
			return Country.Length == 0 ? Language : Language + "_" + Country;
		}
	}
}
