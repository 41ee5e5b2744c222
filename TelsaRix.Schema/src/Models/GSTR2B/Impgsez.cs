using System.Collections.Generic;

namespace TelsaRix.Schema.Models.GSTR2B
{
    /// <summary>
    /// A SEZ supplier's bills of entry.
    /// </summary>
    public class Impgsez
    {
        public string ctin { get; set; }
        public string trdnm { get; set; }
        public List<Impg> boe { get; set; }
    }
}
