using System;
using System.Runtime.Serialization;
using Focus.Common.DataStructs;
using Focus.Masters.DataStructs;

namespace Focus.Transactions.DataStructs
{
    #region BinsParam

    /// <summary>
    /// Represents bins parameters to get bins list
    /// </summary>
    [Serializable]
    [DataContract]
    public class BinsParam
    {
        /// <summary>
        /// True - Inward, False - Outward
        /// </summary>
        [DataMember]
        public bool Inward { get; set; }
        /// <summary>
        /// Id referring entire list (HEADERS.ID) (Common for inward and outward)
        /// </summary>
        [DataMember]
        public int HeaderId { get; set; }
        /// <summary>
        /// PRODUCTS.CODE
        /// </summary>
        [DataMember]
        public int ProductId{ get; set; }
        /// <summary>
        /// Value entered in master for allocation under item basis.
        /// Otherwise 0 (BINGROUPS.ID)
        /// </summary>
        [DataMember]
        public int BinGroupId { get; set; }
        /// <summary>
        /// WAREHOUSES.ID, if not available value '0' will be given
        /// </summary>
        [DataMember]
        public int WarehouseId { get; set; }
        /// <summary>
        /// Expiry date (use ExpiryHandlerInfo to get this value)
        /// </summary>
        [DataMember]
        public int PickExpiryDate { get; set; }
        /// <summary>
        /// Manufacturing date (use ExpiryHandlerInfo to get this value)
        /// </summary>
        [DataMember]
        public int PickManufacturingDate { get; set; }
        /// <summary>
        /// 1 - Only Not Expired Stocks
        /// 2 - Only Expired Stocks
        /// 3 - Both Expired and Not Expired
        /// </summary>
        [DataMember]
        public int WithinExpiryDate { get; set; }
        /// <summary>
        /// Batch string
        /// </summary>
        [DataMember]
        public string Batch { get; set; }
        /// <summary>
        /// Batch Id
        /// </summary>
        [DataMember]
        public long BatchId { get; set; }
        /// <summary>
        /// BOOLEAN indicates whether to allow different batches in the same Bin and create separate row for each bin and each batch
        /// </summary>
        [DataMember]
        public bool DiffBatches { get; set; }
        /// <summary>
        /// WMS Request Id. If not used give -1
        /// </summary>
        [DataMember]
        public long WMSReqTransId { get; set; }
        /// <summary>
        /// 'DefaultBins' only for serial numbers
        /// </summary>
        [DataMember]
        public int[] DefaultBinId{ get; set; }
        /// <summary>
        /// 'CategoryCheck' Inward : 'Serial numbers - Only  Serial number-wise stock'
        /// </summary>
        public bool CategoryCheck { get; set; }
        /// <summary>
        /// 'AlternateCategoryCheck' Inward : 'Serial numbers - Base value for Unit'
        /// </summary>
        public bool AlternateCategoryCheck { get; set; }
        /// <summary>
        /// 'UnitId' Inward : 'Serial numbers - There won't be zebra tab. So only  Current Batch Only'
        /// </summary>
        [DataMember]
        public int UnitId { get; set; }
        /// <summary>
        /// Inward : 'All Bins'
        /// </summary>
        public int PalceItemInward { get; set; }
        /// <summary>
        /// Inward : 'Sales Bins'
        /// </summary>
        public int PalceItemOutward { get; set; }
        /// <summary>
        /// Inward : 'Mapped Bins'
        /// Outward : 'Current Batch Only'
        /// </summary>
        public bool DirectAllocate { get; set; }
        /// <summary>
        /// ConfigProduct.BIN_OPTIONAL  values
        // 0 - <Default>
        // 1 - Bin to be allocated and approved
        // 2 - Bin to be allocated only
        // 3 - Bin to be approved only
        // 4 - Bin not required
        /// </summary>
        public bool WMS { get; set; }
        /// <summary>
        /// Under DataContractSerializer only members marked DataMember cross the service boundary.
        /// This flag and WMS above it carry no DataMember, so a value set on one side arrives as
        /// false on the other. Add the attribute before relying on either flag remotely.
        /// </summary>
        public bool WMS3PL { get; set; }
        /// <summary>
        /// 'DifferentAttribute' to allow different attribute(0- <Default>)
        /// </summary>
        public bool DifferentAttribute { get; set; }
        /// <summary>
        /// 'DiffItemSameBin' to allow different item in same bin(0- <Default>)
        /// </summary>
        public bool DiffItemSameBin { get; set; }
        /// <summary>
        /// 'VoucherType'
        /// </summary>
        public int VoucherType { get; set; }
        /// <summary>
        /// 'AllocationTag'
        /// </summary>
        public int AllocationTag { get; set; }
        /// <summary>
        /// 'Allow in UnitWise in Outward'
        /// </summary>
        public bool IsUnit { get; set; }
        /// <summary>
        /// 'Allow in BatchWise in Outward'
        /// </summary>
        public bool IsBatchwise { get; set; }
        /// <summary>
        /// Transaction Id
        /// </summary>
        [DataMember]
        public long TransactionId { get; set; }
        /// <summary>
        /// RefId, SearchText and UseSearchText are contract members, so renaming one changes the
        /// serialized element name, and clients built against the old name will no longer receive
        /// the value.
        /// </summary>
        [DataMember]
        public long RefId { get; set; }
        /// <summary>
        /// SearchText is a reference type, so it arrives as null when the sender leaves it unset.
        /// Readers should handle null as well as the empty string.
        /// </summary>
        [DataMember]
        public string SearchText { get; set; }
        /// <summary>
        /// This is a separate flag, so a caller can send SearchText without it. Code that reads the
        /// text should check this flag rather than whether the string is empty.
        /// </summary>
        [DataMember]
        public bool UseSearchText { get; set; }
    }

