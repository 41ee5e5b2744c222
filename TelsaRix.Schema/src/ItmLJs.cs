using System.Collections.Generic;

namespace TelsaRix.Schema.Models.GSTR1
{
    /// <summary>
    /// An item of a B2C large invoice (InvLJs).
    /// </summary>
    public class ItmLJs
    {
        public int num { get; set; }
        public ItmLDetJs itm_det { get; set; }
    }
}
