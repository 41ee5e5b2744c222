using System.Collections.Generic;

namespace TelsaRix.Schema.Models.GSTR1
{
    /// <summary>
    /// A rate line of the advance-adjusted section (ATADJJs.itms).
    /// </summary>
    public class ATADJItmsJs
    {
        public double rt { get; set; }
        public double ad_amt { get; set; }
        public double iamt { get; set; }
        public double csamt { get; set; }
    }
}
