/*
 * Declares the app's settings contract: scan, PIN and fingerprint flags, the stored PIN, saved
 * cards, transaction records, run and version counters, and a SettingsChanged event. SaveSettings
 * and RefreshSettings sit beside the properties.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace CreditCardReader2.Interfaces
{
    public interface ISettings
    {
        event EventHandler SettingsChanged;
        bool AutoScan { get; set; }
        bool AutoCopy { get; set; }
        bool ContiniousScan { get; set; }
        bool VibrateOnScan { get; set; }
        bool UsePin { get; set; }
        bool FingerprintEnroll { get; set; }
        string Pin { get; set; }
        bool UseHistory { get; set; }
        List<Models.Card> History { get; set; }
        /// <summary>
        /// The element type lives in the Droid.Services namespace, so this shared interface depends
        /// on that type.
        /// </summary>
        List<Droid.Services.TransactionLogRecord> Transactions { get; set; }
        bool IsAdFree { get; set; }
        bool ExpAlert { get; set; }
        bool IsTransactions { get; set; }
        int RunCount { get; set; }
        bool IsRated { get; set; }
        int Version { get; set; }
        /// <summary>
        /// SaveSettings returns a Task that callers can await, while RefreshSettings returns
        /// nothing.
        /// </summary>
        Task SaveSettings();
        void RefreshSettings();
    }
}
