namespace TelsaRix.Schema.Models.GSTR2B
{
    /// <summary>
    /// Input service distributor credits: totals and the ISD/ISDA parts.
    /// </summary>
    public class Isdsup
    {
        public decimal igst { get; set; }
        public decimal cgst { get; set; }
        public decimal sgst { get; set; }
        public decimal cess { get; set; }
        public ItcTotals isd { get; set; }
        public ItcTotals isda { get; set; }
    }
}
