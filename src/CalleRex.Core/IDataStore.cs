/*
 * Defines the contract for an asynchronous store of T. It is initialized against a named store
 * with optional field info, supports add, update, delete and lookup by id, and loads items by
 * pushing each one to Carica callbacks instead of returning a list.
 */
using CalleRex.Core.Models;

using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using CalleRex.Core.Persist;

namespace CalleRex.Core
{
    /// <summary>
    /// Callback that receives one Item at a time; the loading members take it for each of their
    /// callback parameters.
    /// </summary>
    public delegate void Carica(Item item);

    public interface IDataStore<T>
    {
        Task InitAsync(string store,List<PersistFieldInfo> info = null);
        Task<bool> AddItemAsync(T item,Hashtable fieldValues = null);
        Task<bool> UpdateItemAsync(T item, Hashtable fieldValues = null);
        Task<bool> DeleteItemAsync(string id);
        Task<T> GetItemAsync(string id);
        Task<List<T>> GetItemsAsyncDirect(string[] param);
        void LoadAsyncItemsAsync(Carica carica, Carica rimuovi, bool descending = false, bool annoRegolato = false, Int32 lastCreated = 0);
        void LoadLastItemsAsync(Carica aggiorna, DateTime data);
        Task<bool> LoadArchivedAsync(string archivio,Carica caricamento);
        string Date(DateTime ini);
    }
}
