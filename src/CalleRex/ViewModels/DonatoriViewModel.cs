/*
 * Configures a list view model for donor records in the same pattern. The constructor names the
 * data store, sets LoadDescending and declares eleven field names with their types. FillFields
 * turns a Donatore into a table keyed by those same names. The birth date is kept only as its
 * year, stored as an int.
 */
using CalleRex.Core;
using CalleRex.Core.Abstractions;
using CalleRex.Core.Models;
using CalleRex.Core.Persist;
using System.Collections.Generic;

namespace CalleRex.ViewModels
{
    public class DonatoriViewModel : ItemsViewModel<Donatore>
    {
        public DonatoriViewModel()
        {
            Title = "Anagrafica";
            DataStoreName = "VELRIVEX_anagrafica";
            LoadDescending = true;
            // Each name declared here is added as a key in FillFields, so the two lists need to
            // stay in step when a field is added, renamed or removed.
            _info = new List<PersistFieldInfo>()
            {
                new PersistFieldInfo { Name = "Codice", Tipo = typeof(string) },
                new PersistFieldInfo { Name = "Nominativo", Tipo = typeof(string) },
                new PersistFieldInfo { Name = "Indirizzo", Tipo = typeof(string) },
                new PersistFieldInfo { Name = "Citta", Tipo = typeof(string) },
                new PersistFieldInfo { Name = "CAP", Tipo = typeof(string) },
                new PersistFieldInfo { Name = "Provincia", Tipo = typeof(string) },
                new PersistFieldInfo { Name = "Nazione", Tipo = typeof(string) },
                new PersistFieldInfo { Name = "Sesso", Tipo = typeof(int) },
                new PersistFieldInfo { Name = "Telefono", Tipo = typeof(string) },
                new PersistFieldInfo { Name = "Email", Tipo = typeof(string) },
                new PersistFieldInfo { Name = "AnnoNascita", Tipo = typeof(int) },
            };
        }

        protected override Hashtable FillFields(Donatore item, List<PersistFieldInfo> info)
        {
            var fields = base.FillFields(item, info);
            fields.Add("Codice", item.Codice);
            fields.Add("Nominativo", item.Nominativo);
            fields.Add("Indirizzo", item.Indirizzo);
            fields.Add("Citta", item.Citta);
            fields.Add("CAP", item.CAP);
            fields.Add("Provincia", item.Provincia);
            fields.Add("Nazione", item.Nazione);
            fields.Add("Sesso", item.Sesso);
            fields.Add("Telefono", item.Telefono);
            fields.Add("Email", item.Email);
            // A missing birth date is stored as 0. A date in 1985 is stored as 1985, and the month
            // and day are dropped.
            fields.Add("AnnoNascita", item.DataNascita.HasValue ? item.DataNascita.Value.Year : 0);
            return fields;
        }

    }
}
