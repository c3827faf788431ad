/*
 * Tests DataStore<Donazione> directly: it saves, reads, updates, deletes and filters donations,
 * and also loads every item and the items saved since a given time. Store() gives each test its
 * own table, named "TEST_" plus a GUID, so no test sees another's rows. Salva passes a Hashtable
 * of the declared field values alongside the object. The condition strings given to
 * GetItemsAsyncDirect filter on those values, and a field that was never declared fails with the
 * server's "no such column" reason.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using CalleRex.Core;
using CalleRex.Core.Models;
using CalleRex.Core.Persist;
using Xunit;

namespace CalleRex.Tests
{
    /// <summary>
    /// DataStore over RestAdapter against the stub server.
    /// </summary>
    [Collection("server")]
    public class PersistenceTests
    {
        static async Task<DataStore<Donazione>> Store()
        {
            var store = new DataStore<Donazione>();
            // Only the two fields declared here, DataVersamento and Importo, can be used in
            // conditions on this table.
            await store.InitAsync("TEST_" + Guid.NewGuid().ToString("N"), new List<PersistFieldInfo>
            {
                new PersistFieldInfo { Name = "DataVersamento", Tipo = typeof(DateTime) },
                new PersistFieldInfo { Name = "Importo", Tipo = typeof(decimal) }
            });
            return store;
        }

        static Donazione Donazione(DateTime data, decimal importo)
        {
            return new Donazione { Id = Guid.NewGuid().ToString(), DataVersamento = data, Importo = importo };
        }

        static Task Salva(DataStore<Donazione> store, Donazione d)
        {
            // The keys must match the field names declared in Store(), since conditions are
            // evaluated on these values.
            return store.AddItemAsync(d, new Hashtable { { "DataVersamento", d.DataVersamento }, { "Importo", d.Importo } });
        }

        [Fact]
        public async Task SavedRecordIsReadBackByIdAndListed()
        {
            var store = await Store();
            var d = Donazione(new DateTime(2026, 3, 1), 25.5m);
            d.Causale = new Causale { Codice = "C1" };
            await Salva(store, d);

            var letto = await store.GetItemAsync(d.Id);
            Assert.Equal(25.5m, letto.Importo);
            // The reason's code comes back although it is not a declared field, so the whole
            // object is stored, not only its indexed values.
            Assert.Equal("C1", letto.Causale.Codice);
            // AddItemAsync stamps LastSaved on the caller's object, and the read-back carries the
            // same time.
            Assert.Equal(d.LastSaved, letto.LastSaved);
            Assert.NotEqual(default(DateTime), d.LastSaved);

            var lista = new List<Item>();
            var fine = new TaskCompletionSource<bool>();
            // The first callback receives each item and then a null that marks the end, which
            // completes the wait.
            store.LoadAsyncItemsAsync(i => { if (i == null) fine.SetResult(true); else lista.Add(i); }, i => { }, true);
            await fine.Task;
            Assert.Equal(d.Id, Assert.Single(lista).Id);
        }

        [Fact]
        public async Task UpdateAndDeleteAreSeenByLaterReads()
        {
            var store = await Store();
            var d = Donazione(new DateTime(2026, 3, 1), 10m);
            await Salva(store, d);

            d.Importo = 40m;
            // The new amount goes into the Hashtable as well as into the object, because the
            // filter at the next lines reads the stored field value.
            await store.UpdateItemAsync(d, new Hashtable { { "DataVersamento", d.DataVersamento }, { "Importo", 40m } });
            Assert.Equal(40m, (await store.GetItemAsync(d.Id)).Importo);
            Assert.Single(await store.GetItemsAsyncDirect(new[] { "Importo = 40" }));

            await store.DeleteItemAsync(d.Id);
            Assert.Null(await store.GetItemAsync(d.Id));
            Assert.Empty(await store.GetItemsAsyncDirect(new[] { "Importo = 40" }));
        }

        [Fact]
        public async Task DateRangeWrittenByDateSelectsTheRightRecords()
        {
            var store = await Store();
            var prima = Donazione(new DateTime(2026, 1, 31, 23, 59, 0), 1m);
            var dentro = Donazione(new DateTime(2026, 2, 1), 2m);
            var fine = Donazione(new DateTime(2026, 2, 28, 18, 0, 0), 3m);
            var dopo = Donazione(new DateTime(2026, 3, 1), 4m);
            foreach (var d in new[] { prima, dentro, fine, dopo }) await Salva(store, d);

            // store.Date formats a DateTime for use in a condition. The half-open range from 1
            // February up to 1 March keeps 1 February and 28 February 18:00, and drops 31 January
            // 23:59 and 1 March, so only amounts 2 and 3 remain.
            var trovate = await store.GetItemsAsyncDirect(new[]
            {
                "DataVersamento >= " + store.Date(new DateTime(2026, 2, 1)),
                "DataVersamento < " + store.Date(new DateTime(2026, 3, 1))
            });

            // The amounts are sorted before comparing because the test does not rely on the order
            // in which rows are returned.
            Assert.Equal(new[] { 2m, 3m }, trovate.Select(o => o.Importo).OrderBy(o => o));
        }

        [Fact]
        public async Task LoadLastItemsDeliversOnlyWhatWasSavedSinceThenTheEnd()
        {
            var store = await Store();
            var vecchia = Donazione(DateTime.Today, 1m);
            await Salva(store, vecchia);
            // Waiting over a second puts the two saves clearly apart, so da falls between them.
            await Task.Delay(1100);
            DateTime da = DateTime.Now;
            var nuova = Donazione(DateTime.Today, 2m);
            await Salva(store, nuova);

            var consegnate = new List<Item>();
            var fine = new TaskCompletionSource<bool>();
            // The null end marker is added to the list too, so the expected sequence ends with
            // null.
            store.LoadLastItemsAsync(i => { consegnate.Add(i); if (i == null) fine.SetResult(true); }, da);
            await fine.Task;

            Assert.Equal(new[] { nuova.Id, null }, consegnate.Select(o => o?.Id));
        }

        [Fact]
        public async Task FailingRequestThrowsWithTheServersReason()
        {
            var store = await Store();
            // A condition on an undeclared column must throw, and the server's reason must appear
            // in the exception message.
            var ex = await Assert.ThrowsAnyAsync<Exception>(() => store.GetItemsAsyncDirect(new[] { "Sconosciuta = 1" }));
            Assert.Contains("no such column: Sconosciuta", ex.Message);
        }
    }
}
