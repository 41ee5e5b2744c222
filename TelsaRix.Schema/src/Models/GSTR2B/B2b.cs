using System.Collections.Generic;

namespace TelsaRix.Schema.Models.GSTR2B
{
    /// <summary>
    /// A supplier's B2B invoices: its GSTIN, trade name and invoices.
    /// </summary>
    public class B2b
    {
        public string ctin { get; set; }
        public string trdnm { get; set; }
        public List<B2bInv> inv { get; set; }
    }
}
