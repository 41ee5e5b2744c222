/*
 * Holds one note row for the URType form with document type, place, value and rate fields.
 * ApplicableTaxRate stays a string separate from the double Rate, and neither field is filled from
 * the other.
 */
using TelsaRix.Schema;

namespace TelbeDex
{
    public class ExcelCDNURInvoices
    {
        public string URType { get; set; }
        public string InvNo { get; set; }
        public string InvDate { get; set; }
        public string DocType { get; set; }
        public string PlaceofSupply { get; set; }
        public double InvValue { get; set; }
        public string ApplicableTaxRate { get; set; }
        public double Rate { get; set; }
        public double TaxableValue { get; set; }
        public double Cess { get; set; }
    }
}
