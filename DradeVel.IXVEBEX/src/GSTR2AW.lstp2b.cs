using System.Collections.Generic;
using GSTR2 = TelsaRix.Schema.Models.GSTR2;

namespace DradeVel.IXVEBEX
{
    public partial class GSTR2AW
    {
        /// <summary>
        /// The B2B invoices of the GSTR-2 JSON that GenerateJson (GSTR2AW.JsonGeneration) gathers section by section.
        /// </summary>
        List<GSTR2.B2BG2Js> lstp2b = new List<GSTR2.B2BG2Js>();
    }
}
