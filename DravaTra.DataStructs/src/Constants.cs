using System;
using System.Linq;
using System.Runtime.Serialization;
using Focus.Common.DataStructs;
namespace DravaTra.DataStructs
{
    #region Constants
    /// <summary>
    /// Each member's Description attribute holds its display text. The values are explicit, so
    /// reordering the members does not change the stored numbers.
    /// </summary>
    public enum ProcessType
    {
        [DataMember]
        [System.ComponentModel.Description("Normal")]
        Normal=0,
        [DataMember]
        [System.ComponentModel.Description("OutSource")]
        OutSource=1,
        [DataMember]
        [System.ComponentModel.Description("Mold")]
        Mold=2,
        [DataMember]
        [System.ComponentModel.Description("Capacity")]
        Capacity=3,
        MouldScheduling = Mold,
        PackingScheduling = Capacity
    }
    /// <summary>
    /// Uses the same numbers as RecordOrderPIO: 0 for all, then previous, current and next.
    /// </summary>
    public enum RecordOrderBom
    {
        All=0,
        Previous=1,
        Current=2,
        Next=3
    }
    /// <summary>
    /// For PIO Record Order ENum
    /// </summary>
    [Serializable]
    [DataContract]
    public enum RecordOrderPIO
    {
        /// <summary>
        /// All
        /// </summary>
        All = 0,
        /// <summary>
        /// Previous
        /// </summary>
        Previous = 1,
        /// <summary>
        /// Current
        /// </summary>
        Current = 2,
        /// <summary>
        /// Next
        /// </summary>
        Next = 3
    }
    /// <summary>
    /// The display text for ManualOnly is "Normal", not the member name.
    /// </summary>
    [Serializable]
    [DataContract]
    public enum ManualPlanType
    {
        [System.ComponentModel.Description("Normal")]
        [DataMember]
        ManualOnly=0,
        [System.ComponentModel.Description("Mold")]
        [DataMember]
        Mold =1,
        [System.ComponentModel.Description("Capacity")]
        [DataMember]
        Capacity=2,
        ProductionOrder = ManualOnly,
        ParentProductProfileType = Capacity
    }
    #endregion

    /// <summary>
    /// Numbering starts at 1, so the default value 0 matches no member.
    /// </summary>
    public enum SchedulingOptions
    {
        /// <summary>
        /// This option will use the schedule if available otherwise will do forward scheduling.It will also schedule the dependent order
        /// </summary>
        ContinueWithSameSchedule = 1,
        /// <summary>
        /// To use the specified dates.
        /// </summary>
        UsetheSpecifiedDates = 2,
        /// <summary>
        /// RaisePurchaseOrder
        /// </summary>
        RaisePurchaseOrder = 3,
        /// <summary>
        /// To raise the dependent requirements.
        /// </summary>
        RaiseDependentRequirements = 4,
        /// <summary>
        /// This option will perform only fresh forward scheduling and will schedule dependent if flag is true else will not.
        /// </summary>
        DoForwardScheduling = 5,
        /// <summary>
        /// RollBackProductionOrder
        /// </summary>
        RollBackProductionOrder = 6
    }

    /// <summary>
    /// For Screens enum
    /// </summary>
    [Serializable]
    [DataContract]
    public enum MRPScreens
    {
        /// <summary>
        /// None
        /// </summary>
        [DataMember]
        None = -1,
        /// <summary>
        /// PIO
        /// </summary>
        [DataMember]
        [System.ComponentModel.Description("Plan Independent Order")]
        PIO = 0,
        /// <summary>
        /// Bill of Material
        /// </summary>
        [DataMember]
        [System.ComponentModel.Description("Bill of Material")]
        BOM = 2,
        /// <summary>
        /// Routing
        /// </summary>
        [DataMember]
        [System.ComponentModel.Description("Routing")]
        Routing = 3,
        /// <summary>
        /// procesplan screen
        /// </summary>
        [DataMember]
        [System.ComponentModel.Description("MRP Process")]
        MRPProcess = 4,
        /// <summary>
        /// release production order
        /// </summary>
        [DataMember]
        [System.ComponentModel.Description("Release Production Order")]
        RelesseProductionOrder = 5,
        /// <summary>
        /// release job order
        /// </summary>
        [DataMember]
        [System.ComponentModel.Description("Release Job Order")]
        ReleaseJobOrder = 6,
        /// <summary>
        /// issue to production order
        /// </summary>
        [DataMember]
        [System.ComponentModel.Description("Issue To Production")]
        IssueToProduction = 7,
        /// <summary>
        /// recipt from production order
        /// </summary>
        [DataMember]
        [System.ComponentModel.Description("Receipt From Production")]
        ReceiptFromProduction = 8,
        /// <summary>
        /// Define Test
        /// </summary>
        [DataMember]
        [System.ComponentModel.Description("Test Definition")]
        TestDefinition = 9,
        /// <summary>
        /// Map Test
        /// </summary>
        [DataMember]
        [System.ComponentModel.Description("Map Test To Product")]
        MapTestToProduct = 10,
        /// <summary>
        /// Raise Requisition
        /// </summary>
        [DataMember]
        [System.ComponentModel.Description("Requisition")]
        Requisition = 11,
        /// <summary>
        /// QC Inspection
        /// </summary>
        [DataMember]
        [System.ComponentModel.Description("QC Inspection")]
        QCInspection=12,
        /// <summary>
        /// Total Check
        /// </summary>
        [DataMember]
        [System.ComponentModel.Description("Total Check")]
        TotalCheck = 13,
        /// <summary>
        /// Quantity Break Up
        /// </summary>
        [DataMember]
        [System.ComponentModel.Description("Quantity BreakUP")]
        QuantityBreakUp = 14,
        /// <summary>
        /// Modify Test Result
        /// </summary>
        [DataMember]
        [System.ComponentModel.Description("Modify Test Result")]
        ModifyTestResult = 15,
        /// <summary>
        /// Job Definition
        /// </summary>
        [DataMember]
        [System.ComponentModel.Description("Job Definition")]
        JobDefinition = 16,
        /// <summary>
        /// Perform Maintenance
        /// </summary>
        [DataMember]
        [System.ComponentModel.Description("Perform Maintenance")]
        PerformMaintenance = 17,
        /// <summary>
        /// Amend Schedule
        /// </summary>
        [DataMember]
        [System.ComponentModel.Description("Amend Schedule")]
        AmendSchedule = 18,
        /// <summary>
        /// Breakdown Schedule
        /// </summary>
        [DataMember]
        [System.ComponentModel.Description("Breakdown Schedule")]
        BreakDownSchedule = 19,
        /// <summary>
        /// Raise Production Order
        /// </summary>
        [DataMember]
        [System.ComponentModel.Description("Raise Production Order")]
        RaiseProductionOrder=20,
        /// <summary>
        /// Basic BOM
        /// </summary>
        [DataMember]
        [System.ComponentModel.Description("Bill of Material")]
        BasicBOM=21,
        /// <summary>
        /// SalesOrder WriteOff Form
        /// </summary>
        [DataMember]
        [System.ComponentModel.Description("SalesOrderWriteoff")]
        SOWriteOff=21,

