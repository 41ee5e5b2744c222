/*
 * Defines serializable records for reservation data. Reservations holds one product's header, and
 * four subclasses each add a list of per-document rows for stock, bin, batch or RMA entries. Other
 * classes carry flat rows for editing, releasing, reserved totals and stock allocation. Only
 * Reservations, StockAllocation and AllocationDetails contain logic. That logic is in copy
 * constructors, which build new arrays for nested Bins and allocation details and copy other
 * members by assignment. Nothing here computes or checks quantities; every value is whatever the
 * filling code sets.
 */
using System;
using System.Collections.Generic;
using Focus.Common.DataStructs;
using System.Xml.Serialization;
using System.Runtime.Serialization;

namespace Focus.Transactions.DataStructs
{
    #region Reservation
    /// <summary>
    /// All four subclasses are listed in XmlInclude so XmlSerializer can write and read them
    /// through a Reservations-typed member; a new subclass missing from that list is rejected
    /// there. Data contract serialization covers only DataMember members, which here is every
    /// property.
    /// </summary>
    [Serializable]
    [XmlInclude(typeof(BatchReservationList))]
    [XmlInclude(typeof(StockReservationList))]
    [XmlInclude(typeof(RMAReservationList))]
    [XmlInclude(typeof(BinReservationList))]
    [DataContract]
    public class Reservations
    {
        /// <summary>
        /// Declared explicitly because the copy constructor suppresses the compiler's default one.
        /// XmlSerializer needs a public parameterless constructor, and the subclasses' implicit
        /// constructors call this one.
        /// </summary>
        public Reservations() { 
        
        }
        /// <summary>
        /// Copies 24 of the 29 properties from obj; AllocStatusId, IsSelected, ResDocType, iType
        /// and Index keep their defaults, so a newly added member is copied only if an assignment
        /// is added here. Subclass lists are not copied, since the parameter is typed Reservations
        /// and constructors are not inherited.
        /// </summary>
        public Reservations(Reservations obj)
        {
            // A null obj gives an instance with every property at its default instead of throwing.
            if (obj != null)
            {
                this.ProductId = obj.ProductId;
                this.ProductCode = obj.ProductCode;
                this.ProductName = obj.ProductName;
                this.Quantity = obj.Quantity;
                this.InvTagId = obj.InvTagId;
                this.InvTagName = obj.InvTagName;
                this.ReserveType = obj.ReserveType;
                this.ReserveByBatch = obj.ReserveByBatch;
                this.ReserveByBin = obj.ReserveByBin;
                this.ReserveByRMA = obj.ReserveByRMA;
                this.DueDate = obj.DueDate;
                this.ReqTransactionId = obj.ReqTransactionId;
                this.iTransactionId = obj.iTransactionId;
                this.BaseUnitName = obj.BaseUnitName;
                this.bPendingSales = obj.bPendingSales;

                this.AllocTag = obj.AllocTag;
                // Assigns the same int array, so changing an element through either instance is
                // seen by both.
                this.BinIds = obj.BinIds;
                this.SkidId = obj.SkidId;
                this.Flag = obj.Flag;
                this.LotNo = obj.LotNo;
                this.sRMA = obj.sRMA;
                // A null Bins stays null in the copy. Otherwise a new array of the same length is
                // built; for example three source entries give three new BinsQuantity objects, so
                // replacing an entry in one instance leaves the other untouched.
                if (obj.Bins != null)
                {
                    this.Bins = new BinsQuantity[obj.Bins.Length];
                    for (int i = 0; i < Bins.Length; i++)
                    {
                        // Each entry goes through the BinsQuantity constructor that takes a
                        // BinsQuantity; the loop bound this.Bins.Length equals the source length
                        // set just above.
                        this.Bins[i] = new BinsQuantity(obj.Bins[i]);
                    }
                }
                this.BatchNo = obj.BatchNo;
                this.BatchId = obj.BatchId;

            }
        }

        [DataMember]
        public Int32 ProductId { get; set; }

        [DataMember]
        public String ProductCode { get; set; }

        [DataMember]
        public String ProductName { get; set; }

