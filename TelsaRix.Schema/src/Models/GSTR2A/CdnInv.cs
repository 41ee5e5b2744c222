using System.Collections.Generic;

namespace TelsaRix.Schema.Models.GSTR2A
{
    /// <summary>
    /// One credit/debit note of CDN_Inward; its lines are CDNItm. The note's members are the
    /// portal's names, which BLGSTR2.GetGSTR2ACDNinvoices copies to the GSTR-2 note rows.
    /// </summary>
    public class CdnInv
    {
        public string chksum { get; set; }
        public string ntty { get; set; }
        public string nt_num { get; set; }
        public string nt_dt { get; set; }
        public decimal val { get; set; }
        public string rsn { get; set; }
        public string p_gst { get; set; }
        public string inum { get; set; }
        public string idt { get; set; }
        public List<CDNItm> itms { get; set; }
    }
}
