using Android.Content;
using CreditCardReader2.Droid.Services;
using CreditCardReader2.Interfaces;
using Xamarin.Forms;

[assembly: Dependency(typeof(RateService))]
namespace CreditCardReader2.Droid.Services
{
    /// <summary>
    /// Opens the app's page in the Play Store app, where the user leaves the review.
    /// </summary>
    public class RateService : IRateService
    {
        public void OpenStoreReviewPage(string appId)
        {
            var intent = new Intent(Intent.ActionView, Android.Net.Uri.Parse("market://details?id=" + appId));
            intent.AddFlags(ActivityFlags.NewTask);
            Android.App.Application.Context.StartActivity(intent);
        }
    }
}