    #endregion

    /// <summary>
    /// Represents class to 'Getting transaction header list'
    /// </summary>
    [Serializable]
    [DataContract]
    public class DocHistory
    {
        /// <summary>
        /// Transaction Id
        /// </summary>
        [DataMember]
        public int AuditId { get; set; }

        /// <summary>
        /// Login name of a user last modified the transaction
        /// </summary>
        [DataMember]
        public string ModifiedBy { get; set; }

        /// <summary>
        /// Login name of a user created the transaction
        /// </summary>
        [DataMember]
        public string CreatedBy { get; set; }

        /// <summary>
        /// Transaction Date
        /// </summary>
        [DataMember]
        public int Date { get; set; }

        /// <summary>
        /// Time
        /// </summary>
        [DataMember]
        public int Time { get; set; }

        /// <summary>
        /// Header Id
        /// </summary>
        [DataMember]
        public int HeaderId { get; set; }

        /// <summary>
        /// Voucher source.Normal or RFQ SO etc
        /// </summary>
        public VoucherSource VoucherSource { get; set; }
    }

    /// <summary>
    /// Represents parmeters for trasaction filter dialog
    /// </summary>
    [Serializable]
    [DataContract]
    public class TranFilterData
    {
        /// <summary>
        /// Transaction Voucher Type
        /// </summary>
        [DataMember]
        public int VoucherType { get; set; }

        /// <summary>
        /// Total rows currently fetched
        /// </summary>
        [DataMember]
        public int TotalRows { get; set; }

        /// <summary>
        /// Last Body Id of the last row already fetched
        /// </summary>
        [DataMember]
        public int LastBodyId { get; set; }

        /// <summary>
        /// Starting Date
        /// </summary>
        [DataMember]
        public int StartingDate { get; set; }

        /// <summary>
        /// Ending date
        /// </summary>
        [DataMember]
        public int EndingDate { get; set; }

        /// <summary>
        /// Advance filter queries
        /// </summary>
        [DataMember]
        public AdvanceFilterQuery[] AdvanceFilter { get; set; }
    }

