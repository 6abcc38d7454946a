/*
 * Shows a mail draft built from a subject, a body and arrays of to, cc and bcc recipients.
 */
namespace Flashcard.Portable
{
    public interface ISendMailService
    {
        void ShowDraft(string subject, string body, string[] to, string[] cc, string[] bcc);
    }
}
