using System.Collections.Generic;

namespace TelsaRix.Schema.Models.GSTR2B
{
    /// <summary>
    /// A supplier's credit/debit notes.
    /// </summary>
    public class Cdnr
    {
        public string ctin { get; set; }
        public string trdnm { get; set; }
        public List<CdnrNote> nt { get; set; }
    }
}
