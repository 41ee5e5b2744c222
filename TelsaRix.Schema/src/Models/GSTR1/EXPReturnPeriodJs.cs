using System.Collections.Generic;

namespace TelsaRix.Schema.Models.GSTR1
{
    /// <summary>
    /// The GSTR-1 file's exp section of a return period: the export invoice rows that carry an
    /// export type.
    /// </summary>
    public class EXPReturnPeriodJs
    {
        public List<EXPJs> exp { get; set; }
    }
}
