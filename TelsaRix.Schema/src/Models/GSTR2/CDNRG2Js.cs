namespace TelsaRix.Schema.Models.GSTR2
{
    /// <summary>
    /// A GSTR-2 credit/debit note line from a registered supplier (cdn): the note, the invoice it
    /// adjusts, one row per note and rate.
    /// </summary>
    public class CDNRG2Js
    {
        public string ctin { get; set; }
        public string chksum { get; set; }
        public string flag { get; set; }
        public string ntty { get; set; }
        public string nt_num { get; set; }
        public string nt_dt { get; set; }
        public string rsn { get; set; }
        public string p_gst { get; set; }
        public string inum { get; set; }
        public string idt { get; set; }
        public decimal val { get; set; }
        public decimal rt { get; set; }
        public decimal txval { get; set; }
        public decimal iamt { get; set; }
        public decimal camt { get; set; }
        public decimal samt { get; set; }
        public decimal csamt { get; set; }
        public string elg { get; set; }
        // a GSTR-2A note row (BLGSTR2.GetGSTR2ACDNinvoices), as B2BG2Js's
        public int VType { get; set; }
        public string cfs { get; set; }
        public string cfs3b { get; set; }
        public string retperiod { get; set; }
    }
}
