namespace TelsaRix.Schema.Models.GSTR2A
{
    /// <summary>
    /// A supplier's GSTR-2A credit/debit notes: the supplier's GSTR-3B filing status and the
    /// return period the download asked for, as for its invoices (B2B_Inward).
    /// </summary>
    public partial class CDN_Inward
    {
        public string cfs3b { get; set; }

        public string retperiod { get; set; }
    }
}
