using System.Collections.Generic;

namespace TelsaRix.Schema.Models.GSTR2B
{
    /// <summary>
    /// A supplier's amended B2B invoices.
    /// </summary>
    public class B2ba
    {
        public string ctin { get; set; }
        public string trdnm { get; set; }
        public List<B2baInv> inv { get; set; }
    }
}
