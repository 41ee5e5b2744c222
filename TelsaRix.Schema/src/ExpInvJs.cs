using System.Collections.Generic;

namespace TelsaRix.Schema.Models.GSTR1
{
    /// <summary>
    /// An invoice of the export section as the GSTR-1 screen builds it, with its shipping bill and items.
    /// </summary>
    public class ExpInvJs
    {
        public string inum { get; set; }
        public string idt { get; set; }
        public double val { get; set; }
        public string sbpcode { get; set; }
        public string sbnum { get; set; }
        public string sbdt { get; set; }
        public List<ExpItmsJs> itms { get; set; }
    }
}
