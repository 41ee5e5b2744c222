/*
 * Bundles a pre-schedule plan for viewing: a PreSchedulePlanSaveData header plus a list of
 * PreSchedulePlanDetails rows. Each row names a product, its BOM, routing and process, along with
 * times, costs, quantity and outsourcing details. The classes hold values only.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace DravaTra.DataStructs
{
    [Serializable]
    [DataContract]
    public class PreSchedulePlanViewData
    {
        [DataMember]
        public PreSchedulePlanSaveData PreSchedulePlanHeaderData { get; set; }
        /// <summary>
        /// This list is null until assigned, so readers must check it before iterating.
        /// </summary>
        [DataMember]
        public List<PreSchedulePlanDetails> lstPreSchedulePlanDetails { get; set; }
    }

    [Serializable]
    [DataContract]
    public class PreSchedulePlanDetails
    {
        [DataMember]
        public int iProductId { get; set; }

        [DataMember]
        public string ProductName { get; set; }

        [DataMember]
        public string ProductCode { get; set; }

        [DataMember]
        public int iVarientId { get; set; }

        [DataMember]
        public string BOMName { get; set; }

        [DataMember]
        public string BOMCode { get; set; }

        [DataMember]
        public int iRoutingId { get; set; }

        [DataMember]
        public string RoutingName { get; set; }

        [DataMember]
        public string RoutingCode { get; set; }

        [DataMember]
        public int iProcessId { get; set; }

        [DataMember]
        public string ProcessName { get; set; }

        [DataMember]
        public string ProcessCode { get; set; }

        [DataMember]
        public long iStartDateTime { get; set; }

        [DataMember]
        public long iEndDateTime { get; set; }

        /// <summary>
        /// dTotalCost and dRMCost are both stored. Nothing in this class relates them to each other
        /// or to dQty.
        /// </summary>
        [DataMember]
        public decimal dTotalCost { get; set; }

        [DataMember]
        public decimal dRMCost { get; set; }

        [DataMember]
        public decimal dQty { get; set; }

        [DataMember]
        public long iScheduleId { get; set; }

        /// <summary>
        /// A bool flag. iVendorId and dJobRate sit beside it, but nothing ties their values to it.
        /// </summary>
        [DataMember]
        public bool bOutSource { get; set; }

        [DataMember]
        public int iVendorId { get; set; }

        [DataMember]
        public decimal dJobRate { get; set; }
    }
}
