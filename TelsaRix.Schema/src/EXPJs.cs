using System.Collections.Generic;

namespace TelsaRix.Schema.Models.GSTR1
{
    /// <summary>
    /// The export section's invoices in the nested form the GSTR-1 screen builds.
    /// </summary>
    public partial class EXPJs
    {
        public List<ExpInvJs> inv { get; set; }
    }
}
