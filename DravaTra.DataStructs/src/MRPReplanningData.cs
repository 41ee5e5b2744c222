/*
 * Declares serializable data contracts used in replanning: a wide per-line replanning row,
 * production-order link records, a routing parent and child record, a purchase-order posting
 * request with its lines, a cancel-status result and two preference sets. None of the types has
 * behaviour; callers fill them and a serializer moves them between layers. Until a caller assigns
 * a member, it holds its type default (0, false or null). Under DataContractSerializer only
 * members marked DataMember are written, each under its property name, so renaming a property
 * changes the wire contract that both sides must share.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using Focus.Transactions.DataStructs;


namespace DravaTra.DataStructs
{
    /// <summary>
    /// Holds no state and has only a public parameterless constructor, so an instance carries
    /// nothing; unlike the classes below, it has no serialization attributes.
    /// </summary>
    public class MRPReplanning
    {
        public MRPReplanning()
        {
        }
    }
    /// <summary>
    /// One flat replanning row. Quantity fields mix double (dPendingQuantity, dAdjQty,
    /// dReserverQty, dRaisedQuantity, the PIO quantities) and decimal (dPlannedQty,
    /// dTotalPendingQty, dActualQty, the reorder values). C# has no implicit conversion between
    /// these two types, so arithmetic across them needs an explicit cast, e.g.
    /// (decimal)dPendingQuantity - dPlannedQty.
    /// </summary>
    [Serializable]
    [DataContract]
    public class MRPReplanningData
    {
        [DataMember]
        public bool bSelect { get; set; }
        [DataMember]
        public int iReplenishmentType { get; set; }
        [DataMember]
        public int iCustomerDueDate { get; set; }
        [DataMember]
        public int iDueDate { get; set; }
        [DataMember]
        public string sDocumentNo { get; set; }
        [DataMember]
        public string sVoucherNo { get; set; }
        [DataMember]
        public string sProductName { get; set; }
        [DataMember]
        public string sProductCode { get; set; }
        [DataMember]
        public int iProductID { get; set; }
        [DataMember]
        public int iUnitID { get; set; }
        [DataMember]
        public string sUnit { get; set; }
        [DataMember]
        public int iDate { get; set; }
        [DataMember]
        public double dPendingQuantity { get; set; }      
        [DataMember]
        public int iProductionStratDate { get; set; }
        [DataMember]
        public int iProductionEndDate { get; set; }
        [DataMember]
        public int iDefaultVendorID { get; set; }
        /// <summary>
        /// Held as a string, unlike the integer ids around it, so comparing it with a numeric id
        /// needs a parse first.
        /// </summary>
        [DataMember]
        public string sTransactionID { get; set; }
        [DataMember]
        public double dAdjQty { get; set; }
        [DataMember]
        public int iDocumentType { get; set; }
        [DataMember]
        public double dReserverQty { get; set; }
        [DataMember]
        public int iInvTag { get; set; }
        [DataMember]
        public int iFaTag { get; set; }
        [DataMember]
        public int iVariantID { get; set; }
        [DataMember]
        public double dRaisedQuantity { get; set; }
        [DataMember]
        public decimal dScrapPercentage { get; set; }
        [DataMember]
        public decimal dBuyingRate { get; set; }
        [DataMember]
        public int irWarehouse { get; set; }
        [DataMember]
        public double dPIOQuantity { get; set; }
        [DataMember]
        public double dPIOPendingQuantity { get; set; }
        [DataMember]
        public int iPIODetailsID { get; set; }
        [DataMember]
        public int iCustomerID { get; set; }
        [DataMember]
        public string sCustomerName { get; set; }
        [DataMember]
        public string sCustomerCode { get; set; }
        [DataMember]
        public string sDefaultVendorName { get; set; }
        [DataMember]
        public int iPriority { get; set; }
        [DataMember]
        public int iMRPID { get; set; }
        /// <summary>
        /// iMainProductID here and iMainProdID below are two separate int members, each serialized
        /// on its own; setting one leaves the other at 0.
        /// </summary>
        [DataMember]
        public int iMainProductID { get; set; }
        [DataMember]
        public int iParentID { get; set; }
        [DataMember]
        public int iMainProdID { get; set; }
        /// <summary>
        /// Declared long, so copying it into an int member such as
        /// IdRateQtyReceipt.iProductionOrderID needs an explicit cast. In an unchecked context,
        /// values above 2,147,483,647 do not survive that cast.
        /// </summary>
        [DataMember]
        public long iProductionOrderID { get; set; }
        
        
        [DataMember]
        public int iSpecificVendorID { get; set; }
        [DataMember]
        public int iWIPAccount { get; set; }
        [DataMember]
        public int Flushing { get; set; }

        [DataMember]
        public int iRoutingId { get; set; }

        [DataMember]
        public string sReorderPolicyName { get; set; }

        /// <summary>
        /// The class enforces no relation among these limits, such as minimum against maximum order
        /// quantity or reorder point against maximum inventory. A reader gets exactly what was
        /// stored.
        /// </summary>
        [DataMember]
        public int iReorderPolicy { get; set; }
        [DataMember]
        public int iReorderCycle { get; set; }
        [DataMember]
        public decimal dSafetyStock { get; set; }
        [DataMember]
        public decimal dMaxOrderQty { get; set; }
        [DataMember]
        public decimal dMinOrderQty { get; set; }
        [DataMember]
        public decimal dReordePoint { get; set; }
        [DataMember]
        public decimal dMaxInventory { get; set; }
        [DataMember]
        public decimal dReorderQty { get; set; }

        [DataMember]
        public decimal dPlannedQty { get; set; }

        [DataMember]
        public decimal dTotalPendingQty { get; set; }

        [DataMember]
        public decimal dActualQty { get; set; }
    }
    /// <summary>
    /// Link record mixing an int iPOID with a long iScheduleId. bMRPDone stays false and the ids
    /// stay 0 unless a caller or the serialized data sets them.
    /// </summary>
    [Serializable]
    [DataContract]
    public class MRPPIODetails
    {
        [DataMember]
        public int iPIODetailsId { get; set; }

        [DataMember]
        public int iPOID { get; set; }

        [DataMember]
        public int iPODate { get; set; }

        [DataMember]
        public bool bMRPDone { get; set; }

        [DataMember]
        public int iOrderStartDt { get; set; }

        [DataMember]
        public int iRoutingId { get; set; }
        [DataMember]
        public int iMainRoutingId { get; set; }
        [DataMember]
        public long iScheduleId { get; set; }
    }
    /// <summary>
    /// Marked DataContract, but none of its properties carries DataMember, so
    /// DataContractSerializer writes none of them and a deserialized instance has every property at
    /// its default. Because the type is also [Serializable], field-based formatters still include
    /// the auto-property backing fields.
    /// </summary>
    [Serializable]
    [DataContract]
    public class RoutingHierarchy
    {
        public int iRoutingId { get; set; }
        public int iParentRoutingId { get; set; }
        public int iProduct { get; set; }
        public decimal dQty { get; set; }
    }
    /// <summary>
    /// Posting request: header switches, voucher identifiers and tags, with the lines in
    /// arrPurchaseOrderData. arrFocusBodyTags is an array of lists, one List&lt;FocusTags&gt; per
    /// slot. Both arrays and each inner list start null, so a consumer indexing them must check
    /// every level.
    /// </summary>
    [Serializable]
    [DataContract]
    public class MRPPurchaseOrderPostingStructReplan
    {
        [DataMember]
        public bool bEnableInvTag { get; set; }

        [DataMember]
        public bool bWarehousewiseProduction { get; set; }

        [DataMember]
        public string sProductionOrderNo { get; set; }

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
        public FocusTags[] arrFocusHeaderTags { get; set; }

        [DataMember]
        public List<FocusTags>[] arrFocusBodyTags { get; set; }

        [DataMember]
        public int iLogId { get; set; }

        [DataMember]
        public int iFATag { get; set; }

        [DataMember]
        public int iInvTag { get; set; }

        [DataMember]
        public MRPPurchaseOrderDataReplan[] arrPurchaseOrderData { get; set; }
        [DataMember]
        public string strUser { get; set; }
    }
    /// <summary>
    /// One purchase-order line. dQty and dRate are decimal, so a product such as 12.5 × 40.00 =
    /// 500.00 stays exact without binary rounding.
    /// </summary>
    [Serializable]
    [DataContract]
    public class MRPPurchaseOrderDataReplan
    {
        [DataMember]
        public decimal dQty { get; set; }

        [DataMember]
        public int iUnitID { get; set; }

        [DataMember]
        public int iProductID { get; set; }

        [DataMember]
        public decimal dRate { get; set; }

        [DataMember]
        public int iVendorID { get; set; }
    }
    [Serializable]
    [DataContract]
    public class POCancelStatus
    {
        /// <summary>
        /// Only these three flags carry DataMember in this class.
        /// </summary>
        [DataMember]
        public bool bPartialReleased { get; set; }
        [DataMember]
        public bool bIssued { get; set; }
        [DataMember]
        public bool bReceived { get; set; }        
        /// <summary>
        /// Has no DataMember, so DataContractSerializer does not write it and a deserialized
        /// instance has it null.
        /// </summary>
        public List<string> arrPOListIssued { get; set; }
    }
    /// <summary>
    /// Mostly flags and integer settings. When a member is absent from the serialized data, each
    /// bool reads as false and each int as 0, and lstDetailCosting is null rather than an empty
    /// list.
    /// </summary>
    [Serializable]
    [DataContract]
    public class MRPPreference
    {
        [DataMember]
        public bool bPrefixOrder { get; set; }

        [DataMember]
        public int iDefaultProcurementIncharge { get; set; }

        [DataMember]
        public int iDefaultProductioninCharge { get; set; }

        [DataMember]
        public int iJobOrderVoucher { get; set; }

        [DataMember]
        public bool bDoNotReleaseIfPhysicalStockIsNotAvailable { get; set; }

        [DataMember]
        public bool bDuedateInHeader { get; set; }

        [DataMember]
        public int iIssueToProductionVoucherType { get; set; }

        [DataMember]
        public int iRecieptFromProductionVoucherType { get; set; }

        [DataMember]
        public int iIssueToJobWorkVoucherType { get; set; }

        [DataMember]
        public int iRecieptFromJobWorkVoucherType { get; set; }

        /// <summary>
        /// Typed as a list of DetailCosting, so its elements serialize under that type's own
        /// contract.
        /// </summary>
        [DataMember]
        public List<DetailCosting> lstDetailCosting { get; set; }

        [DataMember]
        public bool bSchedulingPreferences { get; set; }

        [DataMember]
        public bool bRePlan { get; set; }

        [DataMember]
        public bool bEnableInsertShedule { get; set; }
        [DataMember]
        public int iReturnFromShopFloor { get; set; }
        [DataMember]
        public bool bConsiderClearStocks { get; set; }
        [DataMember]
        public bool bAllowCapacityOrMachinePlanningManually { get; set; }
        [DataMember]
        public bool bIncludeMoldInCapacityOrMachinePlanning { get; set; }
        [DataMember]
        public bool bAllowMultipleWorkCenterSelectionInRouting { get; set; }
        [DataMember]
        public int iDefaultPriceBook { get; set; }
        [DataMember]
        public bool bAllocateEmployeeOnReleaseProductionOrder { get; set; }
        [DataMember]
        public bool bConsiderMinAndMaxCapacityOfTheWorkCenterWhileScheduling { get; set; }
        [DataMember]
        public bool bAllowClubbingOfProductBasedOnTag { get; set; }
        [DataMember]
        public int iClubbingOfProductBasedOnTag { get; set; }
        [DataMember]
        public bool bCheckCapacityBasedOnAlternateQuantity { get; set; }

        [DataMember]
        public int iMoldTag { get; set; }
        [DataMember]
        public bool bShiftWiseSchedules { get; set; }
        [DataMember]
        public int iStartScheduleAfterMin { get; set; }
        [DataMember]
        public int iReturnFromJobWork { get; set; }
        [DataMember]
        public bool bAllowProductionQtyPosting { get; set; }
        [DataMember]
        public bool bConvertProductionOrderToJobOrder { get; set; }
        /// <summary>
        /// These last three names and types recur in ExtraFieldsPreference, so both contracts carry
        /// them under identical data-member names.
        /// </summary>
        [DataMember]
        public bool bQCAlertsForEmployeeGroups { get; set; }
        [DataMember]
        public int iRecordsLimitToLoadInTotalCheck { get; set; }
        [DataMember]
        public bool bQCSplitReq { get; set; }
        [DataMember]
        public bool bConsiderToleranceInReceipts { get; set; }
    }
    /// <summary>
    /// Holds just the three settings that MRPPreference also ends with, under the same names and
    /// types.
    /// </summary>
    [Serializable]
    [DataContract]
    public class ExtraFieldsPreference
    {
        [DataMember]
        public bool bQCAlertsForEmployeeGroups { get; set; }
        [DataMember]
        public bool bQCSplitReq { get; set; }
        [DataMember]
        public int iRecordsLimitToLoadInTotalCheck { get; set; }

    }
}
