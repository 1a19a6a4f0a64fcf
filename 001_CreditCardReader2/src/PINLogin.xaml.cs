/*
 * Shows the PIN lock page and runs the unlock steps once the bound view model accepts a
 * fingerprint or PIN. Unlocking closes the modal, may open a scan popup, and, when expiry alerts
 * are on, opens one popup for each saved card whose expiry month began more than 30 days ago.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using CreditCardReader2.Interfaces;
using CreditCardReader2.Models;
using CreditCardReader2.ViewModels;
using CreditCardReader2.Views;
using Rg.Plugins.Popup.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;

namespace CreditCardReader2
{
    [XamlCompilation (XamlCompilationOptions.Compile)]
    public partial class PINLogin : ContentPage
	{
        int expired = 0;
        List<Card> expiredCards = new List<Card>();

        public PINLogin ()
		{
			InitializeComponent ();
            // The lock page is shown with no navigation bar.
            Xamarin.Forms.NavigationPage.SetHasNavigationBar(this, false);
			var vm = new PinAuthViewModel();
			BindingContext = vm;
        }

        protected override bool OnBackButtonPressed()
        {
            // Returning false does not consume the press, so the default back handling still runs.
            return false;
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();
            DependencyService.Get<ICardReader>().SetColor();
            // An enrolled fingerprint opens the lock as the right PIN does.
            if (await ((PinAuthViewModel)BindingContext).AuthenticateFingerprintAsync())
                Handle_Success(this, EventArgs.Empty);
        }

        private async void Handle_Success(object sender, EventArgs e)
        {
            ISettings settings = DependencyService.Get<ISettings>();
            try
            {
                // The modal is popped before anything else, and each popup is pushed only after
                // that await completes.
                await Navigation.PopModalAsync(true);
                if (settings.AutoScan)
                {
                    await Navigation.PushPopupAsync(new ScanPopUp());
                }

                expired = 0;
                if (settings.ExpAlert)
                {
                    foreach (var history in settings.History)
                    {
                        if (history.ExpDate != null)
                        {
                            DateTime date;
                            // ExpDate is taken as MM/yy and pinned to the first of the month, so
                            // "03/24" parses as 1 March 2024; text in any other shape fails to
                            // parse and the card is skipped.
                            bool parsed = DateTime.TryParseExact("01/" + history.ExpDate, "dd/MM/yy", CultureInfo.InvariantCulture, DateTimeStyles.None, out date);
                            // Days counts whole days only, so a card is flagged once 31 full days
                            // have passed since the first of its expiry month.
                            if (parsed && DateTime.Now.Subtract(date).Days > 30)
                            {
                                expired++;
                                expiredCards.Add(history);
                            }
                        }
                    }
                }
                // Each flagged card is copied field by field into a new edit view model, which
                // becomes the binding context of its own popup.
                foreach (var account in expiredCards)
                {
                    EditCardViewModel evm = new EditCardViewModel();
                    evm.Id = account.Number;
                    evm.Card = account.Number;
                    evm.Name = account.Name;
                    evm.Emergency = account.Emergency;
                    evm.ExpDate = account.ExpDate;
                    evm.SetCardType(account.Desc);
                    evm.SetColor(account.Color);
                    evm.CardDesc = account.CardDesc;
                    evm.UserDesc = account.UserDesc;
                    evm.CVC = account.CVC;
                    evm.Pin = account.Pin;
                    evm.Notes = account.Notes;
                    ExpiringCardPopUp expiringCardPopUp = new ExpiringCardPopUp();
                    expiringCardPopUp.BindingContext = evm;
                    await Shell.Current.Navigation.PushPopupAsync(expiringCardPopUp);
                }
            }
            catch { }
        }
    }
}
