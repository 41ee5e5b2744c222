/*
 * Declares the data contracts exchanged when production orders are released, posted and turned
 * into job orders. ReleaseProductionOrderData rows carry per-order quantities and may hold
 * AllocateSkillsAndEmployees lists. RPOPosting bundles an array of those rows with voucher, tag
 * and document-field data for one posting, and MRPRJOPostingDetails does the same for an array of
 * MRPReleaseJobOrder rows. ReleaseJobOrderData sends a grid as column definitions plus a jagged
 * array of untyped cells. Collection members have no initializers, so each stays null until the
 * building or deserializing code assigns it.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace DravaTra.DataStructs
{
    [Serializable]
    [DataContract]
    public class ReleaseProductionOrderData
    {
        /// <summary>
        /// iParentId, iChildId and iLevel are plain ints, so any tree among release rows exists
        /// only through matching values across the list.
        /// </summary>
        [DataMember]
        public int iParentId { get; set; }
        [DataMember]
        public int iChildId { get; set; }
        [DataMember]
        public Int64 iMainProdId { get; set; }
        [DataMember]
        public int iMasterId { get; set; }
        [DataMember]
        public string sProductionOrder { get; set; }
        [DataMember]
        public string sProductcode { get; set; }
        [DataMember]
        public string sProductName { get; set; }
        /// <summary>
        /// Remaining, released, to-release, actual and scheduled quantities are independent
        /// decimals. The class does not check that, for example, the quantity to release fits
        /// within the remaining one.
        /// </summary>
        [DataMember]
        public decimal dRemainingQty { get; set; }
        [DataMember]
        public decimal dReleasedQty { get; set; }
        [DataMember]
        public decimal dQuantityToRelease { get; set; }
        [DataMember]
        public decimal dJobRate { get; set; }
        /// <summary>
        /// Date-like members use three forms: int for dtDueDate and iDate, and Int64 for
        /// OrderStartDt and OrderEndDt. Each must be read in whatever encoding its producer used.
        /// </summary>
        [DataMember]
        public int dtDueDate { get; set; }
        [DataMember]
        public string sRefOrderNo { get; set; }
        [DataMember]
        public Int64 OrderStartDt { get; set; }
        [DataMember]
        public Int64 OrderEndDt { get; set; }
        [DataMember]
        public Int64 iPRPOId { get; set; }
        [DataMember]
        public Int64 iProdOrderId { get; set; }
        [DataMember]
        public int iDate { get; set; }
        [DataMember]
        public decimal fQuantity { get; set; }
        [DataMember]
        public bool bOutSource { get; set; }
        [DataMember]
        public int iVendorId { get; set; }
        [DataMember]
        public int iTransactionId { get; set; }
        [DataMember]
        public bool bStatus { get; set; }
        [DataMember]
        public string sDescription { get; set; }
        [DataMember]
        public decimal  dCostPrice { get; set; }
        [DataMember]
        public int iJobOredrId { get; set; }
        [DataMember]
        public string szVoucherNo { get; set; }
        [DataMember]
        public decimal dActualQuantity { get; set; }
        /// <summary>
        /// bit is a byte, so it can hold 0 to 255. The class does not restrict it to 0 or 1.
        /// </summary>
        [DataMember]
        public byte bit { get; set; }
        [DataMember]
        public int iProductId { get; set; }
        [DataMember]
        public int iOrderStatus { get; set; }

        /// <summary>
        /// The list has no initializer, so it is null unless assigned or present in the incoming
        /// data. Readers must check for null before iterating.
        /// </summary>
        [DataMember]
        public List<AllocateSkillsAndEmployees> lstAllocateSkillsAndEmployees { get; set; }

        [DataMember]
        public int iLevel { get; set; }

        [DataMember]
        public decimal dScheduledQty { get; set; }
    }

    [Serializable]
    [DataContract]
    public class ProductionOrderProcesses     
    {
        [DataMember]
        public Int64 iProductionOrderId { get; set; }
        [DataMember]
        public string sProductionOrderNo { get; set; }
        [DataMember]
        public int iProcessId { get; set; }
        [DataMember]
        public int iBodyId { get; set; }
        [DataMember]
        public string sProcessName { get; set; }
    }

    [Serializable]
    [DataContract]
    public class AllocateSkillsAndEmployees
    {
        /// <summary>
        /// Both a single iEmployeeId and a count iNoOfEmployees are carried, and nothing here
        /// checks that they agree.
        /// </summary>
        [DataMember]
        public Int64 iProductionOrderId { get; set; }
        [DataMember]
        public int iRoutingId { get; set; }
        [DataMember]
        public int iProcessId { get; set; }
        [DataMember]
        public int iBodyId { get; set; }
        [DataMember]
        public int iSkillType { get; set; }
        [DataMember]
        public int iEmployeeId { get; set; }
        [DataMember]
        public int iScreenId { get; set; }
        [DataMember]
        public Int64 iSkillHeaderId { get; set; }
        [DataMember]
        public int iNoOfEmployees { get; set; }

    }

	  /// <summary>
	  /// OrderStatus is a plain int, and no status codes are defined in this type.
	  /// </summary>
	  [Serializable]
    [DataContract]
    public class ReleasePrefPOData
    {
        [DataMember]
        public Int64 ProductionOrderId { get; set; }
        [DataMember]
        public int TreeId { get; set; }
        [DataMember]
        public int ParentTreeId { get; set; }
        [DataMember]
        public int level { get; set; }
        /// <summary>
        /// The blank line below does not detach the attribute, which still applies to OrderStatus.
        /// </summary>
        [DataMember]

        public int  OrderStatus { get; set; }
    }

    /// <summary>
    /// arrFocusBodyTags and arrDocBodyFields are arrays of lists, so each index holds its own list,
    /// while header tags and fields are flat arrays. Both body arrays are indexed independently, so
    /// keeping their indices aligned with each other or with arrReleaseProductionOrderData is up to
    /// the caller.
    /// </summary>
    [Serializable]
    [DataContract]
    public class RPOPosting
    {
        [DataMember]
        public int iUserId { get; set; }
        [DataMember]
        public string ProductionOrderNo { get; set; }
        [DataMember]
        public bool bTrackDocBasedOnOrder { get; set; }
        [DataMember]
        public bool bEnableInvTag { get; set; }
        [DataMember]
        public string sNarration { get; set; }
        [DataMember]
        public decimal dTotalCost { get; set; }
        [DataMember]
        public int iPostingVoucherType { get; set; }
        [DataMember]
        public string sVoucherSeries { get; set; }
        [DataMember]
        public string VoucherNo { get; set; }
        [DataMember]
        public FocusTags[] arrFocusHeaderTags { get; set; }
        [DataMember]
        public List<FocusTags>[] arrFocusBodyTags { get; set; }
        [DataMember]
        public decimal dProductionQuantity { get; set; }
        [DataMember]
        public int iFATag { get; set; }
        [DataMember]
        public int iInvTag { get; set; }
        [DataMember]
        public string sBatchNo { get; set; }
            
        [DataMember]
        public ReleaseProductionOrderData[] arrReleaseProductionOrderData { get; set; }

        [DataMember]
        public DocFields[] arrDocFields { get; set; }
        [DataMember]
        public List<DocFields>[] arrDocBodyFields { get; set; }
    }


	/// <summary>
	/// Each inner array of Data is one row of untyped cells. DataContractSerializer handles
	/// primitive and string cells in object slots, but any other cell type must be registered as a
	/// known type or serialization fails.
	/// </summary>
	[Serializable]
    [DataContract]
    public class ReleaseJobOrderData
    {
        /// <summary>
        /// Nothing ties the length of each Data row to the number of column headers.
        /// </summary>
        [DataMember]
        public GridHeaders[] ColumnsHeaders { get; set; }
        [DataMember]
        public Object[][] Data { get; set; }   
        [DataMember]
        public IdNamepair[] arrDefaultJobRates { get; set; }
    }

    /// <summary>
    /// No [DataContract] here, so when serialized inside ReleaseJobOrderData every public
    /// read/write property is written and the [DataMember] marks are ignored.
    /// </summary>
    public class GridHeaders
    {
        [DataMember]
        public string GridColumnName { get; set; }

        [DataMember]
        public string GridColumnHeader { get; set; }

        [DataMember]
        public bool IsVisible { get; set; }

        [DataMember]
        public double Width { get; set; }
    }

    [Serializable]
    [DataContract]
    public class MRPReleaseJobOrder
    {
        [DataMember]
        public Int64 iProductionOrderId { get; set; }
        [DataMember]
        public string sProductionOrderNo { get; set; }
        [DataMember]
        public int iProductId { get; set; }
        [DataMember]
        public string sProductName { get; set; }
        [DataMember]
        public string sProductCode { get; set; }
        [DataMember]
        public decimal dActualQuantity { get; set; }
        [DataMember]
        public decimal dReleasedQuantity { get; set; }
        /// <summary>
        /// The member name, spelling included, is the wire name, so correcting it breaks clients
        /// that use the current contract.
        /// </summary>
        [DataMember]
        public decimal dRemainingQunatity { get; set; }
        [DataMember]
        public decimal dQuantityToRelease { get; set; }
        [DataMember]
        public decimal dCostPrice { get; set; }
        [DataMember]
        public decimal dJobRate { get; set; }
        [DataMember]
        public int iVendorId { get; set; }
        [DataMember]
        public string sVendorName { get; set; }
        [DataMember]
        public int iDueDate { get; set; }
        [DataMember]
        public string sRemark { get; set; }
        [DataMember]
        public int iWareHouseId { get; set; }
        [DataMember]
        public string sRefOrderNo { get; set; }
        [DataMember]
        public string sJobOrderNo { get; set; }
        [DataMember]
        public byte bit { get; set; }
    }

    /// <summary>
    /// Carries much the same posting data as RPOPosting under different member names, such as
    /// TrackDocBasedOnOrder against bTrackDocBasedOnOrder. The two contracts are therefore not
    /// interchangeable on the wire.
    /// </summary>
    [Serializable]
    [DataContract]
    public class MRPRJOPostingDetails
    {
        [DataMember]
        public bool TrackDocBasedOnOrder { get; set; }
        [DataMember]
        public bool EnableInvTag { get; set; }
        [DataMember]
        public string Narration { get; set; }
        [DataMember]
        public decimal TotalCost { get; set; }
        [DataMember]
        public int PostingVoucherType { get; set; }
        [DataMember]
        public string  VoucherSeries { get; set; }

        [DataMember]
        public MRPReleaseJobOrder[] SaveMRPReleaseJobOrder { get; set; }

        [DataMember]
        public string VoucherNo { get; set; }
        [DataMember]
        public int LoginHandle { get; set; }
        [DataMember]
        public bool PerUnit { get; set; }
        [DataMember]
        public int iUserId { get; set; }
        [DataMember]
        public int iFATag { get; set; }
        [DataMember]
        public int iInvTag { get; set; }
        /// <summary>
        /// iFPONo is Int64, the same width as the production order ids in MRPReleaseJobOrder.
        /// </summary>
        [DataMember]
        public Int64 iFPONo { get; set; }
        [DataMember]
        public decimal dProductionQuantity { get; set; }
        [DataMember]
        public FocusTags[] arrFocusHeaderTags { get; set; }
        [DataMember]
        public List<FocusTags>[] arrFocusBodyTags { get; set; }
    }
}
