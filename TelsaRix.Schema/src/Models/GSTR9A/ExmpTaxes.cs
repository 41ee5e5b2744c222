namespace TelsaRix.Schema.Models.GSTR9A
{
    /// <summary>
    /// Exempt turnover row of table 6 with its CGST and SGST.
    /// </summary>
    public class ExmpTaxes
    {
        public decimal trnovr { get; set; }
        public decimal camt { get; set; }
        public decimal samt { get; set; }
    }
}
