using System.Collections.Generic;

namespace TelsaRix.Schema.Models.GSTR2A
{
    /// <summary>
    /// One credit/debit note of CDN_Inward; its lines are CDNItm.
    /// </summary>
    public class CdnInv
    {
        public List<CDNItm> itms { get; set; }
    }
}
