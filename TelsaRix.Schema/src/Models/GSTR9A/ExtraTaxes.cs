namespace TelsaRix.Schema.Models.GSTR9A
{
    /// <summary>
    /// The four tax heads of a refund or demand row (table 15) with its interest, penalty and late fee.
    /// </summary>
    public class ExtraTaxes
    {
        public decimal iamt { get; set; }
        public decimal camt { get; set; }
        public decimal samt { get; set; }
        public decimal csamt { get; set; }
        public decimal intr { get; set; }
        public decimal pen { get; set; }
        public decimal fee { get; set; }
    }
}
