namespace TelsaRix.Schema.Models.GSTR2
{
    /// <summary>
    /// A GSTR-2 nil-rated/exempt/non-GST inward supplies row (nil_supplies): the inter-state ("INTR")
    /// or intra-state row (sply_ty) with the composition dealer, exempt, nil-rated and non-GST values.
    /// </summary>
    public class NILG2Js
    {
        public string sply_ty { get; set; }
        public decimal cpddr { get; set; }
        public decimal exptdsply { get; set; }
        public decimal nilsply { get; set; }
        public decimal ngsply { get; set; }
    }
}
