namespace TelsaRix.Schema.Models.GSTR2B
{
    /// <summary>
    /// Others (credit notes and ISD credits that reduce ITC): totals and their parts.
    /// </summary>
    public class Othersup
    {
        public decimal igst { get; set; }
        public decimal cgst { get; set; }
        public decimal sgst { get; set; }
        public decimal cess { get; set; }
        public ItcTotals cdnr { get; set; }
        public ItcTotals cdnra { get; set; }
        public ItcTotals cdnrrev { get; set; }
        public ItcTotals cdnrarev { get; set; }
        public ItcTotals isd { get; set; }
        public ItcTotals isda { get; set; }
    }
}
