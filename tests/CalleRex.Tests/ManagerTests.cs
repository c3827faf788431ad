/*
 * Runs the manager's view models (Causali, Donatori, Donazioni) and its number reservation against
 * the shared stub server and database held by ServerFixture. Each action is started only after
 * ServerFixture.Fine has hooked the view model's Completed event, and the test then awaits that
 * task, so its asserts see the finished save, delete or load. Every test in the "server"
 * collection shares one fixture, so the data persists between tests. Records get fresh GUID ids
 * and names from Nome() so that tests do not collide.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using CalleRex.Core.Models;
using CalleRex.Core.Services;
using CalleRex.Services;
using CalleRex.ViewModels;
using Xunit;

namespace CalleRex.Tests
{
    /// <summary>
    /// The app's logic through the manager and its view models, against the stub server.
    /// </summary>
    [Collection("server")]
    public class ManagerTests
    {
        readonly Manager _manager;

        public ManagerTests(ServerFixture fixture)
        {
            _manager = fixture.Manager;
        }

        /// <summary>
        /// Gives "Test " followed by a GUID's 32 hex digits without dashes, so each call returns a
        /// different name.
        /// </summary>
        static string Nome() => "Test " + Guid.NewGuid().ToString("N");

        [Fact]
        public async Task CausaliAreAddedEditedAndListed()
        {
            var causali = _manager.Causali;
            var causale = new Causale { Id = Guid.NewGuid().ToString(), IsNew = true, Codice = Nome(), Importo = 10m };
            // Fine is called before AddItem so that the Completed event raised by the save cannot
            // fire before the handler is attached.
            var salvata = ServerFixture.Fine(causali);
            causali.AddItem(causale);
            await salvata;
            Assert.False(causale.IsNew);

            // Duplica gives a separate object, so setting Descrizione on the copy leaves the
            // stored item's value null until EditItem.
            var copia = causali.Duplica(causale);
            copia.Descrizione = "Quote";
            Assert.Null(causali.GetItem(causale.Id).Descrizione);
            salvata = ServerFixture.Fine(causali);
            causali.EditItem(copia);
            await salvata;
            // After the edit, the view model keeps the copy object itself rather than copying its
            // fields into the old one.
            Assert.Same(copia, causali.GetItem(causale.Id));

            // The load may end on another thread before Execute returns: IsBusy is watched as it is set.
            bool occupato = false;
            // The handler only ever sets the flag, so a short busy period that has already ended
            // by the time of the asserts is still recorded.
            causali.PropertyChanged += (s, e) => occupato |= e.PropertyName == nameof(causali.IsBusy) && causali.IsBusy;
            var caricate = ServerFixture.Fine(causali);
            causali.LoadItemsCommand.Execute(null);
            await caricate;
            Assert.True(occupato);
            Assert.False(causali.IsBusy);
            // The reload reads the edited description back from the server.
            Assert.Equal("Quote", causali.Items.Single(o => o.Id == causale.Id).Descrizione);
        }

        [Fact]
        public async Task DonorsTakeTheNextCodeReachTheServerAndAreDeleted()
        {
            var donatori = _manager.Donatori;
            // DefaultIfEmpty(0) keeps Max from throwing on an empty list. With existing codes 3
            // and 7 the new donor must get 8, or 1 if there are none.
            int massimo = donatori.Items.Select(o => o.NumCode).DefaultIfEmpty(0).Max();
            var donatore = new Donatore { Id = Guid.NewGuid().ToString(), IsNew = true, Nominativo = Nome(), DataNascita = new DateTime(1975, 5, 2), Sesso = 1 };
            var fatto = ServerFixture.Fine(donatori);
            donatori.AddItem(donatore);
            await fatto;

            Assert.Equal(massimo + 1, donatore.NumCode);
            // Queries the server directly. Single proves that exactly one stored row matches the
            // birth year, sex, code and name.
            var trovati = await donatori.DataStore.GetItemsAsyncDirect(new[] { "AnnoNascita = 1975", "Sesso = 1", "Codice = '" + donatore.Codice + "'", "Nominativo = '" + donatore.Nominativo + "'" });
            Assert.Equal(donatore.Id, Assert.Single(trovati).Id);

            fatto = ServerFixture.Fine(donatori);
            donatori.RemoveItem(donatore);
            await fatto;
            Assert.Null(donatori.GetItem(donatore.Id));
            // The removal must show both in the view model and on the server.
            Assert.Null(await donatori.DataStore.GetItemAsync(donatore.Id));
        }

        [Fact]
        public async Task DonorsSavedElsewhereArriveWithTheLastItems()
        {
            var donatori = _manager.Donatori;
            // The donor is written straight through the DataStore, bypassing the view model, so
            // only the last-items load can bring it in.
            var altrove = new Donatore { Id = Guid.NewGuid().ToString(), Nominativo = Nome(), NumCode = 9000 };
            await donatori.DataStore.AddItemAsync(altrove);

            var fatto = ServerFixture.Fine(donatori);
            donatori.LoadLastItemsCommand.Execute(null);
            await fatto;

            Assert.Equal(altrove.Nominativo, donatori.GetItem(altrove.Id).Nominativo);
        }

        [Fact]
        public async Task DonationsAreFoundByDateAndDonorThenDeleted()
        {
            var donazioni = _manager.Donazioni;
            string idDonatore = Guid.NewGuid().ToString();
            // The reason's default amount of 50 differs from the donation's 25, so the filter at
            // the end can tell which one was stored.
            var donazione = new Donazione
            {
                Id = Guid.NewGuid().ToString(), IsNew = true, IdDonatore = idDonatore, DataRegistrazione = DateTime.Today,
                DataVersamento = new DateTime(2026, 4, 15), Causale = new Causale { Codice = "OFF", Importo = 50m }, Importo = 25m
            };
            var fatto = ServerFixture.Fine(donazioni);
            donazioni.AddItem(donazione);
            await fatto;

            var filtro = new[] { "IdDonatore = '" + idDonatore + "'" };
            // The start at noon is later than the midnight end, yet the donation paid on 15 April
            // is still expected, so the dates are compared by day.
            Assert.Single(await donazioni.GetDirectList(new DateTime(2026, 4, 15, 12, 0, 0), new DateTime(2026, 4, 15), filtro));
            Assert.Single(await donazioni.GetDirectList(new DateTime(2026, 4, 1), new DateTime(2026, 4, 30), idDonatore));
            Assert.Empty(await donazioni.GetDirectList(new DateTime(2026, 4, 16), new DateTime(2026, 4, 30), filtro));
            // An unknown donor id must find nothing within the same range.
            Assert.Empty(await donazioni.GetDirectList(new DateTime(2026, 4, 1), new DateTime(2026, 4, 30), Guid.NewGuid().ToString()));
            // The stored amount is the donation's own, not its reason's default.
            Assert.Single(await donazioni.GetDirectList(new DateTime(2026, 4, 1), new DateTime(2026, 4, 30), idDonatore, new[] { "Importo = 25" }));

            fatto = ServerFixture.Fine(donazioni);
            donazioni.RemoveItem(donazione);
            await fatto;
            Assert.Empty(await donazioni.GetDirectList(new DateTime(2026, 4, 1), new DateTime(2026, 4, 30), filtro));
        }

        [Fact]
        public async Task NumbersAreReservedInConsecutiveRangesAndGivenBack()
        {
            // Reserves five numbers. If primo starts at 100, secondo takes 105 to 107.
            Item primo = await _manager.CreaNextId(5);
            Item secondo = await _manager.CreaNextId(3);
            Assert.Equal(primo.NumCode + 5, secondo.NumCode);

            // Handing back the range that starts at secondo's number makes the next single
            // reservation reuse that number.
            await _manager.UndoNextId(secondo.NumCode);
            Assert.Equal(secondo.NumCode, (await _manager.CreaNextId(1)).NumCode);
        }

        [Fact]
        public async Task ServerFailureReachesErrorSubscribersAndEndsTheLoad()
        {
            var errore = new TaskCompletionSource<Exception>();
            // TrySetResult ignores any later errors instead of throwing on a second result.
            MessagingCenter.Subscribe<Exception>(this, "Error", ex => errore.TrySetResult(ex));
            // This view model is built fresh rather than taken from the manager. The test expects
            // its load to fail with "Not Found", still raise Completed and clear IsBusy.
            var mai = new CausaliViewModel();

            var fine = ServerFixture.Fine(mai);
            mai.LoadItemsCommand.Execute(null);
            await fine;

            Assert.False(mai.IsBusy);
            Assert.Equal("Not Found", (await errore.Task).Message);
        }
    }
}