    /// <summary>
    /// Query structure for Transactions Exported
    /// </summary>
    [Serializable]
    [DataContract]
    public class ExportTransactions
    {
        /// <summary>
        /// These backing fields have no DataMember, so DataContractSerializer reaches them only
        /// through the attributed properties below. Because the class is also marked Serializable,
        /// formatters that work on fields, such as BinaryFormatter, write these private names
        /// directly. Renaming a field therefore breaks stored or exchanged binary data even though
        /// the data contract is unchanged.
        /// </summary>
        private int iVoucherType;
        /// <summary>
        /// This flag defaults to false and is independent of Edited and Deleted, so any combination
        /// of the three can be requested.
        /// </summary>
        private bool bNew;
        /// <summary>
        /// This is independent of New and Deleted and defaults to false when the member is absent
        /// from the message.
        /// </summary>
        private bool bEdited;
        /// <summary>
        /// This is independent of New and Edited and defaults to false when the member is absent
        /// from the message.
        /// </summary>
        private bool bDeleted;

        /// <summary>
        /// Voucher Type of the Transactions Exported
        /// </summary>
        [DataMember]
        public int VoucherType { get { return iVoucherType; } set { iVoucherType = value; } }

        /// <summary>
        /// New Transactions
        /// </summary>
        [DataMember]
        public bool New { get { return bNew; } set { bNew = value; } }

        /// <summary>
        /// Edited Transactions
        /// </summary>
        [DataMember]
        public bool Edited { get { return bEdited; } set { bEdited = value; } }

        /// <summary>
        /// Deleted Transactions
        /// </summary>
        [DataMember]
        public bool Deleted { get { return bDeleted; } set { bDeleted = value; } }
    }

    /// <summary>
    /// OUT parameter for any Back Office Vouchers Import Function
    /// </summary>
    [Serializable]
    [DataContract]
    public class VoucherImportStatus
    {
        /// <summary>
        /// The same rule applies here. The data contract reads these fields through their
        /// DataMember properties, while field-based formatters use the private field names because
        /// of the Serializable attribute.
        /// </summary>
        private VoucherPostStatus objVoucherPostStatus;
        /// <summary>
        /// This array is null until a value is assigned, so readers should check for null before
        /// iterating over the passed IDs.
        /// </summary>
        private int[] arrPassedIds;
        /// <summary>
        /// This array is exposed as MasterID, so the contract member name differs from this field
        /// name. Both names matter for different serializers.
        /// </summary>
        private MasterIDs[] arrMasterIDs;
        /// <summary>
        /// This array is null unless the import fills it. It is not tied in length to PassedIds by
        /// anything in this class.
        /// </summary>
        private SyncStatus[] arrSyncStatus;

        /// <summary>
        /// Base Amounts imported or added by server while importing passed vouchers
        /// </summary>
        [DataMember]
        public VoucherPostStatus VoucherPostStatus { get { return objVoucherPostStatus; } set { objVoucherPostStatus = value; } }

        /// <summary>
        /// Master IDs
        /// </summary>
        [DataMember]
        public MasterIDs[] MasterID { get { return arrMasterIDs; } set { arrMasterIDs = value; } }

        /// <summary>
        /// This member is serialized under its property name SyncStatus, which is the same as its
        /// type name, so the property hides the type inside this class. Qualify the type name if a
        /// local reference to it is ever needed.
        /// </summary>
        [DataMember]
        public SyncStatus[] SyncStatus { get { return arrSyncStatus; } set { arrSyncStatus = value; } }
        /// <summary>
        /// Passed vouchres IDs
        /// These IDs will be checked in ExportedAckExists method for resetting 'Exported' flags in Import method
        /// </summary>
        [DataMember]
        public int[] PassedIds { get { return arrPassedIds; } set { arrPassedIds = value; } }
    }

    /// <summary>
    /// Query Structure for Transaction Home Screen Filtering
    /// </summary>
    [Serializable]
    [DataContract]
    public class TranHomeFilterData
    {
        /// <summary>
        /// Date
        /// </summary>
        [DataMember]
        public int Date { get; set; }

        /// <summary>
        /// Specifies whether to Filter Vouchers by AuthType
        /// </summary>
        [DataMember]
        public bool IsAuthType { get; set; }

        /// <summary>
        /// Voucher Type
        /// </summary>
        [DataMember]
        public int VoucherType { get; set; }

        /// <summary>
        /// ViewID
        /// </summary>
        [DataMember]
        public int ViewId { get; set; }

