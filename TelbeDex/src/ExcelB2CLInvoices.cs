/*
 * Holds one invoice row with number, date, value, place, rate and cess in settable properties.
 * InvValue is stored as given, not totalled from TaxableValue and Cess.
 */
using TelsaRix.Schema;

namespace TelbeDex
{
    public class ExcelB2CLInvoices
    {
        public string InvNo { get; set; }
        public string InvDate { get; set; }
        public double InvValue { get; set; }
        public string PlaceofSupply { get; set; }
        public string ApplicableTaxRate { get; set; }
        public double Rate { get; set; }
        public double TaxableValue { get; set; }
        public double Cess { get; set; }
        public string EcomTIN { get; set; }
    }
}
