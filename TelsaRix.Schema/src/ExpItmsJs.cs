using System.Collections.Generic;

namespace TelsaRix.Schema.Models.GSTR1
{
    /// <summary>
    /// An item of an export invoice (ExpInvJs).
    /// </summary>
    public class ExpItmsJs
    {
        public double txval { get; set; }
        public double rt { get; set; }
        public double iamt { get; set; }
        public double csamt { get; set; }
    }
}
