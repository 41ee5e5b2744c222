using System.Collections.Generic;

namespace TelsaRix.Schema.Models.GSTR1
{
    /// <summary>
    /// The B2C large section's invoices in the nested form the GSTR-1 screen builds.
    /// </summary>
    public partial class B2CLJs
    {
        public List<InvLJs> inv { get; set; }
    }
}
