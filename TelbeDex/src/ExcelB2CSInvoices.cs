/*
 * Holds one grouped row keyed by type, place and rate. Type and Document are free strings with no
 * fixed set of allowed values here.
 */
using TelsaRix.Schema;
using System;

namespace TelbeDex
{
    public class ExcelB2CSInvoices
    {
        public string Type { get; set; }
        public string PlaceofSupply { get; set; }
        public string ApplicableTaxRate { get; set; }
        public double Rate { get; set; }
        public double TaxableValue { get; set; }
        public double Cess { get; set; }
        public string EcomTIN { get; set; }
        public string Document { get; set; }
    }
}
