namespace TelsaRix.Schema.Models.GSTR2B
{
    /// <summary>
    /// Supplies under reverse charge: totals and the B2B/B2BA/CDNR/CDNRA parts.
    /// </summary>
    public class Revsup
    {
        public decimal igst { get; set; }
        public decimal cgst { get; set; }
        public decimal sgst { get; set; }
        public decimal cess { get; set; }
        public ItcTotals b2b { get; set; }
        public ItcTotals b2ba { get; set; }
        public ItcTotals cdnr { get; set; }
        public ItcTotals cdnra { get; set; }
    }
}
