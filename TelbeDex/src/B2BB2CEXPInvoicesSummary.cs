/*
 * Holds one summary row of invoice amounts, tax splits and product details in plain settable
 * properties. Nothing here computes a total or checks a field, so each value is whatever the
 * caller stored. Doubles default to 0 and strings to null.
 */
using TelsaRix.Schema;

namespace TelbeDex
{
    public class B2BB2CEXPInvoicesSummary
    {
        public int VType { get; set; }
        public string InvNo { get; set; }
        public double CGSTAmount { get; set; }
        public double IGSTAmount { get; set; }
        public double SGSTAmount { get; set; }
        public double TaxableValue { get; set; }
        public double RoundOff { get; set; }
        public double OtherCharges { get; set; }
        public double Discount { get; set; }
        public double InvValue { get; set; }
        public double Cess { get; set; }
        public double Rate { get; set; }
        public string Units { get; set; }
        public string HSN { get; set; }
        public string Product { get; set; }
        public double Quantity { get; set; }
        public string BusinessType { get; set; }
        public string ProdCategory { get; set; }
        public string EcomTIN { get; set; }
        public string EComProduct { get; set; }
        public string ReverseCharge { get; set; }
        public int iPlaceofSupply { get; set; }
        public int iFilingStatus { get; set; }

        /// <summary>
        /// Does nothing beyond default initialisation, so a new instance has every amount at 0 and
        /// every string null.
        /// </summary>
        public B2BB2CEXPInvoicesSummary()
        {
        }
    }
}