        /// <summary>
        /// Decimal, so fractional quantities are held exactly in base ten; the header holds no
        /// total computed from any subclass rows.
        /// </summary>
        [DataMember]
        public decimal Quantity { get; set; }

        [DataMember]
        public Int32 InvTagId { get; set; }

        [DataMember]
        public String InvTagName { get; set; }

        /// <summary>
        /// Kept as a raw Int32, the same form ProductDetailsForReserve uses, unlike the
        /// ReserveType-typed property in ReservationType.
        /// </summary>
        [DataMember]
        public Int32 ReserveType { get; set; }

        /// <summary>
        /// The three ReserveBy flags are independent booleans; nothing in this class stops more
        /// than one, or none, from being true.
        /// </summary>
        [DataMember]
        public Boolean ReserveByBatch { get; set; }

        [DataMember]
        public Boolean ReserveByBin { get; set; }

        [DataMember]
        public Boolean ReserveByRMA { get; set; }

        [DataMember]
        public Date DueDate { get; set; }

        [DataMember]
        public Int64 ReqTransactionId { get; set; }

        [DataMember]
        public Int64 iTransactionId { get; set; }

        [DataMember]
        public String BaseUnitName { get; set; }

        [DataMember]
        public Boolean bPendingSales { get; set; }

        /// <summary>
        /// May be null; when copying, a non-null array is replaced by a new one rather than shared.
        /// </summary>
        [DataMember]
        public BinsQuantity[] Bins { get; set; }

        [DataMember]
        public String BatchNo { get; set; }

        [DataMember]
        public Int64 BatchId { get; set; }

        /// <summary>
        /// Kept independently of Bins; no code here relates the ids in this array to the entries in
        /// Bins.
        /// </summary>
        [DataMember]
        public int[] BinIds { get; set; }

        [DataMember]
        public int SkidId { get; set; }

        [DataMember]
        public int AllocTag { get; set; }

        [DataMember]
        public int Flag { get; set; }

        [DataMember]
        public long LotNo { get; set; }

        [DataMember]
        public int AllocStatusId { get; set; }

        [DataMember]
        public Boolean IsSelected { get; set; }

        /// <summary>
        /// The property shares its type's name; C# resolves a bare ResDocType inside this class to
        /// the type or the property as the context requires.
        /// </summary>
        [DataMember]
        public ResDocType ResDocType { get; set; }

        [DataMember]
        public int iType { get; set; }

        [DataMember]
        public string sRMA { get; set; }

        [DataMember]
        public int Index { get; set; }
    }

    #endregion Reservation

    #region ReservationEdit

    /// <summary>
    /// A flat single-row record, with one BinId and sBin rather than arrays, and ReservedQty and
    /// ReleasedQty kept beside Quantity with no relation enforced. It does not derive from
    /// Reservations and has no copy constructor.
    /// </summary>
    [Serializable]
    [DataContract]
    public class ReservationsEdit
    {
        [DataMember]
        public Int64 BatchId { get; set; }

        [DataMember]
        public int iType { get; set; }

        [DataMember]
        public Int32 ProductId { get; set; }

        [DataMember]
        public Int32 iInvTag { get; set; }

        [DataMember]
        public decimal Quantity { get; set; }

        [DataMember]
        public Int64 ReqTransactionId { get; set; }

        [DataMember]
        public Int32 BinId { get; set; }

        [DataMember]
        public decimal ReservedQty { get; set; }

        [DataMember]
        public decimal ReleasedQty { get; set; }

        [DataMember]
        public Int32 SkidId { get; set; }

        [DataMember]
        public Int32 iAllocStatusId { get; set; }

        /// <summary>
        /// Int16, while Reservations.Flag is int; assigning from that int needs an explicit cast,
        /// and values outside -32768 to 32767 wrap in an unchecked context.
        /// </summary>
        [DataMember]
        public Int16 iFlag { get; set; }

        [DataMember]
        public long LotNo { get; set; }

        [DataMember]
        public Int64 DocumentId { get; set; }

        [DataMember]
        public String RefNo { get; set; }

        [DataMember]
        public String sBatchNo { get; set; }

        [DataMember]
        public String sBin { get; set; }

    }