        /// <summary>
        /// 0 - Auth, 1 - AuthChief1, 2 - AuthChief2
        /// </summary>
        [DataMember]
        public int AuthId { get; set; }

        /// <summary>
        /// If could find AuthType then Login User's Id OR 0 (Could not find AuthType)
        /// </summary>
        [DataMember]
        public int UserId { get; set; }

        /// <summary>
        /// Base Voucher Type
        /// </summary>
        [DataMember]
        public int BaseVoucherType { get; set; }

        /// <summary>
        /// Specifies whether Where Param 1 is '.Number' or '.Code'
        /// </summary>
        [DataMember]
        public byte KeyField { get; set; }

        /// <summary>
        /// Search with document number or product name
        /// </summary>
        [DataMember]
        public string SearchText { get; set; }

        /// <summary>
        /// Field IDs Array (Blank if Value is 1)
        /// 1 - Number, 2- Appr Status, 3 - Auth Status, 4 - Status, 5 - Document No, 6 - Account Name/User Name, 7 - Invoice, 8 - Product, 9 - Qty, 10 - Amt, 11 - O.Price, 12 - Stock
        /// </summary>
        [DataMember]
        public int[] FieldIds { get; set; }

        //<With Paging>
        /// <summary>
        /// indicates no of rows that needs to be diplayed per page
        /// </summary>
        [DataMember]
        public int RowsPerPage { get; set; }

        ///<summary>
        ///indicates what page no. that is currently being displayed
        ///</summary>
        [DataMember]
        public int CurrentPage { get; set; }

        /// <summary>
        /// Array of IdValuePair holding LinkID and link filer value
        /// </summary>
        [DataMember]
        public IdValuePair[] LinkFilters { get; set; }
    }

    /// <summary>
    /// Loaded bill data
    /// </summary>
    [Serializable]
    [DataContract]
    public partial class LoadedData
    {
        /// <summary>
        /// The data contract serializes these fields only through the properties below. The
        /// Serializable attribute also exposes the private names to field-based formatters, so
        /// renaming a field affects that format.
        /// </summary>
        private int m_iBodyId;
        /// <summary>
        /// The public property for this field is the lower-case transactionId. The contract element
        /// name is therefore case-sensitive and differs from the TransactionId used in the other
        /// classes.
        /// </summary>
        private long m_iTransactionId;
        private int m_iProduct;
        /// <summary>
        /// The Quantity setter stores whatever it receives, so the documented positive sign is a
        /// rule for callers. Nothing here enforces it, unlike the Bins setter.
        /// </summary>
        private decimal m_dQty;
        private int m_iSetId;
        /// <summary>
        /// This is a short and round-trips as is, with no range check applied in this class.
        /// </summary>
        private short m_iQCStat;
        private BodyFlags m_Flags;
        /// <summary>
        /// This is stored by reference, so the caller and this object share one instance.
        /// </summary>
        private LocalCurrencyData m_LocalCurrency;
        /// <summary>
        /// The POSData setter stores a copy built with the TransPOS copy constructor, so later
        /// changes to the caller's object do not show here. Assigning null is ignored and leaves
        /// the earlier value in place, so this field cannot be cleared through the property once
        /// set.
        /// </summary>
        private TransPOS m_objPos;
        /// <summary>
        /// This is stored by reference without copying, unlike POS data and bins.
        /// </summary>
        private _AuthStatus m_objAuthStatus;
        /// <summary>
        /// The Bins setter builds a new array of copied BinsQuantity items and replaces each
        /// quantity with its absolute value. For example, bins sent as -5 and 3 are stored as 5 and
        /// 3, so sign cannot be used to tell direction. Null clears the array, and an empty input
        /// gives an empty array. Changing the caller's array afterwards does not affect this one,
        /// but the getter returns this array itself, so edits through it are kept.
        /// </summary>
        private BinsQuantity[] m_arrBins;
        /// <summary>
        /// BatchId is a long here while BodyId and Product are int, so keep the type in step with
        /// BinsParam.BatchId when mapping between them.
        /// </summary>
        private long m_iBatchId;

