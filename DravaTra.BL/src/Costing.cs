/*
 * Defines two plain data holders with no logic. CostingData holds a costing entry keyed by cost
 * center and work center. Alongside these it carries a mold id and the capacity, cost account,
 * value, quantity, static flag and capacity category. MultiProcesInputCost pairs a process id with
 * an input cost and the process and input quantities.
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

namespace DravaTra.BL
{
    public class CostingData
    {
        public int iCostCenter { get; set; }
        public int iCapacity { get; set; }
        public int iCostAccount { get; set; }
        public double dValue { get; set; }
        public double fQty { get; set; }
        public int iWorkCenter { get; set; }
        public bool bStaticValue { get; set; }
        public int iCapacityCatogeory { get; set; }
        public int iMoldId { get; set; }
    }

    public class MultiProcesInputCost
    {
        /// <summary>
        /// These are public fields, not properties, and any field left unset stays 0.
        /// </summary>
        public int iProcessId;
        public double dInputCost;
        public double dProcessQuantity;
        public double dinputQuantity;
    }
}