    #endregion ReservationEdit

    #region StockReservationList
    /// <summary>
    /// Inherits every Reservations member and adds one list. It has only the implicit parameterless
    /// constructor, so it cannot be built through the base copy constructor.
    /// </summary>
    [Serializable]
    [DataContract]
    public class StockReservationList : Reservations
    {
        /// <summary>
        /// A public field, not a property, with no initializer, so it is null until assigned; data
        /// contract and XmlSerializer both handle public fields.
        /// </summary>
        [DataMember]
        public List<StockReservationDetails> StockList;
    }

    #region StockReservationDetails

    /// <summary>
    /// One row per document, made of ids, names and many decimal quantities, including counts
    /// already reserved or released, all plain settable values.
    /// </summary>
    [Serializable]
    [DataContract]
    public class StockReservationDetails
    {
        [DataMember]
        public Int64 DocumentId { get; set; }

        [DataMember]
        public Int32 InvTagId { get; set; }

        [DataMember]
        public String InvTagName { get; set; }

        [DataMember]
        public String VoucherNo { get; set; }

        /// <summary>
        /// PhysicalQty through BalanceQty are stored as given; nothing here checks, for example,
        /// that ReserveQty fits within AvailableForReserveQty.
        /// </summary>
        [DataMember]
        public decimal PhysicalQty { get; set; }

        [DataMember]
        public decimal ReservedQty { get; set; }

        [DataMember]
        public decimal ReleasedQty { get; set; }

        [DataMember]
        public decimal AvailablePhysicalQty { get; set; }

        [DataMember]
        public decimal OrderedQty { get; set; }

        [DataMember]
        public decimal OrderReservedQty { get; set; }

        [DataMember]
        public decimal AvailableForReserveQty { get; set; }

        [DataMember]
        public decimal ActualAvailableQty { get; set; }

        [DataMember]
        public decimal ReserveQty { get; set; }

        [DataMember]
        public Boolean IsReserveOrRelease { get; set; }

        [DataMember]
        public Int64 FullFillTransId { get; set; }

        [DataMember]
        public decimal AlreadyReserved { get; set; }

        [DataMember]
        public decimal AlreadyReleased { get; set; }

        [DataMember]
        public decimal BalanceQty { get; set; }

        /// <summary>
        /// YearId and ProductId appear in these rows but not in BinReservationDetails or
        /// BatchWiseReservationDetails.
        /// </summary>
        [DataMember]
        public Int32 YearId { get; set; }

        [DataMember]
        public Int32 ProductId { get; set; }

    }

    #endregion StockReservationDetails


    #endregion StockReservationList

    #region SerialReservation

    #region BinReservationList
    /// <summary>
    /// Same pattern as StockReservationList: the inherited header plus a list of per-bin rows, null
    /// until assigned.
    /// </summary>
    [Serializable]
    [DataContract]
    public class BinReservationList : Reservations
    {
        [DataMember]
        public List<BinReservationDetails> BinList;
    }

    #region BinReservationDetails

    /// <summary>
    /// Several values come in id and text pairs: BinId with Bins, SkidId with SkidNo, AllocStatusId
    /// with AllocStatus, Flag with FlagStatus. Nothing keeps each pair in step, so whoever fills a
    /// row must set both.
    /// </summary>
    [Serializable]
    [DataContract]
    public class BinReservationDetails
    {
        [DataMember]
        public Int64 DocumentId { get; set; }

        [DataMember]
        public Int32 InvTagId { get; set; }

        [DataMember]
        public String InvTagName { get; set; }

        [DataMember]
        public Int32 BinId { get; set; }

        [DataMember]
        public String Bins { get; set; }

        [DataMember]
        public decimal BinQty { get; set; }

        [DataMember]
        public Int32 SkidId { get; set; }

        [DataMember]
        public String SkidNo { get; set; }

        [DataMember]
        public Int32 AllocStatusId { get; set; }

        [DataMember]
        public String AllocStatus { get; set; }

        /// <summary>
        /// Int16 here, as in ReservationsEdit.iFlag and ReservedDetails.Flag, but int in
        /// Reservations.Flag.
        /// </summary>
        [DataMember]
        public Int16 Flag { get; set; }

