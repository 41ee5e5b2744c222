/*
 * Defines serializable data contracts for issue-to-production data. IssuesDetails describes one
 * item line with quantities, warehouse, batch, bin and tag values. IssuesSaveData wraps an array
 * of those lines together with header-level voucher, account, user and option values for a single
 * save. DocFields carries field id and value entries. IssueToProductionForRelease and
 * SaveIssuesManual are slimmer per-line shapes. MRP2BackFlushData pairs a header array of
 * MRPReceiptsGrid with a body array of MRPIssuesBodyGrid. Apart from property storage, the only
 * behaviour is in the two ICloneable types, which copy themselves memberwise.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using Focus.Common.DataStructs;
using Focus.Transactions.DataStructs;

namespace DravaTra.DataStructs
{
    /// <summary>
    /// Both attributes apply. DataContractSerializer writes only the [DataMember] properties below,
    /// each under its own property name, so renaming a property changes the wire contract.
    /// [Serializable] lets field-based serializers such as BinaryFormatter copy the
    /// compiler-generated backing fields instead.
    /// </summary>
    [Serializable]
    [DataContract]
    /// <summary>
    /// This dataSet IssueToProduction Details
    /// </summary>
    public class IssuesDetails : ICloneable
    {
        
        /// <summary>
        /// MemberwiseClone makes a shallow copy. Value members such as the quantities and ids are
        /// duplicated, but lstBatchList and arrBinsQuantity still point at the same objects.
        /// Editing a BinsQuantity element through the clone therefore also changes the original.
        /// </summary>
        public object Clone()
        {
            return this.MemberwiseClone();
        }
        #region Constructor

        /// <summary>
        /// DataContractSerializer does not run constructors when deserializing, so any defaults
        /// placed here would reach only instances created in code, not ones read off the wire.
        /// </summary>
        public IssuesDetails(){}
        #endregion
        #region Production Plan Entries
        /// <summary>
        /// Typed int, whereas MRPIssuesBodyGrid.bSelect is a bool, so values copied between the two
        /// need a conversion.
        /// </summary>
        [DataMember]
        public int bSelect { get; set; }
        [DataMember]
        public int iProductId { get; set; }
        [DataMember]
        public int iProcessId { get; set; }
        [DataMember]
        public int iNoRMA { get; set; }
        [DataMember]
        public string sProcessName { get; set; }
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
        /// <summary>
        /// The only quantity in this class typed double. Combining it with decimal quantities such
        /// as dRemainingQuantity needs an explicit cast, and MRPIssueToJobWorker and
        /// SaveIssuesManual declare their dIssuingNow as decimal.
        /// </summary>
        [DataMember]
        public double dIssuingNow { get; set; }
        [DataMember]
        public string sNarration { get; set; }
        [DataMember]
        public int iUnitId { get; set; }
        [DataMember]
        public string sUnits { get; set; }
        /// <summary>
        /// Held as a string, while MRPIssuesBodyGrid carries its issue date as the int iIssueDate.
        /// </summary>
        [DataMember]
        public string sIssueDate { get; set; }
        /// <summary>
        /// A long, like iMainProdOrderId and iMPRProdOrderNo, so assigning it to an int member
        /// elsewhere needs a narrowing cast that can overflow.
        /// </summary>
        [DataMember]
        public long iProductionOrderId { get; set; }
        [DataMember]
        public int iNewRow { get; set; }

        [DataMember]
        public int iProductionType { get; set; }
        [DataMember]
        public decimal dTotQty { get; set; }
        [DataMember]
        public int iNoInvBatch { get; set; }

        [DataMember]
        public int iWarehouseId { get; set; }
        [DataMember]
        public int iWarehousewiseId { get; set; }
        [DataMember]
        public int iSpecificVendorId { get; set; }
        [DataMember]
        public int iReserveId { get; set; }
        [DataMember]
        public long iMainProdOrderId { get; set; }
        [DataMember]
        public string sRefOrderNo { get; set; }
        [DataMember]
        public string sRMA { get; set; }
        [DataMember]
        public int iTag0 { get; set; }
        [DataMember]
        public int Tag1 { get; set; }
        [DataMember]
        public int Tag2 { get; set; }
        [DataMember]
        public int Tag3 { get; set; }
        [DataMember]
        public int Tag4 { get; set; }
        [DataMember]
        public int Tag5 { get; set; }
        [DataMember]
        public int Tag6 { get; set; }
        [DataMember]
        public int Tag7 { get; set; }
        [DataMember]
        public int iStocksAccount { get; set; }
        [DataMember]
        public int iDueDate { get; set; }

        
        [DataMember]
        public int iIssToProdId { get; set; }
        [DataMember]
        public string sWorkCenterName { get; set; }
        [DataMember]
        public int iWorkCenter { get; set; }
        [DataMember]
        public int iIssuingWarehouse { get; set; }
        /// <summary>
        /// Holds an int, the same type as MRPIssuesBodyGrid.iDefaultStockAccount.
        /// </summary>
        [DataMember]
        public int sDefaultStockAccount { get; set; }
        [DataMember]
        public bool bStatus { get; set; }
        [DataMember]
        public decimal dClearStock { get; set; }

        [DataMember]
        public long iMPRProdOrderNo { get; set; }
        [DataMember]
        public decimal dQty { get; set; }

        [DataMember]
        public decimal adjQuantity { get; set; }
        [DataMember]
        public string sExpiry { get; set; }
        [DataMember]
        public int iMfg { get; set; }
        [DataMember]
        public int iExpiryDate { get; set; }
        [DataMember]
        public long iBatchId { get; set; }
        [DataMember]
        public string sBatch { get; set; }
        /// <summary>
        /// Null until assigned, since the empty constructor creates nothing.
        /// </summary>
        [DataMember]
        public BatchList lstBatchList { get; set; }
        [DataMember]
        public decimal dValue1 { get; set; }
        [DataMember]
        public decimal dValue2 { get; set; }


        [DataMember]
        public bool bReserved { get; set; }
        [DataMember]
        public decimal dReservedQty { get; set; }

        [DataMember]
        public int iParentProdId { get; set; }
        [DataMember]
        public int iNodeSeq { get; set; }
        [DataMember]
        public int iCanIssueOn { get; set; }
        [DataMember]
        public int iVarientID { get; set; }
        /// <summary>
        /// Starts null because no array is allocated, so readers must handle null as well as an
        /// empty array.
        /// </summary>
        [DataMember]
        public BinsQuantity [] arrBinsQuantity { get; set; }

        [DataMember]
        public int iNoBin { get; set; }

        [DataMember]
        public int iProcessMasterId { get; set; }
        #endregion
    }

    
    /// <summary>
    /// Groups the header-level values for one save (order, voucher, accounts, option flags, user
    /// and tag ids) with the per-line IssuesDetails array and the tag and doc-field arrays.
    /// </summary>
    [Serializable]
    [DataContract]
    public class IssuesSaveData : ICloneable
    {
        /// <summary>
        /// A shallow copy, so the clone shares arrIssueToProductionData, the tag arrays and the
        /// doc-field arrays with the original. IssuesDetails.Clone is not called on the elements,
        /// and changing a line through either object affects both.
        /// </summary>
        public object Clone()
        {
            return this.MemberwiseClone();
        }

        #region Constructor
        public IssuesSaveData()
        {
 
        }
        #endregion
        #region Production Plan Entries
        [DataMember]
        public long iProductionOrderId { get; set; }
        [DataMember]
        public double dProductionQty { get; set; }
        [DataMember]
        public string sNarration { get; set; }
        [DataMember]
        public bool bTrackDocBasedOnOrder { get; set; }
        [DataMember]
        public bool bEnableInvTag { get; set; }
        [DataMember]
        public bool bEnableRMA { get; set; }
        [DataMember]
        public bool bWarehousewiseProduction { get; set; }
        [DataMember]
        public string sProductionOrderNo { get; set; }
        /// <summary>
        /// Typed bool.
        /// </summary>
        [DataMember]
        public bool iIsIssueToProd { get; set; }
        [DataMember]
        public int iPostingVoucherType { get; set; }
        [DataMember]
        public string sVoucherSeries { get; set; }
        [DataMember]
        public string sVoucherNo { get; set; }

        [DataMember]
        public int iLoginHandle { get; set; }
        [DataMember]
        public string sWarehouseTagName { get; set; }
        [DataMember]
        public bool bIsIssueReturn { get; set; }
        [DataMember]
        public bool bEnablePostingForCost { get; set; }
        [DataMember]
        public int iStockAccount { get; set; }
        [DataMember]
        public int iWipAccount { get; set; }
        [DataMember]
        public bool bPostIndividualJVForIssueAndReceipt { get; set; }

        [DataMember]
        public bool bPickStockAccountFromProduct { get; set; }

        [DataMember]
        public int iJVIssueVoucher { get; set; }

        //Other
        [DataMember]
        public int iUserId { get; set; }
        [DataMember]
        public int iFATag { get; set; }
        [DataMember]
        public int iInvTag { get; set; }

        [DataMember]
        public long iFPONo { get; set; }

        /// <summary>
        /// Decimal, while dProductionQty above is a double. They are separate members and nothing
        /// here keeps them equal.
        /// </summary>
        [DataMember]
        public decimal dProductionQuantity { get; set; }
        [DataMember]
        public bool IsBackFlush { get; set; }
        [DataMember]
        public int iLevel { get; set; }

        [DataMember]
        public string sUser { get; set; }
        [DataMember]
        public IssuesDetails[] arrIssueToProductionData { get; set; }
        [DataMember]
        public FocusTags[] arrFocusHeaderTags { get; set; }
        /// <summary>
        /// An array of lists, so each array element holds its own variable-length FocusTags list,
        /// unlike the flat header array arrFocusHeaderTags.
        /// </summary>
        [DataMember]
        public List<FocusTags>[] arrFocusBodyTags { get; set; }
        [DataMember]
        public FocusTags[] arrFocusBodyTagsForRFPIssues { get; set; }

        [DataMember]
        public DocFields[] arrDocFields { get; set; }

        /// <summary>
        /// Same array-of-lists shape as arrFocusBodyTags, nesting DocFields lists beside the flat
        /// array arrDocFields.
        /// </summary>
        [DataMember]
        public List<DocFields>[] arrDocBodyFields { get; set; }

        [DataMember]
        public int iProcessMasterId { get; set; }

        [DataMember]
        public bool bEnableBin { get; set; }
        [DataMember]
        public int iVoucherDate { get; set; }   
        #endregion
    }

    /// <summary>
    /// Pairs an int field id with an object-typed value, an int type code and a bool flag. It has
    /// no Clone, so copies must be made member by member.
    /// </summary>
    [Serializable]
    [DataContract]
    public class DocFields
    {
        [DataMember]
        public int iFieldId { get; set; }
        /// <summary>
        /// Typed object, so DataContractSerializer must be able to resolve the runtime type.
        /// Primitives and strings work, but other types must be declared as known types or
        /// serialization fails.
        /// </summary>
        [DataMember]
        public object objFieldValue { get; set; }
        [DataMember]
        public bool bBody { get; set; }
        [DataMember]
        public int iDataType { get; set; }
    }

    
    /// <summary>
    /// A slimmer line shape whose quantities carry an f prefix but are typed decimal. Its
    /// production order id is a long, as in IssuesDetails.
    /// </summary>
    [Serializable]
    [DataContract]
    /// <summary>
    /// This dataSet IssueToProduction Details
    /// </summary>
    public class IssueToProductionForRelease
    {
        #region Constructor

        public IssueToProductionForRelease() { }
        #endregion
        #region Production Plan Entries
        [DataMember]
        public int iIssToProdId { get; set; }
        [DataMember]
        public long iProdOrderId { get; set; }
        [DataMember]
        public int iProductId { get; set; }
        [DataMember]
        public decimal fQuantity { get; set; }
        [DataMember]
        public int iUnitId { get; set; }
         [DataMember]
        public int iDate { get; set; }
        [DataMember]
        public decimal fIssuedQuantity { get; set; }
        [DataMember]
        public int iProcureType { get; set; }

        [DataMember]
        public int iWarehouseId { get; set; }
        [DataMember]
        public int iSpecificVendorId { get; set; }
        [DataMember]
        public int iPDRID { get; set; }

        [DataMember]
        public bool bNotExistsInBOM { get; set; }
        #endregion
    }

    /// <summary>
    /// Holds a per-line subset of IssuesDetails members under the same names (batch, order,
    /// product, process, rate, unit, narration, reference), but it has no Clone.
    /// </summary>
    [Serializable]
    [DataContract]
    /// <summary>
    /// This dataSet IssueToProduction Details
    /// </summary>
    public class SaveIssuesManual
    {
        #region Constructor

        public SaveIssuesManual() { }
        #endregion
        #region Production Plan Entries
        [DataMember]
        public string sBatch { get; set; }
        [DataMember]
        public int iIssToProdId { get; set; }
        [DataMember]
        public long iProductionOrderId { get; set; }
        [DataMember]
        public int iProductId { get; set; }
        [DataMember]
        public decimal dIssuingNow { get; set; }
        [DataMember]
        public int iProcessId { get; set; }
        [DataMember]
        public decimal dRate { get; set; }
        [DataMember]
        public string sNarration { get; set; }
        [DataMember]
        public int iUnitId { get; set; }
        [DataMember]
        public string sRefOrderNo { get; set; }
        #endregion
    }
    /// <summary>
    /// Pairs header rows (MRPReceiptsGrid) with body rows (MRPIssuesBodyGrid). The two arrays are
    /// independent, and nothing in this type links a body row to a header row.
    /// </summary>
    [Serializable]
    [DataContract]
    public class MRP2BackFlushData
    {
        [DataMember]
        public MRPReceiptsGrid[] arrHeader { get; set; }
        [DataMember]
        public MRPIssuesBodyGrid[] arrBody { get; set; }
    }

}
