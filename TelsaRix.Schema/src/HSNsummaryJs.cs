using System.Collections.Generic;

namespace TelsaRix.Schema.Models.GSTR1
{
    /// <summary>
    /// The HSN line's per-tax rates the GSTR-1 screen sets (all 0 there).
    /// </summary>
    public partial class HSNsummaryJs
    {
        public decimal irt { get; set; }
        public decimal crt { get; set; }
        public decimal srt { get; set; }
        public decimal csrt { get; set; }
    }
}