        [DataMember]
        public long LotNo { get; set; }

        [DataMember]
        public String FlagStatus { get; set; }

        [DataMember]
        public decimal ReservedQty { get; set; }

        [DataMember]
        public decimal ReleasedQty { get; set; }

        [DataMember]
        public decimal AvailableBinQty { get; set; }

        [DataMember]
        public decimal AvailableForReserveQty { get; set; }

        [DataMember]
        public decimal ActualAvailableQty { get; set; }

        [DataMember]
        public decimal ReserveQty { get; set; }

        [DataMember]
        public Boolean IsReserveOrRelease { get; set; }

        [DataMember]
        public Int64 FullFillTransId { get; set; }

        [DataMember]
        public decimal AlreadyReserved { get; set; }

        [DataMember]
        public decimal AlreadyReleased { get; set; }

        [DataMember]
        public decimal BalanceQty { get; set; }

    }

    #endregion BinReservationDetails


    #endregion BinReservationList

    #region BatchReservationList

    #region BatchReservationList
    /// <summary>
    /// Inherited header plus a list of batch rows; the header's own BatchNo and BatchId are
    /// separate from the per-row ones.
    /// </summary>
    [Serializable]
    [DataContract]
    public class BatchReservationList : Reservations
    {
        /// <summary>
        /// Null until assigned, like the other subclass lists.
        /// </summary>
        [DataMember]
        public List<BatchWiseReservationDetails> BatchList;
    }

    #region BatchWiseReservationDetails

    /// <summary>
    /// Repeats the bin, skid, allocation-status and flag pairs of BinReservationDetails and adds
    /// batch fields and BatchQty. There is no inheritance between the two, so a member added to one
    /// is not added to the other.
    /// </summary>
    [Serializable]
    [DataContract]
    public class BatchWiseReservationDetails
    {
        [DataMember]
        public Int64 DocumentId { get; set; }

        [DataMember]
        public Int32 InvTagId { get; set; }

        [DataMember]
        public String InvTagName { get; set; }

        [DataMember]
        public Int64 BatchId { get; set; }

        [DataMember]
        public Int32 BinId { get; set; }

        [DataMember]
        public String Bins { get; set; }

        [DataMember]
        public Int32 SkidId { get; set; }

        [DataMember]
        public String SkidNo { get; set; }

        [DataMember]
        public Int32 AllocStatusId { get; set; }

        [DataMember]
        public String AllocStatus { get; set; }

        [DataMember]
        public Int16 Flag { get; set; }

        [DataMember]
        public long LotNo { get; set; }

        [DataMember]
        public String FlagStatus { get; set; }

        [DataMember]
        public String BatchNo { get; set; }

        /// <summary>
        /// Batch dates are held twice, as Int32 in iMfgDate and iExpDate and as text in MfgDate and
        /// ExpDate; this class does not derive one form from the other.
        /// </summary>
        [DataMember]
        public Int32 iMfgDate { get; set; }

        [DataMember]
        public Int32 iExpDate { get; set; }

        [DataMember]
        public String MfgDate { get; set; }

        [DataMember]
        public String ExpDate { get; set; }

        [DataMember]
        public decimal ReservedQty { get; set; }

        [DataMember]
        public decimal ReleasedQty { get; set; }

        [DataMember]
        public decimal AvailableForReserveQty { get; set; }

        [DataMember]
        public decimal ActualAvailableQty { get; set; }

        [DataMember]
        public decimal ReserveQty { get; set; }

        [DataMember]
        public Boolean IsReserveOrRelease { get; set; }

        [DataMember]
        public Int64 FullFillTransId { get; set; }

        [DataMember]
        public decimal BatchQty { get; set; }

        [DataMember]
        public decimal AlreadyReserved { get; set; }

        [DataMember]
        public decimal AlreadyReleased { get; set; }

        [DataMember]
        public decimal BalanceQty { get; set; }

    }

    #endregion BatchWiseReservationDetails
    #endregion BatchReservationList

    #endregion BatchReservationList

