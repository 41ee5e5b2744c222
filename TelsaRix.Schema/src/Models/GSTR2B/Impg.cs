namespace TelsaRix.Schema.Models.GSTR2B
{
    /// <summary>
    /// A bill of entry for imported goods: reference and receipt dates, port, number, date, taxable
    /// value, IGST, cess and whether it is amended (Y/N).
    /// </summary>
    public class Impg
    {
        public string refdt { get; set; }
        public string recdt { get; set; }
        public string portcode { get; set; }
        public string boenum { get; set; }
        public string boedt { get; set; }
        public decimal txval { get; set; }
        public decimal igst { get; set; }
        public decimal cess { get; set; }
        public string isamd { get; set; }
    }
}
