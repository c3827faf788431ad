/*
 * Item subtype holding a code, a description and a decimal amount.
 */
namespace CalleRex.Core.Models
{
    public class Causale : Item
    {
        public string Codice { get; set; }

        public string Descrizione { get; set; }

        public decimal Importo { get; set; }
    }
}