    #region RMAReservationList
    /// <summary>
    /// Inherited header plus a list of RMA rows, null until assigned.
    /// </summary>
    [Serializable]
    [DataContract]
    public class RMAReservationList : Reservations
    {
        [DataMember]
        public List<RMAWiseReservationDetails> RMAList;
    }

    #region RMAWiseReservationDetails

    /// <summary>
    /// Unlike the stock, bin and batch rows, these rows carry Selected and AlreadySelected booleans
    /// and one RMAQty instead of availability quantities.
    /// </summary>
    [Serializable]
    [DataContract]
    public class RMAWiseReservationDetails
    {
        [DataMember]
        public Int64 DocumentId { get; set; }

        [DataMember]
        public Int32 InvTagId { get; set; }

        [DataMember]
        public String InvTagName { get; set; }

        [DataMember]
        public Int32 BinId { get; set; }

        [DataMember]
        public String Bins { get; set; }

        [DataMember]
        public Int32 RMAId { get; set; }

        [DataMember]
        public String RMANo { get; set; }

        [DataMember]
        public Boolean Selected { get; set; }

        [DataMember]
        public Boolean IsReserveOrRelease { get; set; }

        [DataMember]
        public Int64 FullFillTransId { get; set; }

        [DataMember]
        public decimal RMAQty { get; set; }

        [DataMember]
        public Boolean AlreadySelected { get; set; }

        /// <summary>
        /// Decimal and decimal name the same System.Decimal type.
        /// </summary>
        [DataMember]
        public Decimal ReservedQty { get; set; }

        [DataMember]
        public Decimal ReleasedQty { get; set; }

        [DataMember]
        public decimal BalanceQty { get; set; }

        [DataMember]
        public Int32 ProductId { get; set; }

    }

    #endregion RMAWiseReservationDetails
    #endregion RMAReservationList

    #region ProductDetailsForReserve
    /// <summary>
    /// Holds the product and ReserveBy fields that the Reservations header also has, but no
    /// quantities; nothing here copies between the two.
    /// </summary>
    [Serializable]
    [DataContract]
    public class ProductDetailsForReserve
    {
        [DataMember]
        public Int32 ProductId { get; set; }

        [DataMember]
        public String ProductCode { get; set; }

        [DataMember]
        public String ProductName { get; set; }

        [DataMember]
        public Int32 ReserveType { get; set; }

        [DataMember]
        public Boolean ReserveByBin { get; set; }

        [DataMember]
        public Boolean ReserveByBatch { get; set; }

        [DataMember]
        public Boolean ReserveByRMA { get; set; }

        [DataMember]
        public String BaseUnitName { get; set; }
    }

    #endregion ProductDetailsForReserve

    #region ReservedDetails
    /// <summary>
    /// A flat record with ReqTransactionId, FullFillTransId and InwardResTransId, and OriginalQty
    /// beside ReservedQty; Type and Flag are Int16, other ids Int32 or Int64.
    /// </summary>
    [Serializable]
    [DataContract]
    public class ReservedDetails
    {
        [DataMember]
        public Int32 ProductId { get; set; }

        [DataMember]
        public Int64 ReqTransactionId { get; set; }

        [DataMember]
        public Int64 FullFillTransId { get; set; }

        [DataMember]
        public decimal ReservedQty { get; set; }

        [DataMember]
        public Int64 iTransactionId { get; set; }

        [DataMember]
        public Int32 iInvTagId { get; set; }

        [DataMember]
        public String ReferenceNo { get; set; }

        [DataMember]
        public Int16 Type { get; set; }

        [DataMember]
        public Int64 InwardResTransId { get; set; }

        [DataMember]
        public decimal OriginalQty { get; set; }

        [DataMember]
        public Int32 BinId { get; set; }

        [DataMember]
        public Int32 YearId { get; set; }

        [DataMember]
        public Int32 SkidId { get; set; }

        [DataMember]
        public Int32 AllocStatusId { get; set; }

        [DataMember]
        public Int16 Flag { get; set; }

        [DataMember]
        public long LotNo { get; set; }
    }
    #endregion ReservedDetails

