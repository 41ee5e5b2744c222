/*
 * Defines MRPReceiptsGrid, a serializable header row that extends RFPProductData with ids, level,
 * start date, quantities, warehouse, WIP account and process values. MRP2BackFlushData holds an
 * array of these rows as its header.
 */
using System;
using System.Runtime.Serialization;

namespace DravaTra.DataStructs
{
    /// <summary>
    /// Instances also carry whatever RFPProductData defines. If that base is a data contract, its
    /// members are written before the ones declared here.
    /// </summary>
    [Serializable]
    [DataContract]
    public class MRPReceiptsGrid : RFPProductData
    {
        [DataMember]
        public int Id { get; set; }
        [DataMember]
        public int iParentId { get; set; }
        [DataMember]
        public string sName { get; set; }
        [DataMember]
        public bool bSelect { get; set; }
        [DataMember]
        public int iOrderStatus { get; set; }
        [DataMember]
        public int ilvl { get; set; }
        /// <summary>
        /// Stored as a long.
        /// </summary>
        [DataMember]
        public long lStartDate { get; set; }
        [DataMember]
        public decimal dReceivedQuatity { get; set; }
        [DataMember]
        public int iMaterialId { get; set; }

        [DataMember]
        public int iWareHouseId { get; set; }
        /// <summary>
        /// Separate from dQuantity and dReceivedQuatity below, and nothing here relates them.
        /// </summary>
        [DataMember]
        public decimal fProductionOrderQuantity { get; set; }
        [DataMember]
        public int iWIPAccount { get; set; }
        [DataMember]
        public decimal dQuantity { get; set; }
        [DataMember]
        public string sProductName { get; set; }
        [DataMember]
        public string sProductCode { get; set; }
        [DataMember]
        public int iCanIssueOn { get; set; }
        [DataMember]
        public int iProcessId { get; set; }      
        [DataMember]
        public int iProcessMasterId { get; set; }
    }
}
