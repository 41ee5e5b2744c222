/*
 * Carries the tracking state of one process within a production order. ProcessTrackerData holds
 * status, hold and cancel flags, scheduled and actual times, input and output quantities, remarks
 * and audit fields, and it links to lists of ScheduleNodesDetails and ProcessTimeTrackerEmployee.
 * These types hold data only, so status codes and date encodings are set by the code that reads
 * and writes them.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace DravaTra.DataStructs
{
    public class ProcessTracker
    {
    }

    [Serializable]
    [DataContract]
    public class ProcessTrackerData
    {
        /// <summary>
        /// An int, whereas CloseOrCancelProductionOrder uses long for ProductionOrderId, so ids
        /// beyond the Int32 range cannot pass through this type.
        /// </summary>
        [DataMember]
        public int iProductionOrderId { get; set; }

        [DataMember]
        public int iProcessId { get; set; }

        /// <summary>
        /// A short code whose meaning is not defined here; the class accepts any short value.
        /// </summary>
        [DataMember]
        public short iProcessStatus { get; set; }

        [DataMember]
        public long lActualStartDate { get; set; }

        [DataMember]
        public long lActualEndDate { get; set; }

        [DataMember]
        public long lScheduledStartDatetime { get; set; }

        [DataMember]
        public long lScheduledEndDateTime { get; set; }

        [DataMember]
        public bool bHold { get; set; }

        [DataMember]
        public int iNodeSeq { get; set; }

        [DataMember]
        public short iRemarksType { get; set; }

        [DataMember]
        public string sRemarks { get; set; }

        [DataMember]
        public decimal dInputQty { get; set; }

        [DataMember]
        public decimal dOutputQty { get; set; }

        [DataMember]
        public bool bCancel { get; set; }

        [DataMember]
        public long lCurrentDateTime { get; set; }

        /// <summary>
        /// Both lists have no initializer, so they are null until assigned.
        /// </summary>
        [DataMember]
        public List<ScheduleNodesDetails> ScheduleNodeDtls { get; set; }

        [DataMember]
        public List<ProcessTimeTrackerEmployee> lstEmployee { get; set; }

        /// <summary>
        /// Creation and change dates and times are split into separate int fields, unlike the long
        /// date-times above.
        /// </summary>
        [DataMember]
        public int iCreatedDate { get; set; }

        [DataMember]
        public int iModifiedDate { get; set; }

        [DataMember]
        public int iCreatedTime { get; set; }

        [DataMember]
        public int iModifiedTime { get; set; }

        [DataMember]
        public int iCreatedBy { get; set; }

        [DataMember]
        public int iModifiedBy { get; set; }

     
    }

    [Serializable]
    [DataContract]
    public class ScheduleNodesDetails
    {
        [DataMember]
        public long iScheduleId { get; set; }

        [DataMember]
        public int iNodeNo { get; set; }

        [DataMember]
        public int iWorkCenter { get; set; }

        /// <summary>
        /// Holds the schedule start and end both as long values and, further down, as int date and
        /// time fields. Nothing keeps the two forms in step.
        /// </summary>
        [DataMember]
        public long lScheduleStratDate { get; set; }

        [DataMember]
        public long lScheduleEndDate { get; set; }

        [DataMember]
        public int iScheduleStartTime { get; set; }

        [DataMember]
        public int iScheduleEndTime { get; set; }

        [DataMember]
        public int iScheduleStratDate { get; set; }

        [DataMember]
        public int iScheduleEndDate { get; set; }
    }

    [Serializable]
    [DataContract]
    public class ProcessTimeTrackerEmployee
    {
        [DataMember]
        public int id { get; set; }

        [DataMember]
        public int iEmployeeId { get; set; }

        [DataMember]
        public string sEmployeeCode { get; set; }

        [DataMember]
        public string sEmployeeName { get; set; }

        [DataMember]
        public int iProductionOrderId { get; set; }

        [DataMember]
        public int iProcessId { get; set; }

        [DataMember]
        public int iOperationType { get; set; }

        [DataMember]
        public string sOperationType { get; set; }
    }

}
