namespace TelsaRix.Schema.Models.GSTR2B
{
    /// <summary>
    /// Tax amounts of one part of the ITC summary.
    /// </summary>
    public class ItcTotals
    {
        public decimal igst { get; set; }
        public decimal cgst { get; set; }
        public decimal sgst { get; set; }
        public decimal cess { get; set; }
    }
}
