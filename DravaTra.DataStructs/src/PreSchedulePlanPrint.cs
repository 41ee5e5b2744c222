/*
 * Groups data for printing a pre-schedule plan: PreSchedulePrint pairs one
 * PreSchedulePlanPrintHeader with a list of PreSchedulePlanPrintDetails rows. These classes only
 * carry values; dates are long numbers and names and codes are ready-made strings.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace DravaTra.DataStructs
{
    [Serializable]
    [DataContract]
    public class PreSchedulePrint
    {
        [DataMember]
        public PreSchedulePlanPrintHeader Header { get; set; }

        /// <summary>
        /// This list has no initializer, so it is null until assigned.
        /// </summary>
        [DataMember]
        public List<PreSchedulePlanPrintDetails> lstBody { get; set; }
    }

    [Serializable]
    [DataContract]
    public class PreSchedulePlanPrintHeader
    {
        [DataMember]
        public string sDocumentNo { get; set; }

        /// <summary>
        /// Kept as a long rather than a DateTime, so its encoding is set by the code that fills it.
        /// </summary>
        [DataMember]
        public long iProductionStartDate { get; set; }

        [DataMember]
        public string sOrderNumber { get; set; }

        [DataMember]
        public string sType { get; set; }

        [DataMember]
        public string sProductName { get; set; }

        [DataMember]
        public string sProductCode { get; set; }

        [DataMember]
        public string sPlanStatus { get; set; }

        [DataMember]
        public decimal dQuantity { get; set; }

        [DataMember]
        public string sBOMName { get; set; }

        [DataMember]
        public string sBOMCode { get; set; }

        [DataMember]
        public string sRoutingCode { get; set; }
    }

    [Serializable]
    [DataContract]
    public class PreSchedulePlanPrintDetails
    {
        [DataMember]
        public string ProductName { get; set; }

        [DataMember]
        public string ProductCode { get; set; }

        [DataMember]
        public string BOMName { get; set; }

        [DataMember]
        public string BOMCode { get; set; }

        [DataMember]
        public string RoutingCode { get; set; }

        [DataMember]
        public long iStartDateTime { get; set; }

        [DataMember]
        public long iEndDateTime { get; set; }

        /// <summary>
        /// A string here, unlike the bool of the same name in PreSchedulePlanDetails, so a print
        /// row carries this value as text.
        /// </summary>
        [DataMember]
        public string bOutSource { get; set; }

        [DataMember]
        public decimal dJobRate { get; set; }

        [DataMember]
        public decimal dQty { get; set; }

        /// <summary>
        /// Production and raw material costs are separate stored values. Nothing here adds them or
        /// derives them from dJobRate and dQty.
        /// </summary>
        [DataMember]
        public decimal dProductionCost { get; set; }

        [DataMember]
        public decimal dRMCost { get; set; }
    }

}
