/*
 * Defines the production order shapes passed across the data-contract boundary.
 * ProductionOrderHeader carries dates, scheduling settings, status flags and ids, and holds its
 * lines as a list of ProductionOrderBody in ProductionBody. ExportProductionOrderId wraps a list
 * of such headers together with a string. ProductionReturnData pairs transaction body rows with
 * IssuesData rows that give issued, actual and balance quantities per item and unit. BOMMaterial,
 * PIOData with its PIODetail array, and POIdName are smaller carriers. No type holds logic, so
 * every link between them, such as matching ids or agreeing quantities, rests with the code that
 * fills them.
 */
using System;
using System.Xml.Serialization;
using System.Collections.Generic;
using System.Runtime.Serialization;
using Focus.Common.DataStructs;
namespace Focus.MRP.DataStructs
{
	/// <summary>
	/// Structure for Production Order Header
	/// </summary>
    [Serializable]
    [DataContract]
    public class ProductionOrderHeader
    {
        /// <summary>
        /// ProdOrderId is Int64 here and in POIdName and ProductionOrderAlternative, but
        /// PIODetail.ProductOrderId is Int32, so an id above 2147483647 cannot pass through
        /// PIODetail.
        /// </summary>
        private Int64 iProdOrderId;
        [DataMember]
        public Int64 ProdOrderId { get { return this.iProdOrderId; } set { this.iProdOrderId = value; } }

        [DataMember]
        public string ProductionOrderNo { get; set; }

        /// <summary>
        /// Date, DueDate, StartDate, EndDate and the actual dates are plain integers. Creation and
        /// modification are each split into a date integer and a time integer, so ordering two
        /// moments takes both halves.
        /// </summary>
        private Int32 iDate;
        [DataMember]
        public Int32 Date { get { return this.iDate; } set { this.iDate = value; } }

        private Int32 iDueDate;
        [DataMember]
        public Int32 DueDate { get { return this.iDueDate; } set { this.iDueDate = value; } }

        [DataMember]
        public string Remarks { get; set; }

        private Int32 iOrderStatus;
        [DataMember]
        public Int32 OrderStatus { get { return this.iOrderStatus; } set { this.iOrderStatus = value; } }

        private Int32 iWareHouseId;
        [DataMember]
        public Int32 WareHouseId { get { return this.iWareHouseId; } set { this.iWareHouseId = value; } }

        private Int32 iCreatedDate;
        [DataMember]
        public Int32 CreatedDate { get { return this.iCreatedDate; } set { this.iCreatedDate = value; } }

        private Int32 iCreatedTime;
        [DataMember]
        public Int32 CreatedTime { get { return this.iCreatedTime; } set { this.iCreatedTime = value; } }

        private Int32 iModifiedDate;
        [DataMember]
        public Int32 ModifiedDate { get { return this.iModifiedDate; } set { this.iModifiedDate = value; } }

        private Int32 iModifiedTime;
        [DataMember]
        public Int32 ModifiedTime { get { return this.iModifiedTime; } set { this.iModifiedTime = value; } }

        private byte iIssueType;
        [DataMember]
        public byte IssueType { get { return this.iIssueType; } set { this.iIssueType = value; } }

        private Int32 iBOM;
        [DataMember]
        public Int32 BOM { get { return this.iBOM; } set { this.iBOM = value; } }

        [DataMember]
        public string RefOrderNo { get; set; }
        
        /// <summary>
        /// This is the backing field for Type, which is declared after dGross. Data contract
        /// members are written in alphabetical order, not declaration order, so moving members
        /// within the class leaves the wire layout unchanged.
        /// </summary>
        private Int32 iType;

        [DataMember]
        public decimal dGross { get; set ; }

        [DataMember]
        public Int32 Type { get { return this.iType; } set { this.iType = value; } }

        private decimal dScrapQuantity;
        [DataMember]
        public decimal ScrapQuantity { get { return this.dScrapQuantity; } set { this.dScrapQuantity = value; } }

        private Int32 iStartDate;
        [DataMember]
        public Int32 StartDate { get { return this.iStartDate; } set { this.iStartDate = value; } }

        private Int32 iEndDate;
        [DataMember]
        public Int32 EndDate { get { return this.iEndDate; } set { this.iEndDate = value; } }

        private Int32 iSchedulingtype;
        [DataMember]
        public Int32 Schedulingtype { get { return this.iSchedulingtype; } set { this.iSchedulingtype = value; } }

        private Int32 iPriority;
        [DataMember]
        public Int32 Priority { get { return this.iPriority; } set { this.iPriority = value; } }

        private Int32 iMRPController;
        [DataMember]
        public Int32 MRPController { get { return this.iMRPController; } set { this.iMRPController = value; } }

        private Int32 iStockType;
        [DataMember]
        public Int32 StockType { get { return this.iStockType; } set { this.iStockType = value; } }

