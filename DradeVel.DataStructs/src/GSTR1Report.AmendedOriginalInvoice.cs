namespace DradeVel.DataStructs
{
    /// <summary>
    /// The amendment names 016's GSTR1W.NoteAndB2CLists copies onto a report row (see TelbeDex's
    /// B2BB2CEXPInvoices): the original invoice and whether its party was registered.
    /// </summary>
    public partial class GSTR1Report
    {
        public string PrvInvoiceNo { get; set; }
        public string PrvInvoiceDate { get; set; }
        public string PrvGSTIN { get; set; }
        public bool IsRegOriginnal { get; set; }
    }
}
