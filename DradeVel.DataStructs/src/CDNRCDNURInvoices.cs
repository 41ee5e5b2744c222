namespace DradeVel.DataStructs
{
    /// <summary>
    /// The names the GSTR-1 screen (015's grdMainGSTR1) reads and sets on a note row. Those that
    /// are other names of the row's own fields hand on to them.
    /// </summary>
    public partial class CDNRCDNURInvoices
    {
        public string VoucherNo { get => InvNo; set => InvNo = value; }
        public int VoucherType { get => VType; set => VType = value; }
        public string Date { get => InvDate; set => InvDate = value; }
        public string PartyGSTIN { get => GSTIN; set => GSTIN = value; }
        public string Partyname { get => CustomerVendor; set => CustomerVendor = value; }
        public string Reason { get => ReasonIssueNote; set => ReasonIssueNote = value; }
        public string OriginalInvoiceNumber { get => OriginalInvNo; set => OriginalInvNo = value; }
        public string OriginalInvoiceDate { get => OriginalInvDate; set => OriginalInvDate = value; }
        public double Total { get => InvValue; set => InvValue = value; }
        public double CessAmount { get => Cess; set => Cess = value; }
        public double CGSTAmount { get => CGST; set => CGST = value; }
        public double SGSTAmount { get => SGST; set => SGST = value; }
        public double IGSTAmount { get => IGST; set => IGST = value; }
        public string ActualVoucherNo { get; set; }
        public string InvType { get; set; }
        public bool IsRevised { get; set; }
        public bool IsStripeCanceled { get; set; }
        public string B2BUR { get; set; }
        public string Period { get; set; }
        // the registered note's own figures beside the unregistered ones (NR…)
        public string NRInvType { get; set; }
        public double NRInvValue { get; set; }
        public string NRPlaceofSupply { get; set; }
        public string NRReverseCharge { get; set; }
        public double NRTaxableValue { get; set; }
        public double NRCGSTAmount { get; set; }
        public double NRSGSTAmount { get; set; }
        public double NRIGSTAmount { get; set; }
        public double NRCess { get; set; }
    }
}
