namespace TelsaRix.Schema.Models.GSTR9A
{
    /// <summary>
    /// Taxable value with the integrated tax and cess of a row (imports of goods and services, which bear no central or state tax).
    /// </summary>
    public class TaxableSemiTaxes
    {
        public decimal txval { get; set; }
        public decimal iamt { get; set; }
        public decimal csamt { get; set; }
    }
}