        /// <summary>
        /// Product Id
        /// </summary>
        [DataMember]
        public int Product { get { return m_iProduct; } set { m_iProduct = value; } }
        /// <summary>
        /// Body Id from tran2bin2 table
        /// </summary>
        [DataMember]
        public int BodyId { get { return m_iBodyId; } set { m_iBodyId = value; } }

        /// <summary>
        /// Transaction Id
        /// </summary>
        [DataMember]
        public long transactionId { get { return m_iTransactionId; } set { m_iTransactionId = value; } }
        /// <summary>
        /// Quantity (Always + ve)
        /// </summary>
        [DataMember]
        public decimal Quantity { get { return m_dQty; } set { m_dQty = value; } }
        /// <summary>
        /// Set Id
        /// </summary>
        [DataMember]
        public int SetId { get { return m_iSetId; } set { m_iSetId = value; } }
        /// <summary>
        /// Flags
        /// </summary>
        [DataMember]
        public BodyFlags Flags { get { return m_Flags; } set { m_Flags = value; } }
        /// <summary>
        /// Currency Data
        /// </summary>
        [DataMember]
        public LocalCurrencyData LocalCurrency { get { return m_LocalCurrency; } set { m_LocalCurrency = value; } }
        /// <summary>
        /// POS Data
        /// </summary>
        [DataMember]
        public TransPOS POSData { get { return m_objPos; } set { if (value != null) { m_objPos = new TransPOS(value); } } }
        /// <summary>
        /// Authorization Status
        /// </summary>
        [DataMember]
        public _AuthStatus AuthStatus { get { return m_objAuthStatus; } set { m_objAuthStatus = value; } }
        /// <summary>
        /// QC Stat
        /// </summary>
        [DataMember]
        public short QCStat { get { return m_iQCStat; } set { m_iQCStat = value; } }
        /// <summary>
        /// Bins
        /// For Serial Numbers - Contain all serial numbers
        /// Qty is always +ve
        /// </summary>
        [DataMember]
        public BinsQuantity[] Bins { get { return m_arrBins; } set { if (value == null) { m_arrBins = null; return; } m_arrBins = new BinsQuantity[value.Length]; for (int Cnt = 0; Cnt < m_arrBins.Length; Cnt++) { m_arrBins[Cnt] = new BinsQuantity(value[Cnt]); m_arrBins[Cnt].Quantity = Math.Abs(m_arrBins[Cnt].Quantity); } } }

        /// <summary>
        /// Orig Amt
        /// </summary>
        [DataMember]
        public decimal OrigAmt { get; set; }

        /// <summary>
        /// BatchId
        /// </summary>
        [DataMember]
        public long BatchId { get { return m_iBatchId; } set { m_iBatchId = value; } }

        /// <summary>
        /// ExchRate
        /// </summary>
        public decimal ExchRate { get; set; }
    }

    /// <summary>
    /// Represents reorder data
    /// </summary>
    [Serializable]
    [DataContract]
    public class ReorderData
    {
        /// <summary>
        /// Quantity
        /// </summary>
        [DataMember]
        public decimal Quantity { get; set; }

        /// <summary>
        /// Product id
        /// </summary>
        [DataMember]
        public int ProductId { get; set; }

        /// <summary>
        /// Irder detail
        /// </summary>
        [DataMember]
        public int InvTag { get; set; }
    }

    /// <summary>
    /// Represents rayse reorder data
    /// </summary>
    [Serializable]
    [DataContract]
    public class RaiseReOrderData
    {
        /// <summary>
        /// Product id
        /// </summary>
        [DataMember]
        public int ProductId { get; set; }

        /// <summary>
        /// Invtag
        /// </summary>
        [DataMember]
        public int InvTag { get; set; }

        /// <summary>
        /// Supplier
        /// </summary>
        [DataMember]
        public int Supplier { get; set; }

        /// <summary>
        /// Product Name
        /// </summary>
        [DataMember]
        public string ProductName { get; set; }

        /// <summary>
        /// Product Code
        /// </summary>
        [DataMember]
        public string ProductCode { get; set; }

        /// <summary>
        /// Base Unit
        /// </summary>
        [DataMember]
        public string BaseUnit { get; set; }

