/*
 * Defines data contracts for recording employee work against a production order.
 * ProductionOrderInHandData describes an order and its process, EmployeeActivityHeader groups
 * timed EmployeeActivityDetails entries under one header id, and EmployeeActivityPrint pairs an
 * order description with a detail list. The types hold data only. Header and details are linked by
 * matching iHeaderId values, which nothing in these classes checks.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace DravaTra.DataStructs
{
   [Serializable]
    [DataContract]
    public class ProductionOrderInHandData
    {
        [DataMember]
        public long iProdOrderId { get; set; }

        [DataMember]
        public string sProdOrderNo { get; set; }

        [DataMember]
        public int iSkillType { get; set; }

        [DataMember]
        public int iRoutingId { get; set; }

        [DataMember]
        public int iProcessId { get; set; }

        [DataMember]
        public string sProcessName { get; set; }

        [DataMember]
        public int ProductId { get; set; }

        [DataMember]
        public string ProductName { get; set; }

        [DataMember]
        public string ProductCode { get; set; }

        [DataMember]
        public decimal dQuantity { get; set; }

        /// <summary>
        /// Start, end and due dates are ints here, while EmployeeActivityDetails uses long for its
        /// date-times. Values cannot be copied between the two without a conversion chosen by the
        /// caller.
        /// </summary>
        [DataMember]
        public int iStartDate { get; set; }

        [DataMember]
        public int iEndDate { get; set; }

        [DataMember]
        public int iDueDate { get; set; }

        [DataMember]
        public string sRefOrderNo { get; set; }

        [DataMember]
        public int iEmployeeId { get; set; }

    }

    [Serializable]
    [DataContract]
    public class EmployeeActivityHeader
    {
        [DataMember]
        public long iHeaderId { get; set; }

        [DataMember]
        public long iProductionOrderId { get; set; }

        [DataMember]
        public int iProcessId { get; set; }

        [DataMember]
        public int iUserId { get; set; }

        [DataMember]
        public int iSkillId { get; set; }

        [DataMember]
        public int iCreatedBy { get; set; }

        [DataMember]
        public int iModifiedBy { get; set; }

        /// <summary>
        /// This list has no initializer, so it is null until set. Code reading a header must handle
        /// a null list as well as an empty one.
        /// </summary>
        [DataMember]
        public List<EmployeeActivityDetails> lstEmployeeActivityDetails { get; set; }
    }

    [Serializable]
    [DataContract]
    public class EmployeeActivityDetails
    {
        [DataMember]
        public long iBodyId { get; set; }

        /// <summary>
        /// Repeats the owning header's id. Nothing here forces it to match the iHeaderId of the
        /// header whose list contains it.
        /// </summary>
        [DataMember]
        public long iHeaderId { get; set; }

        [DataMember]
        public long iStartDateTime { get; set; }

        [DataMember]
        public long iEndDateTime { get; set; }

        [DataMember]
        public decimal dQuantity { get; set; }

        [DataMember]
        public string sRemarks { get; set; }

        [DataMember]
        public string sEmployeeName { get; set; }

        [DataMember]
        public int iStatus { get; set; }
    }

    [Serializable]
    [DataContract]
    public class EmployeeActivityPrint
    {
        [DataMember]
        public ProductionOrderInHandData objProductionOrderInHandData { get; set; }

        [DataMember]
        public List<EmployeeActivityDetails> lstEmployeeActivityDetails { get; set; }
    }
}
