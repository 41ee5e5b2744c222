/*
 * Describes one pending order requirement for a material. Quantity and buying rate are decimal,
 * order start and end are long, the due date is int, and vendor, warehouse, priority, procurement
 * type and the trial and backflush flags come with them.
 */
using System;
using System.Runtime.Serialization;

namespace DravaTra.DataStructs
{
    [DataContract]
    [Serializable]
    public class MRPPendingPO
    {
        [DataMember]
        public int iMaterialID { get; set; }
        [DataMember]
        public decimal dQuantity { get; set; }
        [DataMember]
        public long iOrderStartDt { get; set; }
        [DataMember]
        public long iOrderEndDt { get; set; }
        [DataMember]
        public int iPriority { get; set; }
        [DataMember]
        public long iMainProdID { get; set; }
        [DataMember]
        public bool bTrial { get; set; }
        [DataMember]
        public int iVendorID { get; set; }
        [DataMember]
        public int iDueDate { get; set; }
        [DataMember]
        public decimal dBuyingrate { get; set; }
        [DataMember]
        public bool bBackFlush { get; set; }
        [DataMember]
        public int iProcureType { get; set; }
        [DataMember]
        public int iWareHouseID { get; set; }
        /// <summary>
        /// Scheduling type is a string here, while MRPProductionOrder holds SchedulingType as a
        /// short.
        /// </summary>
        [DataMember]
        public string sSchedulingType { get; set; }
        [DataMember]
        public int iSpecificVendorID { get; set; }

    }
}
