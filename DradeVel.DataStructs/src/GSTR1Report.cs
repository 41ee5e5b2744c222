namespace DradeVel.DataStructs
{
    /// <summary>
    /// The names the GSTR-1 screen (015's grdMainGSTR1) reads and sets on a report row. Those that
    /// are other names of the row's own fields (the names its report load fills) hand on to them.
    /// </summary>
    public partial class GSTR1Report
    {
        public string VoucherNo { get => InvNo; set => InvNo = value; }
        public int VoucherType { get => VType; set => VType = value; }
        public string Date { get => InvDate; set => InvDate = value; }
        public double Amount { get => InvValue; set => InvValue = value; }
        public string PartyGstNo { get => GSTIN; set => GSTIN = value; }
        public string PartyState { get => PlaceofSupply; set => PlaceofSupply = value; }
        public string flag { get => Flag; set => Flag = value; }
        public string GSTRate { get; set; }
        public double RateofIGST { get; set; }
        public double RateofCGST { get; set; }
        public double RateofSGST { get; set; }
        public double RateofCess { get; set; }
        public bool IsRevised { get; set; }
        public bool IsB2BCredit { get; set; }
        public bool IsB2CLCredit { get; set; }
        public bool IsCDNRCredit { get; set; }
        public bool IsCDNUCredit { get; set; }
        public bool IsEXPCredit { get; set; }
        public string OriginalInvoiceNumber { get; set; }
        public string OriginalInvoiceDate { get; set; }
        public string AdjInvNo { get; set; }
        public string AdjInvDate { get; set; }
        public string DocType { get; set; }
        public string InvType { get; set; }
        public string Nt_typ { get; set; }
        public string PreGST { get; set; }
        public string ReasonIssueNote { get; set; }
        public string URType { get; set; }
        public int iPlaceofSupply { get; set; }
        public string Type { get; set; }
        // the section's JSON amounts, kept apart from the report's own as pos/inum/idt are
        public decimal val { get; set; }
        public decimal rt { get; set; }
        public decimal txval { get; set; }
        public decimal iamt { get; set; }
        public decimal camt { get; set; }
        public decimal samt { get; set; }
        public decimal csamt { get; set; }
    }
}
