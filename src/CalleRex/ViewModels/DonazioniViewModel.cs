/*
 * Maps donations to a persisted store. The constructor names the store and declares the field
 * schema, and FillFields turns one donation into the record written for it. The two GetDirectList
 * overloads build filter strings over a whole-day DataVersamento range, optionally narrowed to one
 * donor and extra conditions, and query the store directly. The schema and FillFields list the
 * same eight field names, so a change to one needs the matching change to the other.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using CalleRex.Core.Abstractions;
using CalleRex.Core.Models;
using CalleRex.Core.Persist;
using Hashtable = CalleRex.Core.Hashtable;

namespace CalleRex.ViewModels
{
    public class DonazioniViewModel : ItemsViewModel<Donazione>
    {
        public DonazioniViewModel()
        {
            Title = "Donazioni";
            DataStoreName = "SGC_donazioni";
            LoadDescending = true; 

            _info = new List<PersistFieldInfo>
            { 
                new PersistFieldInfo { Name = "CodiceDonatore", Tipo = typeof(string) },
                new PersistFieldInfo { Name = "Nominativo", Tipo = typeof(string) },
                new PersistFieldInfo { Name = "IdDonatore", Tipo = typeof(string) },
                new PersistFieldInfo { Name = "DataRegistrazione", Tipo = typeof(DateTime) },
                new PersistFieldInfo { Name = "DataVersamento", Tipo = typeof(DateTime) },
                new PersistFieldInfo { Name = "AnnoVersamento", Tipo = typeof(int) },
                new PersistFieldInfo { Name = "CausaleCodice", Tipo = typeof(string) },
                new PersistFieldInfo { Name = "Importo", Tipo = typeof(decimal) }
            };
         
        }

        protected override Hashtable FillFields(Donazione item, List<PersistFieldInfo> info)
        {
            var DatiFields = base.FillFields(item, info);
            DatiFields.Add("CodiceDonatore", item.CodiceDonatore);
            DatiFields.Add("Nominativo", item.Nominativo);
            DatiFields.Add("IdDonatore", item.IdDonatore);
            DatiFields.Add("DataRegistrazione", item.DataRegistrazione);
            DatiFields.Add("DataVersamento", item.DataVersamento);
            // AnnoVersamento is derived from DataVersamento's year rather than read from the item,
            // so the two stored values always agree.
            DatiFields.Add("AnnoVersamento", item.DataVersamento.Year);
            // The code is read from Causale, so Causale must not be null here. The amount is the
            // donation's own.
            DatiFields.Add("CausaleCodice", item.Causale.Codice);
            DatiFields.Add("Importo", item.Importo);
            return DatiFields;
        }

        internal async Task<List<Donazione>> GetDirectList(DateTime ini, DateTime fin, string id, string[] otherparams = null)
        {
            // The range is half-open on whole days: fin moves to midnight after its own day and is
            // compared with "<", so any time on fin's date is included; with ini and fin on the
            // same day, that full day is covered.
            fin = fin.Date.AddDays(1);
            ini = ini.Date;
            // Single quotes in id are doubled so the value stays inside its quoted literal; a null
            // id yields IdDonatore = ''.
            var param = new string[] { "DataVersamento >= " + DataStore.Date(ini), "DataVersamento < " + DataStore.Date(fin), "IdDonatore = '" + id?.Replace("'", "''") + "'" };
            var parll = new List<string>(param);
            // Extra conditions are appended unchanged after the fixed ones; null or empty adds
            // nothing.
            if (otherparams != null && otherparams.Length != 0)
                parll.AddRange(otherparams);
            return await DataStore.GetItemsAsyncDirect(parll.ToArray());
        }

        /// <summary>
        /// Same date range as the overload above, without the donor filter.
        /// </summary>
        internal async Task<List<Donazione>> GetDirectList(DateTime ini, DateTime fin, string[] otherparams = null)
        {
            fin = fin.Date.AddDays(1);
            ini = ini.Date;
            var param = new string[] { "DataVersamento >= " + DataStore.Date(ini), "DataVersamento < " + DataStore.Date(fin)};
            var parll = new List<string>(param);
            if (otherparams != null && otherparams.Length != 0)
                parll.AddRange(otherparams);
            return await DataStore.GetItemsAsyncDirect(parll.ToArray());
        }
    }
}
