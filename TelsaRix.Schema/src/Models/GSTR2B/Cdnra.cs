using System.Collections.Generic;

namespace TelsaRix.Schema.Models.GSTR2B
{
    /// <summary>
    /// A supplier's amended credit/debit notes.
    /// </summary>
    public class Cdnra
    {
        public string ctin { get; set; }
        public string trdnm { get; set; }
        public List<CdnraNote> nt { get; set; }
    }
}
