namespace TelsaRix.Schema.Models.GSTR2
{
    /// <summary>
    /// A GSTR-2 advance adjusted row under reverse charge (txpd): the adjusted advance and its taxes by
    /// place of supply, supply type (inter- or intra-state) and rate.
    /// </summary>
    public class APADJG2Js
    {
        public string pos { get; set; }
        public string sply_ty { get; set; }
        public decimal rt { get; set; }
        public decimal adamt { get; set; }
        public decimal iamt { get; set; }
        public decimal camt { get; set; }
        public decimal samt { get; set; }
        public decimal csamt { get; set; }
    }
}
