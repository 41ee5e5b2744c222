namespace TelsaRix.Schema.Models.GSTR2B
{
    /// <summary>
    /// An item of an invoice or note: taxable value, tax amounts and rate.
    /// </summary>
    public class G2BItem
    {
        public decimal txval { get; set; }
        public decimal igst { get; set; }
        public decimal cgst { get; set; }
        public decimal sgst { get; set; }
        public decimal cess { get; set; }
        public decimal rt { get; set; }
    }
}
