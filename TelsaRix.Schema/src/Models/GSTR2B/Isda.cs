using System.Collections.Generic;

namespace TelsaRix.Schema.Models.GSTR2B
{
    /// <summary>
    /// An input service distributor's amended documents.
    /// </summary>
    public class Isda
    {
        public string ctin { get; set; }
        public string trdnm { get; set; }
        public List<IsdaDoc> doclist { get; set; }
    }
}
