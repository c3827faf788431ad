using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using CalleRex.Core.Models;
using CalleRex.Core.Persist;
using CalleRex.Core.Services;
using MvvmHelpers;
using MvvmHelpers.Commands;

namespace CalleRex.Core.Abstractions
{
    /// <summary>
    /// List of the items of one store, kept in step with the web service through DataStore.
    /// Completed is raised at the end of each load and after each answered save or delete; a
    /// failure goes to the "Error" message.
    /// </summary>
    public class ItemsViewModel<T> : BaseViewModel where T : Item, new()
    {
        protected string DataStoreName { get; set; }

        protected bool LoadDescending { get; set; }

        protected List<PersistFieldInfo> _info;

        DateTime _lastLoad;

        public IDataStore<T> DataStore { get; } = new DataStore<T>();

        public ObservableRangeCollection<T> Items { get; } = new ObservableRangeCollection<T>();

        public Command LoadItemsCommand { get; }

        public Command LoadLastItemsCommand { get; }

        public event EventHandler Completed;

        public ItemsViewModel()
        {
            LoadItemsCommand = new Command(LoadItems);
            LoadLastItemsCommand = new Command(LoadLastItems);
        }

        public Task InitAsync()
        {
            return DataStore.InitAsync(DataStoreName, _info);
        }

        protected virtual Hashtable FillFields(T item, List<PersistFieldInfo> info)
        {
            return new Hashtable();
        }

        void LoadItems()
        {
            IsBusy = true;
            Items.Clear();
            _lastLoad = DateTime.Now;
            DataStore.LoadAsyncItemsAsync(Aggiorna, Rimuovi, LoadDescending);
        }

        /// <summary>
        /// Fetches what was saved since the last load and puts it in the list by Id.
        /// </summary>
        void LoadLastItems()
        {
            DateTime since = _lastLoad;
            _lastLoad = DateTime.Now;
            DataStore.LoadLastItemsAsync(Aggiorna, since);
        }

        void Aggiorna(Item item)
        {
            if (item == null)
            {
                IsBusy = false;
                Completed?.Invoke(this, EventArgs.Empty);
            }
            else Sostituisci((T)item);
        }

        void Rimuovi(Item item)
        {
            T listed = GetItem(item.Id);
            if (listed != null) Items.Remove(listed);
        }

        /// <summary>
        /// Puts the item in place of the listed one with its Id, or adds it.
        /// </summary>
        void Sostituisci(T item)
        {
            int i = Items.IndexOf(GetItem(item.Id));
            if (i >= 0) Items[i] = item;
            else Items.Add(item);
        }

        public T GetItem(string id)
        {
            return Items.FirstOrDefault(o => o.Id == id);
        }

        /// <summary>
        /// A deep copy, so that the listed item stays as it is until the copy is saved.
        /// </summary>
        public T Duplica(T item)
        {
            return Serializzatore<T>.BinaryClone(item);
        }

        public async void AddItem(T item)
        {
            try
            {
                if (item.NumCode == 0) item.NumCode = Items.Count == 0 ? 1 : Items.Max(o => o.NumCode) + 1;
                item.IsNew = false;
                await DataStore.AddItemAsync(item, FillFields(item, _info));
                Items.Add(item);
                Completed?.Invoke(this, EventArgs.Empty);
            }
            catch (Exception ex)
            {
                MessagingCenter.Send(ex, "Error");
            }
        }

        public async void EditItem(T item)
        {
            try
            {
                await DataStore.UpdateItemAsync(item, FillFields(item, _info));
                Sostituisci(item);
                Completed?.Invoke(this, EventArgs.Empty);
            }
            catch (Exception ex)
            {
                MessagingCenter.Send(ex, "Error");
            }
        }

        public async void RemoveItem(T item)
        {
            try
            {
                await DataStore.DeleteItemAsync(item.Id);
                Rimuovi(item);
                Completed?.Invoke(this, EventArgs.Empty);
            }
            catch (Exception ex)
            {
                MessagingCenter.Send(ex, "Error");
            }
        }
    }
}
