#region Table Info
// Table Name:BatchTrackData
#endregion
#region Using Directives
using System;
using System.Runtime.Serialization;
#endregion

namespace DravaTra.DataStructs
{
    /// <summary>
    /// Represents the batch tracking data of a production order.
    /// </summary>
    [DataContract]
    [Serializable]
    public class BatchTrackData
    {
        #region Construction
        #endregion

        #region Methods

        #endregion
        #region Fields
        /// <summary>
        /// In this file, only this class carries [DataContract] and [Serializable]. It bundles one
        /// production-order record, an array of issue and receipt lines and one sales-order record,
        /// and each stays null until assigned.
        /// </summary>
        [DataMember]
        public BatchTrackPOData BatchTrackPODataData
        {
            get;
            set;
        }
        [DataMember]
        public BatchTrackIssueReceipts[] arrBatchTrackIssuesReceiptsData
        {
            get;
            set;
        }
        [DataMember]
        public BatchSalesOrder BatchSalesOrderData
        {
            get;
            set;
        }
        
        #endregion
    }

    /// <summary>
    /// This class has no [DataContract], so the data-contract serializer treats it as a plain type
    /// and takes every public read/write property. A new public property would be sent even without
    /// [DataMember]. The same holds for the two classes after it.
    /// </summary>
    public class BatchTrackPOData
    {
        #region Construction

        #endregion

        #region Methods

        #endregion
        #region Fields
        [DataMember]
        public long iProductionOrderId
        {
            get;
            set;
        }
        [DataMember]
        public string sProductionOrderNo
        {
            get;
            set;
        }
        /// <summary>
        /// The dates are held as int, and how a date is encoded in that int is not defined in these
        /// types.
        /// </summary>
        [DataMember]
        public int iDate
        {
            get;
            set;
        }
        [DataMember]
        public int iDueDate
        {
            get;
            set;
        }
        [DataMember]
        public string sRefOrderNo
        {
            get;
            set;
        }
        /// <summary>
        /// Despite its f prefix, fQuantity is decimal.
        /// </summary>
        [DataMember]
        public decimal fQuantity
        {
            get;
            set;
        }
        [DataMember]
        public int iVarientId
        {
            get;
            set;
        }
        [DataMember]
        public int iBOMId
        {
            get;
            set;
        }

        [DataMember]
        public string sBOM
        {
            get;
            set;
        }
        
        #endregion
    }
    /// <summary>
    /// Each instance is one issue or receipt line. bIssues tells the two kinds apart, so a single
    /// array can mix both.
    /// </summary>
    public class BatchTrackIssueReceipts
    {
        #region Construction

        #endregion

        #region Methods

        #endregion
        #region Fields
        [DataMember]
        public string sVoucherNumber
        {
            get;
            set;
        }

        [DataMember]
        public string sVoucherType
        {
            get;
            set;
        }

        [DataMember]
        public int iProductId
        {
            get;
            set;
        }

        [DataMember]
        public string sProductName
        {
            get;
            set;
        }

        [DataMember]
        public string sProductCode
        {
            get;
            set;
        }

        [DataMember]
        public decimal fQuantity
        {
            get;
            set;
        }
        /// <summary>
        /// dGross is stored, not computed. A value of 10 for 4 × 2.5 holds only if the sender sets
        /// it.
        /// </summary>
        [DataMember]
        public decimal dRate
        {
            get;
            set;
        }
        [DataMember]
        public decimal dGross
        {
            get;
            set;
        }
        [DataMember]
        public string sBatchNumber
        {
            get;
            set;
        }
        /// <summary>
        /// iBatchId is a long, while the product and requisition ids are int.
        /// </summary>
        [DataMember]
        public long iBatchId
        {
            get;
            set;
        }
        [DataMember]
        public int iMfgDate
        {
            get;
            set;
        }
        [DataMember]
        public int iExpDate
        {
            get;
            set;
        }
        [DataMember]
        public bool bIssues
        {
            get;
            set;
        }
        /// <summary>
        /// The requisition number and the requisition id are both carried, and nothing here keeps
        /// them consistent.
        /// </summary>
        [DataMember]
        public string sRequisitionNo
        {
            get;
            set;
        }
        [DataMember]
        public int iRequisitionId
        {
            get;
            set;
        }
        #endregion
    }

    /// <summary>
    /// Has the same voucher, product, quantity, rate and gross fields as an issue or receipt line,
    /// without the batch, date and requisition data, and adds sCustomername.
    /// </summary>
    public class BatchSalesOrder
    {
        #region Construction

        #endregion

        #region Methods

        #endregion
        #region Fields
        [DataMember]
        public string sVoucherNumber
        {
            get;
            set;
        }

        [DataMember]
        public string sVoucherType
        {
            get;
            set;
        }

        [DataMember]
        public int iProductId
        {
            get;
            set;
        }

        [DataMember]
        public string sProductName
        {
            get;
            set;
        }

        [DataMember]
        public string sProductCode
        {
            get;
            set;
        }

        [DataMember]
        public decimal fQuantity
        {
            get;
            set;
        }
        [DataMember]
        public decimal dRate
        {
            get;
            set;
        }
        [DataMember]
        public decimal dGross
        {
            get;
            set;
        }

        [DataMember]
        public string sCustomername
        {
            get;
            set;
        }
        #endregion
    }
}
