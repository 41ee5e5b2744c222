using System.Collections.Generic;

namespace TelsaRix.Schema.Models.GSTR1
{
    /// <summary>
    /// The figures of a note item.
    /// </summary>
    public class CDNItemDetJs
    {
        public double txval { get; set; }
        public double rt { get; set; }
        public double iamt { get; set; }
        public double camt { get; set; }
        public double samt { get; set; }
        public double csamt { get; set; }
    }
}
