using System.Collections.Generic;

namespace TelsaRix.Schema.Models.GSTR1
{
    /// <summary>
    /// An item of a B2B invoice (InvJs): its number and its rate-wise figures.
    /// </summary>
    public class ItmsJs
    {
        public int num { get; set; }
        public ItmDetJs itm_det { get; set; }
    }
}
