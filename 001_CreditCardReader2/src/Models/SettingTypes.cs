/*
 * Holds the string keys for settings as constants. Each key's value is spelled exactly like its
 * constant name, and the sixteen names line up one to one with the ISettings properties, including
 * ContiniousScan.
 */
using System;
namespace CreditCardReader2.Models
{
    public static class SettingTypes
    {
        /// <summary>
        /// These are const, so their values are compiled into each caller, and changing one means
        /// rebuilding every assembly that uses it.
        /// </summary>
        public const string AutoScan = "AutoScan";
        public const string AutoCopy = "AutoCopy";
        public const string ContiniousScan = "ContiniousScan";
        public const string VibrateOnScan = "VibrateOnScan";
        public const string UsePin = "UsePin";
        public const string Pin = "Pin";
        public const string UseHistory = "UseHistory";
        public const string History = "History";
        public const string Transactions = "Transactions";
        public const string RunCount = "RunCount";
        public const string IsAdFree = "IsAdFree";
        public const string IsRated = "IsRated";
        public const string ExpAlert = "ExpAlert";
        public const string IsTransactions = "IsTransactions";
        public const string Version = "Version";
        public const string FingerprintEnroll = "FingerprintEnroll";
    }
}
