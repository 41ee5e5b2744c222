namespace TelsaRix.Schema.Models.GSTR9A
{
    /// <summary>
    /// Tax payable of table 9: the four tax heads, interest and late fee.
    /// </summary>
    public class TaxPayPaidTaxes
    {
        public decimal iamt { get; set; }
        public decimal camt { get; set; }
        public decimal samt { get; set; }
        public decimal csamt { get; set; }
        public decimal intr { get; set; }
        public decimal fee { get; set; }
    }
}
