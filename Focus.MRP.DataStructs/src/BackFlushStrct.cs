/*
 * Defines serializable data-carrier classes with no behavior of their own. ReciptsBackFlush is a
 * flat row of production order, process, product, quantity, stock and cost values. IssuesBackFlush
 * groups a list of TransBody lines under one production order and process. PIOUserInfo holds
 * integer date, time and user stamps. Each class carries both [Serializable] and [DataContract],
 * so either kind of serializer can move it, and under the data contract only the [DataMember]
 * properties are written.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using Focus.Common.DataStructs;
using Focus.Transactions.DataStructs;

namespace Focus.MRP.DataStructs
{
    /// <summary>
    /// No constructor sets any value, so numbers start at 0 and strings at null, and members
    /// missing from serialized data keep those defaults.
    /// </summary>
    [Serializable]
    [DataContract]
    public class ReciptsBackFlush
    {
        [DataMember]
        public int DenseRank { get; set; }

        [DataMember]
        public Int64 iProductionOrderId { get; set; }

        [DataMember]
        public int iProcessId { get; set; }

        [DataMember]
        public int iVaraintId { get; set; }

        [DataMember]
        public string ProductionOrderNo { get; set; }

        [DataMember]
        public decimal Quantity { get; set; }

        [DataMember]
        public int MaterialID { get; set; }

        [DataMember]
        public int MainProdID { get; set; }

        [DataMember]
        public bool bBackFlush { get; set; }

        [DataMember]
        public int iWareHouseID { get; set; }

        [DataMember]
        public string PORefOrderNo { get; set; }

        [DataMember]
        public string ProductName { get; set; }

        [DataMember]
        public string ProductCode { get; set; }        

        /// <summary>
        /// Duedate is an int rather than a DateTime, so its encoding is left to the code that fills
        /// and reads it.
        /// </summary>
        [DataMember]
        public int Duedate { get; set; }

        [DataMember]
        public string sProcessName { get; set; }

        [DataMember]
        public int iLevel { get; set; }

        [DataMember]
        public int iLevelProcess { get; set; }

        [DataMember]
        public string ProcessOutName { get; set; }

        [DataMember]
        public string ProcessOutCode { get; set; }

        [DataMember]
        public int iType { get; set; }

        [DataMember]
        public decimal dProductionQty { get; set; }

        [DataMember]
        public decimal dDoneQty { get; set; }

        /// <summary>
        /// This is stored, not derived: nothing here keeps it equal to dProductionQty minus
        /// dDoneQty, so whoever fills the row must set it consistently.
        /// </summary>
        [DataMember]
        public decimal dProductionRemainingQty { get; set; }

        [DataMember]
        public decimal dAvailableStock { get; set; }

        [DataMember]
        public int iProcessProductId { get; set; }

        [DataMember]
        public decimal dCostPercent { get; set; }        
    }
    [Serializable]
    [DataContract]
    public class IssuesBackFlush
    {
        [DataMember]
        public int Id { get; set; }
        [DataMember]
        public Int64 iProductionOrderId { get; set; }
        [DataMember]
        public string sProductionOrderNo { get; set; }
        [DataMember]
        public int iProcessId { get; set; }
        [DataMember]
        public string sProcessName { get; set; }
        /// <summary>
        /// Starts as null until assigned, so callers must check it before iterating or adding
        /// lines.
        /// </summary>
        [DataMember]
        public List<TransBody> lstTransBody { get; set; }
        [DataMember]
        public int iLevel { get; set; }
        /// <summary>
        /// This iType is Int16 while ReciptsBackFlush.iType is int, so copying a value from that
        /// class into this one needs an explicit cast.
        /// </summary>
        [DataMember]
        public Int16 iType { get; set; }
        
    }
    /// <summary>
    /// Every date and time here is a plain int, like Duedate above, and this class does no
    /// conversion or validation of them.
    /// </summary>
    [Serializable]
    [DataContract]
    public class PIOUserInfo
    {
        [DataMember]
        public int iDate { get; set; }
        [DataMember]
        public int iCreatedDate { get; set; }
        [DataMember]
        public int iCreatedTime { get; set; }
        [DataMember]
        public int iModifiedDate { get; set; }
        [DataMember]
        public int iModifiedTime { get; set; }
        [DataMember]
        public int iCreatedBy { get; set; }
        [DataMember]
        public int iModifiedBy { get; set; }
    }
}
