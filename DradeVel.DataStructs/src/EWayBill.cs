/*
 * Declares three plain data holders made only of public auto-properties, with no methods,
 * constructors or checks, so every value a caller sets is stored as given and read back unchanged.
 * EWayBillExcelJSON is the broad per-row record, mixing codes, texts, amounts, addresses and
 * status dates. EInvoiceEWayBillPrint and ClsEWayBillDetails carry smaller sets, and several of
 * their string members share names with EWayBillExcelJSON, such as EWayBillNo, EWBGenDt,
 * IRNNumber, AckNo and AckDt. No member here refers to another of these types, so any copying
 * between them is done by the caller. Unset strings stay null, unset numbers stay zero and unset
 * bools stay false.
 */
namespace DradeVel.DataStructs
{
    public partial class EWayBillExcelJSON
    {  

       
        public string sBType { get; set; }
        public int iHeaderId { get; set; }
        public string VName { get; set; }
        public int VType { get; set; }
        public string InvNo { get; set; }
        /// <summary>
        /// The invoice date is held twice, as text in InvDate and as an int in iInvDate, and
        /// nothing here keeps the two in step, so a caller that changes one has to update the other
        /// itself for them to agree.
        /// </summary>
        public string InvDate { get; set; }
        public int iInvDate { get; set; }
        public string Product { get; set; }
        public string ProductCode { get; set; }
        public string HSN { get; set; }


        /// <summary>
        /// Rates and amounts are decimal, so a value such as 0.1 is stored exactly in base ten.
        /// CGSTAmount and the other amounts are independent properties, not computed from Rate,
        /// Quantity or the rate fields, so nothing recalculates them when an input changes.
        /// </summary>
        public decimal CGST { get; set; }
        public decimal SGST { get; set; }
        public decimal IGST { get; set; }
        public decimal Cess { get; set; }
        public decimal Rate { get; set; }
        public int ValidRate { get; set; }
        public decimal Quantity { get; set; }
        public decimal CGSTAmount { get; set; }
        public decimal SGSTAmount { get; set; }
        public decimal IGSTAmount { get; set; }
        public decimal CessAmount { get; set; }
        public decimal TaxableValue { get; set; }
        public decimal OtherValueCalcValue { get; set; }
        public decimal CesNonAdValCalcValue { get; set; }

        public decimal OtherCharges { get; set; }
        /// <summary>
        /// Each bFooter flag is an int rather than a bool, so the type admits any integer, and
        /// nothing here restricts it to zero or one.
        /// </summary>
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

        public decimal RoundOff { get; set; }
        public int bFooterRoundOff { get; set; }
        /// <summary>
        /// InvValue is set directly and is not derived from TaxableValue, the tax amounts,
        /// OtherCharges, Discount or RoundOff by this class, so any agreement with them depends on
        /// the caller.
        /// </summary>
        public decimal InvValue { get; set; }


        /// <summary>
        /// Most classifications appear as a numeric code beside its text, for example
        /// SupplyTypeCode with SupplyType and SupplyTypeAbbr. Each is set separately, so a pair can
        /// disagree if only one side is updated.
        /// </summary>
        public int SupplyTypeCode { get; set; }
        public string SupplyTypeAbbr { get; set; }
        public string SupplyType { get; set; }
        public int SubTypeCode { get; set; }
        public string SubType { get; set; }
        public string SubSupplyDescription { get; set; }
        public int DocTypeCode { get; set; }
        public string DocTypeAbbr { get; set; }
        public string DocType { get; set; }
        public int TransactionTypeCode { get; set; }
        public string TransactionType { get; set; }
        public int TransModeCode { get; set; }
        public string TransMode { get; set; }
        public int ApproxKM { get; set; }
        public string TransName { get; set; }
        public string TransId { get; set; }
        public string TransDocNo { get; set; }
        /// <summary>
        /// The transport date is kept in three forms, TransDate and sTransDate as text and
        /// iTransDate as an int, with no link between them.
        /// </summary>
        public string TransDate { get; set; }
        public int iTransDate { get; set; }
        public string sTransDate { get; set; }


        public string VehicleNo { get; set; }
        public string CustName { get; set; }
        public string CustCode { get; set; }
        public string CustGSTIN { get; set; }
        public string CustAddress1 { get; set; }
        public string CustAddress2 { get; set; }
        public string CustCity { get; set; }
        public string CustPIN { get; set; }
        public string CustState { get; set; }
        public int CustStateCode { get; set; }
        /// <summary>
        /// The customer and Pref groups each carry a state code and name plus separate Actual state
        /// members, all independent properties, so one record can hold different values in each.
        /// </summary>
        public int ActualCustStateCode { get; set; }
        public string ActualCustState { get; set; }
        public string CustVenState { get; set; }
        public int CustVenStateCode { get; set; }
        public string ExpImpPointPIN { get; set; }


