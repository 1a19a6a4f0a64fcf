/*
 * Declares an async store over two types: T is the item type, added and updated whole and fetched
 * or deleted by string id, and T1 is the transaction type, listed separately.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace CreditCardReader2.Services
{
    public interface IDataStore<T, T1>
    {
        Task<bool> AddItemAsync(T item);
        Task<bool> UpdateItemAsync(T item);
        Task<bool> DeleteItemAsync(string id);
        Task<T> GetItemAsync(string id);
        Task<IEnumerable<T>> GetItemsAsync(bool forceRefresh = false);
        /// <summary>
        /// Both list calls default forceRefresh to false, and HasTransactions below is the only
        /// synchronous member.
        /// </summary>
        Task<IEnumerable<T1>> GetTransactionsAsync(bool forceRefresh = false);
        bool HasTransactions(string id);
    }
}
