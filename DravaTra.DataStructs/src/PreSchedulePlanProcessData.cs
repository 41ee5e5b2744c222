/*
 * Holds one scheduled process step for a product: its work center, node number, capacity, cost,
 * quantity and start and end values. The class has no logic, so its callers keep every relation
 * between these fields.
 */
using System;
using System.Runtime.Serialization;

namespace DravaTra.DataStructs
{
    [Serializable]
    [DataContract]
    public class PreSchedulePlanProcessData
    {
        [DataMember]
        public int iProcessId { get; set; }

        [DataMember]
        public int iProductId { get; set; }

        [DataMember]
        public decimal dProcessCost { get; set; }

        [DataMember]
        public long iScheduleId { get; set; }

        [DataMember]
        public int iWorkCenter { get; set; }

        [DataMember]
        public int iNodeNo { get; set; }

        [DataMember]
        public int iCapacity { get; set; }

        [DataMember]
        public long iStartDate { get; set; }

        [DataMember]
        public long iEndDate { get; set; }

        [DataMember]
        public long iEndDateMat { get; set; }

        /// <summary>
        /// Declared as long, so only whole numbers fit, while fQty is a decimal.
        /// </summary>
        [DataMember]
        public long fCapValue { get; set; }

        [DataMember]
        public decimal fQty { get; set; }

        [DataMember]
        public int iCal { get; set; }

        [DataMember]
        public int iMoldId { get; set; }
    }
}
