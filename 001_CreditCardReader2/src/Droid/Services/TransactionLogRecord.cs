/*
 * Holds one logged payment and converts it to and from a single pipe-separated line of the form
 * card|amount|currency|date|time. The string constructor and ToString use the same field order, so
 * a record written by ToString can be read back by the constructor. Both directions use the
 * current culture for numbers and dates, so a line is only reliably read back under the culture
 * that wrote it.
 */
using System;

namespace CreditCardReader2.Droid.Services
{
    public class TransactionLogRecord
    {
        public string Card { get; set; }
        public float Amount { get; set; }
        public string Currency { get; set; }
        public DateTime Date { get; set; }
        public DateTime Time { get; set; }

        public TransactionLogRecord()
        {
        }

        /// <summary>
        /// Fields are filled in order, and a short line stops at the first missing part without any
        /// error. For example, "1234|9.5|USD" sets Card, Amount and Currency, but Date and Time
        /// keep their default values. An Amount that fails to parse becomes 0.
        /// </summary>
        public TransactionLogRecord(string transactionData)
        {
            try
            {
                var parts = transactionData.Split('|');
                Card = parts[0];

                var am = 0f;
                float.TryParse(parts[1], out am);
                Amount = am;

                Currency = parts[2];

                // A field that does not parse keeps the current time.
                var dt = DateTime.Now;
                Date = DateTime.TryParse(parts[3], out var date) ? date : dt;
                Time = DateTime.TryParse(parts[4], out var time) ? time : dt;
            }
            catch { }

        }
        public override string ToString()
        {
            return Card + "|" +
                Amount + "|" +
                Currency + "|" +
                Date + "|" +
                Time;
        }
    }
}
