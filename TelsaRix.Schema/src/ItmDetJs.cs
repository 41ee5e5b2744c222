using System.Collections.Generic;

namespace TelsaRix.Schema.Models.GSTR1
{
    /// <summary>
    /// The figures of a B2B item: taxable value, and the rate and amount of each tax.
    /// </summary>
    public class ItmDetJs
    {
        public double txval { get; set; }
        public double irt { get; set; }
        public double iamt { get; set; }
        public double crt { get; set; }
        public double camt { get; set; }
        public double srt { get; set; }
        public double samt { get; set; }
        public double csrt { get; set; }
        public double csamt { get; set; }
    }
}
