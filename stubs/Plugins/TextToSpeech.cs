// Stand-in for Xam.Plugins.TextToSpeech (Refractored.Xam.TTS): CrossTextToSpeech.Current.Speak with
// the arguments the app passes. Nothing is spoken aloud; the stand-in prints what it would speak.
using System;

namespace Refractored.Xam.TTS.Abstractions
{
	/// <summary>A language (and optional country) to speak in.</summary>
	public struct CrossLocale
	{
		public string Language { get; set; }
		public string Country { get; set; }
		public string DisplayName { get; set; }
	}

	public interface ITextToSpeech
	{
		/// <summary>Speaks text; queue adds it after current speech instead of interrupting.</summary>
		void Speak(string text, bool queue = false, CrossLocale? crossLocale = null,
			float? pitch = null, float? speakRate = null, float? volume = null);
	}
}

namespace Refractored.Xam.TTS
{
	using global::Refractored.Xam.TTS.Abstractions;

	public static class CrossTextToSpeech
	{
		static readonly ITextToSpeech current = new PrintingTextToSpeech();

		public static ITextToSpeech Current
		{
			get { return current; }
		}
	}

	internal class PrintingTextToSpeech : ITextToSpeech
	{
		public void Speak(string text, bool queue = false, CrossLocale? crossLocale = null,
			float? pitch = null, float? speakRate = null, float? volume = null)
		{
			if (string.IsNullOrWhiteSpace(text))
				return;
			string language = crossLocale.HasValue ? " [" + crossLocale.Value.Language + "]" : "";
			Console.WriteLine("TextToSpeech: speak \"" + text + "\"" + language);
		}
	}
}
