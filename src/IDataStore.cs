/*
 * Declares a generic async store contract where add, update and delete report success as a bool
 * and lookups use a string id.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace TelreTo
{
    public interface IDataStore<T>
    {
        Task<bool> AddItemAsync(T item);
        Task<bool> UpdateItemAsync(T item);
        Task<bool> DeleteItemAsync(string id);
        Task<T> GetItemAsync(string id);
        Task<IEnumerable<T>> GetItemsAsync(bool forceRefresh = false);
    }
}
