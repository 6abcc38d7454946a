/*
 * Opens a plain-text mail draft through an Android send intent, carrying recipients, subject and
 * body as extras for the user to finish in another app.
 */
using Android.Content;
using Flashcard.Portable;

namespace StoreRating.Forms.Plugin.Droid
{
    /// <summary>
    /// Android implementation of ISendMailService
    /// </summary>
    public class SendMailService: ISendMailService
    {
        public void ShowDraft(string subject, string body, string[] to, string[] cc, string[] bcc)
        {
            var sendMail = new Intent(Intent.ActionSend);
            sendMail.SetType("text/plain");
            sendMail.PutExtra(Intent.ExtraEmail, to);
            // Cc and bcc extras are added only when the arrays are non-null.
            if (cc != null)
            {
                sendMail.PutExtra(Intent.ExtraCc, cc);
            }
            if (bcc != null)
            {
                sendMail.PutExtra(Intent.ExtraBcc, bcc);
            }
            // Null subject or body is sent as an empty string.
            sendMail.PutExtra(Intent.ExtraSubject, subject ?? string.Empty);
            sendMail.PutExtra(Intent.ExtraText, body ?? string.Empty);
            Xamarin.Forms.Forms.Context.StartActivity(sendMail);
        }
        public static void Init()
        {
        }
    }
}
