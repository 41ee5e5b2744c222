using System.Collections.Generic;
using System.Data;

namespace DradeVel.IXVEBEX
{
    public partial class GSTR1W
    {
        /// <summary>
        /// A list as a table, one column per public property (GSTR1W.SaveJson's upload and 032's
        /// GSTController.SalesMetricsChart call it on GSTR1W; no GSTR1W piece holds it): GSTR2AW's.
        /// </summary>
        public static DataTable ToDataTable<T>(List<T> items)
        {
            return GSTR2AW.ToDataTable(items);
        }
    }
}
