namespace TelsaRix.Schema.Models.GSTR9
{
    /// <summary>
    /// Tables 10 to 13 of GSTR-9: amendments of the previous year declared in the next.
    /// </summary>
    public class Table10
    {
        public TaxableTaxes dbn_amd { get; set; }
        public TaxableTaxes cdn_amd { get; set; }
        public Taxes itc_rvsl { get; set; }
        public Taxes itc_availd { get; set; }
    }
}