        /// <summary>
        /// Unlike the other members, this one has a Description attribute but no DataMember
        /// attribute.
        /// </summary>
        [System.ComponentModel.Description("Purchase Planning")]
        PurchasePlanning = 22,

        // The names the document browser gives the screens above, and the screens it alone names
        // (their numbers are not in the source: numbered on from the last screen).
        BILL_OF_MATERIAL = BOM,
        ROUTING = Routing,
        PRODUCTION_ORDER = RaiseProductionOrder,
        QC_TEST_DEFINITION = TestDefinition,
        REQUISITION_DEFINITION = Requisition,
        Test_Execution = QCInspection,
        TotalTesting = TotalCheck,
        QUANTITY_BREAKUP = QuantityBreakUp,
        TestExecutionResultMapping = ModifyTestResult,
        MaintenanceJobDefinition = JobDefinition,
        MATERIAL_REQUISITION = 23,
        EXCESS_MATERIAL_IDENT = 24,
        PROD_QC_REQUISITION = 25,
        Prod_GRN = 26,
        REQUEST_GENERATION_QC = 27,
        QCDispatchToStore = 28,
        Pre_audit = 29,
        // 023's QC settings' names: the test definition, requisition and testing screens above by
        // the tables they read; the quality feedback, grade upgrade and alert screens, which no
        // code gives a table or number, numbered on.
        QcSetting = TestDefinition,
        RequisitionForQC = Requisition,
        TestingForQC = QCInspection,
        QualityFeedback = 30,
        QualityGradeUpgrade = 31,
        QualityAlert = 32,
        // The resource alerts' names: no screen (as None), the routing screen above, and the
        // screens they alone name, numbered on.
        MRPNone = None,
        MRP_ROUTING = Routing,
        MRPRESOURCEASSESMENT = 33,
        MRP_BOM_AUTHORISATION = 34,
        MRPPRODUCTIONPLANNING = 35,
        MRP_PRODUCTIONREQUEST = 36,
        MRPOPERATIONCONSUMPTION = 37,
        MRP_PRODUCTIONORDER = 38,
        MRP_MULTINIVELOPERATIONAL = 39,
        MRP_MRP_SETTINGS = 40,
        MRPASSESTALLOCTION = 41,
        MRPLABOURALLOCTION = 42,
        MRPTOOLALLOCTION = 43,
        MRPMATERIALAVAILABILITY = 44,
        MRPCAPACITYAVAILABILITY = 45,
    }
    
    /// <summary>
    /// For screen vouchers
    /// </summary>
    [Serializable]
    [DataContract]
    public enum ScreenVoucher
    {
        /// <summary>
        /// procuremnt
        /// </summary>
        [System.ComponentModel.Description("Procuremnt")]
        [EnumMember]
        ProcuremntVoucher = 1,
        /// <summary>
        /// issue to production
        /// </summary>
        [System.ComponentModel.Description("IssueToProduction")]
        [EnumMember]
        IssueToProductionVoucher = 2,
        /// <summary>
        /// Receipt from producton
        /// </summary>
        [System.ComponentModel.Description("ReceiptFromProduction")]
        [EnumMember]
        ReceiptFromProductionVoucher = 3,
        /// <summary>
        /// Return from production
        /// </summary>
        [System.ComponentModel.Description("ReturnFromShopFloor")]
        [EnumMember]
        ReturnFromShopFloor = 4,
        /// <summary>
        /// PurchasePlanning.
        /// </summary>
        [System.ComponentModel.Description("Purchase Planning")]
        [EnumMember]
        PurchasePlanning = 5,

    }
}
