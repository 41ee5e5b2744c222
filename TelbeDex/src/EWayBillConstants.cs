/*
 * Defines the data shapes for e-way bill work: header, address lists, item lines, tax totals, a
 * wide flat row, and two types for printed layouts. None of them computes anything; callers copy
 * amounts, rates, codes and flags in and out. Dates are carried as strings rather than DateTime,
 * so no type here parses or checks a date format. EWayBillHeader owns one EWBAddress and
 * EWayBillConsolidatePrint owns a list of ConsolidatedItemDetails; both stay null until assigned.
 */
using System;
using System.Collections.Generic;

namespace TelbeDex
{
    /// <summary>
    /// Every member is a string, including ApproxKM, TransMode and SupplyType, which EWayBillHeader
    /// types as Int32; TransNameCol, ExpImpPointPin, BillNo and BillDate have no same-named
    /// counterpart in EWayBillHeader.
    /// </summary>
    public class EWayBillHeaderFNames
    {
        //Header
        public string eTransType { get; set; }
        public string TransMode { get; set; }
        public string VehicleNo { get; set; }
        public string ApproxKM { get; set; }
        public string EWaybillNo { get; set; }
        public string TransName { get; set; }
        public string TransNameCol { get; set; }
        public string TransId { get; set; }
        public string TransDocNo { get; set; }
        public string TransDate { get; set; }
        public string SupplyType { get; set; }
        public string SubType { get; set; }
        public string DocType { get; set; }
        public string TransactionType { get; set; }
        public string SubSupplyDescription { get; set; }

        //MeAddress
        public string PIN { get; set; }
        public string ExpImpPointPin { get; set; }
        public string GSTIN { get; set; }

        //Extrafields
        public string BillNo { get; set; }
        public string BillDate { get; set; }
        public string ShipToState { get; set; }
        public string ShipToCity { get; set; }
        public string ShipToPin { get; set; }
        public string DispatchFromState { get; set; }
        public string DispatchFromCity { get; set; }
        public string DispatchFromPin { get; set; }
    }
    /// <summary>
    /// Several codes appear twice, as an Int32 (eTransType, TransMode, SupplyType, SubType,
    /// DocType, TransactionType) and as a string with an s prefix. Nothing here keeps each pair in
    /// step, so a caller that changes one must set the other too.
    /// </summary>
    public class EWayBillHeader
    {
        public Int32 eTransType { get; set; }
        public string seTransType { get; set; }
        public Int32 TransMode { get; set; }
        public string sTransMode { get; set; }
        public string VehicleNo { get; set; }
        public Int32 ApproxKM { get; set; }
        public string EWaybillNo { get; set; }
        public string TransName { get; set; }
        public string TransId { get; set; }
        public string TransDocNo { get; set; }
        public string TransDate { get; set; }
        public Int32 SupplyType { get; set; }
        public Int32 SubType { get; set; }
        public Int32 DocType { get; set; }
        public string sSupplyType { get; set; }
        public string sSubType { get; set; }
        public string sSubSupplyDesc { get; set; }
        public string sDocType { get; set; }
        public Int32 TransactionType { get; set; }
        public string sTransactionType { get; set; }
        /// <summary>
        /// Ship-to and dispatch-from states are each stored as an Int32 plus a string name, while
        /// city and PIN are strings only, so a PIN with leading zeros keeps them.
        /// </summary>
        public Int32 iShipToState { get; set; }
        public string sShipToState { get; set; }
        public string sShipToCity { get; set; }
        public string sShipToPin { get; set; }
        public Int32 iDispatchFromState { get; set; }
        public string sDispatchFromState { get; set; }
        public string sDispatchFromCity { get; set; }
        public string sDispatchFromPin { get; set; }
        public string PIN { get; set; }
        public string GSTIN { get; set; }        
        public Int32 InvoiceType { get; set; }
        public string InvoiceNo { get; set; }
        public string DocumentNo { get; set; }
        public string InvoiceDate { get; set; }
        public string BusinessType { get; set; }
        public Int32 ExportType { get; set; }
        public string PrefGSTIN { get; set; }
        public string PrefPIN { get; set; }
        public string ExpImpState { get; set; }
        public string ExpImpStateCode { get; set; }
        public Int32 EWBReason { get; set; }
        public string TripsheetNo { get; set; }
        /// <summary>
        /// This spelling is repeated in EWayBillExcelJSON, so renaming it in one type breaks any
        /// copy that matches properties by name.
        /// </summary>
        public Int32 RemaingDistance { get; set; }
        /// <summary>
        /// Validity, generation and cancel dates are plain strings, so an empty or malformed value
        /// is stored as given.
        /// </summary>
        public string EWBValiduptoDt { get; set; }
        public string EWBGenDt { get; set; }
        public string EWBCancelDt { get; set; }
       
