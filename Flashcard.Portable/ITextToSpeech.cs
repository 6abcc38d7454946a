/*
 * Contract for speaking text aloud and for stopping speech in progress.
 */
namespace Flashcard.Portable {
	public interface ITextToSpeech {
		void Speak(string text);
		void StopSpeak();
	}
}