        /// <summary>
        /// Names such as CapacityRequirmentCheck, RecievingWarehouseId and ActualStarDate are also
        /// wire names, so changing their spelling breaks peers that send or expect the current
        /// names.
        /// </summary>
        private bool bCapacityRequirmentCheck;
        [DataMember]
        public bool CapacityRequirmentCheck { get { return this.bCapacityRequirmentCheck; } set { this.bCapacityRequirmentCheck = value; } }

        private bool bConsiderBreak;
        [DataMember]
        public bool ConsiderBreak { get { return this.bConsiderBreak; } set { this.bConsiderBreak = value; } }

        private bool bAutoSchedule;
        [DataMember]
        public bool AutoSchedule { get { return this.bAutoSchedule; } set { this.bAutoSchedule = value; } }

        private Int32 iMainProdId;
        [DataMember]
        public Int32 MainProdId { get { return this.iMainProdId; } set { this.iMainProdId = value; } }

        private Int32 iScheduleId;
        [DataMember]
        public Int32 ScheduleId { get { return this.iScheduleId; } set { this.iScheduleId = value; } }

        private Int32 iRoutingId;
        [DataMember]
        public Int32 RoutingId { get { return this.iRoutingId; } set { this.iRoutingId = value; } }

        /// <summary>
        /// Posted, Cancelled, BackFlush, MRPDone, Trial, Suspended, OutSource and RollBack are
        /// independent booleans. The class lets any combination be set at once, for example Posted
        /// and Cancelled both true.
        /// </summary>
        private bool bPosted;
        [DataMember]
        public bool Posted { get { return this.bPosted; } set { this.bPosted = value; } }

        private bool bCancelled;
        [DataMember]
        public bool Cancelled { get { return this.bCancelled; } set { this.bCancelled = value; } }

        private bool bBackFlush;
        [DataMember]
        public bool BackFlush { get { return this.bBackFlush; } set { this.bBackFlush = value; } }

        private bool bMRPDone;
        [DataMember]
        public bool MRPDone { get { return this.bMRPDone; } set { this.bMRPDone = value; } }

        private Int32 iPDRID;
        [DataMember]
        public Int32 PDRID { get { return this.iPDRID; } set { this.iPDRID = value; } }

        private bool bTrial;
        [DataMember]
        public bool Trial { get { return this.bTrial; } set { this.bTrial = value; } }

        private bool bSuspended;
        [DataMember]
        public bool Suspended { get { return this.bSuspended; } set { this.bSuspended = value; } }

        private bool bOutSource;
        [DataMember]
        public bool OutSource { get { return this.bOutSource; } set { this.bOutSource = value; } }

        private Int32 iVendorId;
        [DataMember]
        public Int32 VendorId { get { return this.iVendorId; } set { this.iVendorId = value; } }

        private bool bRollBack;
        [DataMember]
        public bool RollBack { get { return this.bRollBack; } set { this.bRollBack = value; } }

        private Int32 iActualStarDate;
        [DataMember]
        public Int32 ActualStarDate { get { return this.iActualStarDate; } set { this.iActualStarDate = value; } }

        private Int32 iActualEndDate;
        [DataMember]
        public Int32 ActualEndDate { get { return this.iActualEndDate; } set { this.iActualEndDate = value; } }

        [DataMember]
        public string BatchNo { get; set; }

        private Int32 iRecievingWarehouseId;
        [DataMember]
        public Int32 RecievingWarehouseId { get { return this.iRecievingWarehouseId; } set { this.iRecievingWarehouseId = value; } }

        [DataMember]
        public bool ModifiedDiffLoc { get; set; }

        [DataMember]
        public Int32 SyncReceivedDate { get; set; }

        [DataMember]
        public Int32 EditingLocation { get; set; }

        [DataMember]
        public string SONo { get; set; }

        [DataMember]
        public Int32 Customer { get; set; }

        [DataMember]
        public string SpecialInstruction { get; set; }

        /// <summary>
        /// Holds the order lines and is null until assigned. Each line carries its own Date,
        /// DueDate and WareHouseId, which the class neither copies from the header nor checks
        /// against it.
        /// </summary>
        [DataMember]
        public List<ProductionOrderBody> ProductionBody { get; set; }
        [DataMember]
        public Int32 iUserId { get; set; }

        private Int32 iFATagId;
        [DataMember]
        public Int32 FATagId { get; set; }


