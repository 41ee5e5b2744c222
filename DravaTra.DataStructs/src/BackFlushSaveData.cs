#region Table Info
// Table Name:Backflush
#endregion
#region Using Directives
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
#endregion

namespace DravaTra.DataStructs
{
    /// <summary>
    /// Represents a single row of data for the Backflush table.
    /// </summary>
    [Serializable]
    [DataContract]
    public class BackFlushSaveData
    {
        #region Fields

        /// <summary>
        /// This is the top-level save request. It bundles one issue object and one receipt object,
        /// plus job-work issue and receipt postings, each with its own voucher-type field. The
        /// production order id and quantity here are repeated inside the nested objects, and
        /// nothing in these classes keeps the copies equal.
        /// </summary>
        [DataMember]
        public long iProductionOrderId
        {
            get;
            set;
        }

        [DataMember]
        public int iProcessId
        {
            get;
            set;
        }

        /// <summary>
        /// Despite the d prefix this is an int, while the nested issue and receipt objects hold
        /// their production quantity as double. A fractional quantity such as 2.5 can travel only
        /// in the nested objects.
        /// </summary>
        [DataMember]
        public int dProductionQty
        {
            get;
            set;
        }

        /// <summary>
        /// Despite the arr prefix, arrReceipts and arrIssues are single objects, not arrays; the
        /// line arrays live inside each one.
        /// </summary>
        [DataMember]
        public BackFlushReceiptsData arrReceipts
        {
            get;
            set;
        }

        [DataMember]
        public BackFlushIssuesData arrIssues
        {
            get;
            set;
        }


        [DataMember]
        public int iUserId
        {
            get;
            set;
        }


        [DataMember]
        public int iIssueVoucherType
        {
            get;
            set;
        }

        [DataMember]
        public int iReceiptVoucherType
        {
            get;
            set;
        }

        /// <summary>
        /// Job-work postings use separate types from the production issue and receipt objects.
        /// bJobOrder is stored alongside them, but these types do not tie the flag to which set is
        /// filled.
        /// </summary>
        [DataMember]
        public RFJWPostingDetails arrJobOrderReceipts
        {
            get;
            set;
        }

        [DataMember]
        public ITJWPostingDetails arrJobOrderIssues
        {
            get;
            set;
        }

        [DataMember]
        public int iJobWorkIssueVoucherType
        {
            get;
            set;
        }

        [DataMember]
        public int iJobWorkReceiptVoucherType
        {
            get;
            set;
        }

        [DataMember]
        public int iiVendor
        {
            get;
            set;
        }

        /// <summary>
        /// dJobRate is decimal, unlike the int quantity above, so arithmetic on the rate stays
        /// exact in base ten.
        /// </summary>
        [DataMember]
        public decimal dJobRate
        {
            get;
            set;
        }

        [DataMember]
        public bool bJobOrder
        {
            get;
            set;
        }
        #endregion
    }

    #region Backflush

    /// <summary>
    /// Clone uses MemberwiseClone, so the copy is shallow. Value fields and string references are
    /// copied, but the arrays of issue lines, tags and doc fields are shared. Changing an element
    /// in one object's array shows in the clone, so assign a new array to keep the two apart.
    /// </summary>
    [Serializable]
    [DataContract]
    public class BackFlushIssuesData : ICloneable
    {
        /// <summary>
        /// Returns object, as ICloneable requires, so callers cast the result back to
        /// BackFlushIssuesData.
        /// </summary>
        public object Clone()
        {
            return MemberwiseClone();
        }

        [DataMember]
        public long iProductionOrderId
        {
            get;
            set;
        }

        [DataMember]
        public double dProductionQty
        {
            get;
            set;
        }
        [DataMember]
        public string sNarration
        {
            get;
            set;
        }

        //-------------External Data
        [DataMember]
        public bool bTrackDocBasedOnOrder
        {
            get;
            set;
        }

        [DataMember]
        public bool bEnableInvTag
        {
            get;
            set;
        }

        [DataMember]
        public bool bEnableRMA
        {
            get;
            set;
        }

        [DataMember]
        public bool bWarehousewiseProduction
        {
            get;
            set;
        }

        /// <summary>
        /// Both the order number string and the numeric order id are carried, and neither is
        /// derived from the other here.
        /// </summary>
        [DataMember]
        public string sProductionOrderNo
        {
            get;
            set;
        }

        /// <summary>
        /// Despite its i prefix, iIsIssueToProd is a bool, so it defaults to false.
        /// </summary>
        [DataMember]
        public bool iIsIssueToProd
        {
            get;
            set;
        }

        [DataMember]
        public int iPostingVoucherType
        {
            get;
            set;
        }

        [DataMember]
        public string sVoucherSeries
        {
            get;
            set;
        }

        [DataMember]
        public string sVoucherNo
        {
            get;
            set;
        }

        [DataMember]
        public int iLoginHandle
        {
            get;
            set;
        }

        [DataMember]
        public string sWarehouseTagName
        {
            get;
            set;
        }

        [DataMember]
        public bool bIsIssueReturn
        {
            get;
            set;
        }

        [DataMember]
        public bool bEnablePostingForCost
        {
            get;
            set;
        }

        [DataMember]
        public int iStockAccount
        {
            get;
            set;
        }

