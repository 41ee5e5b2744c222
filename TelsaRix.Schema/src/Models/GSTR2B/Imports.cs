namespace TelsaRix.Schema.Models.GSTR2B
{
    /// <summary>
    /// Imports of goods: totals and the IMPG/IMPGA/IMPGSEZ/IMPGASEZ parts.
    /// </summary>
    public class Imports
    {
        public decimal igst { get; set; }
        public decimal cgst { get; set; }
        public decimal sgst { get; set; }
        public decimal cess { get; set; }
        public ItcTotals impg { get; set; }
        public ItcTotals impga { get; set; }
        public ItcTotals impgsez { get; set; }
        public ItcTotals impgasez { get; set; }
    }
}