        /// <summary>
        /// Purchase Unit
        /// </summary>
        public string PurUnit { get; set; }

        /// <summary>
        /// Master Id
        /// </summary>
        public int MasterId { get; set; }

        /// <summary>
        /// Reorder Limit
        /// </summary>
        [DataMember]
        public double Limit { get; set; }

        /// <summary>
        /// Reorder Level
        /// </summary>
        [DataMember]
        public double Reorder { get; set; }

        /// <summary>
        /// Stock
        /// </summary>
        [DataMember]
        public double Stock { get; set; }

        /// <summary>
        /// Ordered
        /// </summary>
        [DataMember]
        public decimal PurchaseOrdered { get; set; }

        /// <summary>
        /// SalesOrdered
        /// </summary>
        [DataMember]
        public decimal SalesOrdered { get; set; }

        /// <summary>
        /// StockInPurUnit
        /// </summary>
        [DataMember]
        public double StockInPurUnit { get; set; }
    }

    /// <summary>
    /// Item reorder detail
    /// </summary>
    [Serializable]
    [DataContract]
    public class ItemReOrderData
    {
        /// <summary>
        /// Raise reorder data
        /// </summary>
        public System.Collections.Generic.List<RaiseReOrderData> RaiseReOrderData { get; set; }

        /// <summary>
        /// Order vouchers
        /// </summary>
        public IdNamePair[] OrderVouchers { get; set; }

        /// <summary>
        /// Indent vouchers
        /// </summary>
        public IdNamePair[] IndentVouchers { get; set; }
    }

    /// <summary>
    /// Linked voucher information
    /// </summary>
    [Serializable]
    [DataContract]
    public class LinkedVoucherData
    {
        /// <summary>
        /// Voucher data
        /// </summary>
        public IdNamePair[] PreviousVouchers { get; set; }

        /// <summary>
        /// Voucher data
        /// </summary>
        public IdNamePair[] Vouchers { get; set; }

        /// <summary>
        /// Error data
        /// </summary>
        public string Error { get; set; }
    }
    
    /// <summary>
    /// Represents rfq data
    /// </summary>
    [Serializable]
    [DataContract]
    public class RFQDataInput
    {
        /// <summary>
        /// Product id
        /// </summary>
        [DataMember]
        public int Product { get; set; }

        /// <summary>
        /// UserId
        /// </summary>
        [DataMember]
        public int UserId { get; set; }

        /// <summary>
        /// Supplier id
        /// </summary>
        [DataMember]
        public int Supplier { get; set; }

        /// <summary>
        /// link voucher
        /// </summary>
        [DataMember]
        public int LinkVoucher { get; set; }

        /// <summary>
        /// base voucher
        /// </summary>
        [DataMember]
        public int BaseVoucher { get; set; }

        /// <summary>
        /// xconsolidated
        /// </summary>
        [DataMember]
        public bool IsConsolidated { get; set; }

        /// <summary>
        /// FilterSource
        /// </summary>
        [DataMember]
        public RD.DataStructs._Filter[] FilterSource { get; set; }
    }

    /// <summary>
    /// request for quote supplier
    /// </summary>
    [Serializable]
    [DataContract]
    public class RequestForQuoteData
    {
        /// <summary>
        /// Suppliers
        /// </summary>
        [DataMember]
        public System.Collections.Generic.List<RD.DataStructs.ComboData> Suppliers { get; set; }

        /// <summary>
        /// RFQ details
        /// </summary>
        [DataMember]
        public System.Collections.Generic.List<RaiseRFQData> RFQData { get; set; }
    }

    /// <summary>
    /// Raise Request for Quote Data
    /// </summary>
    [Serializable]
    [DataContract]
    public class RaiseRFQData
    {
        /// <summary>
        /// Product Id
        /// </summary>
        [DataMember]
        public int ProductId { get; set; }

        /// <summary>
        /// Product name
        /// </summary>
        [DataMember]
        public string ProductName { get; set; }

        /// <summary>
        /// Product Code
        /// </summary>
        [DataMember]
        public string ProductCode { get; set; }

        /// <summary>
        /// Base Unit
        /// </summary>
        [DataMember]
        public string BaseUnit { get; set; }

