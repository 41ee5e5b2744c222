/*
 * Declares ProductionPlanManualPO, a flat serializable row of order, process, routing, quantity,
 * schedule and work-center values, plus an empty MRPProductionPlanManual with no attributes or
 * members. Only [DataMember] properties reach the DataContract wire format, under their property
 * names.
 */
using System;
using System.Runtime.Serialization;


namespace DravaTra.DataStructs
{
    /// <summary>
    /// Has no members and no serialization attributes, so it carries no data.
    /// </summary>
    public  class MRPProductionPlanManual
    {
    }
    [Serializable]
    [DataContract]
    public class ProductionPlanManualPO
    {
        [DataMember]
        public Int32 DenseRank { get; set; }
        /// <summary>
        /// Typed Int32, narrower than the Int64 production order ids in the MRPDS row classes.
        /// Copying between them needs an explicit cast.
        /// </summary>
        [DataMember]
        public Int32 iProductionOrderId { get; set; }
        [DataMember]
        public Int32 iProcessId { get; set; }
        [DataMember]
        public Int32 iVaraintId { get; set; }
        [DataMember]
        public string ProductionOrderNo { get; set; }
        [DataMember]
        public decimal Quantity { get; set; }
        [DataMember]
        public Int32 MaterialID { get; set; }
        [DataMember]
        public Int32 MainProdID { get; set; }
        [DataMember]
        public Boolean bBackFlush { get; set; }
        [DataMember]
        public Int32 iWareHouseID { get; set; }
        [DataMember]
        public string PORefOrderNo { get; set; }
        [DataMember]
        public string ProductName { get; set; }
        [DataMember]
        public string ProductCode { get; set; }
        [DataMember]
        public Int32 Duedate { get; set; }
        [DataMember]
        public string sProcessName { get; set; }
        [DataMember]
        public Int32 iLevel { get; set; }
        [DataMember]
        public Int32 iLevelProcess { get; set; }
        [DataMember]
        public string ProcessOutName { get; set; }
        [DataMember]
        public string ProcessOutCode { get; set; }
        [DataMember]
        public Int32 iType { get; set; }
        /// <summary>
        /// The class does not compute dProductionRemainingQty from dProductionQty and dDoneQty, so
        /// a value such as 100 minus 40 giving 60 holds only if the sender set all three
        /// consistently.
        /// </summary>
        [DataMember]
        public decimal dProductionQty { get; set; }
        [DataMember]
        public decimal dDoneQty { get; set; }
        [DataMember]
        public decimal dProductionRemainingQty { get; set; }
        [DataMember]
        public decimal dAvailableStock { get; set; }
        [DataMember]
        public Int32 iProcessProductId { get; set; }
        [DataMember]
        public decimal dCostPercent { get; set; }
        [DataMember]
        public Int32 iRoutingId { get; set; }
        [DataMember]
        public string RoutingCode { get; set; }
        /// <summary>
        /// Start and end values are stored as Int64 with no ordering check, so an end earlier than
        /// its start is accepted as is.
        /// </summary>
        [DataMember]
        public Int64 iOrderStartDt { get; set; }
        [DataMember]
        public Int64 iOrderEndDt { get; set; }
        [DataMember]
        public Int32 iVendorId { get; set; }
        /// <summary>
        /// Null unless set, and no other member records its length.
        /// </summary>
        [DataMember]
        public Int32 [] arrWorkCenters { get; set; }
        [DataMember]
        public Int64 iScheduleId { get; set; }
        [DataMember]
        public decimal fCapValue { get; set; }
        [DataMember]
        public Int64 iSchStartDt { get; set; }
        [DataMember]
        public Int64 iSchEndtDt { get; set; }
        [DataMember]
        public string sWorkCenter { get; set; }
        [DataMember]
        public string sMoldName { get; set; }
        [DataMember]
        public Int32 iCavity { get; set; }
        [DataMember]
        public decimal dCycleTime { get; set; }
        [DataMember]
        public Int32 iProfileId { get; set; }
        [DataMember]
        public string sProfileName { get; set; }
        /// <summary>
        /// These planning quantities are independent decimals, and any sum or limit among them is
        /// left to the planning code.
        /// </summary>
        [DataMember]
        public decimal PendingPlanQty { get; set; }
        [DataMember]
        public decimal PlannedQty { get; set; }
        [DataMember]
        public decimal dQuantityToPlan { get; set; }
        [DataMember]
        public decimal dAlternateQuantityToPlan { get; set; }

    }
}
