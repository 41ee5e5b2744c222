namespace DradeVel.DataStructs
{
    /// <summary>
    /// The members of EWayBillExcelJSON (014) that the e-way bill screen's Display step groups the
    /// rows by: a document is one (iGroupId, docNo), its lines are merged on the header fields below.
    /// The e-way bill query (BLPreferences.GetEWayBillExcelJSONData) gives the document as VType,
    /// InvNo and InvDate, which the screen's other steps match documents on: iGroupId, docNo and
    /// docDate read those; it gives no column of the other names, so they keep their defaults.
    /// </summary>
    public partial class EWayBillExcelJSON
    {
        public int iGroupId { get { return VType; } }
        public string docNo { get { return InvNo; } }
        public string docDate { get { return InvDate; } }
        public decimal OtherValue { get; set; }
        public string SubSupplyType { get; set; }
        public string GSTIN { get; set; }
        public string TradeName { get; set; }
        public string ShippedGSTIN { get; set; }
        public string ShippedTradeName { get; set; }
        public int DispatchStateCode { get; set; }
        public string DispatchAddress1 { get; set; }
        public string DispatchAddress2 { get; set; }
        public string DispatchAddress3 { get; set; }
        public string DispatchStateName { get; set; }
        public string DispatchPincode { get; set; }
        public string transMode { get; set; }
        public string transDistance { get; set; }
        public string vehicleNumber { get; set; }
        public string transporterName { get; set; }
        public string transporterId { get; set; }
        public long lPartyId { get; set; }
        public string fromLegalName { get; set; }
        public string fromTradeName { get; set; }
        public string fromAddress1 { get; set; }
        public string fromAddress2 { get; set; }
        public string fromAddress3 { get; set; }
        public string fromStateName { get; set; }
        public string fromZIP { get; set; }
        public int fromStateCode { get; set; }
        public string toLegalName { get; set; }
        public string toTradeName { get; set; }
        public string toGstIn { get; set; }
        public string toAddress1 { get; set; }
        public string toAddress2 { get; set; }
        public string toAddress3 { get; set; }
        public string toStateName { get; set; }
        public string toZIP { get; set; }
        public int toStateCode { get; set; }
        public string BillFromGSTINPin { get; set; }
        public string BillFromMobile { get; set; }
        public string BillFromAdd1 { get; set; }
        public string BillFromAdd2 { get; set; }
        public string BillFromPlace { get; set; }
        public string BillFromLoc { get; set; }
        public string Addldetail1 { get; set; }
        public string ServiceName { get; set; }
        public string ServiceCode { get; set; }
        public int fIsLineWise { get; set; }
        public int iLineNo { get; set; }
        public int Distance { get; set; }
        public string Userdef1 { get; set; }
        public string Userdef2 { get; set; }
        public string Userdef3 { get; set; }
        public string Userdef4 { get; set; }
        public string Justification { get; set; }
        public decimal CondnAmt { get; set; }
        public bool bperspective { get; set; }
        public bool bDistance { get; set; }
        public string stransid { get; set; }
        public string stransformno { get; set; }
        public string sCurrency { get; set; }
        public long lDocId { get; set; }
    }
}
