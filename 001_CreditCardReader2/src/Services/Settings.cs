/*
 * Keeps the app's settings in the Application.Current.Properties dictionary, one key per property
 * and named like it, returning a default when the key is absent. Setters only change the in-memory
 * dictionary; SaveSettings writes it to storage through SavePropertiesAsync. Pin, History and
 * Transactions are stored as strings run through the IEncryptionService from DependencyService,
 * and each of the two lists is kept as one newline-joined text. SettingsChanged is raised by
 * RefreshSettings, which only the UseHistory setter calls.
 */
using CreditCardReader2.Droid.Services;
using CreditCardReader2.Interfaces;
using CreditCardReader2.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace CreditCardReader2.Services
{
    public class Settings : ISettings
    {
        public event EventHandler SettingsChanged;

        public bool AutoScan
        {
            // Pattern for the bool flags: a missing key gives the default (false here), and a
            // stored value of another type makes the cast throw InvalidCastException.
            get { return Application.Current.Properties.ContainsKey("AutoScan") ? (bool)Application.Current.Properties["AutoScan"] : false; }
            set { Application.Current.Properties["AutoScan"] = value; }
        }
        public bool FingerprintEnroll
        {
            get { return Application.Current.Properties.ContainsKey("FingerprintEnroll") ? (bool)Application.Current.Properties["FingerprintEnroll"] : false; }
            set { Application.Current.Properties["FingerprintEnroll"] = value; }
        }
        public bool AutoCopy
        {
            get { return Application.Current.Properties.ContainsKey("AutoCopy") ? (bool)Application.Current.Properties["AutoCopy"] : false; }
            set { Application.Current.Properties["AutoCopy"] = value; }
        }
        public bool ContiniousScan
        {
            get { return Application.Current.Properties.ContainsKey("ContiniousScan") ? (bool)Application.Current.Properties["ContiniousScan"] : false; }
            set { Application.Current.Properties["ContiniousScan"] = value; }
        }
        public bool VibrateOnScan
        {
            get { return Application.Current.Properties.ContainsKey("VibrateOnScan") ? (bool)Application.Current.Properties["VibrateOnScan"] : false; }
            set { Application.Current.Properties["VibrateOnScan"] = value; }
        }
        public bool UsePin
        {
            get { return Application.Current.Properties.ContainsKey("UsePin") ? (bool)Application.Current.Properties["UsePin"] : false; }
            set { Application.Current.Properties["UsePin"] = value; }
        }
        public string Pin
        {
            // An absent key yields an empty string without calling the encryption service; a
            // present one is decrypted on every read.
            get { return Application.Current.Properties.ContainsKey("Pin") ? DependencyService.Get<IEncryptionService>().Decrypt((string)Application.Current.Properties["Pin"]) : string.Empty; }
            // Every assignment, an empty string included, is encrypted before storage, so the key
            // then exists and later reads decrypt it.
            set { Application.Current.Properties["Pin"] = DependencyService.Get<IEncryptionService>().Encrypt(value); }
        }
        public int Version
        {
            // Defaults to 1, not 0, when the key has never been written.
            get { return Application.Current.Properties.ContainsKey("Version") ? (int)Application.Current.Properties["Version"] : 1; }
            set { Application.Current.Properties["Version"] = value; }
        }
        public bool UseHistory
        {
            get { return Application.Current.Properties.ContainsKey("UseHistory") ? (bool)Application.Current.Properties["UseHistory"] : false; }
            // Only this setter raises SettingsChanged, so listeners hear about history being
            // turned on or off but not about other settings.
            set { Application.Current.Properties["UseHistory"] = value; RefreshSettings(); }
        }
        public List<Card> History
        {
            get
            {
                try
                {
                    if (Application.Current.Properties.ContainsKey("History"))
                    {
                        // A stored string of four characters or fewer is taken as no history and
                        // is not decrypted.
                        if (Application.Current.Properties["History"].ToString().Length <= 4)
                            return new List<Card>();

                        // Decrypts the whole text and makes one Card per newline-separated line
                        // through the Card string constructor; any failure here or in decryption
                        // falls to the catch and yields an empty list.
                        List<Card> cards = DependencyService.Get<IEncryptionService>().Decrypt((string)Application.Current.Properties["History"]).Split('\n').Select(cardData => new Card(cardData)).ToList();
                        return cards;
                    }
                    else
                        return new List<Card>();
                }
                catch
                {
                    // Because errors are swallowed, an unreadable history reads as empty, and the
                    // next set overwrites it.
                    return new List<Card>();
                }                                                                                         
            }
            set
            {
                // Each card is written with ToString, which must round-trip through the Card
                // string constructor the getter uses; a null list throws here.
                string data = string.Join("\n", value.Select(card => card.ToString()));
                Application.Current.Properties["History"] = DependencyService.Get<IEncryptionService>().Encrypt(data);
            }
        }
        public List<TransactionLogRecord> Transactions
        {
            get
            {
                try
                {
                    if (Application.Current.Properties.ContainsKey("Transactions"))
                    {
                        if (Application.Current.Properties["Transactions"].ToString().Length <= 4)
                            return new List<TransactionLogRecord>();

                        // Same scheme as History: one TransactionLogRecord per line, with short
                        // stored values or any exception giving an empty list.
                        List<TransactionLogRecord> cards = DependencyService.Get<IEncryptionService>().Decrypt((string)Application.Current.Properties["Transactions"]).Split('\n').Select(transactionData => new TransactionLogRecord(transactionData)).ToList();
                        return cards;
                    }
                    else
                        return new List<TransactionLogRecord>();
                }
                catch
                {
                    return new List<TransactionLogRecord>();
                }
            }
            set
            {
                string data = string.Join("\n", value.Select(t => t.ToString()));
                Application.Current.Properties["Transactions"] = DependencyService.Get<IEncryptionService>().Encrypt(data);
            }
        }
        public bool IsAdFree
        {
            get { return Application.Current.Properties.ContainsKey("IsAdFree") ? (bool)Application.Current.Properties["IsAdFree"] : false; }
            set { Application.Current.Properties["IsAdFree"] = value; }
        }
        public bool IsRated
        {
            get { return Application.Current.Properties.ContainsKey("IsRated") ? (bool)Application.Current.Properties["IsRated"] : false; }
            set { Application.Current.Properties["IsRated"] = value; }
        }
        public bool ExpAlert
        {
            // Unlike the other flags, expiry alerts default to on.
            get { return Application.Current.Properties.ContainsKey("ExpAlert") ? (bool)Application.Current.Properties["ExpAlert"] : true; }
            set { Application.Current.Properties["ExpAlert"] = value; }
        }
        public bool IsTransactions
        {
            get { return Application.Current.Properties.ContainsKey("IsTransactions") ? (bool)Application.Current.Properties["IsTransactions"] : false; }
            set { Application.Current.Properties["IsTransactions"] = value; }
        }
        public int RunCount
        {
            // Like Version, this starts at 1 when absent; this class only stores what callers
            // assign.
            get { return Application.Current.Properties.ContainsKey("RunCount") ? (int)Application.Current.Properties["RunCount"] : 1; }
            set { Application.Current.Properties["RunCount"] = value; }
        }

        /// <summary>
        /// Persists the whole Properties dictionary, so one call saves every change made through
        /// the setters.
        /// </summary>
        public async Task SaveSettings() => await Application.Current.SavePropertiesAsync();

        /// <summary>
        /// Raises the event with a null sender and null args, so handlers must not rely on either.
        /// </summary>
        public void RefreshSettings() => SettingsChanged?.Invoke(null, null);
    }
}
