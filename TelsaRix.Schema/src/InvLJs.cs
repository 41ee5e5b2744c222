using System.Collections.Generic;

namespace TelsaRix.Schema.Models.GSTR1
{
    /// <summary>
    /// An invoice of the B2C large section as the GSTR-1 screen builds it.
    /// </summary>
    public class InvLJs
    {
        public string inum { get; set; }
        public string idt { get; set; }
        public double val { get; set; }
        public string sbpcode { get; set; }
        public string sbnum { get; set; }
        public string sbdt { get; set; }
        public string etin { get; set; }
        public List<ItmLJs> itms { get; set; }
    }
}
