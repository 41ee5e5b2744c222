namespace TelsaRix.Schema.Models.GSTR2B
{
    /// <summary>
    /// The GSTR-2B statement's data: the return period (MMYYYY), the documents, the ITC summary
    /// and, for a quarter, the summary of each of its months.
    /// </summary>
    public class G2BData
    {
        public string rtnprd { get; set; }
        public Docdata docdata { get; set; }
        public Itcsumm itcsumm { get; set; }
        public MonthSum m1Sum { get; set; }
        public MonthSum m2Sum { get; set; }
        public MonthSum m3Sum { get; set; }
    }
}
