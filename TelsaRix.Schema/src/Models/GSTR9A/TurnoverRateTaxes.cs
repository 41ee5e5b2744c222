namespace TelsaRix.Schema.Models.GSTR9A
{
    /// <summary>
    /// Rate-wise turnover row of table 6 with its CGST and SGST.
    /// </summary>
    public class TurnoverRateTaxes
    {
        public decimal rt { get; set; }
        public decimal trnovr { get; set; }
        public decimal camt { get; set; }
        public decimal samt { get; set; }
    }
}
