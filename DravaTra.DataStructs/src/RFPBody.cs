/*
 * Declares serializable data contracts for production-order lines and receipts. The main record is
 * a wide per-line type covering quantities, timing, batch, QC, costing, tags and bins. Smaller
 * records cover product cost shares, costing categories, item details, manual receipt saves and
 * pending-receipt search rows. The types have no behaviour; callers fill them and a
 * DataContractSerializer-based layer moves them, writing only DataMember members. Several records
 * repeat the same field with different types, such as production order ids as long in some and int
 * in others, or quantities as decimal or double, so copying between them needs explicit
 * conversions.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using Focus.Transactions.DataStructs;

namespace DravaTra.DataStructs
{
    /// <summary>
    /// Quantities here are decimal throughout. The WC-suffixed group (dPlannedQtyForWC and the
    /// rest) sits beside the order-level dPlannedQty, dRemainingQty and dAlreadyRecievedQty as
    /// separate members, so updating one group leaves the other unchanged.
    /// </summary>
    [Serializable]
    [DataContract]
    public class RFPBody
    {
        [DataMember]
        public long iProductionOrderId { get; set; }
        [DataMember]
        public int iProcessId { get; set; }
        [DataMember]
        public int iProductId { get; set; }
        [DataMember]
        public int iWorkCenter { get; set; }
        [DataMember]
        public decimal dPlannedQty { get; set; }
        [DataMember]
        public decimal dRemainingQty { get; set; }
        [DataMember]
        public bool bMainProduct { get; set; }
        [DataMember]
        public decimal dTotalQty { get; set; }
        [DataMember]
        public decimal dPartialReleasedQty { get; set; }
        [DataMember]
        public decimal dAlreadyRecievedQty { get; set; }
        [DataMember]
        public string sRMA { get; set; }
        [DataMember]
        public decimal dQtyToRecieve { get; set; }
        [DataMember]
        public decimal dAlternateQty { get; set; }
        [DataMember]
        public int Formula { get; set; }
        [DataMember]
        public decimal dToolwiseQty { get; set; }
        [DataMember]
        public int iUnit { get; set; }
        /// <summary>
        /// Both nested arrays start null. A serialized null and an empty array arrive as different
        /// values, so a consumer must handle both.
        /// </summary>
        [DataMember]
        public RFPToolWiseInfo[] arrRFPToolWiseInfo { get; set; }
        [DataMember]
        public RFPProcessNode[] arrRFPProcessNodeInfo { get; set; }

        /// <summary>
        /// Start and end appear twice: as an int date plus an int time here, and as long
        /// dtStartDate and dtEndDate below. These are independent members, and nothing in the class
        /// keeps them in step.
        /// </summary>
        [DataMember]
        public int iStartDate { get; set; }
        [DataMember]
        public int iStartTime { get; set; }
        [DataMember]
        public int iEndDate { get; set; }
        [DataMember]
        public int iEndTime { get; set; }
        [DataMember]
        public decimal dDuration { get; set; }
        [DataMember]
        public decimal dConversion { get; set; }
        [DataMember]
        public string sBatchNo { get; set; }
        [DataMember]
        public string sBatchExpiry { get; set; }
        [DataMember]
        public int iIsQC { get; set; }
        [DataMember]
        public int iQCCount { get; set; }
        [DataMember]
        public int iQCType { get; set; }
        [DataMember]
        public decimal dQCFrequency { get; set; }
        [DataMember]
        public int iTestQC { get; set; }
        [DataMember]
        public int iPRTCount { get; set; }
        [DataMember]
        public bool bDontMaintainStocksByRMA { get; set; }
        [DataMember]
        public int iInvTag { get; set; }
        [DataMember]
        public bool bRaiseQC { get; set; }
        [DataMember]
        public bool bCheckClose { get; set; }
        [DataMember]
        public bool bBackFlush { get; set; }
        /// <summary>
        /// Declared long, like iProductionOrderId, while iHeaderId and iBodyId below are int.
        /// </summary>
        [DataMember]
        public long iFPONo { get; set; }
        [DataMember]
        public int iStockAccount { get; set; }


        [DataMember]
        public int iDueDate { get; set; }
        [DataMember]
        public decimal dRate { get; set; }
        [DataMember]
        public long dtStartDate { get; set; }
        [DataMember]
        public long dtEndDate { get; set; }

        [DataMember]
        public string sProductionOrderNo { get; set; }
        [DataMember]
        public int iStatus { get; set; }
        [DataMember]
        public int iWarehouseID { get; set; }

        [DataMember]
        public int iHeaderId { get; set; }
        [DataMember]
        public int iBodyId { get; set; }

        [DataMember]
        public int iExpiry { get; set; }

        /// <summary>
        /// Elements are typed object, so DataContractSerializer must recognise each runtime type it
        /// meets. Primitives and strings work; other types have to be declared as known types, or
        /// serialization throws.
        /// </summary>
        [DataMember]
        public List<object[]> objTags { get; set; }
        [DataMember]
        public int iIssuePostStatusInBackFlsuh { get; set; }

        [DataMember]
        public int iExistOutPut { get; set; }
        [DataMember]
        public bool bFilterOnProcessIssues { get; set; }
        [DataMember]
        public decimal dPlannedQtyForWC { get; set; }
        [DataMember]
        public decimal dAlreadyReceiveQtyForWC { get; set; }
        [DataMember]
        public decimal dRemainingQtyForWC { get; set; }
        [DataMember]
        public decimal dPartialWisePlannedQtyForWC { get; set; }

        [DataMember]
        public string sCapCostIds { get; set; }
        [DataMember]
        public int iCostingType { get; set; }
        [DataMember]
        public string sCostingvalue { get; set; }
        [DataMember]
        public int iCostingOption { get; set; }
        
        [DataMember]
        public int iOutPutType { get; set; }
        /// <summary>
        /// Starts null; each element uses BinsQuantity's own contract.
        /// </summary>
        [DataMember]
        public BinsQuantity[] arrBinsQuantity { get; set; }
        [DataMember]
        public bool bDontMaintainStockbyBatch { get; set; }
        [DataMember]
        public bool bDoNotInputBin { get; set; }
        [DataMember]
        public int iProcessMasterId { get; set; }
    }
    /// <summary>
    /// dQuantity and dCostPercent are double, dRate is decimal and dOutputType is an int.
    /// iProductionOrderID is int here, so a long order id from RFPBody needs an explicit narrowing
    /// cast, e.g. (int)body.iProductionOrderId.
    /// </summary>
    [Serializable]
    [DataContract]
    public class IdRateQtyReceipt
    {
        
        [DataMember]
        public int iProductId { get; set; }
        [DataMember]
        public double dQuantity { get; set; }
        [DataMember]
        public decimal dRate { get; set; }
        [DataMember]
        public bool bMainProduct { get; set; }
        [DataMember]
        public int iProductionOrderID { get; set; }
        [DataMember]
        public int iProcess { get; set; }
        [DataMember]
        public double dCostPercent { get; set; }
        [DataMember]
        public int dOutputType { get; set; }
    }
    /// <summary>
    /// Every property carries DataMember, so under DataContractSerializer all of them cross the
    /// wire with their values.
    /// </summary>
    [Serializable]
    [DataContract]
    public class DetailPricesMaster
    {
        /// <summary>
        /// CategoryWiseCost is double, so summing category costs accumulates binary rounding; for
        /// example, 0.1 + 0.2 gives 0.30000000000000004.
        /// </summary>
        [DataMember]
        public int CostingType { get; set; }
        [DataMember]
        public int CategoryID { get; set; }
        [DataMember]
        public string CategoryName { get; set; }
        [DataMember]
        public double CategoryWiseCost { get; set; }
        [DataMember]
        public bool IsCategoryCheck { get; set; }
        [DataMember]
        public int MapField { get; set; }
    }
    /// <summary>
    /// Holds the product id as MaterialID, where the other records use iProductId. Its
    /// iProductionOrderID is long, matching RFPBody.
    /// </summary>
    [Serializable]
    [DataContract]
    public class RFItemDetails
    {
        [DataMember]
        public int MaterialID { get; set; }
        [DataMember]
        public string sName { get; set; }
        [DataMember]
        public string sCode { get; set; }
        [DataMember]
        public int iBodyId { get; set; }
        [DataMember]
        public long iProductionOrderID { get; set; }
        [DataMember]
        public bool bMainProduct { get; set; }
        [DataMember]
        public int iFlushing { get; set; }
        [DataMember]
        public string sRefOrderNo { get; set; }
        [DataMember]
        public bool bDontMaintainStockbyBatch { get; set; }
        [DataMember]
        public bool bDontMaintainStocksByRMA { get; set; }
        [DataMember]
        public bool bDoNotInputBin { get; set; }
        [DataMember]
        public int iInvTagValue { get; set; }
    }
    /// <summary>
    /// One manual receipt line. iProductionOrderId and iTransactionId are long, while the quantity
    /// and rate are decimal.
    /// </summary>
    [Serializable]
    [DataContract]
    public class SaveReceiptsManualBody
    {
        [DataMember]
        public long iProductionOrderId { get; set; }
        [DataMember]
        public int iProcessId { get; set; }
        [DataMember]
        public decimal dQtyToRecieve { get; set; }
        [DataMember]
        public int iProductId { get; set; }	
        [DataMember]
        public string sBatchNo { get; set; }	
        [DataMember]
        public int iInvTag{ get; set; }
        [DataMember]
        public string strVocuherNo { get; set; }	
        [DataMember]
        public long iTransactionId { get; set; }	
        [DataMember]
        public decimal dRate { get; set; }
        [DataMember]
        public int iWorkCenter { get; set; }
    }
    [Serializable]
    [DataContract]
    public class SaveReceiptsManualHeader
    {
        [DataMember]
        public int iWorkCenterId { get; set; }
        [DataMember]
        public int iShiftId { get; set; }
        /// <summary>
        /// Has no DataMember, so DataContractSerializer leaves it out and the receiving side reads
        /// 0.
        /// </summary>
        public int iOrderStatus { get; set; }
    }
    /// <summary>
    /// Pairs one header with an array of body lines. Unlike the classes around it, it carries
    /// neither [Serializable] nor [DataContract], so its DataMember attributes do not define a
    /// contract by themselves. DataContractSerializer applies its handling for unattributed types
    /// instead.
    /// </summary>
    public class SaveReceiptsManual
    {
         [DataMember]
        public SaveReceiptsManualHeader ReceiptsManualHeader { get; set; }
        [DataMember]
        public SaveReceiptsManualBody[] ReceiptsManualBody { get; set; }
    }
    /// <summary>
    /// Search result row: fQuantity is declared decimal, and iProdOrderId is long, like the order
    /// ids in RFPBody and RFItemDetails.
    /// </summary>
    [Serializable]
    [DataContract]
    public class SearchPendingReceiptsPOData
    {
        [DataMember]
        public string sProdOrderNo { get; set; }
        [DataMember]
        public long iProdOrderId { get; set; }
        [DataMember]
        public string sItemName { get; set; }	
        [DataMember]
        public string sItemCode { get; set; }	
        [DataMember]
        public int iItemId { get; set; }	
        [DataMember]
        public decimal fQuantity { get; set; }	
        [DataMember]
        public string sRefOrderNo { get; set; }
    }
}
