using System.Collections.Generic;
using CreditCardReader2.Droid.Services;

namespace CreditCardReader2.Interfaces
{
    /// <summary>
    /// Receives a card that was read; expDate is "MM/yy".
    /// </summary>
    public interface ICreditCardCallback
    {
        void OnAccountRecieved(string ccNumber, string name, string expDate, string iban, string desc, List<TransactionLogRecord> records);
    }
}
