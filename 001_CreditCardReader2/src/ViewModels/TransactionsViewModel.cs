/*
 * Shows the logged transactions of the one card whose number is in ItemId. Init loads that card,
 * and LoadTransactionsCommand fills Transactions by filtering every stored transaction on that
 * number. It then notifies TransactionsData, a plain-text summary built from the filtered list.
 * ItemId must be set before Init or the load command runs.
 */
using CreditCardReader2.Droid.Services;
using CreditCardReader2.Interfaces;
using CreditCardReader2.Models;
using CreditCardReader2.Services;
using CreditCardReader2.Views;
using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace CreditCardReader2.ViewModels
{
    public class TransactionsViewModel : BaseViewModel
    {
        private Command copyCommand;
        public ObservableCollection<TransactionLogRecord> Transactions { get; }
        public Command LoadTransactionsCommand { get; }

        public TransactionsViewModel()
        {
            Transactions = new ObservableCollection<TransactionLogRecord>();
            LoadTransactionsCommand = new Command(async () => await ExecuteLoadTransactionsCommand());
        }

        Card card;
        /// <summary>
        /// Card stays null until this awaited lookup has finished.
        /// </summary>
        public async Task Init()
        {
            card = await DataStore.GetItemAsync(ItemId);
        }

        public Card Card
        {
            get => card;
        }


        public Command CopyCommand
        {
            get
            {
                if (copyCommand == null)
                {
                    // The command parameter is the text to copy, and a vibration confirms the
                    // copy.
                    copyCommand = new Command((param) =>
                    {
                        DependencyService.Get<ICardReader>().Copy(param.ToString());
                        DependencyService.Get<ICardReader>().Vibrate();
                    });
                }
                return copyCommand;
            }

        }

        public string ItemId
        {
            get;
            set;
        }


        /// <summary>
        /// Clears the list first, so a reload never shows duplicates. Errors are swallowed, leaving
        /// whatever was added before the failure, and IsBusy is always reset in finally.
        /// </summary>
        async Task ExecuteLoadTransactionsCommand()
        {
            IsBusy = true;

            try
            {
                Transactions.Clear();
                var list = await DataStore.GetTransactionsAsync(true);
                foreach (var item in list)
                {
                    if (item.Card == ItemId)
                        Transactions.Add(item);
                }
                OnPropertyChanged(nameof(TransactionsData));
            }
            catch (Exception)
            {
            }
            finally
            {
                IsBusy = false;
            }
        }

        /// <summary>
        /// Produces one line per transaction: the time, a tab, then the amount to two decimals and
        /// the currency, ending in CRLF. For example, Amount 9.5 with USD gives "&lt;time&gt;\t9.50
        /// USD\r\n". An empty list gives an empty string.
        /// </summary>
        public string TransactionsData
        {
            get
            {
                var str = string.Empty;
                foreach (var item in Transactions)
                {
                    str += string.Format("{0}\t", item.Time);
                    str += string.Format("{0:0.00} {1}\r\n", item.Amount, item.Currency);
                }

                return str;
            }
        }

        public void OnAppearing()
        {
            IsBusy = true;
        }
    }
}
