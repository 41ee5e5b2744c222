/*
 * Holds cached bin data for one warehouse of one company. BinData pairs the company and warehouse
 * ids with a list of BinCache entries, and each entry carries a bin's id, name, parent id,
 * capacity and category, plus working values set apart as temporary.
 */
#region Namespace

using System;
using System.Collections.Generic;
using System.Data.Common;
using Focus.Common;
using Focus.Common.DataStructs;
using Focus.CoreMasters.DataStructs;
using Focus.Masters.DataStructs;
using Focus.Transactions.DataStructs;
using Focus.TranSettings.BL;
using Focus.TranSettings.DataStructs;
using Microsoft.Practices.EnterpriseLibrary.Data;
using TranDs = Focus.Transactions.DataStructs;
using Focus.CreditManagement.BL;
using Focus.CreditManagement.DataStructs;
using Focus.CreditManagement.Tasks;

#endregion Namespace

namespace Focus.Transactions.BL
{
    internal class BinData
    {
        public BinData()
        {
            // The list starts empty rather than null, so bins can be added straight after
            // construction.
            BinsCache = new List<BinCache>();
        }

        public Int32 CompId { get; set; }
        public Int32 WarehouseId { get; set; }
        public List<BinCache> BinsCache { get; set; }
    }

    internal class BinCache
    {
        public int BinId { get; set; }
        public bool Group { get; set; }
        public string Name { get; set; }
        public int ParentId { get; set; }
        public decimal Capacity { get; set; }
        public int Category { get; set; }

        #region temporary variables

        /// <summary>
        /// The values in this region are marked temporary, and nothing here sets them, so each
        /// stays at 0 until a caller assigns it.
        /// </summary>
        public Int32 Distance { get; set; }
        public Int32 Level { get; set; }

        public byte Type { get; set; }
        public decimal FreeSpace { get; set; }

        #endregion temporary variables
    }
}
