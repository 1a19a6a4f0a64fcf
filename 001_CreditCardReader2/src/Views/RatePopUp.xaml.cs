/*
 * Asks the user to rate the app. Rate stores the flag in the settings, closes the popup and then
 * opens the store page through the platform's IRateService, while Later only closes the popup.
 * Both handlers swallow any exception.
 */
using System;
using CreditCardReader2.Interfaces;
using Rg.Plugins.Popup.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CreditCardReader2.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RatePopUp : Rg.Plugins.Popup.Pages.PopupPage
    {
        /// <summary>
        /// The app's id in the store, its Android package name.
        /// </summary>
        const string AppId = "com.vendor.creditcardreader";

        public RatePopUp()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Once rated, the app does not ask again.
        /// </summary>
        private async void Rate_Clicked(object sender, EventArgs e)
        {
            try
            {
                var settings = DependencyService.Get<ISettings>();
                // Set and saved first, so the flag is stored even when popping or opening the
                // store then throws.
                settings.IsRated = true;
                await settings.SaveSettings();
                await Navigation.PopPopupAsync();
                DependencyService.Get<IRateService>().OpenStoreReviewPage(AppId);
            }
            catch { }
        }

        private async void Later_Clicked(object sender, EventArgs e)
        {
            try { await Navigation.PopPopupAsync(); }
            catch { }
        }
    }
}