        public string PrefGSTIN { get; set; }
        public string PrefCompName { get; set; }
        public string PrefAddress1 { get; set; }
        public string PrefAddress2 { get; set; }
        public string PrefCity { get; set; }
        public string PrefPIN { get; set; }
        public int PrefStateCode { get; set; }
        public string PrefStateName { get; set; }
        public int ActualPrefStateCode { get; set; }
        public string ActualPrefStateName { get; set; }

        public string FUnits { get; set; }
        public string Units { get; set; }


        public string EWayBillNo { get; set; }
        public string VouPlaceofSupplyCode { get; set; }
        public string VouPlaceofSupplyName { get; set; }
        public string vehicleType { get; set; }
        public int ExportType { get; set; }
        /// <summary>
        /// fExchangeRate is 0 on a new instance, so any value read before it is set is zero.
        /// </summary>
        public decimal fExchangeRate { get; set; }
        /// <summary>
        /// The reason members are plain ints with no range defined here.
        /// </summary>
        public int UpdateVehicleReason { get; set; }
        public int CancelReason { get; set; }
        public int ExtendValidityReason { get; set; }
        public int GridRowNo { get; set; }
        public int EWBReason { get; set; }
        public int RemaingDistance { get; set; }
        /// <summary>
        /// The EWB dates are strings, so no date format is enforced by this class.
        /// </summary>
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
        public string sShipToStateCode { get; set; }
        public string sShipToCity { get; set; }
        public string sShipToPin { get; set; }

        public int iDispatchFromState { get; set; }
        public string sDispatchFromState { get; set; }
        public string sDispatchFromStateCode { get; set; }
        public string sDispatchFromCity { get; set; }
        public string sDispatchFromPin { get; set; }


        public int EInvEnabled { get; set; }
        public string IRNNumber { get; set; }
        public string AckNo { get; set; }
        public string AckDt { get; set; }
        /// <summary>
        /// These two flags are real bools, unlike the int flags above, so they default to false.
        /// </summary>
        public bool PickPinfromeInvoice { get; set; }
        public bool PickShipDetailsfromeInvoice { get; set; }

    }   

    /// <summary>
    /// Holds the values for one printout. sEWBJSON is a plain string, so its content is neither
    /// parsed nor checked here, and iDistance and iEINVEWBHSNCount default to 0 when left unset.
    /// </summary>
    public class EInvoiceEWayBillPrint
    {   
        public string sIRN { get; set; }
        public string sAckNo { get; set; }
        public string sAckDt { get; set; }
        public string sEWBJSON { get; set; }
        public int iDistance { get; set; }
        public string sEWayBillNo { get; set; }
        public string sEWayBillDate { get; set; }
        public string sEWayBillValidUpto { get; set; }
        public string sEWayBillCancelDate { get; set; }
        public int iEINVEWBHSNCount { get; set; }

    }


    /// <summary>
    /// Every member except ApprDist is a string, including the state codes actFromStateCode and
    /// actToStateCode, so numeric values must be turned into text before they are stored here.
    /// </summary>
    public class ClsEWayBillDetails
    {
        public string supType { get; set; }
        public string subType { get; set; }
        public string subSupplyDesc { get; set; }
        public string DocType { get; set; }
        public string TransactionType { get; set; }
        public string EtransType { get; set; }
        public string DocNO { get; set; }
        public string DocNODate { get; set; }
        public string CustName { get; set; }
        public string CusGSTIN { get; set; }
        public string CusAddr { get; set; }
        public string CusPlace { get; set; }
        public string CusPincode { get; set; }
        public string actFromStateCode { get; set; }
        public string Cusstate { get; set; }
        public string PrfName { get; set; }
        public string PrfGSTIN { get; set; }
        public string PrfAddr { get; set; }
        public string PrfPlace { get; set; }
        public string PrfPincode { get; set; }
        public string actToStateCode { get; set; }
        public string Prfstate { get; set; }
        public string TransMode { get; set; }
        public string TransName { get; set; }
        public string TransId { get; set; }
        public string VehNo { get; set; }
        /// <summary>
        /// ApprDist is the only int member and defaults to 0.
        /// </summary>
        public int ApprDist { get; set; }
        public string TransDoc { get; set; }
        public string TransDate { get; set; }
        public string vehicleType { get; set; }
        public string EWayBillNo { get; set; }
        public string EWBGenDt { get; set; }
        public string EWBValiduptoDt { get; set; }
        public string EWBCancelDt { get; set; }
        public string IRNNumber { get; set; }
        public string AckNo { get; set; }
        public string AckDt { get; set; }
    }
}
