/*
 * Declares data holders built only from auto-properties, with no logic in any of them. EInvoice
 * owns a list of EInvoiceMapping entries, and each EInvoiceMapping owns a list of error strings.
 * Neither list is created here, so both start null and must be assigned before items are added.
 * EInvoiceData is a wide flat record whose values are almost all strings, and EInvoiceEWayBillData
 * repeats a subset of its members with the same names and types, so values can be copied across by
 * name. The other classes are small standalone holders.
 */
using System.Collections.Generic;

namespace DradeVel.DataStructs
{
    public class GSTEInvoice
    {
        /// <summary>
        /// Ints and bools default to 0 and false, and strings to null. sEnableStatus is text rather
        /// than a bool, so its allowed values are not limited here.
        /// </summary>
        public int iEInvoiceId { get; set; }
        public int iDispatchDetails { get; set; }
        public int iDispatchSeparateMaster { get; set; }
        public string sUserName { get; set; }
        public string sPassword { get; set; }
        public int iTagMasterId { get; set; }
        public string sTagMasterName { get; set; }
        public string sGSTIN { get; set; }
        public string sCompanyName { get; set; }
        public string sEnableStatus { get; set; }
        public bool bAttachJson { get; set; }
        public string sTitle { get; set; }
    }

    /// <summary>
    /// A minimal id, name and value triple. val is an int, so it is 0 until set.
    /// </summary>
    public class EInvDetailsType
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public int val { get; set; }
    }

    public class EInvoice
    {
        public int iEInvoiceSId { get; set; }
        public int iVType { get; set; }
        public int iVoucherType { get; set; }
        public string sVoucherNo { get; set; }
        public string sVoucherName { get; set; }
        public bool bExpImpType { get; set; }
        public int iVMCount { get; set; }
        public bool bBTypeselection { get; set; }
        /// <summary>
        /// The list is not created by the class, so it is null on a new instance and must be
        /// assigned before entries are added.
        /// </summary>
        public List<EInvoiceMapping> EInvoiceMapping { get; set; }
        /// <summary>
        /// lFromDate and lToDate are longs, unlike the int iDate used in EInvoiceData, and the
        /// class does not check that lFromDate is not after lToDate.
        /// </summary>
        public long lFromDate { get; set; }
        public long lToDate { get; set; }
    }

    /// <summary>
    /// Holds two ints and one string with no relation enforced between them.
    /// </summary>
    public class AcctInventoryTags
    {
        public int iValue { get; set; }
        public string sMasterName { get; set; }
        
        public int iFieldId { get; set; }
    }

    /// <summary>
    /// All three members are strings, so any mapped value is stored as text.
    /// </summary>
    public class ExtraMapping
    {        
        public string sEInvoiceName { get; set; }
        public string sFocusMappedField { get; set; }
        public string JsonValue { get; set; }
    }

    /// <summary>
    /// Describes one mapping entry as text names of tables, columns and keys, plus int kinds. The
    /// class only stores these names and runs nothing with them.
    /// </summary>
    public class EInvoiceMapping
    {
        public int iEInvoiceId { get; set; }
        public int iEInvoiceSId { get; set; }
        public int iEInvoiceSDId { get; set; }
        public string sEInvoiceName { get; set; }
        public string sEInvoiceColumn { get; set; }
        public string sFocusFieldName { get; set; }
        public string sColumn { get; set; }
        public string sFocusMasterFieldName { get; set; }
        public string sMasterColumn { get; set; }
        public string sTableName { get; set; }
        public string sTablePkey { get; set; }
        public string sJoinTableName { get; set; }
        public string sJoinPKey { get; set; }
        public int iHBSFM { get; set; }
        public int iBDSIPRE { get; set; }
        /// <summary>
        /// bMandatory defaults to false, so an entry is not marked mandatory unless it is set.
        /// </summary>
        public bool bMandatory { get; set; }
        public int iDataType { get; set; }
        public int iMasterLink { get; set; }
        public int iMasterDataType { get; set; }
        /// <summary>
        /// sDefaultValue is a string whatever iDataType holds, and no conversion between them
        /// happens here.
        /// </summary>
        public string sDefaultValue { get; set; }
        /// <summary>
        /// error is left null, so calling Add on it before assigning a new List&lt;string&gt;
        /// throws NullReferenceException.
        /// </summary>
        public List<string> error { get; set; }
    }

    /// <summary>
    /// Nearly all members are strings, including quantities, prices, rates and amounts such as
    /// ItemQty, ItemUnitPrice and ItemCgstRt, so nothing here parses or checks them. The only ints
    /// are iDate, HeaderId, BodyId, VoucherType, iFaTag, iInvTag, TypeofTaxpayers, iProductCategory
    /// and ExportType.
    /// </summary>
    public  class EInvoiceData
    {
        public string VoucherNo { get; set; }
        /// <summary>
        /// The date is kept both as an int in iDate and as text in VoucherDate, with nothing
        /// keeping the two in step.
        /// </summary>
        public int iDate { get; set; }
        public string VoucherDate { get; set; }
        public int HeaderId { get; set; }
        public int BodyId { get; set; }
        public int VoucherType { get; set; }
        public string VoucherName { get; set; }
        public string VoucherAbbr { get; set; }
        public int iFaTag { get; set; }
        public int iInvTag { get; set; }
        public int TypeofTaxpayers { get; set; }
        public int iProductCategory { get; set; }
        public string IsServc { get; set; }
        public string POS { get; set; }
        /// <summary>
        /// fExchangeRate is a string here but a decimal in EWayBillExcelJSON, so moving a value
        /// between the two classes needs a conversion.
        /// </summary>
        public string fExchangeRate { get; set; }
        public string TransCategory { get; set; }
        public string BuyerMasterId { get; set; }
        public string BuyerGstin { get; set; }
        public string BuyerLglNm { get; set; }
        public string BuyerTrdNm { get; set; }
        public string BuyerAddr1 { get; set; }
        public string BuyerAddr2 { get; set; }
        public string BuyerLoc { get; set; }
        public string BuyerPin { get; set; }
        public string BuyerState { get; set; }
        public string BuyerPh { get; set; }
        public string BuyerEm { get; set; }
        /// <summary>
        /// The Buyer, BuyerShipping, Dispatch and Shipping groups are separate sets of properties,
        /// and nothing copies one into another.
        /// </summary>
        public string BuyerShippingMasterId { get; set; }
        public string BuyerShippingGstin { get; set; }
        public string BuyerShippingLglNm { get; set; }
        public string BuyerShippingTrdNm { get; set; }
        public string BuyerShippingAddr1 { get; set; }
        public string BuyerShippingAddr2 { get; set; }
        public string BuyerShippingLoc { get; set; }
        public string BuyerShippingPin { get; set; }
        public string BuyerShippingState { get; set; }
        public string BuyerShippingPh { get; set; }
        public string BuyerShippingEm { get; set; }
        public string DispatchNm { get; set; }
        public string DispatchAddr1 { get; set; }
        public string DispatchAddr2 { get; set; }
        public string DispatchLoc { get; set; }
        public string DispatchPin { get; set; }
        public string DispatchStcd { get; set; }
        public string ShippingGstin { get; set; }
        public string ShippingLglNm { get; set; }
        public string ShippingTrdNm { get; set; }
        public string ShippingAddr1 { get; set; }
        public string ShippingAddr2 { get; set; }
        public string ShippingLoc { get; set; }
        public string ShippingPin { get; set; }
        public string ShippingStcd { get; set; }
        public string ItemMasterId { get; set; }
        public string ItemPrdNm { get; set; }
        public string ItemPrdDesc { get; set; }
        public string ItemHsnCd { get; set; }
        public string ItemBarCde { get; set; }
        public string ItemQty { get; set; }
        public string ItemBaseQty { get; set; }
        public string ItemFreeQty { get; set; }
        public string ItemUnit { get; set; }
        public string ItemBaseUnitDesc { get; set; }
        public string ItemUnitDesc { get; set; }
        public string UnitDesc { get; set; }
        public string ItemUnitPrice { get; set; }
        public string ItemDiscount { get; set; }
        /// <summary>
        /// Several item values come in pairs, such as ItemDiscount with ItemDiscountCalcValue and
        /// ItemCgstRt with ItemCgstRtCalcValue. Each member of a pair is set on its own, so the
        /// class never derives one from the other.
        /// </summary>
        public string ItemDiscountCalcValue { get; set; }
        public string ItemOthChrg { get; set; }
        public string ItemOthChrgCalcValue { get; set; }
        public string ItemCgstRt { get; set; }
        public string ItemCgstRtCalcValue { get; set; }
        public string ItemSgstRt { get; set; }
        public string ItemSgstRtCalcValue { get; set; }
        public string ItemIgstRt { get; set; }
        public string ItemIgstRtCalcValue { get; set; }
        public string ItemCesRt { get; set; }
        public string ItemCesRtCalcValue { get; set; }
        public string ItemTotAmt { get; set; }
        public string ItemTotAmtCalcValue { get; set; }
        public string ItemCesNonAdVal { get; set; }
        public string ItemCesNonAdValCalcValue { get; set; }
        public string ItemStateCesNonAdvlAmt { get; set; }
        public string ItemStateCesNonAdvlAmtCalcValue { get; set; }
        public string ItemStateCes { get; set; }
        public string ItemStateCesCalcValue { get; set; }
        /// <summary>
        /// ItemRndOffAmt has no CalcValue partner, unlike the paired item members above.
        /// </summary>
        public string ItemRndOffAmt { get; set; }
        public string ItemBchDtls { get; set; }
        public string ItemExpDt { get; set; }
        public string ItemWrDt { get; set; }
        public string PaymentNm { get; set; }
        public string PaymentAccDet { get; set; }
        public string PaymentMode { get; set; }
        public string PaymentFinInsBr { get; set; }
        public string PaymentPayTerm { get; set; }
        public string PaymentPayInstr { get; set; }
        public string PaymentCrTrn { get; set; }
        public string PaymentDirDr { get; set; }
        public string PaymentCrDay { get; set; }
        public string PaymentPaidAmt { get; set; }
        public string PaymentPaymtDue { get; set; }
        public string ReferenceInvRm { get; set; }
        public string ReferenceInvStDt { get; set; }
        public string ReferenceInvEndDt { get; set; }
        public string ReferencePrecInvNo { get; set; }
        public string ReferencePrecInvDt { get; set; }
        public string ReferenceOthRefNo { get; set; }
        public string ReferenceRecAdvRefr { get; set; }
        public string ReferenceRecAdvDt { get; set; }
        public string ReferenceTendRefr { get; set; }
        public string ReferenceContrRefr { get; set; }
        public string ReferenceExtRefr { get; set; }
        public string ReferenceProjRefr { get; set; }
        public string ReferencePORefr { get; set; }
        public string ReferencePORefDt { get; set; }
        public string ExportShipBNo { get; set; }
        public string ExportShipBDt { get; set; }
        public string ExportPort { get; set; }
        public string ExportForCur { get; set; }
        public string ExportCntCode { get; set; }
        public string ExportCntCodeMasterId { get; set; }
        public string ExportExpDuty { get; set; }
        /// <summary>
        /// ExportType is an int here, the same type as ExportType in EWayBillExcelJSON.
        /// </summary>
        public int ExportType { get; set; }
        public string ExportRefundClaim { get; set; }
    }

    /// <summary>
    /// Every member has a counterpart of the same name and type in EInvoiceData, so an EInvoiceData
    /// value can fill one of these by copying properties by name. It leaves out the item, payment
    /// and reference members and all export members but one.
    /// </summary>
    public class EInvoiceEWayBillData
    {
        public string VoucherNo { get; set; }
        public int iDate { get; set; }
        public string VoucherDate { get; set; }
        public int VoucherType { get; set; }
        public string VoucherName { get; set; }
        public string VoucherAbbr { get; set; }
        public string BuyerMasterId { get; set; }
        public string BuyerGstin { get; set; }
        public string BuyerLglNm { get; set; }
        public string BuyerTrdNm { get; set; }
        public string BuyerAddr1 { get; set; }
        public string BuyerAddr2 { get; set; }
        public string BuyerLoc { get; set; }
        public string BuyerPin { get; set; }
        public string BuyerState { get; set; }
        public string BuyerPh { get; set; }
        public string BuyerEm { get; set; }
        public string BuyerShippingMasterId { get; set; }
        public string BuyerShippingGstin { get; set; }
        public string BuyerShippingLglNm { get; set; }
        public string BuyerShippingTrdNm { get; set; }
        public string BuyerShippingAddr1 { get; set; }
        public string BuyerShippingAddr2 { get; set; }
        public string BuyerShippingLoc { get; set; }
        public string BuyerShippingPin { get; set; }
        public string BuyerShippingState { get; set; }
        public string BuyerShippingPh { get; set; }
        public string BuyerShippingEm { get; set; }
        public string DispatchNm { get; set; }
        public string DispatchAddr1 { get; set; }
        public string DispatchAddr2 { get; set; }
        public string DispatchLoc { get; set; }
        public string DispatchPin { get; set; }
        public string DispatchStcd { get; set; }
        public string ShippingGstin { get; set; }
        public string ShippingLglNm { get; set; }
        public string ShippingTrdNm { get; set; }
        public string ShippingAddr1 { get; set; }
        public string ShippingAddr2 { get; set; }
        public string ShippingLoc { get; set; }
        public string ShippingPin { get; set; }
        public string ShippingStcd { get; set; }
        /// <summary>
        /// ExportPort is the only export member carried over from EInvoiceData.
        /// </summary>
        public string ExportPort { get; set; }
    }
}