        /// <summary>
        /// Pur Unit
        /// </summary>
        [DataMember]
        public string PurUnit { get; set; }

        /// <summary>
        /// Qty
        /// </summary>
        [DataMember]
        public decimal Quantity { get; set; }

        /// <summary>
        /// Transaction Ids
        /// </summary>
        [DataMember]
        public string TransactionIds { get; set; }

        /// <summary>
        /// Requisition indent or Order
        /// </summary>
        [DataMember]
        public string RequisitionNo { get; set; }

        /// <summary>
        /// Suppliers list
        /// </summary>
        [DataMember]
        public System.Collections.Generic.List<RD.DataStructs.ComboData> Suppliers { get; set; }
    }

    /// <summary>
    /// Represents quotation data
    /// </summary>
    [Serializable]
    [DataContract]
    public class QuotationInput
    {
        /// <summary>
        /// Start date
        /// </summary>
        [DataMember]
        public int StartDate { get; set; }

        /// <summary>
        /// to date
        /// </summary>
        [DataMember]
        public int EndDate { get; set; }

        /// <summary>
        /// User id
        /// </summary>
        [DataMember]
        public int UserId { get; set; }

        /// <summary>
        /// VoucherType
        /// </summary>
        [DataMember]
        public int VoucherType { get; set; }

        /// <summary>
        /// Document No
        /// </summary>
        [DataMember]
        public string DocumentNo { get; set; }

        /// <summary>
        /// Product id
        /// </summary>
        [DataMember]
        public int ProductId { get; set; }

        /// <summary>
        /// Layout Id
        /// </summary>
        [DataMember]
        public int LayoutId { get; set; }

        /// <summary>
        /// FaTagId
        /// </summary>
        [DataMember]
        public int FaTagId { get; set; }
    }

    /// <summary>
    /// Quotation List
    /// </summary>
    [Serializable]
    [DataContract]
    public class QuotationWiseData
    {
        /// <summary>
        /// quotation data
        /// </summary>
        public System.Collections.Generic.List<QuotationData> QuotData { get; set; }

        /// <summary>
        /// gross
        /// </summary>
        public decimal Gross { get; set; }

        /// <summary>
        /// Voucher Count
        /// </summary>
        public int VoucherCount { get; set; }

        /// <summary>
        /// error
        /// </summary>
        public string Error { get; set; }
    }

    /// <summary>
    /// Represents quotation
    /// </summary>
    [Serializable]
    [DataContract]
    public class QuotationData
    {
        /// <summary>
        /// Product Name
        /// </summary>
        [DataMember]
        public string ProductName { get; set; }

        /// <summary>
        /// Product Code
        /// </summary>
        [DataMember]
        public string ProductCode { get; set; }

        /// <summary>
        /// Unit
        /// </summary>
        [DataMember]
        public string Unit { get; set; }

        /// <summary>
        /// Supplier Name
        /// </summary>
        [DataMember]
        public string SupplierName { get; set; }

        /// <summary>
        /// Supplier code
        /// </summary>
        [DataMember]
        public string SupplierCode { get; set; }

        /// <summary>
        /// Product id
        /// </summary>
        [DataMember]
        public int ProductId { get; set; }

        /// <summary>
        /// unit id
        /// </summary>
        [DataMember]
        public int UnitId { get; set; }

        /// <summary>
        /// Supplier Id
        /// </summary>
        [DataMember]
        public int SupplierId { get; set; }

        /// <summary>
        /// HeaderId
        /// </summary>
        [DataMember]
        public int HeaderId { get; set; }

        /// <summary>
        /// Gross
        /// </summary>
        [DataMember]
        public decimal Gross { get; set; }

        /// <summary>
        /// Net value
        /// </summary>
        [DataMember]
        public decimal NetValue { get; set; }

        /// <summary>
        /// Quantity
        /// </summary>
        [DataMember]
        public decimal Quantity { get; set; }

        /// <summary>
        ///  Ordered Quantity
        /// </summary>
        [DataMember]
        public decimal OrderedQuantity { get; set; }

