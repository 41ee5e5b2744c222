using System.Collections.Generic;

namespace TelsaRix.Schema.Models.GSTR1
{
    /// <summary>
    /// The B2B section's invoices in the nested form the GSTR-1 screen builds (015's grdMainGSTR1.SaveJson).
    /// </summary>
    public partial class B2BJs
    {
        public List<InvJs> inv { get; set; }
    }
}
