namespace TelsaRix.Schema.Models.GSTR9A
{
    /// <summary>
    /// Turnover of a credit or debit note row of table 10 with its CGST and SGST.
    /// </summary>
    public class TurnoverCGSTSGSTTaxes
    {
        public decimal trnovr { get; set; }
        public decimal camt { get; set; }
        public decimal samt { get; set; }
    }
}
