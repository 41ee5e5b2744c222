namespace TelsaRix.Schema.Models.GSTR9A
{
    /// <summary>
    /// Taxable value with the four tax heads of a row (tables 7 and 8, the supplies from
    /// registered and unregistered suppliers).
    /// </summary>
    public class TaxableTaxes
    {
        public decimal txval { get; set; }
        public decimal camt { get; set; }
        public decimal samt { get; set; }
        public decimal iamt { get; set; }
        public decimal csamt { get; set; }
    }
}
