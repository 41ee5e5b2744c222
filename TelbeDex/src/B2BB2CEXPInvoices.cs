namespace TelbeDex
{
    /// <summary>
    /// The names the GSTR-1 screen (015's grdMainGSTR1) reads and sets on an invoice row. Those
    /// that are other names of the row's own fields hand on to them.
    /// </summary>
    public partial class B2BB2CEXPInvoices
    {
        public string VoucherNo { get => InvNo; set => InvNo = value; }
        public string InvoiceNo { get => InvNo; set => InvNo = value; }
        public int VoucherType { get => VType; set => VType = value; }
        public string Date { get => InvDate; set => InvDate = value; }
        public double Invoicevalue { get => InvValue; set => InvValue = value; }
        public double Amount { get => InvValue; set => InvValue = value; }
        public string PartyGSTIN { get => GSTIN; set => GSTIN = value; }
        public string Placeofsupply { get => PlaceofSupply; set => PlaceofSupply = value; }
        public string ReversedCharge { get => ReverseCharge; set => ReverseCharge = value; }
        public double Qty { get => Quantity; set => Quantity = value; }
        public double TAXABLE { get => TaxableValue; set => TaxableValue = value; }
        public string Partyname { get => CustomerVendor; set => CustomerVendor = value; }
        public string Phone { get; set; }
        public string Description { get; set; }
        public string UQC { get; set; }
        public string ActualVoucherNo { get; set; }
        // the invoice's nil-rated, exempted and non-GST values the NIL section totals
        public double Nilrated { get; set; }
        public double Exempted { get; set; }
        public double NonGST { get; set; }
        public bool IsUploaded { get; set; }
        public bool IsCancelled { get; set; }
        // the bill type the GSTR-4 offline summary (016's GSTR4OfflineW.JsonExcelRowUpdates) counts a small B2C bill by
        public string BillType { get; set; }
    }
}
