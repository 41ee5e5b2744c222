/*
 * Defines plain data carriers for production orders, dependent requirements, stock figures and
 * scheduling or pre-production planning. Every class except PreProductionPlan is marked
 * Serializable and DataContract, and each of their properties is a public auto-property tagged
 * DataMember, so the classes hold values but no logic, validation or shared state. Some classes
 * nest others: RaisePO holds lists of by-product and partial-release rows, and
 * PreProductionPlanningDetailsAndStocks pairs planning rows with stock rows. Nothing requires a
 * call order. Unset members keep their type defaults (zero, false or null). Since no DataMember
 * sets Order, DataContractSerializer writes members alphabetically rather than in declaration
 * order.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using Focus.Common.DataStructs;

namespace DravaTra.DataStructs
{

    //Production
    #region Raise Production Order

    [Serializable, DataContract]
    public class RaisePO
    {
        /// <summary>
        /// Carries one production order as a flat record of identifiers, dates, cost settings,
        /// status flags, quantities and two nested lists. Each DataMember has no Name, so the
        /// property name is the wire name. Renaming a property changes the serialized contract, and
        /// a peer still sending the old name will have that value ignored on read.
        /// </summary>
        [DataMember]
        public long ProductionOrderId { get; set; }
        [DataMember]
        public string ProductionOrderNo { get; set; }
        [DataMember]
        public string RefOrderNo { get; set; }
        [DataMember]
        public int ProductionOrderType { get; set; }
        [DataMember]
        public decimal ScrapQuantity { get; set; }
        /// <summary>
        /// Dates come in pairs of different widths, such as dDate (int) with dDateTime (long) and
        /// DueDate with DueDateTime, beside separate string time fields. Nothing derives one from
        /// another, so code that changes a date must set each related member itself.
        /// </summary>
        [DataMember]
        public int dDate { get; set; }
        [DataMember]
        public long dDateTime { get; set; }
        [DataMember]
        public int DueDate { get; set; }
        [DataMember]
        public long DueDateTime { get; set; }
        [DataMember]
        public long OrderStartDt { get; set; }
        [DataMember]
        public string OrderStartTime { get; set; }
        [DataMember]
        public long OrderEndDt { get; set; }
        [DataMember]
        public string OrderEndTime { get; set; }
        [DataMember]
        public string dueDatestringtime { get; set; }
        [DataMember]
        public string ddatestringTime { get; set; }
        [DataMember]
        public int OrderStatus { get; set; }
        [DataMember]
        public int SchedulingType { get; set; }
        [DataMember]
        public int Priority { get; set; }
        [DataMember]
        public decimal FloatBeforeProduction { get; set; }
        [DataMember]
        public decimal FloatAfterProduction { get; set; }
        [DataMember]
        public decimal ReleasePeriod { get; set; }
        [DataMember]
        public int StockType { get; set; }
        [DataMember]
        public decimal GRProcessingTime { get; set; }
        [DataMember]
        public int ResPurRequirements { get; set; }
        [DataMember]
        public int CostVariantForPlannedCost { get; set; }
        [DataMember]
        public int CostingSheet { get; set; }
        [DataMember]
        public int ResultAnalysisKey { get; set; }
        [DataMember]
        public int CostVariantForActualCost { get; set; }
        [DataMember]
        public int OverHeadKey { get; set; }
        [DataMember]
        public int VarianceKey { get; set; }
        [DataMember]
        public int PlannedCostCalc { get; set; }
        [DataMember]
        public string LongText { get; set; }
        [DataMember]
        public int MainProdID { get; set; }
        [DataMember]
        public long ScheduleID { get; set; }
        [DataMember]
        public int RoutingID { get; set; }
        [DataMember]
        public bool IsPosted { get; set; }
        [DataMember]
        public bool IsCancelled { get; set; }
        [DataMember]
        public int VaraintId { get; set; }
        [DataMember]
        public bool IsBackFlush { get; set; }
        /// <summary>
        /// IsMRPDone here and bMRPDone below are two independent stored flags, as are
        /// bIsRawMaterialsReserved and bRawMaterialsReserved. Setting one leaves the other
        /// unchanged, so writers and readers must agree on which one they use.
        /// </summary>
        [DataMember]
        public bool IsMRPDone { get; set; }
        [DataMember]
        public int PDRID { get; set; }
        [DataMember]
        public bool IsTrial { get; set; }
        [DataMember]
        public bool IsSuspended { get; set; }
        [DataMember]
        public bool IsOutSource { get; set; }
        [DataMember]
        public int VendorID { get; set; }
        [DataMember]
        public string Vendor { get; set; }
        [DataMember]
        public int MaterialID { get; set; }
        [DataMember]
        public decimal Quantity { get; set; }
        [DataMember]
        public bool IsRollBack { get; set; }
        [DataMember]
        public long ActualOrderStartDt { get; set; }
        /// <summary>
        /// ActualOrderStartTime and ActualOrderEndTime are ints, while OrderStartTime and
        /// OrderEndTime are strings, so values cannot move between the planned and actual members
        /// without a conversion.
        /// </summary>
        [DataMember]
        public int ActualOrderStartTime { get; set; }
        [DataMember]
        public long ActualOrderEndDt { get; set; }
        [DataMember]
        public int ActualOrderEndTime { get; set; }
        [DataMember]
        public decimal ActualRaisedQty { get; set; }
        [DataMember]
        public string BatchNo { get; set; }
        [DataMember]
        public string OrderNo { get; set; }
        [DataMember]
        public int iProductionIncharge { get; set; }
        [DataMember]
        public int iProcurementIncharge { get; set; }
        [DataMember]
        public int RecievingWareHouseID { get; set; }
        [DataMember]
        public int WareHouseID { get; set; }
        [DataMember]
        public int WIPAccount { get; set; }
        /// <summary>
        /// ReleasedQty, ProducedQty and the QC quantities are decimals with no range check here.
        /// Any limit, such as non-negative values, has to be kept by the code that fills them.
        /// </summary>
        [DataMember]
        public decimal ReleasedQty { get; set; }
        [DataMember]
        public decimal ProducedQty { get; set; }
        [DataMember]
        public decimal QCRejectedQty { get; set; }
        [DataMember]
        public decimal QCConsumeQty { get; set; }
        [DataMember]
        public decimal SafetyStockQty { get; set; }
        [DataMember]
        public int MRPController { get; set; }
        [DataMember]
        public bool bMPS { get; set; }
        [DataMember]
        public bool bIsRawMaterialsReserved { get; set; }
        [DataMember]
        public decimal QtyPerLot { get; set; }
        [DataMember]
        public string ProductName { get; set; }
        [DataMember]
        public bool bMRPDone { get; set; }
        [DataMember]
        public bool bRawMaterialsReserved { get; set; }
        [DataMember]
        public string ProductCode { get; set; }
        [DataMember]
        public int iBomProcessId { get; set; }
        /// <summary>
        /// Holds null until a caller assigns a list, because the auto-property has no initializer,
        /// so iterate it only after a null check. The same holds for
        /// lstProductionPartialReleasedData below.
        /// </summary>
        [DataMember]
        public List<ProductionBiProducts> lstProductionBiProducts { get; set; }
        [DataMember]
        public string sRemarks { get; set; }
        [DataMember]
        public string sSpecialInstructions { get; set; }

        [DataMember]
        public List<ProductionPartialReleasedData> lstProductionPartialReleasedData { get; set; }
    }
    /// <summary>
    /// Describes one by-product row with planned, actual, produced and QC-rejected quantities kept
    /// as separate decimals that nothing here keeps in step. DataContractAttribute is the same
    /// attribute as DataContract written out in full.
    /// </summary>
    [Serializable, DataContractAttribute]
    public class ProductionBiProducts
    {
        [DataMember]
        public int iProductId { get; set; }
        [DataMember]
        public string sProductName { get; set; }       
        [DataMember]
        public decimal dQuantity { get; set; }
        [DataMember]
        public decimal dActualQuantity { get; set; }
        [DataMember]
        public decimal dQuantityProduced { get; set; }
        [DataMember]
        public decimal dQCRejectedQty { get; set; }

    }

    #endregion

    #region Dependent Production Requirements

    /// <summary>
    /// One requirement row with a bSelect flag and quantity, vendor, routing and identifier
    /// members. Priority and iPriority are separate members, as are iMainProductID (int) and
    /// iMainProdID (long). They are not linked, and moving the long into the int needs an explicit
    /// narrowing cast.
    /// </summary>
    [Serializable, DataContract]
    public class DependentProductionRequirement
    {
        [DataMember]
        public bool bSelect { get; set; }
        [DataMember]
        public int iCustomerDueDate { get; set; }
        [DataMember]
        public int iDueDate { get; set; }
        [DataMember]
        public string sReplenishmentType { get; set; }
        [DataMember]
        public string sDocumentNo { get; set; }
        [DataMember]
        public string sVoucherNo { get; set; }
        [DataMember]
        public string sFGName { get; set; }
        [DataMember]
        public string sFGCode { get; set; }
        [DataMember]
        public string sProductName { get; set; }
        [DataMember]
        public string sProductCode { get; set; }
        [DataMember]
        public int iProductID { get; set; }
        [DataMember]
        public string sUnit { get; set; }
        [DataMember]
        public string sCustomerID { get; set; }
        [DataMember]
        public string sCustomerName { get; set; }
        [DataMember]
        public int iDate { get; set; }
        /// <summary>
        /// PendingQty, AdjQty, ReservedQty and RaisedQty are independent decimals, and no member
        /// computes one from the others.
        /// </summary>
        [DataMember]
        public decimal PendingQty { get; set; }
        [DataMember]
        public decimal AdjQty { get; set; }
        [DataMember]
        public decimal ReservedQty { get; set; }
        [DataMember]
        public decimal RaisedQty { get; set; }
        [DataMember]
        public decimal ScrapPercentage { get; set; }
        [DataMember]
        public int iProductionstrtDate { get; set; }
        [DataMember]
        public int iDefaultVendorID { get; set; }
        [DataMember]
        public string sDefaultVendorName { get; set; }
        [DataMember]
        public long lTransactionID { get; set; }
        [DataMember]
        public int iDocumentType { get; set; }
        [DataMember]
        public int iVendorID { get; set; }
        [DataMember]
        public string sVendorName { get; set; }
        [DataMember]
        public int Tag0 { get; set; }
        [DataMember]
        public int Tag1 { get; set; }
        [DataMember]
        public int Tag2 { get; set; }
        [DataMember]
        public int Tag3 { get; set; }
        [DataMember]
        public int iMainProductID { get; set; }
        [DataMember]
        public int iParentID { get; set; }
        [DataMember]
        public int iMRPID { get; set; }
        [DataMember]
        public int iUnitID { get; set; }
        /// <summary>
        /// A long, like RaisePO.ProductionOrderId, whereas most other identifiers in this class are
        /// ints.
        /// </summary>
        [DataMember]
        public long iProductionOrderID { get; set; }
        [DataMember]
        public int iVariantID { get; set; }
        [DataMember]
        public long iMainProdID { get; set; }
        [DataMember]
        public string sProductionType { get; set; }
        [DataMember]
        public int iProductionTypeID { get; set; }
        [DataMember]
        public decimal dBuyingRate { get; set; }
        [DataMember]
        public bool bTrail { get; set; }
        [DataMember]
        public int iReceivingWareHouseID { get; set; }
        [DataMember]
        public int iSpecificVendorID { get; set; }
        [DataMember]
        public int iRoutingID { get; set; }
        [DataMember]
        public int iRoundOff { get; set; }
        [DataMember]
        public int iPriority { get; set; }
        [DataMember]
        public bool bFixedQty { get; set; }
        [DataMember]
        public int iWIPaccount { get; set; }
        [DataMember]
        public int iFlushing { get; set; }
        [DataMember]
        public int Priority { get; set; }
        [DataMember]
        public int iPDRParentId { get; set; }
        [DataMember]
        public int iPDRChildId { get; set; }
    }
    #endregion

    #region Get Stocks

    /// <summary>
    /// Despite the name this is a class, so instances are passed by reference, and a change made
    /// through one variable shows through every other variable holding the same instance. It holds
    /// stock amounts and rates for a product, production order and process.
    /// </summary>
    [Serializable, DataContract]
    public class StocksStruct
    {
        [DataMember]
        public int iProductId { get; set; }
        [DataMember]
        public long iProductionOrderId { get; set; }
        [DataMember]
        public int iProcessId { get; set; }
        [DataMember]
        public decimal dAvailableStock { get; set; }
        [DataMember]
        public decimal dClearStock { get; set; }
        [DataMember]
        public decimal dTotalStock { get; set; }
        /// <summary>
        /// Typed decimal, unlike the int identifiers around it. Assigning an int here converts
        /// implicitly, but reading it back into an int needs an explicit cast that drops any
        /// fraction.
        /// </summary>
        [DataMember]
        public decimal iInvTagId { get; set; }
        [DataMember]
        public decimal dBuyingRate { get; set; }
        [DataMember]
        public decimal dSelleingRate { get; set; }
        [DataMember]
        public decimal dAvaerageRate { get; set; }
        [DataMember]
        public decimal dProductionRate { get; set; }
        [DataMember]
        public int iUnitId { get; set; }
    }

    /// <summary>
    /// Holds one batch rather than a collection: its id, number and quantity. Several batches take
    /// several instances.
    /// </summary>
    [Serializable, DataContract]
    public class BatchList
    {
        [DataMember]
        public long iBatchId { get; set; }
        [DataMember]
        public string sBatchNo { get; set; }
        [DataMember]
        public decimal dQuantity { get; set; }
    }

    #endregion

    #region Scheduling

    /// <summary>
    /// One production order row for scheduling. It carries start and end dates as longs, a due date
    /// as an int, a parent id, routing ids for the order and its parent, and outsourcing vendor
    /// data.
    /// </summary>
    [Serializable, DataContract]
    public class MRPProductionOrderDetailsForSchedule
    {
        [DataMember]
        public long iProdOrderId { get; set; }
        [DataMember]
        public int iParentID { get; set; }
        [DataMember]
        public int ilvl { get; set; }
        [DataMember]
        public long iOrderStartDate { get; set; }
        [DataMember]
        public long iOrderEndDate { get; set; }
        [DataMember]
        public int iDueDate { get; set; }
        [DataMember]
        public decimal dQuantity { get; set; }
        [DataMember]
        public int iRoutingID { get; set; }
        [DataMember]
        public int iParentRoutingId { get; set; }
        [DataMember]
        public int iVaraintId { get; set; }
        [DataMember]
        public long ScheduleID { get; set; }
        [DataMember]
        public bool bOutSource { get; set; }
        [DataMember]
        public int iVendorID { get; set; }
        [DataMember]
        public string sProductName { get; set; }
        [DataMember]
        public string sProductCode { get; set; }
        [DataMember]
        public string sProductionOrderNo { get; set; }
        /// <summary>
        /// A short, so any value assigned from an int must fit between -32768 and 32767 and needs
        /// an explicit cast.
        /// </summary>
        [DataMember]
        public short iScheduleType { get; set; }
    }
       

    /// <summary>
    /// Planning settings for one product. SafetyStock is a double while the other quantities are
    /// decimals, and C# allows no implicit mixing of the two in arithmetic, so code combining them
    /// needs an explicit conversion.
    /// </summary>
    [Serializable, DataContract]
    public class ProductPlanData
    {
        [DataMember]
        public int ID { get; set; }
        [DataMember]
        public string Name { get; set; }
        [DataMember]
        public string Code { get; set; }
        [DataMember]
        public string ReplenishmentType { get; set; }
        [DataMember]
        public string ReorderPolicyName { get; set; }
        [DataMember]
        public int ReorderPolicy { get; set; }
        [DataMember]
        public int ReorderCycle { get; set; }
        [DataMember]
        public double SafetyStock { get; set; }
        [DataMember]
        public decimal MaxOrderQty { get; set; }
        [DataMember]
        public decimal MinOrderQty { get; set; }
        [DataMember]
        public decimal ReordePoint { get; set; }
        [DataMember]
        public decimal MaxInventory { get; set; }
        [DataMember]
        public decimal ReorderQty { get; set; }
        [DataMember]
        public int VariantID { get; set; }
        [DataMember]
        public int LeadTime { get; set; }
    }

    /// <summary>
    /// One production order row for write-off handling. It ties a requirement transaction and
    /// voucher type to the order, its status, several quantities and sales-order references.
    /// </summary>
    [Serializable, DataContract]
    public class WriteOffProductionOrders
    {
        [DataMember]
        public long iReqTransactionId { get; set; }
        [DataMember]
        public int iVoucherType { get; set; }
        [DataMember]
        public int iResDocType { get; set; }       
        /// <summary>
        /// An int, while fQuantity, fOriginalQuantity and fCurrentReservedQty are decimals.
        /// Assigning a decimal here needs an explicit cast that drops the fraction, so 2.75 becomes
        /// 2.
        /// </summary>
        [DataMember]
        public int ReservedQty { get; set; }
        [DataMember]
        public long iProdOrderId { get; set; }
        [DataMember]
        public string sProdOrderNo { get; set; }
        [DataMember]
        public int iDueDate { get; set; }
        [DataMember]
        public string sRefOrderNo { get; set; }
        [DataMember]
        public int iOrderStatus { get; set; }
        [DataMember]
        public bool bMRPDone { get; set; }
        [DataMember]
        public decimal fQuantity { get; set; }
        [DataMember]
        public decimal fOriginalQuantity { get; set; }
        [DataMember]
        public int iItem { get; set; }
        [DataMember]
        public string sOrderStatus { get; set; }
        [DataMember]
        public int iProductionOrderBodyId { get; set; }
        [DataMember]
        public int iSalesOrderTransactionId { get; set; }
        [DataMember]
        public string sSoPrefix { get; set; }
        [DataMember]
        public decimal fVariableQuantity { get; set; }

        [DataMember]
        public string sVoucherNo { get; set; }
        [DataMember]
        public decimal fCurrentReservedQty { get; set; }
        [DataMember]
        public string sAllRefOrderNo { get; set; }
    }
    
    /// <summary>
    /// Carries no members and, unlike the other classes, no Serializable or DataContract attribute.
    /// Its explicit empty constructor behaves like the default one the compiler would otherwise
    /// supply.
    /// </summary>
    public class PreProductionPlan
    {
        public PreProductionPlan()
        {
        }
    }

    /// <summary>
    /// One pre-production planning row with parent, child and product ids, stock figures and
    /// reorder settings. The reorder settings here are ints, while ProductPlanData holds same-named
    /// values as decimals or a double. Copying from there needs explicit casts that drop fractions,
    /// so a MinOrderQty of 12.5 becomes 12.
    /// </summary>
    [Serializable, DataContract]
    public class PreProductionPlanningDetails
    {
        [DataMember]
        public int iParentId { get; set; }
        [DataMember]
        public int iChildId { get; set; }
        [DataMember]
        public int iProductId { get; set; }
        [DataMember]
        public string ProductName { get; set; }
        [DataMember]
        public string ProductCode { get; set; }
        [DataMember]
        public string ProductionType { get; set; }
        [DataMember]
        public int LeadTime { get; set; }
        [DataMember]
        public decimal Quantity { get; set; }
        [DataMember]
        public decimal TotalAvailableStock { get; set; }
        [DataMember]
        public decimal AvailableStock { get; set; }

        [DataMember]
        public int RoutingId { get; set; }
        [DataMember]
        public decimal ActualQuantity { get; set; }
        /// <summary>
        /// A short, not a bool, so it can hold any value from -32768 to 32767, and code reading it
        /// must handle values beyond 0 and 1.
        /// </summary>
        [DataMember]
        public short bit { get; set; }
        [DataMember]
        public decimal ActualStock { get; set; }
        [DataMember]
        public int ReorderPolicy { get; set; }
        [DataMember]
        public int SafetyStock { get; set; }
        [DataMember]
        public int ReorderCycle { get; set; }
        [DataMember]
        public int MaxOrderQty { get; set; }
        [DataMember]
        public int MinOrderQty { get; set; }
        [DataMember]
        public int ReordePoint { get; set; }
        [DataMember]
        public int MaxInventory { get; set; }
        [DataMember]
        public int ReorderQty { get; set; }
        [DataMember]
        public int Index { get; set; }
        [DataMember]
        public int iProductlevel { get; set; }
        [DataMember]
        public bool bParentId { get; set; }
        [DataMember]
        public int iParentProductId { get; set; }
        [DataMember]
        public int iVarientId { get; set; }
    }

    /// <summary>
    /// Bundles planning rows and stock rows so both travel in one message. Either member is null
    /// unless set, and the array keeps a fixed length once created, while the list can grow.
    /// </summary>
    [Serializable, DataContract]
    public class PreProductionPlanningDetailsAndStocks
    {
        [DataMember]
        public List<PreProductionPlanningDetails> PreProductionPlanningDetails { get; set; }
        [DataMember]
        public AvailableStockDetails[] AvailableStockDetails { get; set; }
    }

    /// <summary>
    /// One product id with its stock amount. The property name AvaialableStock is also its
    /// serialized name, so both sides must spell it the same way.
    /// </summary>
    [Serializable, DataContract]
    public class AvailableStockDetails
    {
        [DataMember]
        public int ProductId { get; set; }
        [DataMember]
        public decimal AvaialableStock { get; set; }
    }

    /// <summary>
    /// Lead time for a product, keyed by vendor, warehouse and product ids, all held as ints.
    /// </summary>
    [Serializable, DataContract]
    public class ProductLeadTime
    {

        [DataMember]
        public int iVendorId { get; set; }
        [DataMember]
        public int iWarehouseId { get; set; }
        [DataMember]
        public int iProductId { get; set; }
        [DataMember]
        public int iLeadTime { get; set; }
    }

   /// <summary>
   /// Pairs a list of MRPExplodeBOM entries with a list of IdNamepair entries in
   /// lstRoutingsNotExists. Both are null until assigned.
   /// </summary>
   [Serializable, DataContract]
    public class PreSchedulePlanData
    {

        [DataMember]
        public List<MRPExplodeBOM> lstMRPExplodeBOM { get; set; }
        [DataMember]
        public List<IdNamepair> lstRoutingsNotExists{ get; set; }
    }

   /// <summary>
   /// One pre-schedule plan row to save. It ties a document id and number and a transaction id to a
   /// product, quantity, variant, routing and schedule. iProductionStartDate, iTransactionId and
   /// iScheduleId are longs, while the other ids are ints.
   /// </summary>
   [Serializable, DataContract]
   public class PreSchedulePlanSaveData
   {

       [DataMember]
       public int iDoucmentId { get; set; }
       [DataMember]
       public string sDocumentNo { get; set; }
       [DataMember]
       public long iProductionStartDate { get; set; }
       [DataMember]
       public long iTransactionId { get; set; }
       [DataMember]
       public string sOrderNumber { get; set; }
       [DataMember]
       public int iType { get; set; }
       [DataMember]
       public int iProductId { get; set; }
       [DataMember]
       public decimal dQuantity { get; set; }
       [DataMember]
       public int iVarientId { get; set; }
       [DataMember]
       public int iRoutingId { get; set; }
       [DataMember]
       public long iScheduleId { get; set; }
   }

    #endregion


}