        /// <summary>
        /// Rate 
        /// </summary>
        [DataMember]
        public decimal Rate { get; set; }

        /// <summary>
        /// Status
        /// </summary>
        [DataMember]
        public QuotationStatus Status { get; set; }


        /// <summary>
        /// ItemExtra
        /// </summary>
        public IdValuePair[] ItemExtra { get; set; }

        /// <summary>
        /// HeaderExtra
        /// </summary>
        public IdValuePair[] HeaderExtra { get; set; }

        /// <summary>
        /// BodyExtra
        /// </summary>
        public DualIdPair[] BodyExtra { get; set; }


        /// <summary>
        /// data history
        /// </summary>
        public IdNamePair[] DataHistory { get; set; }

        /// <summary>
        /// Is Raised
        /// </summary>
        [DataMember]
        public bool IsRaised { get; set; }
    }

    /// <summary>
    /// Represents quotation layout
    /// </summary>
    [Serializable]
    [DataContract]
    public class QuotationLayout
    {
        /// <summary>
        /// Layout id
        /// </summary>
        [DataMember]
        public int LayoutId { get; set; }

        /// <summary>
        /// Layout Name
        /// </summary>
        [DataMember]
        public string LayoutName { get; set; }

        /// <summary>
        /// Default
        /// </summary>
        [DataMember]
        public bool Default { get; set; }

        /// <summary>
        /// InvoiceLayout
        /// </summary>
        [DataMember]
        public int InvoiceLayout { get; set; }

        /// <summary>
        /// Columns
        /// </summary>
        [DataMember]
        public RD.DataStructs.QuotationColumn[] Columns { get; set; }
    }

    /// <summary>
    /// input for reorder
    /// </summary>
    [Serializable]
    [DataContract]
    public class ReOrderDataInput
    {
        /// <summary>
        /// Product Group
        /// </summary>
        [DataMember]
        public int ProductGroup { get; set; }

        /// <summary>
        /// Warehouse
        /// </summary>
        [DataMember]
        public int Warehouse { get; set; }

        /// <summary>
        /// user Id
        /// </summary>
        [DataMember]
        public int UserId { get; set; }

        /// <summary>
        /// Indent type
        /// </summary>
        [DataMember]
        public IndentType IndentType { get; set; }

        /// <summary>
        /// Show purchase order
        /// </summary>
        [DataMember]
        public bool ShowPurchaseOrder { get; set; }

        /// <summary>
        /// Show sales order
        /// </summary>
        [DataMember]
        public bool ShowSalesOrder { get; set; }

        /// <summary>
        /// Supplier
        /// </summary>
        [DataMember]
        public int Supplier { get; set; }

        /// <summary>
        /// Filter source
        /// </summary>
        [DataMember]
        public RD.DataStructs._Filter[] FilterSource { get; set; }
    }

    /// <summary>
    /// Represents query structure for Audit Log Generation
    /// </summary>
    [Serializable]
    [DataContract]
    public class AuditLogInput
    {
        /// <summary>
        /// 'Start Date'
        /// </summary>
        [DataMember]
        public int StartDate { get; set; }
        /// <summary>
        /// 'End Date'
        /// </summary>
        [DataMember]
        public int EndDate { get; set; }
        /// <summary>
        /// 'Voucher Type'
        /// </summary>
        [DataMember]
        public int VoucherType { get; set; }
        /// <summary>
        /// 'User Id'
        /// </summary>
        [DataMember]
        public int UserId { get; set; }
        /// <summary>
        /// 'Audit Id Filter'
        /// </summary>
        [DataMember]
        public int AuditIdFilter { get; set; }
    }

    /// <summary>
    /// This class has no DataContract or Serializable attribute and has default internal
    /// visibility, so it is not part of the service contract and is usable only inside this
    /// assembly.
    /// </summary>
    class AccCombo
    {
        /// <summary>
        /// This is a plain auto-property with no attributes, so it is not serialized by the
        /// contract machinery used by the other classes in this file.
        /// </summary>
        public int Code { get; set; }

        /// <summary>
        /// This is a plain auto-property with no attributes and defaults to 0 when unset.
        /// </summary>
        public int Book { get; set; }
    }
}