    #region ReservationCallingType
    /// <summary>
    /// Wraps a single ResCallType value so it travels as its own data contract.
    /// </summary>
    [Serializable]
    [DataContract]
    public class ReservationCallingType
    {
        ///<summary>
        ///Gets or sets Inventory Calling Type
        ///</summary>
        [DataMember]
        public ResCallType CallType{ get; set; }
    }
    #endregion ReservationCallingType

    #region ReleaseStock
    /// <summary>
    /// One release request: transaction ids and a quantity, RMA strings and bin quantities as
    /// arrays that stay null unless set, and two independent flags.
    /// </summary>
    [Serializable]
    [DataContract]
    public class ReleaseStock
    {
        [DataMember]
        public Int64 ReqTransactionId { get; set; }
        [DataMember]
        public Int64 TransationId { get; set; }
        [DataMember]
        public Int64 FullFillTransId { get; set; }
        [DataMember]
        public String[] RMA { get; set; }
        [DataMember]
        public decimal Quantity { get; set; }
        [DataMember]
        public BinsQuantity[] BinData { get; set; }
        [DataMember]
        public Boolean IsTransfer { get; set; }
        [DataMember]
        public Boolean IsAlternatePick { get; set; }
    }
    #endregion ReleaseStock

    #region PendingPOToResStock

    /// <summary>
    /// Uses long where other classes write Int64; both are System.Int64.
    /// </summary>
    [Serializable]
    [DataContract]
    public class PendingPOToResStock
    {
        [DataMember]
        public long iTransactionId { get; set; }

        [DataMember]
        public long iResTransactionId { get; set; }

        [DataMember]
        public Int32 iInvTagId { get; set; }

        [DataMember]
        public decimal Quantity { get; set; }
    }
    #endregion
    #region ReservationType
    /// <summary>
    /// Groups a ReserveType-typed value, unlike the Int32 in Reservations, with the three
    /// independent ReserveBy flags.
    /// </summary>
    [Serializable]
    [DataContract]
    public class ReservationType
    {
        [DataMember]
        public ReserveType ReserveType { get; set; }

        [DataMember]
        public Boolean ReserveByBatch { get; set; }

        [DataMember]
        public Boolean ReserveByBin { get; set; }

        [DataMember]
        public Boolean ReserveByRMA { get; set; }

    }
    #endregion ReservationType
    #endregion SerialReservation

    #region StockAllocation

    /// <summary>
    /// Has a parameterless constructor for serializers and a copy constructor that also copies the
    /// allocation detail array entry by entry.
    /// </summary>
    [Serializable]
    [DataContract]
    public class StockAllocation
    {
        /// <summary>
        /// Needed because declaring the copy constructor removes the implicit one; XmlSerializer
        /// requires a public parameterless constructor.
        /// </summary>
        public StockAllocation()
        {
        }

        /// <summary>
        /// Copies all nine scalar properties and rebuilds objAllocationDetails; a null argument
        /// leaves every property at its default.
        /// </summary>
        public StockAllocation(StockAllocation objStockAllocation)
        {
            if (objStockAllocation != null)
            {
                this.BatchId = objStockAllocation.BatchId;
                this.Qty = objStockAllocation.Qty;
                this.CurrentRow = objStockAllocation.CurrentRow;
                this.BatchNo = objStockAllocation.BatchNo;
                this.ExpiryDate = objStockAllocation.ExpiryDate;
                this.iProductId = objStockAllocation.iProductId;
                this.iReleaseTransId = objStockAllocation.iReleaseTransId;
                this.iTagId = objStockAllocation.iTagId;
                this.MfgDate = objStockAllocation.MfgDate;

                // A null array stays null; otherwise a new array of equal length is filled, so two
                // source entries yield two new AllocationDetails that can change without touching
                // the source.
                if (objStockAllocation.objAllocationDetails != null)
                {
                    this.objAllocationDetails = new AllocationDetails[objStockAllocation.objAllocationDetails.Length];
                    for (int i = 0; i < objStockAllocation.objAllocationDetails.Length; i++)
                    {
                        // Each source entry must be non-null, because the AllocationDetails copy
                        // constructor reads its argument without checking.
                        this.objAllocationDetails[i] = new AllocationDetails(objStockAllocation.objAllocationDetails[i]);
                    }
                }
            }
        }

