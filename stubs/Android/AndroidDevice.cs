// Stand-in for Mono.Android's device services: text to speech (a device that knows a set of
// languages and prints what it speaks) and toasts (printed).
using System;
using System.Collections.Generic;
using Android.Content;

namespace Android.Widget
{
	public enum ToastLength
	{
		Short = 0,
		Long = 1
	}

	public class Toast : Java.Lang.Object
	{
		readonly string text;

		Toast(string text)
		{
			this.text = text;
		}

		public static Toast MakeText(Context context, string text, ToastLength duration)
		{
			return new Toast(text);
		}

		public void Show()
		{
			Console.WriteLine("Toast: " + text);
		}
	}
}

namespace Android.Speech.Tts
{
	public enum OperationResult
	{
		Error = -1,
		Success = 0
	}

	public enum QueueMode
	{
		Flush = 0,
		Add = 1
	}

	public enum LanguageAvailableResult
	{
		NotSupported = -2,
		MissingData = -1,
		Available = 0,
		CountryAvailable = 1,
		CountryVarAvailable = 2
	}

	public abstract class UtteranceProgressListener : Java.Lang.Object
	{
		public abstract void OnStart(string utteranceId);
		public abstract void OnError(string utteranceId);
		public abstract void OnDone(string utteranceId);
	}

	/// <summary>
	/// A speech engine on a device with English, French, German, Spanish, Italian, Japanese,
	/// Korean, Chinese and Vietnamese voices; it is ready at once and calls OnInit when created.
	/// </summary>
	public class TextToSpeech : Java.Lang.Object
	{
		public interface IOnInitListener
		{
			void OnInit(OperationResult status);
		}

		public static class Engine
		{
			public const string KeyParamUtteranceId = "utteranceId";
		}

		static readonly HashSet<string> languages = new HashSet<string> { "en", "fr", "de", "es", "it", "ja", "ko", "zh", "vi" };
		static readonly HashSet<string> countries = new HashSet<string> { "en_US", "en_GB", "fr_FR", "de_DE", "es_ES", "it_IT", "ja_JP", "ko_KR", "zh_CN", "vi_VN" };

		UtteranceProgressListener listener;
		Java.Util.Locale language = new Java.Util.Locale("en", "US");

		/// <summary>As on Android, OnInit comes after the constructor has returned.</summary>
		public TextToSpeech(Context context, IOnInitListener listener)
		{
			System.Threading.Tasks.Task.Delay(20).ContinueWith(t => listener.OnInit(OperationResult.Success));
		}

		public LanguageAvailableResult IsLanguageAvailable(Java.Util.Locale locale)
		{
			if (!languages.Contains(locale.Language))
				return LanguageAvailableResult.NotSupported;
			return countries.Contains(locale.ToString()) ? LanguageAvailableResult.CountryAvailable : LanguageAvailableResult.Available;
		}

		public LanguageAvailableResult SetLanguage(Java.Util.Locale locale)
		{
			var result = IsLanguageAvailable(locale);
			if (result != LanguageAvailableResult.NotSupported)
				language = locale;
			return result;
		}

		public OperationResult SetSpeechRate(float speechRate)
		{
			return OperationResult.Success;
		}

		public OperationResult Speak(string text, QueueMode queueMode, IDictionary<string, string> parameters)
		{
			string id = null;
			parameters?.TryGetValue(Engine.KeyParamUtteranceId, out id);
			listener?.OnStart(id);
			Console.WriteLine("Speaking (" + language + "): " + text);
			listener?.OnDone(id);
			return OperationResult.Success;
		}

		public OperationResult Stop()
		{
			Console.WriteLine("Speech stopped");
			return OperationResult.Success;
		}

		public void SetOnUtteranceProgressListener(UtteranceProgressListener listener)
		{
			this.listener = listener;
		}
	}
}
