/*
 * Shows the card-scanning page and turns each scan into a stored card record and an open card
 * editor. The constructor finds saved cards whose expiry month is well past, and OnAppearing shows
 * one popup per such card and a rating popup on certain run counts. A scan arrives either from the
 * camera fallback in Button_Clicked or through the public OnAccountRecieved, reachable via the
 * static Instance. OnAccountRecieved cleans the values, keys the card by number or IBAN, updates
 * settings.History and settings.Transactions, saves, and opens EditCardPage for the new or known
 * card.
 */
using CreditCardReader2.ViewModels;
using CreditCardReader2.Controls;
using CreditCardReader2.Droid.Services;
using CreditCardReader2.Interfaces;
using CreditCardReader2.Models;
using Plugin.InAppBilling;
using Rg.Plugins.Popup.Services;
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CreditCardReader2.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ScanPage : ContentPage, ICreditCardCallback
    {
        /// <summary>
        /// Set to the most recently constructed page, so code without a page reference can hand
        /// scan results to it.
        /// </summary>
        public static ScanPage Instance { get; set; }
        public ScanPage()
        {
            InitializeComponent();
            Instance = this;
            settings = DependencyService.Get<ISettings>();
            // Counts expired cards in History once per page instance, only when ExpAlert is on;
            // OnAppearing then shows one popup for each card counted.
            expired = 0;
            if (settings.ExpAlert)
            {
                foreach (Card card1 in settings.History)
                {
                    if (card1.ExpDate != null)
                    {
                        DateTime result;
                        // ExpDate is read as month/two-digit year by prefixing day 01, so "03/24"
                        // parses as 1 March 2024; a value in any other shape fails to parse and
                        // the card is skipped.
                        if (DateTime.TryParseExact("01/" + card1.ExpDate, "dd/MM/yy", System.Globalization.CultureInfo.InvariantCulture,
                                       System.Globalization.DateTimeStyles.None, out result))
                        {
                            // Counted only after more than 30 whole days past the first day of the
                            // expiry month, so "03/24" first counts on 1 April 2024, 31 days
                            // later.
                            if (DateTime.Now.Subtract(result).Days > 30)
                            {
                                expired++;
                                expiredCards.Add(card1);
                            }
                        }
                    }
                }
            }
            // The flag is static and shared by all ScanPage instances, but each new page clears it
            // here, so a rating popup can show again once per page instance.
            isRateDisplayed = false;
        }
        private bool isProcessing;
        private ISettings settings;
        List<TransactionLogRecord> transactionLogRecords;
        /// <summary>
        /// Keeps the rating popup to one display while the flag stays set.
        /// </summary>
        static bool isRateDisplayed;
        List<Card> expiredCards = new List<Card>();
        int expired;
        protected override async void OnAppearing()
        {
            try
            {
                DependencyService.Get<ICardReader>().SetColor();

                // Expiry popups are skipped while UsePin is on, and the awaits open them one after
                // another for each expired card.
                if (expired > 0 && !settings.UsePin)
                {
                    foreach(var card in expiredCards)
                    {
                        EditCardViewModel viewModel1 = new EditCardViewModel();
                        viewModel1.Id = card.Number;
                        viewModel1.Card = card.Number;
                        viewModel1.Name = card.Name;
                        viewModel1.Emergency = card.Emergency;
                        viewModel1.ExpDate = card.ExpDate;
                        viewModel1.SetCardType(card.Desc);
                        viewModel1.SetColor(card.Color);
                        viewModel1.CardDesc = card.CardDesc;
                        viewModel1.UserDesc = card.UserDesc;
                        viewModel1.CVC = card.CVC;
                        viewModel1.Pin = card.Pin;
                        viewModel1.Notes = card.Notes;

                        ExpiringCardPopUp p = new ExpiringCardPopUp();
                        p.BindingContext = viewModel1;
                        await Rg.Plugins.Popup.Extensions.NavigationExtension.PushPopupAsync(Shell.Current.Navigation, p);
                    }
                }
                // Zeroing the count makes later appearances of this page skip the expiry popups;
                // expiredCards keeps its items but is not read again.
                expired = 0;
                // The rating popup is tied to these exact run counts; any other RunCount never
                // shows it.
                if(settings.RunCount ==4 || settings.RunCount == 7 || settings.RunCount == 15 || settings.RunCount ==27 || settings.RunCount ==42 || settings.RunCount ==63 || settings.RunCount==88 || settings.RunCount==99)
                {
                    if (!settings.IsRated && !isRateDisplayed)
                    {
                        await Rg.Plugins.Popup.Extensions.NavigationExtension.PushPopupAsync(Shell.Current.Navigation, new RatePopUp());
                        isRateDisplayed = true;
                    }
                }
                // Because base.OnAppearing runs last inside the try, an exception in any step
                // above skips it, and the empty catch hides that.
                base.OnAppearing();
            }
            catch { }
        }
        
        private async void Button_Clicked(object sender, EventArgs e)
        {
            try
            {
                // When NFC is off, the camera scanner reads the card instead; otherwise the NFC
                // scan popup opens.
                var isSupported = DependencyService.Get<ICardReader>().IsNfcEnabled();
                if (!isSupported)
                {
                    try
                    {
                        var cardInfo = await Plugin.PayCards.CrossPayCards.Current.ScanAsync();
                        // The camera path has no IBAN, description or transaction log, so it
                        // passes empty strings and null records.
                        OnAccountRecieved(cardInfo.CardNumber, cardInfo.HolderName, cardInfo.ExpirationDate, string.Empty, string.Empty, null);
                    }
                    catch {
                    }
                    // Any failure of the camera scan, such as a cancelled scan, is swallowed and
                    // nothing is stored.
                    return;
                }
                await Rg.Plugins.Popup.Extensions.NavigationExtension.PushPopupAsync(Navigation, new ScanPopUp());
            }
            catch { }
        }

        /// <summary>
        /// Stores a scanned card, or recognises a known one, and opens the editor; a scan with
        /// neither card number nor IBAN does nothing beyond the optional vibration.
        /// </summary>
        public async void OnAccountRecieved(string ccNumber, string name, string expDate, string iban, string desc, List<TransactionLogRecord> records)
        {
            // Drops a second scan that arrives while one is still being handled; the finally
            // clears the flag once the awaited steps finish, which can be before the queued editor
            // page is pushed.
            if (isProcessing)
                return;
            isProcessing = true;
            try
            {
                transactionLogRecords = null;
                if (settings.VibrateOnScan)
                {
                    DependencyService.Get<ICardReader>().Vibrate();
                }

                if (!String.IsNullOrEmpty(ccNumber))
                {
                    // Newline and '|' characters are removed from every scanned text field before
                    // it is compared or stored.
                    ccNumber = ccNumber.Replace("\n", "");
                    ccNumber = ccNumber.Replace("|", "");
                }

                if (!String.IsNullOrEmpty(name))
                {
                    name = name.Replace("\n", "");
                    name = name.Replace("|", "");
                }

                if (!string.IsNullOrEmpty(expDate))
                {
                    expDate = expDate.Replace("\n", "");
                    expDate = expDate.Replace("|", "");
                }

                if (!string.IsNullOrEmpty(desc))
                {
                    // The description drops these particular sequences, each a "P" or newline
                    // followed by a control character, plus any '|'.
                    desc = desc.Replace("P\n", "");
                    desc = desc.Replace("P\r", "");
                    desc = desc.Replace("P\v", "");
                    desc = desc.Replace("|", "");
                    desc = desc.Replace("P\x10", "");
                    desc = desc.Replace("P \x10", "");
                    desc = desc.Replace("\n\x10", "");
                }

                if (!string.IsNullOrEmpty(iban))
                {
                    iban = iban.Replace("\n", "");
                    iban = iban.Replace("|", "");
                }

                // The storage key is ccNumber when present, else iban; with ccNumber empty and
                // iban "X", the key is "X".
                if (!String.IsNullOrEmpty(ccNumber) || !String.IsNullOrEmpty(iban))
                {
                    try
                    {
                        if (settings.AutoCopy)
                        {
                            // With AutoCopy on, the same key is passed to Copy.
                            DependencyService.Resolve<ICardReader>().Copy(String.IsNullOrEmpty(ccNumber)? (String.IsNullOrEmpty(iban) ? string.Empty: iban) : ccNumber);
                        }
                        // Closes the topmost popup, normally the NFC scan popup; a failure, such
                        // as no popup being open on the camera path, is ignored so that storing
                        // still happens.
                        await Rg.Plugins.Popup.Extensions.NavigationExtension.PopPopupAsync(Shell.Current.Navigation);
                    }
                    catch { }

                    bool isExist = false;
                    var histories = settings.History;
                    foreach (var item in histories)
                    {
                        // The match uses the key a card is stored under: the cleaned ccNumber,
                        // or the IBAN for a card read with just an IBAN.
                        if (item.Number != null && item.Number == (String.IsNullOrEmpty(ccNumber) ? iban : ccNumber))
                        {

                            // For a known card, only its transaction log is replaced and saved. The
                            // stored card fields stay as they were, and the editor opens with those
                            // saved values.
                            SaveTransactions(ccNumber, iban, records);
                            // The known card's own fields are not touched, so only the transaction
                            // change has to be saved.
                            await settings.SaveSettings();
                            Device.BeginInvokeOnMainThread(() =>
                            {
                                try
                                {
                                    EditCardViewModel viewModel = new EditCardViewModel();
                                    viewModel.Id = item.Number;
                                    viewModel.Card = item.Number;
                                    viewModel.Name = item.Name;
                                    viewModel.Emergency = item.Emergency;
                                    viewModel.ExpDate = item.ExpDate;
                                    viewModel.SetCardType(item.Desc);
                                    viewModel.SetColor(item.Color);
                                    viewModel.UserDesc = item.UserDesc;
                                    viewModel.CVC = item.CVC;
                                    viewModel.Pin = item.Pin;
                                    viewModel.Notes = item.Notes;

                                    EditCardPage newPage = new EditCardPage();
                                    newPage.BindingContext = viewModel;

                                    Shell.Current.Navigation.PushModalAsync(newPage);
                                }
                                catch { }
                            });
                            // Returning here ends the whole method after the first matching
                            // history entry.
                            return;
                        }
                    }
                    // A match always returns above, so this block runs whenever no stored card has
                    // the key.
                    if (!isExist)
                    {
                        // Id and Number both get the key, and the cleaned description fills both
                        // Desc and UserDesc.
                        histories.Add(new Card
                        {
                            Id = String.IsNullOrEmpty(ccNumber)? String.IsNullOrEmpty(iban)? string.Empty: iban : ccNumber,
                            Name = String.IsNullOrEmpty(name) ? string.Empty : name,
                            Number = String.IsNullOrEmpty(ccNumber) ? String.IsNullOrEmpty(iban) ? string.Empty : iban : ccNumber,
                            ExpDate = String.IsNullOrEmpty(expDate)? string.Empty: expDate,
                            Desc = string.IsNullOrEmpty(desc)? string.Empty: desc,
                            UserDesc = String.IsNullOrEmpty(desc) ? string.Empty : desc
                        });
                        settings.History = histories;
                        SaveTransactions(ccNumber, iban, records);
                        await settings.SaveSettings();
                        // Saving happens before RefreshSettings, so the reload reads the card and
                        // transactions just stored.
                        settings.RefreshSettings();

                        Device.BeginInvokeOnMainThread(() =>
                        {
                            try
                            {
                                EditCardViewModel viewModel = new EditCardViewModel();
                                // The editor for a new card starts from the scanned values, with
                                // no colour and empty CVC, PIN and notes.
                                viewModel.Id = String.IsNullOrEmpty(ccNumber) ? String.IsNullOrEmpty(iban) ? string.Empty : iban : ccNumber;
                                viewModel.Card = String.IsNullOrEmpty(ccNumber) ? String.IsNullOrEmpty(iban) ? string.Empty : iban : ccNumber;
                                viewModel.Name = name;
                                viewModel.ExpDate = expDate;
                                viewModel.SetCardType(desc);
                                viewModel.SetColor(string.Empty);
                                viewModel.UserDesc = desc;
                                viewModel.CVC = string.Empty;
                                viewModel.Pin = string.Empty;
                                viewModel.Notes = string.Empty;

                                EditCardPage newPage = new EditCardPage();
                                newPage.BindingContext = viewModel;
                                Shell.Current.Navigation.PushModalAsync(newPage);
                            }
                            catch { }
                        });
                    }
                }
            }
            finally
            {
                isProcessing = false;
            }
        }
        /// <summary>
        /// Opens the editor with every field empty under the title "Add New Card"; nothing is
        /// stored here.
        /// </summary>
        private void AddManuallyButton_Clicked(object sender, EventArgs e)
        {
            Device.BeginInvokeOnMainThread(async () =>
            {
                try
                {
                    EditCardViewModel viewModel = new EditCardViewModel();
                    viewModel.Id = string.Empty;
                    viewModel.Card = string.Empty;
                    viewModel.Name = string.Empty;
                    viewModel.ExpDate = string.Empty;
                    viewModel.SetCardType(string.Empty);
                    viewModel.SetColor(string.Empty);
                    viewModel.UserDesc = string.Empty;
                    viewModel.CVC = string.Empty;
                    viewModel.Pin = string.Empty;
                    viewModel.Notes = string.Empty;

                    EditCardPage newPage = new EditCardPage();
                    newPage.BindingContext = viewModel;
                    newPage.ChangeTitle("Add New Card");
                    await Shell.Current.Navigation.PushModalAsync(newPage);
                    // SetColor runs again once the modal page has been pushed.
                    DependencyService.Get<ICardReader>().SetColor();
                }
                catch { }
            });
        }
        /// <summary>
        /// Replaces the stored transaction log of one card: each record gets the card's key, then
        /// all older records with that key are removed and the new ones appended. With 3 stored
        /// records for A, 2 for B and 4 new records for A, the result is B's 2 plus the 4 new ones.
        /// </summary>
        private void SaveTransactions(string ccNumber, string iban, List<TransactionLogRecord> records)
        {
            // A null or empty list leaves the card's earlier log in place.
            if (records != null && records.Count > 0)
            {
                string cardNo = String.IsNullOrEmpty(ccNumber) ? String.IsNullOrEmpty(iban) ? string.Empty : iban : ccNumber;
                records.ForEach(r => { r.Card = cardNo; });
                var data = settings.Transactions;
                data.RemoveAll(t => t.Card == cardNo);
                data.AddRange(records);
                // The changed list is assigned back to Transactions; the caller saves settings
                // afterwards.
                settings.Transactions = data;
            }
        }
    }
}
