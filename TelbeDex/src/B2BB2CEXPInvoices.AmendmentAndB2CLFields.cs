namespace TelbeDex
{
    /// <summary>
    /// The invoice-row names 016's GSTR1W.NoteAndB2CLists (the GSTR-1 B2CL lists and their amended form) reads
    /// and sets and no row type held: the original invoice an amendment replaces and whether the
    /// original was to a registered party; the invoice's type (3: to a consumer), whether its party
    /// is registered (1, or no value), the party's country and the product's GST category (Nil,
    /// Non-GST, Exempted) that pick the B2CL lines, the row's ProdCategory under another name. Nothing
    /// in the sources fills the others.
    /// </summary>
    public partial class B2BB2CEXPInvoices
    {
        public string PrvInvoiceNo { get; set; }
        public string PrvInvoiceDate { get; set; }
        public string PrvGSTIN { get; set; }
        public bool IsRegOriginnal { get; set; }
        public int InvoiceType { get; set; }
        public int? IsRegistered { get; set; }
        public string OrgCountry { get; set; }
        public string ProductCategory { get => ProdCategory; set => ProdCategory = value; }
    }
}
