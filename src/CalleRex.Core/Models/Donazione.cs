/*
 * Item subtype holding an id and a code as references, a name, notes, two dates, a nested Causale,
 * an integer number and a decimal amount.
 */
using System;

namespace CalleRex.Core.Models
{
    public class Donazione : Item
    {
        public string IdDonatore { get; set; }

        public string CodiceDonatore { get; set; }

        public string Nominativo { get; set; }

        public string Note { get; set; }

        public DateTime DataRegistrazione { get; set; }

        public DateTime DataVersamento { get; set; }

        public Causale Causale { get; set; }

        public int NumeroBollettino { get; set; }

        public decimal Importo { get; set; }
    } 
}
