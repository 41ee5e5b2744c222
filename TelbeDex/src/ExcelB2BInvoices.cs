/*
 * Holds one invoice row with receiver, place, rate and amount fields in settable properties.
 * Nothing is validated or derived.
 */
using TelsaRix.Schema;

namespace TelbeDex
{
    public class ExcelB2BInvoices
    {
        public string GSTIN { get; set; }
        public string ReceiverName { get; set; }
        public string InvNo { get; set; }
        public string InvDate { get; set; }
        public double InvValue { get; set; }
        public string PlaceofSupply { get; set; }
        public string ReverseCharge { get; set; }
        /// <summary>
        /// ApplicableTaxRate is text and Rate is a double, and neither is derived from the other.
        /// </summary>
        public string ApplicableTaxRate { get; set; }
        public string InvType { get; set; }
        public string EcomTIN { get; set; }
        public double Rate { get; set; }
        public double TaxableValue { get; set; }
        public double Cess { get; set; }
    }
}
