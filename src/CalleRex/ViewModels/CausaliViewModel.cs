/*
 * Configures a list view model for donation reasons. The constructor names its data store, sets
 * LoadDescending and declares three persisted fields with their types. FillFields then supplies
 * those fields' values as a keyed table on top of what the base class adds.
 */
using CalleRex.Core;
using CalleRex.Core.Abstractions;
using CalleRex.Core.Models;
using CalleRex.Core.Persist;
using System.Collections.Generic;

namespace CalleRex.ViewModels
{
    public class CausaliViewModel : ItemsViewModel<Causale>
    {
        public CausaliViewModel()
        {
            Title = "Causali donazioni";
            DataStoreName = "VELRIVEX_causali";
            LoadDescending = true;
            _info = new List<PersistFieldInfo>()
            {
                new PersistFieldInfo { Name = "Codice", Tipo = typeof(string) },
                new PersistFieldInfo { Name = "Descrizione", Tipo = typeof(string) },
                new PersistFieldInfo { Name = "Importo", Tipo = typeof(decimal) },
            };
        }

        /// <summary>
        /// Keys must match the names declared in _info. Hashtable.Add throws if the base table
        /// already holds one of these keys.
        /// </summary>
        protected override Hashtable FillFields(Causale item, List<PersistFieldInfo> info)
        {
            var fields = base.FillFields(item, info);
            fields.Add("Codice", item.Codice);
            fields.Add("Descrizione", item.Descrizione);
            fields.Add("Importo", item.Importo);
            return fields;
        }

    }
}
