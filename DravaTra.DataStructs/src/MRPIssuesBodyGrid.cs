/*
 * Defines MRPIssuesBodyGrid, a serializable body row with product, process, quantity, warehouse,
 * tolerance and flag values for one issue line. MRP2BackFlushData holds an array of these rows as
 * its body, next to an array of MRPReceiptsGrid header rows. It has no methods. Every property is
 * a [DataMember] and travels through DataContractSerializer under its property name.
 */
using System;
using System.Runtime.Serialization;
using Focus.Transactions.DataStructs;
namespace DravaTra.DataStructs
{
    [Serializable]
    [DataContract]
    public class MRPIssuesBodyGrid
    {
        [DataMember]
        public int Id { get; set; }
        [DataMember]
        public string sName { get; set; }
        [DataMember]
        public bool bSelect { get; set; }
        [DataMember]
        public int iProcessId { get; set; }
        [DataMember]
        public string sProcessName { get; set; }
        [DataMember]
        public int iProductId { get; set; }
        [DataMember]
        public string sProductName { get; set; }
        [DataMember]
        public string sProductCode { get; set; }
        [DataMember]
        public decimal dRate { get; set; }
        [DataMember]
        public decimal dTotalQuantityToIssue { get; set; }
        [DataMember]
        public decimal dIssuedQuantity { get; set; }
        [DataMember]
        public decimal dRemainingQuantity { get; set; }
        [DataMember]
        public decimal dStockQuantity { get; set; }
        [DataMember]
        public decimal dIssuingNow { get; set; }
        [DataMember]
        public string sNarration { get; set; }
        [DataMember]
        public int iUnitId { get; set; }
        [DataMember]
        public string sUnits { get; set; }
        [DataMember]
        public bool bNoRMA { get; set; }
        [DataMember]
        public int iIssueDate { get; set; }
        [DataMember]
        public long iProductionOrderId { get; set; }
        [DataMember]
        public decimal dAllowableVarience { get; set; }
        [DataMember]
        public bool bNewRow { get; set; }

        [DataMember]
        public int iProductionType { get; set; }
        [DataMember]
        public decimal dToQuantity { get; set; }
        /// <summary>
        /// A bool, while IssuesDetails keeps iNoInvBatch, and likewise iNoBin, as ints.
        /// </summary>
        [DataMember]
        public bool bNoInvBatch { get; set; }
        [DataMember]
        public bool bNoBin { get; set; }

        /// <summary>
        /// Spelled iWareHouseId, unlike iWarehouseId in IssuesDetails. DataContractSerializer
        /// matches member names case-sensitively, so the two do not map onto each other by name.
        /// </summary>
        [DataMember]
        public int iWareHouseId { get; set; }
        [DataMember]
        public int iSpecificVendorId { get; set; }
        [DataMember]
        public int iReserveId { get; set; }
        [DataMember]
        public long iMainProdOrderId { get; set; }
        /// <summary>
        /// Named sRefOrderId, while IssuesDetails, MRPIssueToJobWorker and SaveIssuesManual use
        /// sRefOrderNo.
        /// </summary>
        [DataMember]
        public string sRefOrderId { get; set; }
        [DataMember]
        public int iIssToProdId { get; set; }
      
        [DataMember]
        public string sWorkCenterName { get; set; }

        [DataMember]
        public int iIssueingWarehouse { get; set; }
        [DataMember]
        public int iDefaultStockAccount { get; set; }
        [DataMember]
        public bool bDoNotIncludeScrap { get; set; }        
        [DataMember]
        public int iNodeSeq { get; set; }
        [DataMember]
        public int iCanIssueOn { get; set; }
        /// <summary>
        /// Typed decimal despite the f prefix, like dAllowableVarience above.
        /// </summary>
        [DataMember]
        public decimal fTolerencePerc { get; set; }
        [DataMember]
        public int iInvTagValue { get; set; }
        [DataMember]
        public int iWorkCenterID { get; set; }
        [DataMember]
        public int iAlternate { get; set; }

        [DataMember]
        public bool bEditedQuantity { get; set; }
        [DataMember]
        public bool bIntermediate { get; set; }
        [DataMember]
        public int iProcessMasterId { get; set; }
        [DataMember]
        public int iProductType { get; set; }
    }
}
