using System.Collections.Generic;

namespace TelsaRix.Schema.Models.GSTR1
{
    /// <summary>
    /// The offline B2B/export report of a return period: the B2B invoice rows (their value with
    /// the invoice's round-off, other charges and discount) and the export section.
    /// </summary>
    public class B2CRounOffJs
    {
        public List<B2BJs> b2b { get; set; }
        public EXPReturnPeriodJs exp { get; set; }
    }
}