        [DataMember]
        public Int64 BatchId { get; set; }

        [DataMember]
        public decimal Qty { get; set; }

        [DataMember]
        public bool CurrentRow { get; set; }


        [DataMember]
        public Int32 iTagId { get; set; }


        [DataMember]
        public Int32 iProductId { get; set; }


        [DataMember]
        public Int64 iReleaseTransId { get; set; }

        ///<summary>
        ///Gets or sets Batch No
        ///</summary>
        [DataMember]
        public String BatchNo { get; set; }

        ///<summary>
        ///Gets or sets Batch Expiry Date
        ///</summary>
        [DataMember]
        public Int32 ExpiryDate { get; set; }

        ///<summary>
        ///Gets or sets Batch Mfg Date
        ///</summary>
        [DataMember]
        public Int32 MfgDate { get; set; }

        /// <summary>
        /// Null by default; set only by callers or by the copy constructor.
        /// </summary>
        [DataMember]
        public AllocationDetails[] objAllocationDetails { get; set; }

    }
    #endregion StockAllocation

    #region AllocationDetails
    /// <summary>
    /// Fourteen properties, all value types or strings, so the copy constructor's copy shares
    /// nothing that can be changed in place.
    /// </summary>
    [Serializable]
    [DataContract]
    public class AllocationDetails
    {
        /// <summary>
        /// Kept for the same reason as StockAllocation's parameterless constructor: without it the
        /// copy constructor would leave the class with none.
        /// </summary>
        public AllocationDetails()
        {
        }

        /// <summary>
        /// Expects a non-null argument; the first assignment reads it directly, so null throws
        /// NullReferenceException. Every property is copied.
        /// </summary>
        public AllocationDetails(AllocationDetails objAllocationDetails)
        {
            this.TransactionId = objAllocationDetails.TransactionId;
            this.TagId = objAllocationDetails.TagId;
            this.AllocatedQuantity = objAllocationDetails.AllocatedQuantity;
            this.ReleaseQuantity = objAllocationDetails.ReleaseQuantity;
            this.AvailableQuantity = objAllocationDetails.AvailableQuantity;
            this.ProductId = objAllocationDetails.ProductId;
            this.ProductName = objAllocationDetails.ProductName;
            this.VoucherType = objAllocationDetails.VoucherType;
            this.VoucherNo = objAllocationDetails.VoucherNo;
            this.BatchId = objAllocationDetails.BatchId;
            this.BatchNo = objAllocationDetails.BatchNo;
            this.OutTransId = objAllocationDetails.OutTransId;
            this.ExpiryDate = objAllocationDetails.ExpiryDate;
            this.MfgDate = objAllocationDetails.MfgDate;
        }

        [DataMember]
        public Int64 TransactionId { get; set; }

        [DataMember]
        public Int32 TagId { get; set; }

        /// <summary>
        /// AllocatedQuantity, ReleaseQuantity and AvailableQuantity are set independently; no
        /// arithmetic links them here.
        /// </summary>
        [DataMember]
        public decimal AllocatedQuantity { get; set; }

        [DataMember]
        public decimal ReleaseQuantity { get; set; }


        [DataMember]
        public decimal AvailableQuantity { get; set; }


        [DataMember]
        public Int32 ProductId { get; set; }


        [DataMember]
        public String ProductName { get; set; }

        [DataMember]
        public String VoucherType { get; set; }

        [DataMember]
        public String VoucherNo { get; set; }

        [DataMember]
        public Int64 BatchId { get; set; }

        [DataMember]
        public String BatchNo { get; set; }

        [DataMember]
        public Int64 OutTransId { get; set; }

        /// <summary>
        /// Uses the same Int32 form as ExpiryDate and as StockAllocation's MfgDate and ExpiryDate.
        /// </summary>
        [DataMember]
        public Int32 MfgDate { get; set; }

        ///<summary>
        ///Gets or sets Batch Expiry Date
        ///</summary>
        [DataMember]
        public Int32 ExpiryDate { get; set; }
    }
    #endregion AllocationDetails
}