        /// <summary>
        /// The private fields carry the plain names and the properties carry the i prefix, so the
        /// data contract names are iTagFilterId and iTagFilterValue.
        /// </summary>
        private int TagFilterId;
        [DataMember]
        public int iTagFilterId { get { return this.TagFilterId; } set { this.TagFilterId = value; } }
        private int TagFilterValue;
        [DataMember]
        public int iTagFilterValue { get { return this.TagFilterValue; } set { this.TagFilterValue = value; } }
    }
	/// <summary>
	/// Strucute is used in Production order Issue where we need Original Quantity for each Production order.
	/// </summary>
    [Serializable]
    [DataContract]
    public class ProductionReturnData
    {
        /// <summary>
        /// The two arrays are set separately; nothing in this class ties an entry in arrTransBody
        /// to the entry at the same index in arrIssuesData.
        /// </summary>
        [DataMember]
        public Transactions.DataStructs.TransBody[] arrTransBody { get; set; }
        [DataMember]
        public IssuesData[] arrIssuesData { get; set; }
    }
	/// <summary>
	/// Structure to used to return extra propeties in POIData (Search and Modify)
	/// </summary>
    [Serializable]
    [DataContract]
    public class IssuesData
    {
        [DataMember]
        public Int32 iItemId { get; set; }
        [DataMember]
        public Int32 iUnitId { get; set; }
        /// <summary>
        /// BalanceQuantity is stored, not computed. It equals ActualQuantity minus AlreadyIssuedQty
        /// only if the filler writes it so: with 10 actual and 4 already issued, it reads 6 only if
        /// 6 was set.
        /// </summary>
        [DataMember]
        public decimal AlreadyIssuedQty { get; set; }
        [DataMember]
        public decimal ActualQuantity { get; set; }
        [DataMember]
        public decimal BalanceQuantity { get; set; }
    }
	/// <summary>
	///Body Structure of ProductionOrder
	/// </summary>
    [Serializable]
    [DataContract]
    public class ProductionOrderBody
    {
        /// <summary>
        /// ProductId reads and writes the field iItem, so the data contract name is ProductId while
        /// field-based serialization stores the value under iItem.
        /// </summary>
        private Int32 iItem;
        [DataMember]
        public Int32 ProductId { get { return this.iItem; } set { this.iItem = value; } }

        /// <summary>
        /// ProductionOrderNo has no DataMember attribute. Data contract serialization therefore
        /// leaves it out, and a receiver sees null, while field-based serialization still writes
        /// sProductionOrderNo.
        /// </summary>
        private string sProductionOrderNo;
        public string ProductionOrderNo { get { return this.sProductionOrderNo; } set { this.sProductionOrderNo = value; } }

        private Int32 iUnit;
        [DataMember]
        public Int32 UnitId { get { return this.iUnit; } set { this.iUnit = value; } }

        private decimal dQuantity;
        [DataMember]
        public decimal Quantity { get { return this.dQuantity; } set { this.dQuantity = value; } }

        private Int32 iDate;
        [DataMember]
        public Int32 Date { get { return this.iDate; } set { this.iDate = value; } }

        private Int32 iDueDate;
        [DataMember]
        public Int32 DueDate { get { return this.iDueDate; } set { this.iDueDate = value; } }

        private Int32 iWareHouseId;
        [DataMember]
        public Int32 WareHouseId { get { return this.iWareHouseId; } set { this.iWareHouseId = value; } }

        /// <summary>
        /// QtyProduced, SafetyStockQty, QCRejectedQty, QCConsumeQty and ActualRaisedQty are
        /// separate stored decimals; none of them is derived from Quantity here.
        /// </summary>
        private decimal dQtyProduced;
        [DataMember]
        public decimal QtyProduced { get { return this.dQtyProduced; } set { this.dQtyProduced = value; } }

        private decimal dSafetyStockQty;
        [DataMember]
        public decimal SafetyStockQty { get { return this.dSafetyStockQty; } set { this.dSafetyStockQty = value; } }

        /// <summary>
        /// The class does not stop several lines, or none, from setting MainProduct, and it does
        /// not compare this flag with the header's MainProdId.
        /// </summary>
        private bool bMainProduct;
        [DataMember]
        public bool MainProduct { get { return this.bMainProduct; } set { this.bMainProduct = value; } }

        private string sRemarks;
        [DataMember]
        public string Remarks { get { return this.sRemarks; } set { this.sRemarks = value; } }

        private Int32 iConvertedFlag;
        [DataMember]
        public Int32 ConvertedFlag { get { return this.iConvertedFlag; } set { this.iConvertedFlag = value; } }

        private Int32 iPurchaseTypeId;
        [DataMember]
        public Int32 PurchaseTypeId { get { return this.iPurchaseTypeId; } set { this.iPurchaseTypeId = value; } }

        private decimal dQCRejectedQty;
        [DataMember]
        public decimal QCRejectedQty { get { return this.dQCRejectedQty; } set { this.dQCRejectedQty = value; } }

        private decimal dQCConsumeQty;
        [DataMember]
        public decimal QCConsumeQty { get { return this.dQCConsumeQty; } set { this.dQCConsumeQty = value; } }

