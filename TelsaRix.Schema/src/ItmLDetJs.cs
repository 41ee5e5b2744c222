using System.Collections.Generic;

namespace TelsaRix.Schema.Models.GSTR1
{
    /// <summary>
    /// The figures of a B2C large item.
    /// </summary>
    public class ItmLDetJs
    {
        public double txval { get; set; }
        public double rt { get; set; }
        public double iamt { get; set; }
        public double csamt { get; set; }
    }
}
