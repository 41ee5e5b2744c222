/*
 * Defines MRPIssueToJobWorker, a serializable row of issue data for one product and process under
 * a production order. It carries main-product names, quantities to issue, issued and remaining,
 * stock figures, and batch, vendor, warehouse and account values. It is a plain property bag with
 * no methods, so whoever fills it keeps its quantities consistent. Only the [DataMember]
 * properties travel through DataContractSerializer, under their property names.
 */
using System;
using System.Runtime.Serialization;
using Focus.Transactions.DataStructs;
namespace DravaTra.DataStructs
{
	        [Serializable]
        [DataContract]
        public class MRPIssueToJobWorker
        {
           
            #region Production Plan Entries

            [DataMember]
            public string sProductionOrderNo { get; set; }        
            [DataMember]
            public int iProductId { get; set; }
            [DataMember]
            public int iProcessId { get; set; }
            [DataMember]
            public string sProcessName { get; set; }
            [DataMember]
            public int iRoutingId { get; set; }
            [DataMember]
            public int iIssToProdId { get; set; }
            [DataMember]
            public long iMainProductOrderId { get; set; }
            [DataMember]
            public string sMainProductName { get; set; }
            [DataMember]
            public string sMainProductCode { get; set; }
            [DataMember]
            public string sProductName { get; set; }
            [DataMember]
            public string sProductCode { get; set; }
            [DataMember]
            public decimal dRate { get; set; }
            [DataMember]
            public decimal dQuantityToIssue { get; set; }
            [DataMember]
            public decimal dIssuedQty { get; set; }
            [DataMember]
            public decimal dRemainingQty { get; set; }
            [DataMember]
            public decimal dStockQuantity { get; set; }
            /// <summary>
            /// Decimal here, whereas IssuesDetails.dIssuingNow is a double, so moving values
            /// between the two types needs an explicit conversion.
            /// </summary>
            [DataMember]
            public decimal dIssuingNow { get; set; }
            [DataMember]
            public string sNarration { get; set; }
            [DataMember]
            public long iProductionOrderId { get; set; }
            /// <summary>
            /// A bool, while IssuesDetails keeps its matching iNewRow as an int.
            /// </summary>
            [DataMember]
            public bool bNewRow { get; set; }

            [DataMember]
            public int iNoInvBatch { get; set; }

            [DataMember]
            public int iWarehouseId { get; set; }
            [DataMember]
            public int iVendorId { get; set; }
            [DataMember]
            public string sRefOrderNo { get; set; }
            [DataMember]
            public int iStocksAccount { get; set; }
            [DataMember]
            public decimal dClearStockQty { get; set; }
            [DataMember]
            public decimal dTotalStock { get; set; }
            [DataMember]
            public int iTransactionId { get; set; }
            [DataMember]
            public int iUnitId { get; set; }
            [DataMember]
            public int ibit { get; set; }
            [DataMember]
            public decimal dQty { get; set; }
            [DataMember]
            public decimal dadjQuantity { get; set; }
            [DataMember]
            public int iMfg { get; set; }
            [DataMember]
            public int iExpiryDate { get; set; }
            /// <summary>
            /// A long under this name, matching the long IssuesDetails.iBatchId.
            /// </summary>
            [DataMember]
            public long lBatchId { get; set; }
            [DataMember]
            public string sBatch { get; set; }
            /// <summary>
            /// Null until assigned, since the class declares no constructor that creates it.
            /// </summary>
            [DataMember]
            public BatchList lstBatchList { get; set; }
            [DataMember]
            public decimal dValue1 { get; set; }
            [DataMember]
            public decimal dValue2 { get; set; }
            [DataMember]
            public string sRMA { get; set; }
            [DataMember]
            public int iSpecificVendorId { get; set; }
            [DataMember]
            public int iIsGroup { get; set; }
            [DataMember]
            public int iReserveId { get; set; }
            [DataMember]
            public int iProductionType { get; set; }
            [DataMember]
            public bool bStatus { get; set; }


            [DataMember]
            public string sVendorName { get; set; }

            /// <summary>
            /// A string here, while IssuesDetails, MRPIssuesBodyGrid and MRPReceiptsGrid declare
            /// iCanIssueOn as int, so copying between them needs parsing or formatting.
            /// </summary>
            [DataMember]
            public string CanIssueOn { get; set; }

            /// <summary>
            /// A bool, while IssuesDetails carries iNoRMA as an int.
            /// </summary>
            [DataMember]
            public bool bNoRMA { get; set; }

            [DataMember]
            public string sRemark { get; set; }

            /// <summary>
            /// Distinct from dClearStockQty above, and dcolQty is distinct from dQty. Nothing in
            /// this class keeps those pairs equal.
            /// </summary>
            [DataMember]
            public decimal dcolRefClearStockQty { get; set; }
            [DataMember]
            public decimal dcolQty { get; set; }

            [DataMember]
            public int iDefaultStockAccount { get; set; }
            [DataMember]
            public decimal dPartialQtySum { get; set; }
            [DataMember]
            public decimal dProductionQty { get; set; }
            [DataMember]
            public int iMaterialId { get; set; }
            [DataMember]
            public bool bJobWorker { get; set; }


            [DataMember]
            public int iProcessMasterId { get; set; }
            #endregion
        
    }
}
