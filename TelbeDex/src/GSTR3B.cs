/*
 * Row types for the sections of a GSTR-3B return; each is a flat set of double amounts identified
 * by a string label. GST3BInterURCompositionUINSuppliesRevised holds three taxable/IGST pairs per
 * place of supply, with UR, CT and UN suffixes. GST3BInterURCompositionUINSupplies instead carries
 * one pair per row plus a NatureofSupplies label.
 */
namespace TelbeDex
{
    #region GST3B Outward Supplies and inward supplies (liable to reverse charge)
    public class GST3BOutwardSuppliesInwardReverseCharge
    {
        public string NatureofSupplies { get; set; }
        /// <summary>
        /// Amounts are double, so sums can carry binary rounding error; for example, 0.1 + 0.2
        /// gives 0.30000000000000004, and totals are best rounded before display or comparison.
        /// </summary>
        public double TotalTaxablevalue { get; set; }
        public double IGST { get; set; }
        public double CGST { get; set; }
        public double SGST { get; set; }
        public double Cess { get; set; }

    }
    #endregion

    #region GST3B Inter-state supplies to unregistered persons, composition taxable person and UIN holders
    public class GST3BInterURCompositionUINSupplies
    {
        public string NatureofSupplies { get; set; }
        public string PlaceofSupply { get; set; }
        public double TaxableValue { get; set; }
        public double IGSTAmount { get; set; }
    }
    #endregion

    #region GST3B Revised Inter-state supplies to unregistered persons, composition taxable person and UIN holders
    public class GST3BInterURCompositionUINSuppliesRevised
    {
        public string PlaceofSupply { get; set; }
        /// <summary>
        /// Each suffix has its own taxable and IGST pair; a place of supply with no UR rows keeps
        /// TaxableValueUR and IGSTAmountUR at 0.0.
        /// </summary>
        public double TaxableValueUR { get; set; }
        public double IGSTAmountUR { get; set; }
        public double TaxableValueCT { get; set; }
        public double IGSTAmountCT { get; set; }
        public double TaxableValueUN { get; set; }
        public double IGSTAmountUN { get; set; }
    }
    #endregion

    #region GST3B Eligible Input tax Credit
    public class GST3BEligibleITC
    {
        public string Details { get; set; }
        public double IGST { get; set; }
        public double CGST { get; set; }
        public double SGST { get; set; }
        public double Cess { get; set; }
    }
    #endregion


    #region GST3B ITC Reversed
    public class GST3BITC
    {
        public string Particulars { get; set; }
        public string Reference { get; set; }
        public double TaxableValue { get; set; }
        public double CGST { get; set; }
        public double SGST { get; set; }
        public double IGST { get; set; }
        public double Cess { get; set; }
        /// <summary>
        /// iType is the only integer in these rows, and this type gives no meaning to its values.
        /// </summary>
        public int iType { get; set; }
    }

    

    #endregion

    #region GST3B Exempt, Nil-rated and Non-GST Inward Supplies
    public class GST3BExemptNilNonGSTInward
    {
        public string NatureofSupplies { get; set; }
        /// <summary>
        /// Inter-state and intra-state amounts go in separate columns of a single row for each
        /// nature of supply.
        /// </summary>
        public double InterStateSupplies { get; set; }
        public double IntraStateSupplies { get; set; }
    }

    #endregion

    #region GST3B Payment of Tax
    public class GST3BPaymentofTax
    {
        public string Description { get; set; }
        /// <summary>
        /// TaxPayable sits beside the per-head amounts and the paid columns, and no property links
        /// them, so any balance must be computed by the caller.
        /// </summary>
        public double TaxPayable { get; set; }
        public double IGST { get; set; }
        public double CGST { get; set; }
        public double SGST { get; set; }
        public double Cess { get; set; }
        public double TaxpaidTDSTCS { get; set; }
        public double TaxCessPaidinCash { get; set; }
        public double Interest { get; set; }
        public double LateFee { get; set; }
    }
    #endregion
}
