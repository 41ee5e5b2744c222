namespace TelsaRix.Schema.Models.GSTR2B
{
    /// <summary>
    /// The GSTR-2B statement's data: the recipient's GSTIN, the return period (MMYYYY), the
    /// documents, the ITC summary, the supplier-wise summary (cpsumm) and, for a quarter, the
    /// summary of each of its months.
    /// </summary>
    public class G2BData
    {
        public string gstin { get; set; }
        public string rtnprd { get; set; }
        public Cpsumm cpsumm { get; set; }
        public Docdata docdata { get; set; }
        public Itcsumm itcsumm { get; set; }
        public Mthsumm m1Sum { get; set; }
        public Mthsumm m2Sum { get; set; }
        public Mthsumm m3Sum { get; set; }
    }
}
