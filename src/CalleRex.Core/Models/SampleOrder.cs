/*
 * Standalone order record not derived from Item. ToString joins Company and Status with a space,
 * so Company "North" with Status "Open" gives "North Open". A null Company yields " Open".
 */
using System;

namespace CalleRex.Core.Models
{
    public class SampleOrder
    {
        public long OrderId { get; set; }
        public DateTime OrderDate { get; set; }
        public string Company { get; set; }
        public string ShipTo { get; set; }
        public double OrderTotal { get; set; }
        public string Status { get; set; }
        public char Symbol { get; set; }

        public override string ToString()
        {
            return Company + " " + Status;
        }
    }
}
