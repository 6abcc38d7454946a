using Android.Content;
using Android.Speech.Tts;
using Xamarin.Forms;
using Flashcard.Portable;
using System;
using Android.Runtime;
using Android.Widget;
using System.Collections.Generic;

namespace Flashcard.Android
{
    /// <summary>
    /// Speech helper: it creates the engine lazily and also serves as the engine's own init
    /// listener, so the first Speak call only starts setup.
    /// </summary>
    public class TextToSpeechRenderer_ANR : Java.Lang.Object, TextToSpeech.IOnInitListener, ITextToSpeech
    {
        /// <summary>
        /// Tracks whether speech is in progress through App.SlideShowSpeaking, which is set on
        /// start and cleared on done; errors leave the flag unchanged.
        /// </summary>
        public class utteranceProgressListener : UtteranceProgressListener
        {
            public override void OnStart(String utteranceId)
            {
                App.SlideShowSpeaking = true;
            }

            public override void OnError(String utteranceId)
            {
                System.Console.WriteLine("TTS Error Occured");
            }

            public override void OnDone(String utteranceId)
            {
                App.SlideShowSpeaking = false;
             
            }

        }
        
        private TextToSpeech _textToSpeech;
        private string _words;

        /// <summary>
        /// Text is stored in _words before the null check, so OnInit can speak it once the engine
        /// finishes setup.
        /// </summary>
        public void Speak(string text)
        {
            Context context = Xamarin.Forms.Forms.Context;
            _words = text;
            if (_textToSpeech == null)
            {
                // Engine setup is asynchronous, so the first call returns here and OnInit speaks
                // the stored text.
                _textToSpeech = new TextToSpeech(context, this);
                return;
            }           
                bool isLanguageSupported = false;
                // Below 1, so speech is slightly slower than normal.
                float speechRate = 0.9f;
                // App.language holds language and country, as in "en_US"; Locale takes them apart.
                string[] languageParts = App.language.Split('_');
                Java.Util.Locale locale = new Java.Util.Locale(languageParts[0], languageParts.Length > 1 ? languageParts[1] : string.Empty);
                // When TTSSupport was true on a previous call and the device still has this
                // language, the text is spoken directly; otherwise the check below runs again.
                if (App.TTSSupport && _textToSpeech.IsLanguageAvailable(locale) >= LanguageAvailableResult.Available)
                {
                if (_textToSpeech == null)
                {
                    _textToSpeech = new TextToSpeech(context, this);
                    return;
                }
                    _textToSpeech.SetLanguage(locale);
                    var supportedMap = new Dictionary<string, string>();
                    supportedMap.Add(TextToSpeech.Engine.KeyParamUtteranceId, "SpeakingWords");
                    _textToSpeech.SetSpeechRate(speechRate);
                    // Flush replaces anything still queued, so a new card interrupts the previous
                    // one.
                    _textToSpeech.Speak(_words, QueueMode.Flush, supportedMap);
                    return;
                }
                    // Country or variant matches also count as supported, so a language is
                    // accepted when the device has any of its forms.
                    switch (_textToSpeech.IsLanguageAvailable(locale))
                    {
                        case LanguageAvailableResult.Available:
                            isLanguageSupported = true;
                            break;
                        case LanguageAvailableResult.CountryVarAvailable:
                            isLanguageSupported = true;
                            break;
                        case LanguageAvailableResult.CountryAvailable:
                            isLanguageSupported = true;
                            break;
                    }
                    // For an unsupported language, nothing is spoken and only a toast is shown.
                    if (!isLanguageSupported)
                    {
                        Toast.MakeText(Xamarin.Forms.Forms.Context, "Defualt Language : English, Language Not Supported By Your Device", ToastLength.Long).Show();
                    }
                    else
                    {
                        if (_textToSpeech == null)
                        {
                            _textToSpeech = new TextToSpeech(context, this);
                            App.TTSSupport = isLanguageSupported;
                            return;
                        }
                        _textToSpeech.SetLanguage(locale);
                        var map = new Dictionary<string, string>();
                        map.Add(TextToSpeech.Engine.KeyParamUtteranceId, "SpeakingWords");
                        _textToSpeech.SetSpeechRate(speechRate);
                        _textToSpeech.Speak(_words, QueueMode.Flush, map);
                    }                   
                // The result is saved so later calls take the fast path only when the check
                // passed.
                App.TTSSupport = isLanguageSupported;            
        }

        /// <summary>
        /// Speaks the text queued by the first Speak call, if any, but only when the engine
        /// reports success.
        /// </summary>
        public void OnInit(OperationResult status)
        {            
            if (status.Equals(OperationResult.Success))
            {
                // The progress listener is attached before the first utterance, which Speak then
                // sends in the chosen language and rate with its utterance id.
                _textToSpeech.SetOnUtteranceProgressListener(new utteranceProgressListener());                
                if (_words != null)
                    Speak(_words);
            }
        }

        /// <summary>
        /// When no engine exists yet, this starts one instead of stopping; OnInit then speaks
        /// only text that an earlier Speak stored in _words.
        /// </summary>
        public void StopSpeak()
        {
            Context context = Xamarin.Forms.Forms.Context;
            if (_textToSpeech != null)
                _textToSpeech.Stop();
            else
                _textToSpeech = new TextToSpeech(context, this);
        }
    }
}