        /// <summary>
        /// Reference-type auto-property with no initializer; it is null until a caller assigns an
        /// EWBAddress, so readers must check before indexing its lists.
        /// </summary>
        public EWBAddress EWBAddress { get; set; }
    }
    /// <summary>
    /// Three independent string lists; each is null until set, and their lengths and line order are
    /// whatever the caller adds.
    /// </summary>
    public class EWBAddress
    {        
            public List<string> METag { get; set; }
            public List<string> Customer { get; set; }
            public List<string> ShippingTag { get; set; }
    }
    /// <summary>
    /// One item line with quantity, taxable value, GST rates with matching amounts, and adjustments
    /// such as round off, other charges, discount and cesses. Each adjustment is followed by an int
    /// bFooter… field rather than a bool, so it can hold values other than 0 and 1.
    /// </summary>
    public class EWayBillBody
    {
        public string sProduct { get; set; }
        public string ProductCode { get; set; }
        public string sHSN { get; set; }
        public decimal dQuantity { get; set; }
        public string sUnits { get; set; }
        public decimal dTaxableValue { get; set; }
        public decimal RoundOff { get; set; }
        public int bFooterRoundOff { get; set; }
        public decimal OtherCharges { get; set; }
        public int bFooterOthChg { get; set; }
        public decimal Discount { get; set; }
        public int bFooterDiscount { get; set; }
        public decimal CesNonAdValRate { get; set; }
        public decimal CesNonAdVal { get; set; }
        public int bFooterCesNonAdVal { get; set; }
        public decimal StateCesRate { get; set; }
        public decimal StateCesAmt { get; set; }
        public int bFooterStateCes { get; set; }
        public decimal StateCesNonAdvlAmt { get; set; }
        public int bFooterStateCesNonAdvlAmt { get; set; }
        /// <summary>
        /// Rates (dCGST, dSGST, dIGST, dCess) and amounts (d…Amt) are separate decimals that
        /// nothing derives from each other, so changing a rate leaves its amount as it was.
        /// </summary>
        public decimal dRate { get; set; }
        public decimal dCGST { get; set; }
        public decimal dSGST { get; set; }
        public decimal dIGST { get; set; }
        public decimal dCess { get; set; }
        public decimal dCGSTAmt { get; set; }
        public decimal dSGSTAmt { get; set; }
        public decimal dIGSTAmt { get; set; }
        public decimal dCessAmt { get; set; }
    }
    /// <summary>
    /// ShowContent is a bool but SendSMS is an int, so SendSMS can carry more than two states.
    /// </summary>
    public class ValidateMultiEntityTag
    {
        public string Name { get; set; }
        public string Code { get; set; }
        public string Mobile { get; set; }
        public string PIN { get; set; }
        public bool ShowContent { get; set; }
        public int SendSMS { get; set; }
    }
    /// <summary>
    /// Holds TaxableValue and TaxableAmount as two separate decimals beside each tax's rate and
    /// amount; all start at 0, and none is computed from the others.
    /// </summary>
    public class EWayBillTaxes
    {
        public decimal CGST { get; set; }
        public decimal SGST { get; set; }
        public decimal IGST { get; set; }
        public decimal Cess { get; set; }
        public decimal CGSTAmount { get; set; }
        public decimal SGSTAmount { get; set; }
        public decimal IGSTAmount { get; set; }
        public decimal CessAmount { get; set; }
        public decimal TaxableValue { get; set; }
        public decimal TaxableAmount { get; set; }
    }
    /// <summary>
    /// Flat object with no nested types: item fields (BodyId, Product, HSN, Quantity) sit beside
    /// header, supplier (Pref…), customer (Cust…), transport and tax fields, so one instance
    /// carries all of them together.
    /// </summary>
    public class EWayBillExcelJSON
    {
        public Int32 BodyId { get; set; }
        public string sBType { get; set; }
        public Int32 VType { get; set; }
        public string InvNo { get; set; }
        public string InvDate { get; set; }
        public Int32 TypeofTaxpayers { get; set; }
        public string Product { get; set; }
        public string ProductCode { get; set; }
        public int UpdateFAInv { get; set; }
        public string HSN { get; set; }
        public decimal CGST { get; set; }
        public decimal SGST { get; set; }
        public decimal IGST { get; set; }
        public decimal Cess { get; set; }
        public decimal Rate { get; set; }
        public int ValidRate { get; set; }
        public decimal Quantity { get; set; }
        //calc purpose
        public decimal CGSTAmount { get; set; }
        public decimal SGSTAmount { get; set; }
        public decimal IGSTAmount { get; set; }
        public decimal CessAmount { get; set; }
        public decimal TaxableValue { get; set; }
        public decimal InvValue { get; set; }
        public decimal OtherValueCalcValue { get; set; }
        public decimal CesNonAdValCalcValue { get; set; }
        //old item      
        public decimal OtherCharges { get; set; }
        public int bFooterOthChg { get; set; }
        public decimal Discount { get; set; }
        public int bFooterDiscount { get; set; }
        public decimal CesNonAdValRate { get; set; }
        public decimal CesNonAdVal { get; set; }
        public int bFooterCesNonAdVal { get; set; }
        public decimal StateCesRate { get; set; }
        public decimal StateCesAmt { get; set; }
        public int bFooterStateCes { get; set; }
        public decimal StateCesNonAdvlAmt { get; set; }
        public int bFooterStateCesNonAdvlAmt { get; set; }
        public decimal RoundOff { get; set; }
        public int bFooterRoundOff { get; set; }