        /// <summary>
        /// TolerancePerc and CostPercent hold percentages as plain decimals; the class does not say
        /// whether five percent is written as 5 or as 0.05.
        /// </summary>
        private decimal dTolerancePerc;
        [DataMember]
        public decimal TolerancePerc { get { return this.dTolerancePerc; } set { this.dTolerancePerc = value; } }


        private decimal dActualRaisedQty;
        [DataMember]
        public decimal ActualRaisedQty { get { return this.dActualRaisedQty; } set { this.dActualRaisedQty = value; } }

        private decimal dCostPercent;
        [DataMember]
        public decimal CostPercent { get { return this.dCostPercent; } set{this.dCostPercent = value;} }

        [DataMember]
        public IdNamePair ExtraFieldforCostPer { get; set; }

        private Int32 iFATagId;
        [DataMember]
        public Int32 FATagId { get; set; }
    }
	/// <summary>
	/// Stucture to BomMaterial 
	/// </summary>
    [Serializable]
    [DataContract]
    public class BOMMaterial
    {
        private Int32 iItem;
        [DataMember]
        public Int32 Item { get { return this.iItem; } set { this.iItem = value; } }

        private Int32 iUnit;
        [DataMember]
        public Int32 Unit { get { return this.iUnit; } set { this.iUnit = value; } }

        private decimal dQuantity;
        [DataMember]
        public decimal Quantity { get { return this.dQuantity; } set { this.dQuantity = value; } }

        /// <summary>
        /// A single BOMMaterial list can mix rows with Input true and false, and this flag is the
        /// only field that tells the two apart.
        /// </summary>
        private bool bInput;
        [DataMember]
        public bool Input { get { return this.bInput; } set { this.bInput = value; } }
    }
	/// <summary>
	/// Structure used in PIOImport
	/// </summary>
    [Serializable]
    [DataContract]
    public class PIOData
    {
        private string sDocNo;
        private Int32 iDate;
        private Int32 iInvTag;

        [DataMember]
        public string DocNo { get { return this.sDocNo; } set { this.sDocNo = value; } }
        [DataMember]
        public Int32 Date { get { return this.iDate; } set { this.iDate = value; } }
        [DataMember]
        public Int32 InvTag { get { return this.iInvTag; } set { this.iInvTag = value; } }
        /// <summary>
        /// These flags default to false when not set, including when a data contract message omits
        /// them.
        /// </summary>
        [DataMember]
        public bool RaisePOonPIR { get; set; }
        [DataMember]
        public bool RaiseIssuetoProductionandReceiptfromProduction { get; set; }

        /// <summary>
        /// The property name begins POI while the type names begin PIO, and POIDetails is the wire
        /// name. The array is null unless set.
        /// </summary>
        [DataMember]
        public PIODetail[] POIDetails { get; set; }
    }
	/// <summary>
	/// Structure to used in PIOData
	/// </summary>
    [Serializable]
    [DataContract]
    public class PIODetail
    {
        private Int32 iProductId;
        [DataMember]
        public Int32 ProductId { get { return this.iProductId; } set { this.iProductId = value; } }

        private double dQuantity;
        [DataMember]
        public double Quantity { get { return this.dQuantity; } set { this.dQuantity = value; } }

        private Int32 iUnit;
        [DataMember]
        public Int32 Unit { get { return this.iUnit; } set { this.iUnit = value; } }

        /// <summary>
        /// QuantityInBase is stored beside Quantity as a separate double; the class does not
        /// convert between them through Unit.
        /// </summary>
        private double dQuantityInBase;
        [DataMember]
        public double QuantityInBase { get { return this.dQuantityInBase; } set { this.dQuantityInBase = value; } }

        private Int32 iProductOrderId;
        [DataMember]
        public Int32 ProductOrderId { get { return this.iProductOrderId; } set { this.iProductOrderId = value; } }
    }
	/// <summary>
	/// Production Order Id and Name
	/// </summary>
    [Serializable]
    [DataContract]
    public class POIdName
    {
        /// <summary>
        /// Pairs an Int64 order id, the same width as ProductionOrderHeader.ProdOrderId, with a
        /// name string.
        /// </summary>
        private Int64 iProdOrderId;
        [DataMember]
        public Int64 ProdOrderId { get { return this.iProdOrderId; } set { this.iProdOrderId = value; } }

        private string strName;
        [DataMember]
        public string Name { get { return this.strName; } set { this.strName = value; } }
    }

    [Serializable]
    [DataContract]
    public class ExportProductionOrderId
    {
        [DataMember]
        public List<ProductionOrderHeader> ProductionDetails { get; set; }

        /// <summary>
        /// A single string carried beside the header list; this class does not define its format.
        /// </summary>
        [DataMember]
        public string MastersFromProductionOrder { get; set; }
    }
}
