/*
 * Keeps an in-memory list of cards that mirrors settings.History. Each change is written back to
 * the settings object, then SaveSettings and RefreshSettings are called. The SettingsChanged
 * handler and GetItemsAsync rebuild the list from History. Transactions are read from settings
 * each time they are needed, so the store keeps no lasting copy of its own. Cards are keyed by
 * Number, and transactions point to a card through the card's number.
 */
using CreditCardReader2.Droid.Services;
using CreditCardReader2.Interfaces;
using CreditCardReader2.Models;
using Plugin.Fingerprint.Abstractions;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace CreditCardReader2.Services
{
    public class CardDataStore : IDataStore<Card, TransactionLogRecord>
    {
        List<Card> cards;
        List<TransactionLogRecord> transactions;

        readonly ISettings settings;

        public CardDataStore()
        {
            cards = new List<Card>();
            settings = DependencyService.Get<ISettings>();

            var strItems = settings.History;
            foreach (var item in strItems)
                cards.Add(item);

            transactions = new List<TransactionLogRecord>();

            settings.SettingsChanged -= Settings_SettingsChanged;
            settings.SettingsChanged += Settings_SettingsChanged;
        }

        /// <summary>
        /// Replaces the cached list whenever the settings report a change, so lookups see what was
        /// last stored.
        /// </summary>
        private void Settings_SettingsChanged(object sender, EventArgs e)
        {
            lock (this)
            {
                cards = new List<Card>();

                var strItems = settings.History;
                foreach (var item in strItems)
                    cards.Add(item);
            }
        }

        /// <summary>
        /// Appends without checking for duplicates, so two cards can end up with the same Number.
        /// </summary>
        public async Task<bool> AddItemAsync(Card item)
        {
            cards.Add(item);
            settings.History = cards;
            await settings.SaveSettings();
            settings.RefreshSettings();
            return true;
        }

        /// <summary>
        /// Finds the stored card through card.Id, which holds the number the card was stored under,
        /// and then copies the edited values onto it. Id is then set to the new number, so the next
        /// edit finds it again. If nothing matches, the card is added as a new one.
        /// </summary>
        public async Task<bool> UpdateItemAsync(Card card)
        {
            lock (this)
            {
                var oldItem = cards.Where((Card arg) => arg.Number == card.Id).FirstOrDefault();

                if (oldItem == null)
                    cards.Add(card);
                else
                {
                    oldItem.Id = card.Number;
                    oldItem.Number = card.Number;
                    oldItem.ExpDate = card.ExpDate;
                    oldItem.Name = card.Name;
                    oldItem.Color = card.Color;
                    oldItem.Emergency = card.Emergency;
                    oldItem.Desc = card.Desc;
                    oldItem.UserDesc = card.UserDesc;
                    oldItem.CVC = card.CVC;
                    oldItem.Pin = card.Pin;
                    oldItem.Notes = card.Notes;

                    // True only when the number was edited, for example from 1111 to 2222. In that
                    // case every transaction logged under 1111 is moved to 2222, so the history
                    // stays with the card.
                    if (oldItem.Number != card.Id)
                    {
                        // update transactions for this card
                        var trans = settings.Transactions;
                        foreach (var t in trans)
                        {
                            if (t.Card == card.Id)
                                t.Card = card.Number;
                        }
                        settings.Transactions = trans;
                    }
                }
                settings.History = cards;
            }
            await settings.SaveSettings();
            settings.RefreshSettings();
            return true;
        }

        /// <summary>
        /// Removes the card whose Number equals id, together with every transaction logged under
        /// that number. If no card matches, the card list is left as it was, but transactions under
        /// id are still removed.
        /// </summary>
        public async Task<bool> DeleteItemAsync(string id)
        {
            var oldItem = cards.Where((Card arg) => arg.Number == id).FirstOrDefault();
            cards.Remove(oldItem);
            var transactions = settings.Transactions;
            transactions.RemoveAll(t => t.Card == id);
            settings.Transactions = transactions;
            settings.History = cards;
            await settings.SaveSettings();
            settings.RefreshSettings();
            return true;
        }

        /// <summary>
        /// Looks only at the cached list and does not reload it from settings.
        /// </summary>
        public async Task<Card> GetItemAsync(string id)
        {
            return await Task.FromResult(cards.FirstOrDefault(s => s.Number == id));
        }

        /// <summary>
        /// Always rebuilds the list from settings.History before returning it.
        /// </summary>
        public async Task<IEnumerable<Card>> GetItemsAsync(bool forceRefresh = false)
        {
            lock (this)
            {
                cards = new List<Card>();

                var strItems = settings.History;
                foreach (var item in strItems)
                    cards.Add(item);
            }

            return await Task.FromResult(cards);
        }

        public async Task<IEnumerable<TransactionLogRecord>> GetTransactionsAsync(bool forceRefresh = false)
        {
            transactions = settings.Transactions;
            return await Task.FromResult(transactions);
        }

        public bool HasTransactions(string id)
        {
            return settings.Transactions.Any(t => t.Card == id);
        }
    }
}