        /// <summary>
        /// Supply type, sub type, document type, transaction type and transport mode each have an
        /// Int32 …Code plus a string name, and supply and document type also have an …Abbr; none of
        /// these is checked against the others.
        /// </summary>
        public Int32 SupplyTypeCode { get; set; }
        public string SupplyTypeAbbr { get; set; }
        public string SupplyType { get; set; }

        public Int32 SubTypeCode { get; set; }
        public string SubType { get; set; }
        public string SubSupplyDescription { get; set; }
        public Int32 DocTypeCode { get; set; }
        public string DocTypeAbbr { get; set; }
        public string DocType { get; set; }
        public Int32 TransactionTypeCode { get; set; }
        public string TransactionType { get; set; }
        public Int32 TransModeCode { get; set; }
        public string TransMode { get; set; }
        public Int32 ApproxKM { get; set; }
        public string TransName { get; set; }
        public string TransId { get; set; }
        public string TransDocNo { get; set; }
        public string TransDate { get; set; }
        public string VehicleNo { get; set; }
        public string CustName { get; set; }
        public string CustCode { get; set; }
        public string CustGSTIN { get; set; }
        public string CustAddress1 { get; set; }
        public string CustAddress2 { get; set; }
        public string CustCity { get; set; }
        public string CustPIN { get; set; }
        public string CustState { get; set; }
        /// <summary>
        /// Customer state is held three ways (CustState/CustStateCode,
        /// ActualCustState/ActualCustStateCode, CustVenState/CustVenStateCode), each pair
        /// independent, so they can differ within one row.
        /// </summary>
        public int CustStateCode { get; set; }
        public int ActualCustStateCode { get; set; }
        public string ActualCustState { get; set; }
        public string CustVenState { get; set; }
        public Int32 CustVenStateCode { get; set; }
        public string ExpImpPointPIN { get; set; }
        public string PrefGSTIN { get; set; }
        public string PrefCompName { get; set; }
        public string PrefAddress1 { get; set; }
        public string PrefAddress2 { get; set; }
        public string PrefCity { get; set; }
        public string PrefPIN { get; set; }
        /// <summary>
        /// The supplier state likewise has a plain pair and an Actual… pair, set separately.
        /// </summary>
        public Int32 PrefStateCode { get; set; }
        public string PrefStateName { get; set; }
         public Int32 ActualPrefStateCode { get; set; }
        public string ActualPrefStateName { get; set; }
        public string FUnits { get; set; }
        public string Units { get; set; }
        public string EWayBillNo { get; set; }
        public string VName { get; set; }
        public Int32 ExHeaderId { get; set; }
        public string HdrTblName { get; set; }

