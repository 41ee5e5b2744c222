/*
 * Holds one costing entry tied to a work center and a process: which capacity and cost account it
 * concerns, a value and a quantity, a static-value flag and a capacity category. It is a plain
 * property bag with no logic, so fields can be set in any order.
 */
using System.Security.Cryptography;
using DravaTra.DataStructs;
using Focus.TranSettings.DataStructs;
using Focus.TranSettings.BL;
using System.Data.SqlClient;
using System.Data.Common;
using System.Data.Sql;
using Focus.Common.BL;
using Focus.Common.DataStructs;
using Focus.QC.BL;
using Focus.QC.DataStructs;
using Focus.Transactions.DataStructs;
using Focus.Transactions.BL;
using Focus.Masters.DataStructs;
using Focus.Masters.BL;
using Focus.RD.DataStructs;
using Focus.MRP.DataStructs;
using Focus.CoreTransaction.DataStructs;
using Focus.CoreMasters.DataStructs;
using Focus.CoreMasters.BL;
using Microsoft.Practices.EnterpriseLibrary.Data;

namespace DravaTra.BL
{
    public class CapacityCostingData
    {
        public int iWorkCenter { get; set; }
        public int iProcessId { get; set; }
        public int iCapacity { get; set; }
        public int iCostAccount { get; set; }
        public double dValue { get; set; }
        public double fQty { get; set; }
        /// <summary>
        /// This is only a flag; nothing here acts on it.
        /// </summary>
        public bool bStaticValue { get; set; }
        public int iCapacityCatogeory { get; set; }
    }
}
