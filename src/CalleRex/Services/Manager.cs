using System.Collections.Generic;
using System.Threading.Tasks;
using CalleRex.Core.Helpers;
using CalleRex.Core.Models;
using CalleRex.Core.Persist;
using CalleRex.ViewModels;

namespace CalleRex.Services
{
    /// <summary>
    /// The app's lists, shared by every page, and the numbers reserved for printed slips and
    /// labels. No Windows types here.
    /// </summary>
    public class Manager
    {
        /// <summary>
        /// The counter is one record of a store of its own: its NumCode is the next free number.
        /// </summary>
        const string ContatoreId = "00000000-0000-0000-0000-000000000001";

        readonly DataStore<Item> _contatori = new DataStore<Item>();

        public CausaliViewModel Causali { get; } = new CausaliViewModel();

        public DonatoriViewModel Donatori { get; } = new DonatoriViewModel();

        public DonazioniViewModel Donazioni { get; } = new DonazioniViewModel();

        public List<string> Province { get; } = new List<string>
        {
            "AG", "AL", "AN", "AO", "AP", "AQ", "AR", "AT", "AV", "BA", "BG", "BI", "BL", "BN", "BO", "BR", "BS", "BT",
            "BZ", "CA", "CB", "CE", "CH", "CL", "CN", "CO", "CR", "CS", "CT", "CZ", "EN", "FC", "FE", "FG", "FI", "FM",
            "FR", "GE", "GO", "GR", "IM", "IS", "KR", "LC", "LE", "LI", "LO", "LT", "LU", "MB", "MC", "ME", "MI", "MN",
            "MO", "MS", "MT", "NA", "NO", "NU", "OR", "PA", "PC", "PD", "PE", "PG", "PI", "PN", "PO", "PR", "PT", "PU",
            "PV", "PZ", "RA", "RC", "RE", "RG", "RI", "RM", "RN", "RO", "SA", "SI", "SO", "SP", "SR", "SS", "SU", "SV",
            "TA", "TE", "TN", "TO", "TP", "TR", "TS", "TV", "UD", "VA", "VB", "VC", "VE", "VI", "VR", "VT", "VV"
        };

        /// <summary>
        /// Points the adapter at the web service, inits every store, then starts each list's first
        /// load.
        /// </summary>
        public async Task InitAsync(string url)
        {
            Singleton<RestAdapter>.Instance.Init(url);
            await Causali.InitAsync();
            await Donatori.InitAsync();
            await Donazioni.InitAsync();
            await _contatori.InitAsync("VELRIVEX_contatori");
            Causali.LoadItemsCommand.Execute(null);
            Donatori.LoadItemsCommand.Execute(null);
            Donazioni.LoadItemsCommand.Execute(null);
        }

        /// <summary>
        /// Reserves count numbers; the Item's NumCode is the first of them.
        /// </summary>
        public async Task<Item> CreaNextId(int count)
        {
            Item contatore = await _contatori.GetItemAsync(ContatoreId);
            bool nuovo = contatore == null;
            if (nuovo) contatore = new Item { Id = ContatoreId, NumCode = 1 };
            Item primo = new Item { NumCode = contatore.NumCode };
            contatore.NumCode += count;
            if (nuovo) await _contatori.AddItemAsync(contatore);
            else await _contatori.UpdateItemAsync(contatore);
            return primo;
        }

        /// <summary>
        /// Sets the counter back to first, handing back the numbers from first on.
        /// </summary>
        public async Task UndoNextId(int first)
        {
            await _contatori.UpdateItemAsync(new Item { Id = ContatoreId, NumCode = first });
        }
    }
}
