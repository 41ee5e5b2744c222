namespace TelsaRix.Schema.Models.GSTR2
{
    /// <summary>
    /// A GSTR-2 advance paid row under reverse charge (txi): the advance and its taxes by place of
    /// supply, supply type (inter- or intra-state) and rate.
    /// </summary>
    public class APG2Js
    {
        public string pos { get; set; }
        public string sply_ty { get; set; }
        public double rt { get; set; }
        public double adamt { get; set; }
        public double iamt { get; set; }
        public double camt { get; set; }
        public double samt { get; set; }
        public double csamt { get; set; }
    }
}
