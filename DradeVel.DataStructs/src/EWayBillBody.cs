/*
 * Holds one product line of an e-way bill: product, HSN, quantity, units, rate, taxable value, GST
 * rates and amounts, and extra charges, with all money and rates as decimal so base-ten amounts
 * add without binary rounding.
 */
namespace DradeVel.DataStructs
{
    public class EWayBillBody
    {
        public int iHeaderId { get; set; }
        public string sProduct { get; set; }
        public string sHSN { get; set; }
        public decimal dQuantity { get; set; }
        public string sUnits { get; set; }
        public decimal dRate { get; set; }
        public decimal dTaxableValue { get; set; }
        public decimal OtherValueCalcValue { get; set; }
        public decimal CesNonAdValCalcValue { get; set; }
        public decimal RoundOff { get; set; }
        /// <summary>
        /// From here each charge amount is followed by an int flag named bFooter plus the charge
        /// name; the flags are ints, not bools, so nothing in the type limits them to 0 and 1.
        /// </summary>
        public int bFooterRoundOff { get; set; }
        public decimal OtherCharges { get; set; }
        public int bFooterOthChg { get; set; }
        public decimal Discount { get; set; }
        public int bFooterDiscount { get; set; }
        public decimal CesNonAdVal { get; set; }
        public int bFooterCesNonAdVal { get; set; }
        public decimal StateCesRate { get; set; }
        public decimal StateCesAmt { get; set; }
        public int bFooterStateCes { get; set; }
        public decimal StateCesNonAdvlAmt { get; set; }
        public int bFooterStateCesNonAdvlAmt { get; set; }
        /// <summary>
        /// Rate and amount are separate properties for each of CGST, SGST, IGST and cess; the class
        /// does not compute one from the other.
        /// </summary>
        public decimal dCGSTRate { get; set; }
        public decimal dSGSTRate { get; set; }
        public decimal dIGSTRate { get; set; }
        public decimal dCessRate { get; set; }
        public decimal dCGSTAmount { get; set; }
        public decimal dSGSTAmount { get; set; }
        public decimal dIGSTAmount { get; set; }
        public decimal dCessAmount { get; set; }

        // reqd for share calculation
        public string VehicleNo { get; set; }
        public int VType { get; set; }
        public string InvNo { get; set; }
    }
}
