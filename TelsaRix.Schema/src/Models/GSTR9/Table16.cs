namespace TelsaRix.Schema.Models.GSTR9
{
    /// <summary>
    /// Table 16 of GSTR-9: supplies from composition taxpayers, deemed supplies and goods sent on approval.
    /// </summary>
    public class Table16
    {
        public TaxableValueTax comp_supp { get; set; }
        public TaxableTaxes deemed_supp { get; set; }
        public TaxableTaxes not_returned { get; set; }
    }
}
