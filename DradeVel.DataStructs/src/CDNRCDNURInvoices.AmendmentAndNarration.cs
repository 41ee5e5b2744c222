namespace DradeVel.DataStructs
{
    /// <summary>
    /// The note-row names 016's GSTR1W.NoteAndB2CLists groups and copies (see TelbeDex's B2BB2CEXPInvoices),
    /// and the note's narration.
    /// </summary>
    public partial class CDNRCDNURInvoices
    {
        public string PrvInvoiceNo { get; set; }
        public string PrvInvoiceDate { get; set; }
        public string PrvGSTIN { get; set; }
        public bool IsRegOriginnal { get; set; }
        public string Narration { get; set; }
    }
}
