/*
 * Holds one note or adjustment line in a wide mutable record. It covers the line's own identity,
 * the document it adjusts through the RefAdj and AdjInv fields, party and place data, rates and
 * tax amounts, purchase totals, amendment markers and filing state. It has no behaviour, so every
 * link between fields is kept by the code that fills it. Unset strings are null and unset numbers
 * are zero.
 */
using TelsaRix.Schema;
using System;

namespace TelbeDex
{
    public class CDNRCDNURInvoices
    {
        public int MultiEntity { get; set; }
        public int iDate { get; set; }
        /// <summary>
        /// RefAdjVType, RefAdjNo, RefAdjVName and RefAdjDate sit beside AdjInvNo and AdjInvDate,
        /// and the class does not tie the two sets together. AdjInvValue is likewise stored as
        /// given.
        /// </summary>
        public int RefAdjVType { get; set; }
        public string RefAdjNo { get; set; }
        public string RefAdjVName { get; set; }
        public string RefAdjDate { get; set; }
        public string AdjInvNo { get; set; }
        public int ValidAdjInvNo { get; set; }
        public double AdjInvValue { get; set; }
        public string AdjInvDate { get; set; }
        /// <summary>
        /// JSONAdjInvDate, JSONInvDate and JSONURType are strings stored apart from AdjInvDate,
        /// InvDate and URType. No conversion happens between them, so each must be filled on its
        /// own.
        /// </summary>
        public string JSONAdjInvDate { get; set; }
        public string GSTIN { get; set; }
        public int ValidGSTIN { get; set; }
        public int VType { get; set; }
        public string VName { get; set; }
        public string InvType { get; set; }
        public string InvNo { get; set; }
        public string InvDate { get; set; }
        public string JSONInvDate { get; set; }
        public string DocType { get; set; }
        public string URType { get; set; }
        public string JSONURType { get; set; }
        public string ReasonIssueNote { get; set; }
        public string PlaceofSupply { get; set; }
        public int ValidPlaceofSupply { get; set; }
        public int iPlaceofSupply { get; set; }
        public string SupplyType { get; set; }
        public string InwardSupplyType { get; set; }
        public double InvValue { get; set; }
        public int ValidInvValue { get; set; }
        public int SalPurReturnType { get; set; }
        public double Rate { get; set; }
        public int ValidRate { get; set; }
        public double TaxableValue { get; set; }
        /// <summary>
        /// CGST, SGST and IGST are plain doubles with no Amount counterpart here. B2BIMPRCMInvoices
        /// has both CGST and CGSTAmount, so copying between the two types must pick the matching
        /// name.
        /// </summary>
        public double CGST { get; set; }
        public double SGST { get; set; }
        public double IGST { get; set; }
        public double Cess { get; set; }
        public double OtherCharges { get; set; }
        public double Discount { get; set; }
        public string BusinessType { get; set; }
        public string PreGST { get; set; }
        /// <summary>
        /// InclusiveTax is an int, and this class does not use it to recompute TaxableValue or
        /// InvValue.
        /// </summary>
        public int InclusiveTax { get; set; }
        public string VTypeClass { get; set; }
        public string NatureofDocument { get; set; }
        public string Units { get; set; }
        public string FUnits { get; set; }
        public string HSN { get; set; }
        public string Product { get; set; }
        public double Quantity { get; set; }
        public string EcomType { get; set; }
        public string EcomTIN { get; set; }
        public int iStatus { get; set; }
        public string sErrorLog { get; set; }
        public int IsAdjInvFiled { get; set; }
        /// <summary>
        /// IsAdjInvFiled, ValidAdjustment and the other Valid-prefixed ints start at 0 and change
        /// only when a caller sets them.
        /// </summary>
        public int ValidAdjustment { get; set; }
        public string ProdCategory { get; set; }
        public string EComProduct { get; set; }
        public string ProdType { get; set; }
        public int TypeofTaxpayers { get; set; }
        public string Document { get; set; }
        public int NumericPrefix { get; set; }
        public string IsEXPInvoice { get; set; }
        public string CustBType { get; set; }
        public string TypeofPurchase { get; set; }
        public int IsSPERet { get; set; }
        public int IsSalRet { get; set; }
        public int PurType { get; set; }
        public string CustomerVendorCode { get; set; }
        public string SalesPurAccountCode { get; set; }
        public string ProductCode { get; set; }
        public string State { get; set; }
        public int iState { get; set; }
        /// <summary>
        /// CVState and CViState form a second state pair next to State and iState, and none of the
        /// four is derived from another.
        /// </summary>
        public string CVState { get; set; }
        public int CViState { get; set; }
        public string MonthYear { get; set; }
        public int ITCEligible { get; set; }
        public int iNoPaymentDays { get; set; }
        public int iPrevMonthNoPaymentDays { get; set; }
        public double PurNetAmount { get; set; }
        public double PurIGSTAmount { get; set; }
        public double PurCGSTAmount { get; set; }
        public double PurSGSTAmount { get; set; }
        public double PurCess { get; set; }
        public double PurBalanceAmount { get; set; }
        public string CustomerVendor { get; set; }
        public string SalesPurAccount { get; set; }
        public string ShippingTagName { get; set; }
        public string ShippingTagCode { get; set; }
        public int ValidateGSTIN { get; set; }
        public double RoundOff { get; set; }
        public string flag { get; set; }
        public string chksum { get; set; }
        /// <summary>
        /// These four amounts are decimal while the rest are double. Moving a double in needs an
        /// explicit cast, which throws OverflowException on NaN or infinity.
        /// </summary>
        public decimal tx_i { get; set; }
        public decimal tx_c { get; set; }
        public decimal tx_s { get; set; }
        public decimal tx_cs { get; set; }
        public string elg { get; set; }
        public string inv_typ { get; set; }
        public string suply_typ { get; set; }
        public int Action { get; set; }
        public int Filing { get; set; }
        /// <summary>
        /// OriginalInvNo, OriginalInvDate, OriginalMonthName and OriginalMonth are strings with no
        /// link to InvNo or InvDate. Both sets hold only what callers write.
        /// </summary>
        public string OriginalInvNo { get; set; }
        public string OriginalInvDate { get; set; }
        public string OriginalMonthName { get; set; }
        public string OriginalMonth { get; set; }
        /// <summary>
        /// SuspendedDoc, AmendedDoc and AmendedDocDiffMonth are ints, not bools, so any value can
        /// be stored, not just 0 or 1.
        /// </summary>
        public int SuspendedDoc { get; set; }
        public int AmendedDoc { get; set; }
        public int AmendedDocDiffMonth { get; set; }
        public int iReverseCharge { get; set; }
        public string ReverseCharge { get; set; }
        /// <summary>
        /// NoteSupplyType, iNoteSupplyType and JsonNoteSupplyType are three separate fields, and
        /// setting one leaves the others unchanged.
        /// </summary>
        public int iNoteSupplyType { get; set; }
        public string NoteSupplyType { get; set; }
        public string JsonNoteSupplyType { get; set; }
        public int iFilingStatus { get; set; }
        public string FiledDate { get; set; }
        public int iRevChrg { get; set; }
        public int iITCAvbl { get; set; }
        public int iVoucherITCAvbl { get; set; }
        public string BillNo { get; set; }
        public string BillDate { get; set; }
        public string CustomerVendorEMail { get; set; }
    }
}
