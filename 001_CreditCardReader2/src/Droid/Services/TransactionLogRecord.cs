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

                var dt = DateTime.Now;
                DateTime.TryParse(parts[3], out dt);
                Date = dt;
                DateTime.TryParse(parts[4], out dt);
                Time = dt;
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
