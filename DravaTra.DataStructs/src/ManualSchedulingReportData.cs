/*
 * Defines one flat, serializable row of numbers, dates, text and a nested array, and holds data
 * only. It is marked both [Serializable] and [DataContract], and every property is a [DataMember].
 * Contract serializers therefore emit each property under its name, in alphabetical order since no
 * Order is set. A renamed property no longer matches previously serialized data.
 */
using System;
using Focus.Common.DataStructs;
using System.Runtime.Serialization;



namespace DravaTra.DataStructs
{
    [Serializable, DataContract]
    public class ManualSchedulingReportData
    {
        [DataMember]
        public string ProductionOrderNo { get; set; }

        [DataMember]
        public int WorkCenter { get; set; }

        [DataMember]
        public string WorkCenterName { get; set; }

        [DataMember]
        public int iNode { get; set; }

        /// <summary>
        /// The array reference stays null when the input omits it, so readers must check it before
        /// indexing or iterating.
        /// </summary>
        [DataMember]
        public TimeData[] arrTimeData { get; set; }

        /// <summary>
        /// DateTime is a value type, so when absent from the input it stays at DateTime.MinValue
        /// rather than null.
        /// </summary>
        [DataMember]
        public DateTime StartDateTime { get; set; }

        [DataMember]
        public DateTime EndDateTime { get; set; }

        [DataMember]
        public string ProductName { get; set; }

        [DataMember]
        public string ProductCode { get; set; }

        [DataMember]
        public int ScheduleId { get; set; }

        [DataMember]
        public int MainProdId { get; set; }

        [DataMember]
        public int ID { get; set; }

        [DataMember]
        public int ParentID { get; set; }

        [DataMember]
        public int lvl { get; set; }

        [DataMember]
        public decimal Quantity { get; set; }

        [DataMember]
        public string Duration { get; set; }

        [DataMember]
        public bool bConfirmed { get; set; }

        [DataMember]
        public int iMoldId { get; set; }

        [DataMember]
        public string sMoldName { get; set; }

        [DataMember]
        public string sMoldCode { get; set; }

        [DataMember]
        public int iCalender { get; set; }

        [DataMember]
        public int iCavity { get; set; }

        [DataMember]
        public decimal dCycleTime { get; set; }

        /// <summary>
        /// Typed double while the other numeric amounts here are decimal. C# has no implicit
        /// conversion between the two, so arithmetic that mixes them needs an explicit cast.
        /// </summary>
        [DataMember]
        public double fCapValue { get; set; }

        [DataMember]
        public string sProcessName { get; set; }

        [DataMember]
        public string sCapcityTagName { get; set; }

        [DataMember]
        public int iCapcityTagId { get; set; }

        [DataMember]
        public decimal dMinCapacity { get; set; }

        [DataMember]
        public decimal dMaxCapacity { get; set; }

        [DataMember]
        public decimal dConsumptionCapacity { get; set; }

        [DataMember]
        public bool bInExistingSchedule { get; set; }

        [DataMember]
        public decimal dWorkCenterConsumptionCapacity { get; set; }
     
    }
}
