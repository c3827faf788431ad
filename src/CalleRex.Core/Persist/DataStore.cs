using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using CalleRex.Core.Helpers;
using CalleRex.Core.Models;
using CalleRex.Core.Services;

namespace CalleRex.Core.Persist
{
    /// <summary>
    /// Store of items of type T kept by the web service through RestAdapter: each item is one
    /// unit of the store named in InitAsync, its JSON in Data and its field values in Fields.
    /// Callbacks run on the caller's context.
    /// </summary>
    public class DataStore<T> : IDataStore<T> where T : Item, new()
    {
        string _store;
        List<PersistFieldInfo> _info;

        IAdapter Adapter => Singleton<RestAdapter>.Instance;

        public async Task InitAsync(string store, List<PersistFieldInfo> info = null)
        {
            _store = store;
            _info = info ?? new List<PersistFieldInfo>();
            await Adapter.ExecuteSpecialAsync("INIT", new PersistUnit { Name = _store, Info = _info });
        }

        public Task<bool> AddItemAsync(T item, Hashtable fieldValues = null)
        {
            return SaveAsync(item, fieldValues, PersistUnitStatus.New);
        }

        public Task<bool> UpdateItemAsync(T item, Hashtable fieldValues = null)
        {
            return SaveAsync(item, fieldValues, PersistUnitStatus.Updated);
        }

        async Task<bool> SaveAsync(T item, Hashtable fieldValues, PersistUnitStatus status)
        {
            PersistUnit pu = new PersistUnit
            {
                Name = _store,
                Uid = Guid.Parse(item.Id),
                Status = status,
                Data = Encoding.UTF8.GetString(Serializzatore<T>.Serializza(item)),
                Fields = fieldValues ?? new Hashtable()
            };
            PersistUnit saved = await Adapter.SaveAsync(pu);
            item.LastSaved = saved.LastSaved;
            return true;
        }

        public async Task<bool> DeleteItemAsync(string id)
        {
            await Adapter.DeleteAsync(new PersistUnit { Name = _store, Uid = Guid.Parse(id) });
            return true;
        }

        public async Task<T> GetItemAsync(string id)
        {
            PersistUnit pu = await Adapter.ReadAsync(Guid.Parse(id), _store);
            return pu == null ? null : ToItem(pu);
        }

        /// <summary>
        /// The conditions are joined with AND into the where-clause that the server runs.
        /// </summary>
        public async Task<List<T>> GetItemsAsyncDirect(string[] param)
        {
            return await ReadWhereAsync(string.Join(" AND ", param));
        }

        /// <summary>
        /// Delivers the items in NumCode order to carica, archived ones to rimuovi, then
        /// carica(null) to mark the end; a failure goes to the "Error" message before the end.
        /// </summary>
        public async void LoadAsyncItemsAsync(Carica carica, Carica rimuovi, bool descending = false, bool annoRegolato = false, Int32 lastCreated = 0)
        {
            try
            {
                List<PersistUnit> units = await Adapter.ReadListAsync(new PersistUnit { Name = _store });
                IEnumerable<T> items = units.Select(ToItem);
                items = descending ? items.OrderByDescending(o => o.NumCode) : items.OrderBy(o => o.NumCode);
                foreach (T item in items)
                {
                    if (string.IsNullOrEmpty(item.Archivied)) carica(item);
                    else rimuovi(item);
                }
            }
            catch (Exception ex)
            {
                MessagingCenter.Send(ex, "Error");
            }
            carica(null);
        }

        /// <summary>
        /// Delivers the items saved since data, then aggiorna(null) to mark the end.
        /// </summary>
        public async void LoadLastItemsAsync(Carica aggiorna, DateTime data)
        {
            try
            {
                foreach (T item in await ReadWhereAsync("LastSaved >= " + Date(data)))
                    aggiorna(item);
            }
            catch (Exception ex)
            {
                MessagingCenter.Send(ex, "Error");
            }
            aggiorna(null);
        }

        public async Task<bool> LoadArchivedAsync(string archivio, Carica caricamento)
        {
            List<PersistUnit> units = await Adapter.ReadListAsync(new PersistUnit { Name = _store });
            foreach (T item in units.Select(ToItem).Where(o => o.Archivied == archivio))
                caricamento(item);
            return true;
        }

        /// <summary>
        /// A date as the SQL literal that the server compares stored dates with.
        /// </summary>
        public string Date(DateTime ini)
        {
            return "'" + ini.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture) + "'";
        }

        async Task<List<T>> ReadWhereAsync(string where)
        {
            List<PersistUnit> units = await Adapter.ReadListAsync(new PersistUnit { Name = _store }, where);
            return units.Select(ToItem).ToList();
        }

        static T ToItem(PersistUnit pu)
        {
            T item = Serializzatore<T>.Deserializza(pu.Data, false);
            item.LastSaved = pu.LastSaved;
            return item;
        }
    }
}
