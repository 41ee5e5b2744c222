/*
 * Defines three summary shapes for notes. One carries amount-suffixed tax fields with party and
 * reference data. One keeps plain CGST, SGST and IGST with purchase and party-state fields. One
 * groups by product and HSN with quantities and totals. None holds logic, and each starts with
 * zero amounts and null strings.
 */
using TelsaRix.Schema;

namespace TelbeDex
{
    /// <summary>
    /// Uses CGSTAmount, SGSTAmount and IGSTAmount, whereas the other two classes in this file use
    /// CGST, SGST and IGST, so mapping code must translate the names.
    /// </summary>
    public class CDNRCDNURInvoicesSummary
    {
        public int VType { get; set; }
        public string InvNo { get; set; }
        public double InvValue { get; set; }
        public double Rate { get; set; }
        public double TaxableValue { get; set; }
        public double CGSTAmount { get; set; }
        public double SGSTAmount { get; set; }
        public double IGSTAmount { get; set; }
        public double Cess { get; set; }
        public double RoundOff { get; set; }
        public double OtherCharges { get; set; }
        public double Discount { get; set; }
        public string BusinessType { get; set; }
        public string CustBType { get; set; }
        public string IsEXPInvoice { get; set; }
        public string VName { get; set; }
        public string InvDate { get; set; }
        public string PlaceofSupply { get; set; }
        public int iPlaceofSupply { get; set; }
        public string GSTIN { get; set; }
        public string CustomerVendor { get; set; }
        public string SalesPurAccount { get; set; }
        public int RefAdjVType { get; set; }
        public string AdjInvNo { get; set; }
        public string AdjInvDate { get; set; }
        public string PreGST { get; set; }
        public string DocType { get; set; }
        public string Document { get; set; }
        public string InvType { get; set; }
        public string ReverseCharge { get; set; }
        /// <summary>
        /// URType and JSONURType, like NoteSupplyType and JsonNoteSupplyType, are kept as separate
        /// strings with no conversion between them.
        /// </summary>
        public string URType { get; set; }
        public string JSONURType { get; set; }
        public int TypeofTaxpayers { get; set; }
        public string NoteSupplyType { get; set; }
        public string JsonNoteSupplyType { get; set; }
        public int iFilingStatus { get; set; }
    }

    /// <summary>
    /// Has no OtherCharges or Discount property, so those values have nowhere to go when a row is
    /// copied into this shape.
    /// </summary>
    public class CDNRCDNUR3BInvoicesSummary
    {
        public int VType { get; set; }
        public string VName { get; set; }
        public string InvNo { get; set; }
        public string InvDate { get; set; }
        public double InvValue { get; set; }
        public double TaxableValue { get; set; }
        public double CGST { get; set; }
        public double SGST { get; set; }
        public double IGST { get; set; }
        public double Cess { get; set; }
        public double Rate { get; set; }
        public double RoundOff { get; set; }
        public string BusinessType { get; set; }
        public int RefAdjVType { get; set; }
        public string NatureofDocument { get; set; }
        public string Document { get; set; }
        public string ProdCategory { get; set; }
        public string EComProduct { get; set; }
        public string EcomTIN { get; set; }
        public string ProdType { get; set; }
        public int TypeofTaxpayers { get; set; }
        public int iPlaceofSupply { get; set; }
        public string PlaceofSupply { get; set; }
        public string TypeofPurchase { get; set; }
        /// <summary>
        /// CVState and CViState are stored as given and are not checked against PlaceofSupply or
        /// iPlaceofSupply.
        /// </summary>
        public string CVState { get; set; }
        public int CViState { get; set; }
        public string JsonNoteSupplyType { get; set; }
        public string FiledDate { get; set; }
        public int ITCEligible { get; set; }
    }

    /// <summary>
    /// Holds one line per product. Quantity is a double, so fractional quantities are kept, and
    /// InvValue is not summed from TaxableValue and the taxes.
    /// </summary>
    public class CDNRCDNURInvoicesHSNSummary
    {
        public string Product { get; set; }
        public string HSN { get; set; }
        public string Units { get; set; }
        public double Quantity { get; set; }
        public double Rate { get; set; }
        public double CGST { get; set; }
        public double IGST { get; set; }
        public double SGST { get; set; }
        public double Cess { get; set; }
        public double TaxableValue { get; set; }
        public double RoundOff { get; set; }
        public double OtherCharges { get; set; }
        public double Discount { get; set; }
        public double InvValue { get; set; }
    }
}
