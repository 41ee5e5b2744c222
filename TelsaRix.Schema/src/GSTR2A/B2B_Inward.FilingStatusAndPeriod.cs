namespace TelsaRix.Schema.Models.GSTR2A
{
    /// <summary>
    /// A supplier's GSTR-2A invoices as the portal gives them: the supplier's GSTR-3B filing
    /// status (cfs3b, beside its GSTR-1 status cfs) and the return period the download asked for,
    /// which the screens and 032 stamp on each supplier after the download.
    /// </summary>
    public partial class B2B_Inward
    {
        public string cfs3b { get; set; }

        public string retperiod { get; set; }
    }
}
