namespace TelsaRix.Schema.Models.GSTR9
{
    /// <summary>
    /// Table 14 of GSTR-9: differential tax paid on the amendments, per head.
    /// </summary>
    public class Table14
    {
        public TaxpayablePaidTaxes iamt { get; set; }
        public TaxpayablePaidTaxes camt { get; set; }
        public TaxpayablePaidTaxes samt { get; set; }
        public TaxpayablePaidTaxes csamt { get; set; }
        public TaxpayablePaidTaxes intr { get; set; }
    }
}
