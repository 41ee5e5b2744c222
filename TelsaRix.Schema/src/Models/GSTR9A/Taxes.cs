namespace TelsaRix.Schema.Models.GSTR9A
{
    /// <summary>
    /// The four tax heads of a row (table 16, the debit and the credit entries).
    /// </summary>
    public class Taxes
    {
        public decimal iamt { get; set; }
        public decimal camt { get; set; }
        public decimal samt { get; set; }
        public decimal csamt { get; set; }
    }
}
