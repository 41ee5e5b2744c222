using System.Collections.Generic;

namespace TelsaRix.Schema.Models.GSTR2B
{
    /// <summary>
    /// An input service distributor's documents.
    /// </summary>
    public class Isd
    {
        public string ctin { get; set; }
        public string trdnm { get; set; }
        public List<IsdDoc> doclist { get; set; }
    }
}
