/*
 * Holds one summary row of invoice amounts, tax splits, purchase type, place and state data and
 * filing details in settable properties. The class runs no code, so totals and codes are never
 * derived or checked here.
 */
using TelsaRix.Schema;

namespace TelbeDex
{
    public class B2BIMPInvoicesSummary
    {
        public int VType { get; set; }
        public string InvNo { get; set; }
        public string InvDate { get; set; }
        public double CGSTAmount { get; set; }
        public double SGSTAmount { get; set; }
        public double IGSTAmount { get; set; }
        public double TaxableValue { get; set; }
        public double Cess { get; set; }
        public double RoundOff { get; set; }
        public double OtherCharges { get; set; }
        public double Discount { get; set; }
        public string TypeofPurchase { get; set; }
        public string ProdCategory { get; set; }
        public string EComProduct { get; set; }
        public string ProdType { get; set; }
        /// <summary>
        /// iPlaceofSupply and PlaceofSupply, like iState and State, are separate properties, and
        /// setting one never updates the other.
        /// </summary>
        public int iPlaceofSupply { get; set; }
        public string PlaceofSupply { get; set; }
        public string State { get; set; }
        public int iState { get; set; }
        public int TypeofTaxpayers { get; set; }
        public string BusinessType { get; set; }
        public string FiledDate { get; set; }
        public int ITCEligible { get; set; }

        /// <summary>
        /// Adds nothing to default initialisation, so every amount starts at 0.
        /// </summary>
        public B2BIMPInvoicesSummary()
        {
        }
    }
}
