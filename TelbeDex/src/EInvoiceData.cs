/*
 * Flattens one voucher line into a single record: header values, buyer and buyer-shipping parties,
 * dispatch and shipping addresses, one item with its amounts, then payment, reference and export
 * details. Nearly every value is a string, including quantities, prices and rates, so any
 * arithmetic needs parsing first. The class has no behaviour, and unset properties read null or 0.
 */
namespace TelbeDex
{
    public class EInvoiceData
    {
        /// <summary>
        /// BodyId is an int key, while VoucherNo is text; the two are independent properties.
        /// </summary>
        public int BodyId { get; set; }
        public string VoucherNo { get; set; }
        /// <summary>
        /// The date appears twice, as int iDate and string VoucherDate; they are assigned
        /// separately and never checked against each other.
        /// </summary>
        public int iDate { get; set; }
        public string VoucherDate { get; set; }
        public int VoucherType { get; set; }
        public string VoucherName { get; set; }
        public string VoucherAbbr { get; set; }
        public int iFaTag { get; set; }
        public int TypeofTaxpayers { get; set; }
        public int iProductCategory { get; set; }
        /// <summary>
        /// IsServc is a string, not a bool, so tests on it compare text.
        /// </summary>
        public string IsServc { get; set; }
        public string POS { get; set; }
        public string TransCategory { get; set; }

        /// <summary>
        /// The buyer block and the buyer-shipping block below have the same eleven fields, as does
        /// EInvoiceEWayBillData. A change to one block usually needs the same change in the others.
        /// </summary>
        public string BuyerMasterId { get; set; }
        public string BuyerGstin { get; set; }
        public string BuyerLglNm { get; set; }
        public string BuyerTrdNm { get; set; }
        public string BuyerAddr1 { get; set; }
        public string BuyerAddr2 { get; set; }
        public string BuyerLoc { get; set; }
        /// <summary>
        /// Pins are strings here, which keeps leading zeros; DispatchPin in EInvoicePreferencesData
        /// is an int, so moving a value between them needs conversion and loses any leading zero.
        /// </summary>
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

        /// <summary>
        /// Dispatch has six fields and ends with a state code (Stcd), while the buyer blocks carry
        /// State plus phone and email, so the blocks cannot be copied into each other field for
        /// field.
        /// </summary>
        public string DispatchNm { get; set; }
        public string DispatchAddr1 { get; set; }
        public string DispatchAddr2 { get; set; }
        public string DispatchLoc { get; set; }
        public string DispatchPin { get; set; }
        public string DispatchStcd { get; set; }

        /// <summary>
        /// This shipping block is separate from the BuyerShipping properties. It has eight fields,
        /// no master id, phone or email, and a state code rather than a state.
        /// </summary>
        public string ShippingGstin { get; set; }
        public string ShippingLglNm { get; set; }
        public string ShippingTrdNm { get; set; }
        public string ShippingAddr1 { get; set; }
        public string ShippingAddr2 { get; set; }
        public string ShippingLoc { get; set; }
        public string ShippingPin { get; set; }
        public string ShippingStcd { get; set; }

        /// <summary>
        /// Most item amounts come in pairs, a base property and a CalcValue twin, both strings.
        /// Nothing here computes one from the other or keeps them equal.
        /// </summary>
        public string ItemMasterId { get; set; }
        public string ItemPrdNm { get; set; }
        public string ItemPrdDesc { get; set; }
        public string ItemHsnCd { get; set; }
        public string ItemBarCde { get; set; }
        /// <summary>
        /// Base, billed and free quantities are strings, so a consumer can tell "0" apart from an
        /// empty or null value.
        /// </summary>
        public string ItemBaseQty { get; set; }
        public string ItemQty { get; set; }
        public string ItemFreeQty { get; set; }
        public string ItemUnit { get; set; }
        public string ItemConvUnitDesc { get; set; }
        public string ItemUnitDesc { get; set; }
        public string UnitDesc { get; set; }
        public string ItemUnitPrice { get; set; }
        public string ItemDiscount { get; set; }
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
        public string ItemCesNonAdVal { get; set; }
        public string ItemCesNonAdValCalcValue { get; set; }
        public string ItemStateCesNonAdvlAmt { get; set; }
        public string ItemStateCesNonAdvlAmtCalcValue { get; set; }
        public string ItemStateCes { get; set; }
        public string ItemStateCesCalcValue { get; set; }
        public string ItemRndOffAmt { get; set; }
        public string ItemRndOffAmtCalcValue { get; set; }

        /// <summary>
        /// Batch, expiry and warranty values are typed object, so they can hold any value,
        /// including a nested object; consumers must check the runtime type before use.
        /// </summary>
        public object ItemBchDtls { get; set; }
        public object ItemExpDt { get; set; }
        public object ItemWrDt { get; set; }

        public string ItemTotAmt { get; set; }
        public string ItemTotAmtCalcValue { get; set; }


        /// <summary>
        /// Payment values are all strings, including paid amount and credit days.
        /// </summary>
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

        /// <summary>
        /// Reference numbers and their dates are all held as strings.
        /// </summary>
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
        /// <summary>
        /// ExportForCur is object while the other export values are strings, and ExportType is this
        /// block's only int, reading 0 when unset.
        /// </summary>
        public object ExportForCur { get; set; }
        public string ExportCntCode { get; set; }
        public string ExportExpDuty { get; set; }
        public int ExportType { get; set; }
        public string ExportRefundClaim { get; set; }
    }
}