        //new field
        public string VouPlaceofSupplyCode { get; set; }
        public string VouPlaceofSupplyName { get; set; }
        public string vehicleType { get; set; }
        public Int32 ExportType { get; set; }
        public string ExpImpState { get; set; }
        public int ExpImpStateCode { get; set; }
        /// <summary>
        /// The update, cancel, extend-validity and EWBReason values are Int32 codes that read 0
        /// when unset.
        /// </summary>
        public Int32 UpdateVehicleReason { get; set; }
        public Int32 CancelReason { get; set; }
        public Int32 ExtendValidityReason { get; set; }
        public Int32 GridRowNo { get; set; }
        public Int32 EWBReason { get; set; }
        public Int32 RemaingDistance { get; set; }
        public string EWBGenDt { get; set; }
        public string EWBValiduptoDt { get; set; }
        public string EWBCancelDt { get; set; }
        public string EWBRejectDt { get; set; }
        public string TripsheetNo { get; set; }
        public string TripsheetDt { get; set; }
        public int iTypeOfVoucher { get; set; }
        public string fromPlace { get; set; }
        public int fromState { get; set; }
        public int iShipToState { get; set; }
        public string sShipToState { get; set; }
        public string sShipToCity { get; set; }
        public string sShipToPin { get; set; }
        public int iDispatchFromState { get; set; }
        public string sDispatchFromState { get; set; }
        public string sDispatchFromCity { get; set; }
        public string sDispatchFromPin { get; set; }
        /// <summary>
        /// EInvEnabled is an int, while IRNNumber, AckNo and AckDt are strings that stay null
        /// unless set.
        /// </summary>
        public int EInvEnabled { get; set; }
        public string IRNNumber { get; set; }
        public string AckNo { get; set; }
        public string AckDt { get; set; }
        /// <summary>
        /// Two bool switches that default to false; nothing in this type acts on them.
        /// </summary>
        public bool PickPinfromeInvoice { get; set; }
        public bool PickShipDetailsfromeInvoice { get; set; }
    }

    /// <summary>
    /// sEWBJSON is held as a plain string that nothing here parses; the dates are strings too, and
    /// only the distance and the HSN count are Int32.
    /// </summary>
    public class EInvoiceEWayBillPrint
    {
        public string sIRN { get; set; }
        public string sAckNo { get; set; }
        public string sAckDt { get; set; }
        public string sEWBJSON { get; set; }
        public Int32 iDistance { get; set;}
        public string sEWayBillNo { get; set; }
        public string sEWayBillDate { get; set; }
        public string sEWayBillValidUpto { get; set; }
        public string sEWayBillCancelDate { get; set; }
        public Int32 iEINVEWBHSNCount { get; set; }
    }

    /// <summary>
    /// Every header value, including Date, is a string; ItemDetails is null until a list is
    /// assigned.
    /// </summary>
    public class EWayBillConsolidatePrint
    {
        public string ConsolidatedEWayBillNo { get; set; }
        public string Date { get; set; }
        public string TransporterID { get; set; }
        public string VehicleNo { get; set; }
        public string From { get; set; }
        public string Mode { get; set; }
        public List<ConsolidatedItemDetails> ItemDetails { get; set; }
    }

    /// <summary>
    /// Value is a string, not a decimal, so a number must be turned into text to be stored here and
    /// parsed back before it can be summed.
    /// </summary>
    public class ConsolidatedItemDetails
    {
        public string EWaybillNoDate { get; set; }
        public string EWaybillBy { get; set; }
        public string DocumentNoDate { get; set; }
        public string Value { get; set; }
        public string To { get; set; }
        public string ValidTillDate { get; set; }
    }
}
