/*
 * Opens this app's own store listing, using the Amazon appstore scheme when IsAmazon is set and
 * the Play market scheme otherwise, then starts it as a new task from the Forms context.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Net;
using Flashcard.Portable;

namespace StoreRating.Forms.Plugin.Droid
{
    public class RatingService : IRatingService
    {
        public void ShowStore(string id = "", bool IsAmazon =false)
        {
            Intent goToMarket = new Intent(Intent.ActionView);
            // Only the URI scheme differs between branches; both use the running package name.
            if (IsAmazon)
            {
                goToMarket.SetData(Uri.Parse("amzn://apps/android?p=" + Application.Context.PackageName));
            }
            else
            {
                goToMarket.SetData(Uri.Parse("market://details?id=" + Application.Context.PackageName));
            }
            
            goToMarket.SetFlags(ActivityFlags.NewTask);
            Xamarin.Forms.Forms.Context.StartActivity(goToMarket);
        }
        public static void Init()
        {
        }
    }
}
