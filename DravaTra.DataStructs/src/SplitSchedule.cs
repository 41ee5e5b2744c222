/*
 * Defines a selectable row type and a container that holds an array of those rows. The container
 * also carries a decimal quantity, ids, text fields, an FDateTime start value and an array of
 * Allocations. Both types are plain serializable data with no logic, so any relationship between
 * the rows and the container's values is kept by the code that fills them.
 */
using System;
using System.Runtime.Serialization;
using Focus.Common.DataStructs;

namespace DravaTra.DataStructs
{
    [Serializable, DataContract]
    public class SplitSchedule
    {
        [DataMember]
        public bool bSelect { get; set; }

        [DataMember]
        public int iMoldId { get; set; }

        [DataMember]
        public int iWorkCenterId { get; set; }

        [DataMember]
        public string sWorkCenter { get; set; }

        [DataMember]
        public string sMoldName { get; set; }

        [DataMember]
        public int iCavity { get; set; }

        [DataMember]
        public decimal dCycleTime { get; set; }

        [DataMember]
        public decimal dAdjustedQty { get; set; }
    }

    [Serializable, DataContract]
    public class SplitScheduleData
    {
        [DataMember]
        public SplitSchedule[] arrSplitSchedule { get; set; }

        [DataMember]
        public decimal dQuantity { get; set; }

        [DataMember]
        public int iRoutingId { get; set; }

        [DataMember]
        public FDateTime dtStart { get; set; }

        [DataMember]
        public Allocations[] objRes { get; set; }

        [DataMember]
        public int iNodeBodyId { get; set; }

        [DataMember]
        public string sProductCode { get; set; }

        [DataMember]
        public string sProductName { get; set; }

        [DataMember]
        public string sProdOrderNo { get; set; }

        /// <summary>
        /// A string rather than a date type, so no format is enforced when it is set or
        /// deserialized.
        /// </summary>
        [DataMember]
        public string DueDate { get; set; }

        [DataMember]
        public string sProcessName { get; set; }
    }
}
