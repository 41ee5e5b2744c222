/*
 * Declares the plain data carriers and enumerations that the quality-control and production code
 * exchanges. None of the types has a method, constructor or check, so every rule on their values
 * lives in the code that fills and reads them. Header types nest their rows:
 * TestDefinitionHeaderXL holds TestDefinitionBodyXL rows, ShortageStockData holds
 * ShortageStocksBody rows, and QCDocumentNumberSeries holds QCSeriesVoucherExtraFields entries.
 * QualityControlAuth holds a QualityControlApproveReject plus a QCScreen and a ProductionScreen.
 * Several enums give one number many names, and some continue their numbering implicitly.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using Focus.Common.DataStructs;
using System.ComponentModel;

namespace Focus.QC.DataStructs
{
    /// <summary>
    /// The classes here carry both [Serializable] and [DataContract], so the same object can go
    /// through field-based formatters and DataContractSerializer. Under DataContractSerializer only
    /// [DataMember] members are written, and here that is every property. The member names as
    /// written become the serialized names, so renaming a member changes the serialized form.
    /// </summary>
    [Serializable]
    [DataContract]
    public class QCDocumentNumberSeries
    {
        /// <summary>
        /// ScreenId and VoucherType are plain ints rather than QCScreen or another enum, so nothing
        /// here limits them to named values.
        /// </summary>
        [DataMember]
        public int ScreenId { get; set; }
        [DataMember]
        public int VoucherType { get; set; }
        [DataMember]
        public int Seq { get; set; }

        [DataMember]
        public int Type { get; set; }
        [DataMember]
        public string FieldOrValue { get; set; }
        /// <summary>
        /// StartingChatacter and NoOFChatacter have no range check in this type; zero or negative
        /// values are stored exactly as given.
        /// </summary>
        [DataMember]
        public int StartingChatacter { get; set; }
        [DataMember]
        public int NoOFChatacter { get; set; }
        /// <summary>
        /// VoucherExtraFields and lstProducts have no initializer, so they stay null until a caller
        /// assigns them, and readers must allow for that.
        /// </summary>
        [DataMember]
        public QCSeriesVoucherExtraFields[] VoucherExtraFields { get; set; }
        [DataMember]
        public List<IdNamePair> lstProducts { get; set; }
        [DataMember]
        public int iFieldId { get; set; }
        /// <summary>
        /// The tag id and sQCNumberBasedOnTagName below are separate members; nothing here keeps
        /// them matched, so a caller that changes one must set the other.
        /// </summary>
        [DataMember]
        public int iQCNumberBasedOnTag { get; set; }
        [DataMember]
        public string sQCNumberBasedOnTagName { get; set; }
        [DataMember]
        public int iMasterType { get; set; }
    }

    /// <summary>
    /// Element type of QCDocumentNumberSeries.VoucherExtraFields; ExtraField and iFieldId are two
    /// independent ints, each set on its own.
    /// </summary>
    [Serializable]
    [DataContract]
    public class QCSeriesVoucherExtraFields
    {
        [DataMember]
        public int ExtraField { get; set; }

        [DataMember]
        public int iFieldId { get; set; }
        [DataMember]
        public string sFieldName { get; set; }

        [DataMember]
        public string sCaption { get; set; }
    }
    /// <summary>
    /// TransactionId and TotalcheckId are long while the other ids are int. Copying them into an
    /// int needs care: 3,000,000,000 fits a long but exceeds int.MaxValue, 2,147,483,647.
    /// </summary>
    [Serializable]
    [DataContract]
    public class QCSeriesPreferenceFields
    {
        [DataMember]
        public int ScreenId { get; set; }
        [DataMember]
        public long TransactionId { get; set; }

        [DataMember]
        public int ProductId { get; set; }
        [DataMember]
        public int iTestDefHeaderId { get; set; }

        [DataMember]
        public int RequisitionId { get; set; }
        [DataMember]
        public int SampleCheckHeaderId { get; set; }


        [DataMember]
        public long TotalcheckId { get; set; }
        [DataMember]
        public int WarehouseId { get; set; }
    }

    /// <summary>
    /// sFieldCaption and sCaption are two separate strings, and nothing here copies one into the
    /// other.
    /// </summary>
    [Serializable]
    [DataContract]
    public class QCDocFieldVoucherType
    {
        [DataMember]
        public int iFieldId { get; set; }
        [DataMember]
        public string sFieldName { get; set; }
        [DataMember]
        public string sFieldCaption { get; set; }
        [DataMember]
        public int iMap { get; set; }
        [DataMember]
        public int iDataType { get; set; }
        [DataMember]
        public string sCaption { get; set; }
    }

    /// <summary>
    /// Mixes public fields and auto-properties. Both kinds carry [DataMember], so
    /// DataContractSerializer writes all of them, e.g. under the name lstBobyDetailsXL for the row
    /// list.
    /// </summary>
    [Serializable]
    [DataContract]
    public class TestDefinitionHeaderXL
    {
        [DataMember]
        public int TestDefHeaderId;
        [DataMember]
        public string DocNo;
        /// <summary>
        /// Date and iDate are independent members; this type never derives one from the other, so a
        /// caller must fill both.
        /// </summary>
        [DataMember]
        public DateTime Date;
        [DataMember]
        public int iDate;
        [DataMember]
        public string TestName;
        [DataMember]
        public string ProductCode;
        [DataMember]
        public int iProductId;
        [DataMember]
        public string ProductName;
        /// <summary>
        /// TestType and iSampleSizeType are bytes, holding 0 to 255, and TestTypeName is separate
        /// text that is not computed from TestType.
        /// </summary>
        [DataMember]
        public byte TestType;
        [DataMember]
        public byte iSampleSizeType;
        [DataMember]
        public int iRoundType;
        [DataMember]
        public string TestTypeName;
        [DataMember]
        public decimal SampleSize;
        /// <summary>
        /// Failed and passed warehouses and the allotted-to value appear twice: as code and name
        /// strings here, and as the int properties FailedWarehouse, PassedWarehouse and AllottedTo
        /// below. Nothing keeps the two forms consistent.
        /// </summary>
        [DataMember]
        public string FailedWarehouseCode;
        [DataMember]
        public string FailedWarehouseName;
        [DataMember]
        public string PassedWarehouseCode;
        [DataMember]
        public string PassedWarehouseName;
        /// <summary>
        /// DonotConsiderBins is a byte rather than a bool, as is IgnoreDocType below, so any value
        /// from 0 to 255 can be stored.
        /// </summary>
        [DataMember]
        public byte DonotConsiderBins;
        [DataMember]
        public string AllottedToCode;
        [DataMember]
        public string AllottedToName;
        /// <summary>
        /// Rows of this header, null until assigned. Each row has its own TestDefHeaderId field,
        /// which is set independently of this header's field.
        /// </summary>
        [DataMember]
        public List<TestDefinitionBodyXL> lstBobyDetailsXL { get; set; }

        [DataMember]
        public int FailedWarehouse { get; set; }
        [DataMember]
        public int PassedWarehouse { get; set; }
        [DataMember]
        public int AllottedTo { get; set; }
        [DataMember]
        public byte IgnoreDocType { get; set; }
        [DataMember]
        public int DocType { get; set; }
        /// <summary>
        /// TestDurationType and TestDuration are separate ints with no range check here; zero stays
        /// zero.
        /// </summary>
        [DataMember]
        public int TestDurationType;
        [DataMember]
        public int TestDuration;
        [DataMember]
        public bool bReTestApplicable;
        [DataMember]
        public int iUserId;
    }

    /// <summary>
    /// TestDefHeaderId is a field while TestDefBodyId is a property; both serialize under
    /// DataContractSerializer because both carry [DataMember].
    /// </summary>
    [Serializable]
    [DataContract]
    public class TestDefinitionBodyXL
    {
        [DataMember]
        public int TestDefHeaderId;
        [DataMember]
        public int TestDefBodyId
        {
            get;
            set;
        }
        [DataMember]
        public int ParameterId;
        [DataMember]
        public string ParameterCode;
        [DataMember]
        public string ParameterName;
        [DataMember]
        public int ResultType;
        /// <summary>
        /// MinSpec, MaxSpec and Tolerance are decimals with no ordering rule in this type. A
        /// MinSpec above MaxSpec is stored as given.
        /// </summary>
        [DataMember]
        public decimal MinSpec;
        [DataMember]
        public decimal MaxSpec;
        /// <summary>
        /// PassedFrom and PassedTo are strings, unlike the decimal specs around them, so no numeric
        /// comparison happens in this type.
        /// </summary>
        [DataMember]
        public string PassedFrom;
        [DataMember]
        public string PassedTo;
        [DataMember]
        public decimal Tolerance;
    }

    /// <summary>
    /// Every member starts at false or null. An untouched status therefore reads as bSucceed false,
    /// bNewDocNo and bNewTestName false, and strErrorMessage null.
    /// </summary>
    [Serializable]
    [DataContract]
    public class TestDefXLStatus
    {
        [DataMember]
        public bool bNewDocNo
        {
            get;
            set;
        }
        [DataMember]
        public bool bNewTestName
        {
            get;
            set;
        }
        [DataMember]
        public string sTestName
        {
            get;
            set;
        }
        [DataMember]
        public string sDocNo
        {
            get;
            set;
        }
        [DataMember]
        public bool bSucceed
        {
            get;
            set;
        }
        [DataMember]
        public string strErrorMessage
        {
            get;
            set;
        }
    }

    /// <summary>
    /// Each property here is independent. FieldType is a Byte, so 0 to 255, and FieldSize has no
    /// bound in this type.
    /// </summary>
    [Serializable]
    [DataContract]
    public class QCExtraFieldsData
    {
        [DataMember]
        public int RowId
        {
            get;
            set;
        }
        [DataMember]
        public int FieldId
        {
            get;
            set;
        }
        [DataMember]
        public int ScreenId
        {
            get;
            set;
        }
        [DataMember]
        public bool IsHeader
        {
            get;
            set;
        }
        [DataMember]
        public string FieldName
        {
            get;
            set;
        }
        [DataMember]
        public string Caption
        {
            get;
            set;
        }
        [DataMember]
        public string Group
        {
            get;
            set;
        }
        [DataMember]
        public Byte FieldType
        {
            get;
            set;
        }
        [DataMember]
        public int FieldSize
        {
            get;
            set;
        }
        [DataMember]
        public string DefValue
        {
            get;
            set;
        }
        [DataMember]
        public string StringValues
        {
            get;
            set;
        }
        [DataMember]
        public string Formula
        {
            get;
            set;
        }
        [DataMember]
        public int MasterId
        {
            get;
            set;
        }
        /// <summary>
        /// bit is an int, not a bool, so it can hold any integer value and is not limited to 0 and
        /// 1.
        /// </summary>
        [DataMember]
        public int bit
        {
            get;
            set;
        }
        [DataMember]
        public int RecordId
        {
            get;
            set;
        }
        /// <summary>
        /// IsHeader, IsMandatory and bMappingQCStockTransfer are the bool members; they default to
        /// false.
        /// </summary>
        [DataMember]
        public bool IsMandatory
        {
            get;
            set;
        }
        [DataMember]
        public string VariableName
        {
            get;
            set;
        }
        [DataMember]
        public bool bMappingQCStockTransfer
        {
            get;
            set;
        }
        [DataMember]
        public int iVoucherType
        {
            get;
            set;
        }
        /// <summary>
        /// bBeforeQty and bVoucherHeader are ints despite their prefixes, so any integer can be
        /// stored in them.
        /// </summary>
        [DataMember]
        public int bBeforeQty
        {
            get;
            set;
        }
        [DataMember]
        public int bVoucherHeader
        {
            get;
            set;
        }
    }

    /// <summary>
    /// Header of a set of rows. lstShortageStocksBody, lstHeaderTags and lstHeaderExtraFields have
    /// no initializer and stay null until assigned.
    /// </summary>
    [Serializable]
    [DataContract]
    public class ShortageStockData
    {
        [DataMember]
        public int iDate
        {
            get;
            set;
        }
        [DataMember]
        public bool bBatch
        {
            get;
            set;
        }
        [DataMember]
        public bool bRMA
        {
            get;
            set;
        }
        [DataMember]
        public decimal dAverageRate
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
        [DataMember]
        public int iPostingVoucherType
        {
            get;
            set;
        }
        [DataMember]
        public int iTransferredWareHouse
        {
            get;
            set;
        }
        /// <summary>
        /// iUserId and strUser are separate members; nothing here derives the text from the id.
        /// </summary>
        [DataMember]
        public int iUserId
        {
            get;
            set;
        }
        [DataMember]
        public int iLogId
        {
            get;
            set;
        }
        [DataMember]
        public string strUser
        {
            get;
            set;
        }
        [DataMember]
        public List<QCFocusTags> lstHeaderTags
        {
            get;
            set;
        }
        [DataMember]
        public List<IdNamePair> lstHeaderExtraFields
        {
            get;
            set;
        }
        [DataMember]
        public List<ShortageStocksBody> lstShortageStocksBody
        {
            get;
            set;
        }
    }

    /// <summary>
    /// One row of ShortageStockData.lstShortageStocksBody. It carries its own tag and extra-field
    /// lists, which are null until assigned.
    /// </summary>
    [Serializable]
    [DataContract]
    public class ShortageStocksBody
    {
        [DataMember]
        public int iProductId
        {
            get;
            set;
        }
        [DataMember]
        public List<IdNamePair> lstBodyExtraFields
        {
            get;
            set;
        }
        [DataMember]
        public List<QCFocusTags> lstBodyTags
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
        public int iUnitId
        {
            get;
            set;
        }
        /// <summary>
        /// fQty is a decimal despite its prefix, so quantities keep decimal precision rather than
        /// floating-point rounding.
        /// </summary>
        [DataMember]
        public decimal fQty
        {
            get;
            set;
        }
        /// <summary>
        /// iBatchId is a long while iProductId and iUnitId are int; sBatch is separate text that is
        /// not computed from the id.
        /// </summary>
        [DataMember]
        public long iBatchId
        {
            get;
            set;
        }
        [DataMember]
        public string sBatch
        {
            get;
            set;
        }
        /// <summary>
        /// iNoRMA and sRMA are independent, one int and one string, so a caller must fill both.
        /// </summary>
        [DataMember]
        public int iNoRMA
        {
            get;
            set;
        }
        [DataMember]
        public string sRMA
        {
            get;
            set;
        }
    }

    /// <summary>
    /// Six independent values that all default to 0 or false. bSampleSizeType is a bool here, while
    /// TestDefinitionHeaderXL.iSampleSizeType is a byte, so moving a value between the two needs a
    /// conversion by the caller.
    /// </summary>
    [Serializable]
    [DataContract]
    public class ConsumptionQty
    {
        [DataMember]
        public decimal dSampleSize { get; set; }
        [DataMember]
        public bool bSampleSizeType { get; set; }
        [DataMember]
        public int iRoundType { get; set; }
        [DataMember]
        public decimal dQtyAvailable { get; set; }
        [DataMember]
        public bool bReUseSampleInTests { get; set; }
        [DataMember]
        public decimal dSampleValue { get; set; }
    }

    /// <summary>
    /// QualityControlApproveRejectObj is null until assigned. QCScreenType and ProductionScreenType
    /// both default to NONE, which is 0, so a record that sets neither reads as NONE in both.
    /// </summary>
    [Serializable]
    [DataContract]
    public class QualityControlAuth
    {
        [DataMember]
        public int AuthId
        {
            get;
            set;
        }

        [DataMember]
        public int AuthNodeId
        {
            get;
            set;
        }
        [DataMember]
        public int DetailId
        {
            get;
            set;
        }
        [DataMember]
        public int DocumentId
        {
            get;
            set;
        }
        [DataMember]
        public QualityControlApproveReject QualityControlApproveRejectObj { get; set; }

        [DataMember]
        public QCScreen QCScreenType
        {
            get;
            set;
        }

        [DataMember]
        public ProductionScreen ProductionScreenType
        {
            get;
            set;
        }

        [DataMember]
        public string Remarks
        {
            get;
            set;
        }
        /// <summary>
        /// Status is a byte with no enum attached in this type, so any value from 0 to 255 can be
        /// stored.
        /// </summary>
        [DataMember]
        public byte Status
        {
            get;
            set;
        }
        [DataMember]
        public string sDocumentNO { get; set; }
    }

    /// <summary>
    /// All three members are independent; CreatedBy defaults to 0, and PlanName and StatusReason
    /// default to null.
    /// </summary>
    [Serializable]
    [DataContract]
    public class QualityControlApproveReject
    {
        [DataMember]
        public int CreatedBy
        {
            get;
            set;
        }
        [DataMember]
        public string PlanName
        {
            get;
            set;
        }
        [DataMember]
        public string StatusReason
        {
            get;
            set;
        }
    }

    /// <summary>
    /// Member names mix cases, such as AuthId beside date and documentNo, and each name is used as
    /// written when serialized.
    /// </summary>
    [Serializable]
    [DataContract]
    public class QualityControlApproveDetails
    {
        [DataMember]
        public int AssetId
        {
            get;
            set;
        }
        [DataMember]
        public string AssetName
        {
            get;
            set;
        }
        [DataMember]
        public int AuthId
        {
            get;
            set;
        }
        [DataMember]
        public int AuthNodeId
        {
            get;
            set;
        }
        [DataMember]
        public int date
        {
            get;
            set;
        }
        [DataMember]
        public string details
        {
            get;
            set;
        }
        [DataMember]
        public int documentId
        {
            get;
            set;
        }
        [DataMember]
        public string documentNo
        {
            get;
            set;
        }
        /// <summary>
        /// QCScreenTypeId is a short, not a QCScreen, so it must be cast to compare with the enum.
        /// For example, (QCScreen)4 reads as SampleCheck. Its value is not checked against the
        /// enum's members here.
        /// </summary>
        [DataMember]
        public short QCScreenTypeId
        {
            get;
            set;
        }
        [DataMember]
        public string narration
        {
            get;
            set;
        }
        /// <summary>
        /// quantity is an int here, so this type cannot carry a fractional quantity.
        /// </summary>
        [DataMember]
        public int quantity
        {
            get;
            set;
        }
        [DataMember]
        public string remarks
        {
            get;
            set;
        }
        [DataMember]
        public int UserId
        {
            get;
            set;
        }
        [DataMember]
        public string UserName { get; set; }
    }

    /// <summary>
    /// Four independent bools, all false by default, so an unset setting asks for no remarks and
    /// makes neither approval nor rejection mandatory.
    /// </summary>
    [Serializable]
    [DataContract]
    public class QCAuthRemarksSetting
    {
        [DataMember]
        public bool ApprovalMandatory
        {
            get;
            set;
        }
        [DataMember]
        public bool AskRemarksOnApproval
        {
            get;
            set;
        }
        [DataMember]
        public bool AskRemarksOnRejection
        {
            get;
            set;
        }
        [DataMember]
        public bool RejectionMandatory
        {
            get;
            set;
        }
    }

    /// <summary>
    /// NONE, None, _NA and the later names set to NONE all hold 0. When several names share a
    /// value, Enum.ToString and Enum.GetName may return any of them, so compare values, not name
    /// text.
    /// </summary>
    [Serializable]
    [DataContract]
    public enum ProductionScreen
    {
        [DataMember]
        NONE = 0,
        None = NONE,
        _NA = NONE,
        /// <summary>
        /// The values are given explicitly and out of order: PIO is 14, BOM 11, Routing 21 and
        /// ProductionOrder 8.
        /// </summary>
        [DataMember]
        PIO = 14,
        [DataMember]
        BOM = 11,
        [DataMember]
        Routing = 21,
        [DataMember]
        ProductionOrder = 8,
        // 023's other names for these screens, as its queries join them: the quality-control
        // side (tCore_QualityControlAuth rather than tCore_ProductionAuth) is NONE;
        // StationBOM has no table in the code and no source number: numbered on.
        NA = NONE,
        QualityControl = NONE,
        QC = NONE,
        PlanningInputOutput = PIO,
        ProductionIssue = PIO,
        ProductionIndent = PIO,
        ProductionMPP = PIO,
        PIOProduction = PIO,
        ProcessIssueOrder = PIO,
        Bom = BOM,
        BillofMaterial = BOM,
        BomHeader = BOM,
        ProductionBOM = BOM,
        ProductionProcessBom = BOM,
        ProductionRouting = Routing,
        RoutingDefinition = Routing,
        RoutingHeader = Routing,
        Order = ProductionOrder,
        PO = ProductionOrder,
        Prodn = ProductionOrder,
        ProductionMaterial = ProductionOrder,
        /// <summary>
        /// Computed from Routing, so it is 21 + 1 = 22, and it changes if Routing's number changes.
        /// </summary>
        StationBOM = Routing + 1
    }

    /// <summary>
    /// default(QCScreen) and any unset field of this type read as NONE, which is 0.
    /// </summary>
    [Serializable]
    [DataContract]
    public enum QCScreen
    {
        [DataMember]
        NONE = 0,
        [DataMember]
        TestDefinition = 1,
        [DataMember]
        MapTestToProduct = 2,
        [DataMember]
        Requisition = 3,
        [DataMember]
        SampleCheck = 4,
        [DataMember]
        ModifyTestResult = 5,
        [DataMember]
        TotalCheck = 6,
        [DataMember]
        QuantityBreakUp = 7,
        [DataMember]
        QCBreakDown =8,
        // The alert screens QCAlerts raises; no source gives their stored numbers, so they follow on.
        [DataMember]
        TestingPending = 9,
        /// <summary>
        /// TotalCheckPending is 10, and the last four members below count on from it.
        /// </summary>
        [DataMember]
        TotalCheckPending = 10,
        // 023's other names for the screens above, each by the document table its queries read
        // for it (tCore_QualityControlAuth.iQualityControlScreenTypeId 1, 3, 4, 5, 6, 7 as they
        // join it); the goods-receipt, return and on-spot/production QC screens, which no code
        // joins to a table, have no source number: numbered on.
        Quality_Control = TestDefinition,
        /// <summary>
        /// Each alias shares its target's number, so Quality_Control, FingerTesting and
        /// TestDefinition are all 1. A value read back as a name may come out as any alias.
        /// </summary>
        FingerTesting = TestDefinition,
        CategorywiseTestheader = TestDefinition,
        QualityControlTemplate = TestDefinition,
        Quality_Requisition = Requisition,
        FingerNo = Requisition,
        SamplingMethod = Requisition,
        RequisitionHeader = Requisition,
        RequestForInformation = Requisition,
        EOITestResult = Requisition,
        QVisualTestReport = Requisition,
        QualityReqNote = Requisition,
        Quality_Testing = SampleCheck,
        Testing = SampleCheck,
        GeneralTesting = SampleCheck,
        SamplingTesting = SampleCheck,
        TestDetermination = SampleCheck,
        TestResults = SampleCheck,
        QC_Inspection = SampleCheck,
        FinalTestresult = SampleCheck,
        QVisualTestResult = SampleCheck,
        Quality_Modify = ModifyTestResult,
        ModifyResult = ModifyTestResult,
        ModifyResults = ModifyTestResult,
        Decision = ModifyTestResult,
        TestResultModification = ModifyTestResult,
        QualityControlFQC2 = ModifyTestResult,
        Quality_Total_Test = TotalCheck,
        TotalTest = TotalCheck,
        TotalTesting = TotalCheck,
        TotalInspection = TotalCheck,
        TotalTestResult = TotalCheck,
        TotalPieces = TotalCheck,
        TotalReport = TotalCheck,
        Quality_Breakup = QuantityBreakUp,
        QuantityBreakup = QuantityBreakUp,
        Breakup = QuantityBreakUp,
        BreakUp = QuantityBreakUp,
        FingerNoBreakup = QuantityBreakUp,
        QC_Inspection_Details = QuantityBreakUp,
        /// <summary>
        /// Computed as 10 + 1 = 11. The three names after it take 12, 13 and 14 by implicit
        /// increment, so inserting a member before them shifts all three.
        /// </summary>
        Goods_Receipt_QC = TotalCheckPending + 1,
        Return_to_GRN,
        On_Spot_QC,
        Production_QC
    }
    /// <summary>
    /// Numbered from 0 rather than 1, so its values do not line up with QCScreen. SampleCheck is 2
    /// here, but 2 in QCScreen is MapTestToProduct, so converting between the two must go by name,
    /// not by cast.
    /// </summary>
    [Serializable]
    [DataContract]
    public enum QCScreenOld
    {
        [DataMember]
        TestDefinition = 0,
        [DataMember]
        Requisition = 1,
        [DataMember]
        SampleCheck = 2,
        [DataMember]
        ModifyTestResult = 3,
        [DataMember]
        TotalCheck = 4,
        [DataMember]
        QuantityBreakUp = 5
    }

    /// <summary>
    /// None is -1, so default(QCCustomizeScreens), which is 0, is PIO rather than None. No member
    /// holds 1, and casting 1 yields an unnamed value.
    /// </summary>
    [Serializable]
    [DataContract]
    public enum QCCustomizeScreens
    {
        [DataMember]
        None = -1,
        [DataMember]
        [Description("Plan Independent Order")]
        PIO = 0,
        [DataMember]
        [Description("Bill of Material")]
        BOM = 2,
        [DataMember]
        [Description("Routing")]
        Routing = 3,
        [DataMember]
        [Description("MRP Process")]
        MRPProcess = 4,
        /// <summary>
        /// Parsing and ToString use the member name RelesseProductionOrder, while the Description
        /// attribute holds separate display text that is read through reflection.
        /// </summary>
        [DataMember]
        [Description("Release Production Order")]
        RelesseProductionOrder = 5,
        [DataMember]
        [Description("Release Job Order")]
        ReleaseJobOrder = 6,
        [DataMember]
        [Description("Issue To Production")]
        IssueToProduction = 7,
        [DataMember]
        [Description("Receipt From Production")]
        ReceiptFromProduction = 8,
        [DataMember]
        [Description("Test Definition")]
        TestDefinition = 9,
        [DataMember]
        [Description("Map Test To Product")]
        MapTestToProduct = 10,
        [DataMember]
        [Description("Requisition")]
        Requisition = 11,
        [DataMember]
        [Description("QC Inspection")]
        QCInspection = 12,
        [DataMember]
        [Description("Total Check")]
        TotalCheck = 13,
        [DataMember]
        [Description("Quantity BreakUP")]
        QuantityBreakUp = 14,
        [DataMember]
        [Description("Modify Test Result")]
        ModifyTestResult = 15,
        [DataMember]
        [Description("Job Definition")]
        JobDefinition = 16,
        [DataMember]
        [Description("Perform Maintenance")]
        PerformMaintenance = 17,
        [DataMember]
        [Description("Amend Schedule")]
        AmendSchedule = 18,
        [DataMember]
        [Description("Breakdown Schedule")]
        BreakDownSchedule = 19
    }

    /// <summary>
    /// Unlike the other enums here, it has no [Serializable] or [DataContract] attribute. Its first
    /// four values are explicit.
    /// </summary>
    public enum RecordOrder
    {
        All = 0,
        Previous = 1,
        Current = 2,
        Next = 3,
        // The browse steps 023's loads name (each load its own pair: one to the older record,
        // one to the newer), a single-record load (Equal, LastRec) and the list; no source gives
        // their numbers: numbered on, in the order the code names them.
        First,
        /// <summary>
        /// Counting on from Next = 3 gives First 4, Last 5, Preview 6, Equal 7, NEXT 8, PREV 9,
        /// List 10, NextRecInBrowse 11, FirstRecInBrowse 12 and LastRec 13. Reordering or inserting
        /// names here renumbers all that follow.
        /// </summary>
        Last,
        Preview,
        Equal,
        /// <summary>
        /// NEXT (8) differs from Next (3) only by case, so names must be matched case-sensitively
        /// to tell the two apart.
        /// </summary>
        NEXT,
        PREV,
        List,
        NextRecInBrowse,
        FirstRecInBrowse,
        LastRec
    }

    /// <summary>
    /// Marked with [EnumMember] without a Value, so DataContractSerializer writes the member name,
    /// such as Passed, and not the Description text, such as OK.
    /// </summary>
    [Serializable]
    [DataContract]
    public enum EnmRequisitionRes
    {
        [Description("All")]
        [EnumMember]
        All = -1,
        [Description("OK")]
        [EnumMember]
        Passed = 1,
        [Description("Inspection")]
        [EnumMember]
        UnderProcess = 2,
        [Description("None")]
        [EnumMember]
        None = 3,
        /// <summary>
        /// Failed is 0, so default(EnmRequisitionRes) and any unset field of this type read as
        /// Failed, not None, which is 3.
        /// </summary>
        [Description("Hold")]
        [EnumMember]
        Failed = 0
    };
}