        [DataMember]
        public int iWipAccount
        {
            get;
            set;
        }

        [DataMember]
        public bool bPostIndividualJVForIssueAndReceipt
        {
            get;
            set;
        }

        [DataMember]
        public bool bPickStockAccountFromProduct
        {
            get;
            set;
        }

        [DataMember]
        public int iJVIssueVoucher
        {
            get;
            set;
        }


        [DataMember]
        public int iUserId
        {
            get;
            set;
        }

        [DataMember]
        public int iFATag
        {
            get;
            set;
        }

        [DataMember]
        public int iInvTag
        {
            get;
            set;
        }

        /// <summary>
        /// This decimal quantity sits beside the double dProductionQty in this class and the int
        /// one on the save request, and nothing reconciles the three.
        /// </summary>
        [DataMember]
        public decimal dProductionQuantity
        {
            get;
            set;
        }

        [DataMember]
        public bool IsBackFlush
        {
            get;
            set;
        }

        [DataMember]
        public int iLevel
        {
            get;
            set;
        }

        [DataMember]
        public string sUser
        {
            get;
            set;
        }
        /// <summary>
        /// Holds the issue lines. The array lengths of the body tags and body doc fields below are
        /// not tied to this array by these types.
        /// </summary>
        [DataMember]
        public IssuesDetails[] arrIssueToProductionData
        {
            get;
            set;
        }

        [DataMember]
        public FocusTags[] arrFocusHeaderTags
        {
            get;
            set;
        }

        /// <summary>
        /// Each slot of this array of lists holds its own list. Allocating the array leaves every
        /// slot null, so each list must be created before use; the same holds for arrBodyDocFields.
        /// </summary>
        [DataMember]
        public List<FocusTags>[] arrFocusBodyTags
        {
            get;
            set;
        }

        [DataMember]
        public DocFields[] arrHeaderDocFields
        {
            get;
            set;
        }

        [DataMember]
        public List<DocFields>[] arrBodyDocFields
        {
            get;
            set;
        }

        /// <summary>
        /// iIssToProdId is an int, while iProductionOrderId above is a long.
        /// </summary>
        [DataMember]
        public int iIssToProdId
        {
            get;
            set;
        }

    }

    #endregion

    #region BackFlushReceiptsData

    /// <summary>
    /// Receipt counterpart of BackFlushIssuesData. It repeats most of the same posting settings but
    /// holds RFPBody lines and names its body doc fields arrDocBodyFields rather than
    /// arrBodyDocFields, so the data-member names differ between the two. It does not implement
    /// ICloneable.
    /// </summary>
    [Serializable]
    [DataContract]
    public class BackFlushReceiptsData
    {
        #region Fields

        [DataMember]
        public long iProductionOrderId
        {
            get;
            set;
        }

        [DataMember]
        public int iProcessMasterId
        {
            get;
            set;
        }


        [DataMember]
        public double dProductionQty
        {
            get;
            set;
        }

        [DataMember]
        public FocusTags[] arrFocusHeaderTags
        {
            get;
            set;
        }

        [DataMember]
        public List<FocusTags>[] arrFocusBodyTags
        {
            get;
            set;
        }

        /// <summary>
        /// Holds the receipt lines. As on the issue side, the tag and doc-field arrays are not
        /// length-checked against it.
        /// </summary>
        [DataMember]
        public RFPBody[] arrRFPBody
        {
            get;
            set;
        }

        [DataMember]
        public DocFields[] arrHeaderDocFields
        {
            get;
            set;
        }

        [DataMember]
        public List<DocFields>[] arrDocBodyFields
        {
            get;
            set;
        }

        [DataMember]
        public int iUserId
        {
            get;
            set;
        }

        [DataMember]
        public int iFATag
        {
            get;
            set;
        }

        [DataMember]
        public int iInvTag
        {
            get;
            set;
        }

        //-------------External Data
        [DataMember]
        public bool bTrackDocBasedOnOrder
        {
            get;
            set;
        }

        [DataMember]
        public bool bEnableInvTag
        {
            get;
            set;
        }

        [DataMember]
        public bool bEnableRMA
        {
            get;
            set;
        }

        [DataMember]
        public bool bWarehousewiseProduction
        {
            get;
            set;
        }

        [DataMember]
        public int iPostingVoucherType
        {
            get;
            set;
        }

        [DataMember]
        public string sVoucherSeries
        {
            get;
            set;
        }

        [DataMember]
        public string sVoucherNo
        {
            get;
            set;
        }

        [DataMember]
        public int iLoginHandle
        {
            get;
            set;
        }

        [DataMember]
        public bool bIsIssueReturn
        {
            get;
            set;
        }

        [DataMember]
        public bool bEnablePostingForCost
        {
            get;
            set;
        }

        [DataMember]
        public int iStockAccount
        {
            get;
            set;
        }

        [DataMember]
        public int iWipAccount
        {
            get;
            set;
        }

        [DataMember]
        public bool bPostIndividualJVForIssueAndReceipt
        {
            get;
            set;
        }

        [DataMember]
        public bool bPickStockAccountFromProduct
        {
            get;
            set;
        }

        [DataMember]
        public int iJVIssueVoucher
        {
            get;
            set;
        }

        #endregion
    }

    #endregion
}
