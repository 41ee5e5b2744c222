namespace TelsaRix.Schema.Models.GSTR2B
{
    /// <summary>
    /// An ISD document: number, type, date, the original invoice, tax amounts and ITC eligible (Y/N).
    /// </summary>
    public class IsdDoc
    {
        public string docnum { get; set; }
        public string doctyp { get; set; }
        public string docdt { get; set; }
        public string oinvnum { get; set; }
        public string oinvdt { get; set; }
        public decimal igst { get; set; }
        public decimal cgst { get; set; }
        public decimal sgst { get; set; }
        public decimal cess { get; set; }
        public string itcelg { get; set; }
    }
}
