using System.Collections.Generic;

namespace TelsaRix.Schema.Models.GSTR1
{
    /// <summary>
    /// The advance-adjusted rate lines in the nested form the GSTR-1 screen builds.
    /// </summary>
    public partial class ATADJJs
    {
        public List<ATADJItmsJs> itms { get; set; }
    }
}
