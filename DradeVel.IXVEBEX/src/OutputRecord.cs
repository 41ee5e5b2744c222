using System.Collections.Generic;

namespace DradeVel.IXVEBEX
{
    /// <summary>
    /// A row of the GSTR-4 output's totals as GSTR4OfflineW.JsonExcelRowUpdates's UpdateIndirectGross adds to it:
    /// a value for each header flag (ToFromConstants, "TotalCredit", "TotalDebit").
    /// </summary>
    public class OutputRecord
    {
        public Dictionary<string, double> DataTable { get; set; } = new Dictionary<string, double>();
    }
}
