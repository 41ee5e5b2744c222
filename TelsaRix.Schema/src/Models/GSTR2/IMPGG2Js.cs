namespace TelsaRix.Schema.Models.GSTR2
{
    /// <summary>
    /// A GSTR-2 import of goods line (imp_g): the bill of entry, its port, SEZ or not, one row per bill
    /// and rate.
    /// </summary>
    public class IMPGG2Js
    {
        public string is_sez { get; set; }
        public string stin { get; set; }
        public string boe_num { get; set; }
        public string boe_dt { get; set; }
        public decimal boe_val { get; set; }
        public string port_code { get; set; }
        public decimal rt { get; set; }
        public decimal txval { get; set; }
        public decimal iamt { get; set; }
        public decimal csamt { get; set; }
        public string elg { get; set; }
    }
}
