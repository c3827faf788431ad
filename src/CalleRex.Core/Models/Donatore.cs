/*
 * Item subtype holding personal and contact fields. Its Codice is derived from NumCode, its Text
 * is mapped onto Nominativo, and it orders instances by NumCode in descending order.
 */
using System;
using Newtonsoft.Json;


namespace CalleRex.Core.Models
{
    public class Donatore : Item
    {
        /// <summary>
        /// Derived, not serialized: NumCode is left-padded with zeros to seven characters, so 42
        /// gives "0000042". Values longer than seven digits are kept whole, not cut.
        /// </summary>
        [JsonIgnore]
        public string Codice { get => NumCode.ToString().PadLeft(7,'0'); }

        public string Nominativo { get; set; }

        public string Indirizzo { get; set; }

        public string Citta { get; set; }

        public string CAP { get; set; }

        /// <summary>
        /// Parses CAP as an integer and returns 0 when CAP is null, empty or not numeric. For
        /// example, "00184" gives 184, so leading zeros are lost.
        /// </summary>
        public int CAPNumerico
        {
            get
            {
                int risultato = 0;
                Int32.TryParse(CAP, out risultato);
                return risultato;
            }
        }

        public string Provincia { get; set; }

        public string Nazione { get; set; }

        public string Posizione { get; set; }

        public int Sesso { get; set; }

        public DateTime? DataNascita { get; set;}

        public string LuogoNascita { get; set; }

        public int Gruppo { get; set; }

        public int Categoria { get; set; }

        public string Telefono { get; set; }

        public string Email { get; set; }

        public string Note { get; set; }

        /// <summary>
        /// Text reads and writes Nominativo, so any code that shows or sorts by Text sees the name.
        /// </summary>
        public override string Text
        {
            get
            {
                return Nominativo;
            }
            set
            {
                Nominativo = value;
            }
        }

        /// <summary>
        /// Negates the comparison to sort by NumCode descending: 5 against 9 gives -(-1) = 1, so 9
        /// comes first. When item is null or not a Donatore, d?.NumCode is null,
        /// int.CompareTo(object) returns 1 for null, and the result is -1.
        /// </summary>
        public override int CompareTo(Item item)
        {
            Donatore d = item as Donatore;

            return -this.NumCode.CompareTo(d?.NumCode);
		}
    }
}
