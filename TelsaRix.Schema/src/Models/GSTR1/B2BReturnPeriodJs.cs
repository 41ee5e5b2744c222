using System.Collections.Generic;

namespace TelsaRix.Schema.Models.GSTR1
{
    /// <summary>
    /// The GSTR-1 file's b2b section of a return period: the B2B invoice rows, one per invoice
    /// and rate, as the offline B2B report orders them.
    /// </summary>
    public class B2BReturnPeriodJs
    {
        public List<B2BJs> b2b { get; set; }
    }
}
