/*
 * Holds one place-of-supply rate row. ApplicableTaxRate is a string kept apart from the numeric
 * Rate, with no parsing between them.
 */
using TelsaRix.Schema;

namespace TelbeDex
{
    public class ExcelATADJInvoices
    {
        public string PlaceofSupply { get; set; }
        public string ApplicableTaxRate { get; set; }
        public double Rate { get; set; }
        public double NetAmount { get; set; }
        public double Cess { get; set; }
    }
}
