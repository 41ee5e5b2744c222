/*
 * Defines the serializable records that carry quality-control data: test definitions with their
 * parameter lines, requisitions asking for tests on a product, product-to-test mappings,
 * sample-check results, status rows and stock-transfer input. The records hold no logic and link
 * to one another only through integer id fields. For example, TestDefHeaderId appears in
 * definition, requisition, sample-check, status and sequence records, and ReqHeaderId ties checks
 * back to requisitions. Header types own their line items through lists or arrays. These start as
 * null, because no constructor fills them. Most types carry DataContract, and every property in
 * those types is tagged DataMember, so all of them are serialized.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using Focus.Common.DataStructs;

namespace Focus.QC.DataStructs
{
    /// <summary>
    /// Holds no state; the parameterless constructor does nothing, so an instance carries no data.
    /// </summary>
    public class QC
    {
       public QC()
       {
           
       }

    }

    /// <summary>
    /// One test definition: its identity, document number, warehouses, sample-size and duration
    /// settings, plus its parameter lines in lstBobyDetails and PRT entries in lstPRTDetails. Each
    /// line carries its own TestDefHeaderId, and nothing here copies the header id into the lines,
    /// so callers must keep the two in step.
    /// </summary>
    [DataContract, Serializable]
    public class TestDefinitionHeader
    {
        [DataMember]
        public int TestDefHeaderId { get; set; }
        [DataMember]
        public string DocNo { get; set; }

        /// <summary>
        /// The date is held twice, as an integer here and as text in TestDate. They are independent
        /// properties, and setting one does not update the other.
        /// </summary>
        [DataMember]
        public int Date { get; set; }
        [DataMember]
        public string TestDate { get; set; }

        [DataMember]
        public string TestName { get; set; }

        /// <summary>
        /// TestType holds the numeric kind and TestTypeName its text form. They are separate
        /// values, so a caller that changes one must change the other.
        /// </summary>
        [DataMember]
        public short TestType { get; set; }
        [DataMember]
        public string TestTypeName { get; set; }

        [DataMember]
        public short IgnoreDocType { get; set; }

        [DataMember]
        public int DocType { get; set; }

        /// <summary>
        /// FailedWarehouse has a matching name property below, while PassedWarehouse further down
        /// has only the id.
        /// </summary>
        [DataMember]
        public int FailedWarehouse { get; set; }

        [DataMember]
        public string FailedWarehouseName { get; set; }

        [DataMember]
        public decimal SampleSize { get; set; }
		
		/// <summary>
		/// Null until assigned, so consumers must check before enumerating. An empty list and a
		/// null list are different states after serialization.
		/// </summary>
		[DataMember]
		public List <TestDefinitionBody> lstBobyDetails { get; set; }

        [DataMember]
        public int PassedWarehouse { get; set; }

        [DataMember]
        public int AllottedTo { get; set; }

        /// <summary>
        /// TestDurationType and TestDuration are stored side by side, and this class does not
        /// combine or interpret them.
        /// </summary>
        [DataMember]
        public short TestDurationType { get; set; }

        [DataMember]
        public int TestDuration { get; set; }

        [DataMember]
        public bool bReTestApplicable { get; set; }

        [DataMember]
        public int iUserId { get; set; }

        [DataMember]
        public Int32 iSampleSizeType { get; set; }
        [DataMember]
        public int iSeriesTag { get; set; }
        [DataMember]
        public int iRoundType { get; set; }

        [DataMember]
        public bool bConsumeDuringTest { get; set; }

        [DataMember]
        public bool bReUseSampleInTests { get; set; }

        /// <summary>
        /// Extra fields come in two shapes, typed records here and plain strings in arrHeaderExtra.
        /// Nothing keeps their lengths or order aligned.
        /// </summary>
        [DataMember]
        public QCExtraFieldsHeaders[] arrQCExtraFieldsHeaders { get; set; }

        [DataMember]
        public string[] arrHeaderExtra { get; set; }
        [DataMember]
        public List<TestDefPRT> lstPRTDetails { get; set; }

        [DataMember]
        public bool bAllowUserToCheckAllSampleQuantity { get; set; }
        /// <summary>
        /// The flag and the tag-wise array below are independent: the flag can be true with a null
        /// or empty array, and the reverse.
        /// </summary>
        [DataMember]
        public bool bQCTagWiseDetails { get; set; }

        [DataMember]
        public int iAuthStatus { get; set; }
        /// <summary>
        /// The element type has no DataContract attribute, so DataContractSerializer treats it as a
        /// plain type and writes every public read/write property.
        /// </summary>
        [DataMember]
        public QCTestDefHeaderTagwiseDetails[] arrQCTestDefHeaderTagwiseDetails { get; set; }
    }
    /// <summary>
    /// One parameter line of a test definition. ParameterId names what is measured, and the spec,
    /// pass and grade fields hold its limits.
    /// </summary>
    [DataContract, Serializable]
    public class TestDefinitionBody
    {
        [DataMember]
        public int TestDefBodyId { get; set; }

        [DataMember]
        public int TestDefHeaderId { get; set; }

        [DataMember]
        public int ParameterId { get; set; }

        [DataMember]
        public int ResultType { get; set; }

        /// <summary>
        /// Both bounds default to 0, and the class does not check that MinSpec is at most MaxSpec.
        /// </summary>
        [DataMember]
        public decimal MinSpec { get; set; }

        [DataMember]
        public decimal MaxSpec { get; set; }

        /// <summary>
        /// The pass and grade A, B and C ranges are strings, so any numeric comparison needs
        /// parsing by the consumer. A null or non-numeric value reaches that consumer unchanged.
        /// </summary>
        [DataMember]
        public string PassedFrom { get; set; }

        [DataMember]
        public string PassedTo { get; set; }

        [DataMember]
        public string GradeCFrom { get; set; }

        [DataMember]
        public string GradeCTo { get; set; }

        [DataMember]
        public string GradeBFrom { get; set; }

        [DataMember]
        public string GradeBTo { get; set; }

        [DataMember]
        public string GradeAFrom { get; set; }

        [DataMember]
        public string GradeATo { get; set; }

        /// <summary>
        /// Tolerance is a decimal defaulting to 0. This class does not apply it to MinSpec or
        /// MaxSpec.
        /// </summary>
        [DataMember]
        public decimal Tolerance { get; set; }

        [DataMember]
        public QCBodyExraFieldsBody[] arrQCBodyExraFieldsBody { get; set; }
        [DataMember]
        public string[] arrBodyExtra { get; set; }

    }

    /// <summary>
    /// One PRT entry of a definition. It links back through iTestDefHeaderId, named differently
    /// from TestDefHeaderId in the other records, and keeps free text in sValue.
    /// </summary>
    [DataContract, Serializable]
    public class TestDefPRT
    {
        [DataMember]
        public int Id { get; set; }
        [DataMember]
        public Int32 iPRT { get; set; }
        [DataMember]
        public Int32 iPRTType { get; set; }
        [DataMember]
        public Int32 iPRTConsumable { get; set; }

        [DataMember]
        public Int32 iPRTTools { get; set; }
        [DataMember]
        public Int32 iTestDefHeaderId { get; set; }
        [DataMember]
        public string sValue { get; set; }


    }
    /// <summary>
    /// Describes one configurable extra field: name, value, default, list values, position, type,
    /// owning screen, and whether it belongs to a header.
    /// </summary>
    [DataContract, Serializable]
    public class QCExtraFieldsHeaders
    {
        [DataMember]
        public string ExtraFieldName { get; set; }
        /// <summary>
        /// Typed as object, so DataContractSerializer must know the runtime type. Values beyond the
        /// primitive types need to be registered as known types, or serialization throws.
        /// </summary>
        [DataMember]
        public object ExtraFieldValue { get; set; }
        [DataMember]
        public string ExtraFieldDefaultValue { get; set; }

        [DataMember]
        public string StringValues { get; set; }
        [DataMember]
        public int ExtraFieldIndex { get; set; }
        [DataMember]
        public int FieldType { get; set; }
        [DataMember]
        public int iScreenId { get; set; }
        [DataMember]
        public bool bHeader { get; set; }
    }
    /// <summary>
    /// Line-level extra field, with its value always held as a string, unlike the object value of
    /// QCExtraFieldsHeaders.
    /// </summary>
    [DataContract, Serializable]
    public class QCBodyExraFieldsBody
    {
        [DataMember]
        public string BodyFieldName { get; set; }
        [DataMember]
        public string BodyFieldValue { get; set; }
        [DataMember]
        public int BodyFieldType { get; set; }
    }
    /// <summary>
    /// Per-tag overrides of allotment and warehouses for one definition, linked by
    /// iTestDefHeaderId. Without DataContract, the DataMember tags here do not select members.
    /// </summary>
    public class QCTestDefHeaderTagwiseDetails
    {
        [DataMember]
        public Int32 iTagWiseDetailId { get; set; }
        [DataMember]
        public Int32 iTestDefHeaderId { get; set; }
        [DataMember]
        public Int32 iAllottedTo { get; set; }
        [DataMember]
        public Int32 iTagValue { get; set; }
        [DataMember]
        public Int32 iFailedWareHouse { get; set; }
        [DataMember]
        public Int32 iPassedWareHouse { get; set; }
    }

    /// <summary>
    /// A request to test a quantity of one product, with links to production or job orders, process
    /// and work center, and its requested tests in lstRequisitionBobyDetails.
    /// </summary>
    [DataContract, Serializable]
    public class QcRequisitionHeader
    {
        [DataMember]
        public int ReqHeaderId { get; set; }
        [DataMember]
        public string RequisitionNo { get; set; }
        /// <summary>
        /// The integer date dDate and the text date sReqDate are kept separately, and neither is
        /// derived from the other.
        /// </summary>
        [DataMember]
        public Int32 dDate { get; set; }
        [DataMember]
        public Int32 DocType { get; set; }
        [DataMember]
        public string sDocType { get; set; }
        [DataMember]
        public Int32 ProductId { get; set; }
        [DataMember]
        public string sProductName { get; set; }
        [DataMember]
        public decimal QtyAvailable { get; set; }
        [DataMember]
        public Int32 Workcenter { get; set; }
        [DataMember]
        public Int32 ProcessID { get; set; }
        /// <summary>
        /// TotalSampleSize is stored, not computed from the lines' sample sizes, so callers keep it
        /// consistent.
        /// </summary>
        [DataMember]
        public decimal TotalSampleSize { get; set; }

        [DataMember]
        public List <QcRequisitionBody> lstRequisitionBobyDetails { get; set; }

        [DataMember]
        public int ProductionOrderId { get; set; }

        [DataMember]
        public int JobOrderId { get; set; }

        [DataMember]
        public bool IsJobWorker { get; set; }

        [DataMember]
        public string sReqDate { get; set; }

        [DataMember]
        public string sBatchNO { get; set; }

        [DataMember]
        public decimal AlternateQty { get; set; }

        /// <summary>
        /// The only 64-bit id in this record; a value above Int32.MaxValue would overflow if a
        /// caller narrows it to int.
        /// </summary>
        [DataMember]
        public long TransactionId { get; set; }

        /// <summary>
        /// The result is text here, while QcSampleCheckHeader keeps an integer FinalResult plus a
        /// text sFinalResult.
        /// </summary>
        [DataMember]
        public string FinalResult { get; set; }

        [DataMember]
        public string ReqStatus { get; set; }

        [DataMember]
        public Int32 iFinalResultUser { get; set; }

        [DataMember]
        public short FromProcess { get; set; }

        [DataMember]
        public int ReceiptBodyId { get; set; }

        [DataMember]
        public bool bClose { get; set; }

        [DataMember]
        public string sRemarks { get; set; }

        [DataMember]
        public int iBodyId { get; set; }

        [DataMember]
        public int iUserId { get; set; }

        [DataMember]
        public bool bSplit { get; set; }

        [DataMember]
        public string[] arrReqHeaderExtra { get; set; }

        [DataMember]
        public QCExtraFieldsHeaders[] arrQCExtraFieldsHeaders { get; set; }
        [DataMember]
        public int iSeriesTag { get; set; }

        [DataMember]
        public int iUnitId { get; set; }
        [DataMember]
        public bool bConsiderSeriesTag { get; set; }

        [DataMember]
        public int iAuthStatus { get; set; }
    }

    /// <summary>
    /// One requested test within a requisition. It points at its requisition through ReqHeaderId
    /// and at the test definition through TestDefHeaderId.
    /// </summary>
    [DataContract, Serializable]
    public class QcRequisitionBody
    {
        [DataMember]
        public int ReqBodyId { get; set; }

        [DataMember]
        public Int32 ReqHeaderId { get; set; }

        [DataMember]
        public Int32 TestDefHeaderId { get; set; }

        /// <summary>
        /// MaxSampleSize and ActualSampleSize are independent values, and the class does not check
        /// that the actual size stays within the maximum.
        /// </summary>
        [DataMember]
        public decimal MaxSampleSize { get; set; }

        [DataMember]
        public decimal ActualSampleSize { get; set; }

        [DataMember]
        public Int32 DueDate { get; set; }

        /// <summary>
        /// The test type appears twice in this record, as text here and as a number in iTestType.
        /// </summary>
        [DataMember]
        public string TestType { get; set; }

        [DataMember]
        public Int32 AllotedTo { get; set; }

        [DataMember]
        public int iTestedBy { get; set; }

        [DataMember]
        public int iTestedDocDate { get; set; }

        [DataMember]
        public int iApprovedBy { get; set; }

        [DataMember]
        public int iParameterId { get; set; }

        [DataMember]
        public int iQCInspectionId { get; set; }

        [DataMember]
        public string sQCInspectionNo { get; set; }

        [DataMember]
        public int iSequence { get; set; }

        [DataMember]
        public Int32 iTestType { get; set; }

        [DataMember]
        public string[] arrTestDefHeaderExtra { get; set; }

        [DataMember]
        public string[] arrReqBodyExtra { get; set; }

        [DataMember]
        public QCBodyExraFieldsBody[] arrQCBodyExraFieldsBody { get; set; }

        [DataMember]
        public Int32 iSampleSizeType { get; set; }

        [DataMember]
        public int iAuthStatus { get; set; }

    }

    /// <summary>
    /// Summary row for one product, with its test names joined into a single string in sTestNames
    /// rather than a list.
    /// </summary>
    [DataContract, Serializable]
    public class QCProductsTestData
    {
        [DataMember]
        public int ProductId { get; set; }

        [DataMember]
        public string sProductName { get; set; }

        [DataMember]
        public string sProductCode { get; set; }

        [DataMember]
        public string sTestNames { get; set; }

    }

    /// <summary>
    /// One mapping of a test definition to a product. Select is a plain flag carried along with the
    /// mapping, and iSequence holds its order.
    /// </summary>
    [DataContract, Serializable]
    public class QCMapTestToProduct
    {
        [DataMember]
        public bool Select { get; set; }

        [DataMember]
        public int MappingId { get; set; }

        [DataMember]
        public int TestDefHeaderId { get; set; }

        [DataMember]
        public int ProductId { get; set; }

        [DataMember]
        public bool IsMandatory { get; set; }

        [DataMember]
        public int iSequence { get; set; }

    }

    /// <summary>
    /// The outcome of checking samples for one requisition line. It carries ReqHeaderId, ReqBodyId
    /// and TestDefHeaderId, the result quantities, and the measured lines in lstQcSampleCheckBody.
    /// </summary>
    [DataContract, Serializable]
    public class QcSampleCheckHeader
    {
        [DataMember]
        public int TestHeaderId { get; set; }

        [DataMember]
        public string DocNo { get; set; }

        [DataMember]
        public Int32 Date { get; set; }

        [DataMember]
        public int ReqHeaderId { get; set; }

        [DataMember]
        public Int32 TestDefHeaderId { get; set; }

        [DataMember]
        public int ReqBodyId { get; set; }

        [DataMember]
        public int ProductId { get; set; }

        [DataMember]
        public string szProductName { get; set; }

        [DataMember]
        public int FinalResult { get; set; }

        [DataMember]
        public bool bRequisitionResult { get; set; }

        [DataMember]
        public string Narration { get; set; }

        [DataMember]
        public int ApprovedBy { get; set; }

        /// <summary>
        /// The three quantities are not derived from each other. For example, QtyTested 10 with
        /// QtyFailed 3 and QtyPassed 7 only adds up if the caller sets all three.
        /// </summary>
        [DataMember]
        public decimal QtyFailed { get; set; }

        [DataMember]
        public decimal QtyPassed { get; set; }

        [DataMember]
        public decimal QtyTested { get; set; }

        [DataMember]
        public List<QcSampleCheckBody> lstQcSampleCheckBody { get; set; }

        [DataMember]
        public bool bClose { get; set; }

        [DataMember]
        public long iTransactionId { get; set; }

        [DataMember]
        public string sDate { get; set; }

        [DataMember]
        public string sFinalResult { get; set; }

        [DataMember]
        public string sBatchNo { get; set; }

        [DataMember]
        public string ReqNo { get; set; }

        [DataMember]
        public int iWareHouseId { get; set; }

        [DataMember]
        public int iAlertId { get; set; }

        [DataMember]
        public int iUserId { get; set; }

        [DataMember]
        public bool bRaiseNewRequisiton { get; set; }

        [DataMember]
        public int iSeriesTag { get; set; }

        [DataMember]
        public int iStockTransferVoucher { get; set; }

        [DataMember]
        public string sPrefix { get; set; }

        /// <summary>
        /// The array has no fixed length, and nothing here gives each position a meaning.
        /// </summary>
        [DataMember]
        public decimal[] arrQuantity { get; set; }

        [DataMember]
        public string[] arrTestDefHeaderExtra { get; set; }

        [DataMember]
        public string[] arrReqHeaderExtra { get; set; }

        [DataMember]
        public string[] arrSampleTestHeaderExtra { get; set; }

        [DataMember]
        public QCExtraFieldsHeaders[] arrQCExtraFieldsHeaders { get; set; }

        [DataMember]
        public List<TestDefPRT> lstPRTDetails { get; set; }

        [DataMember]
        public int iAuthStatus { get; set; }
    }

    /// <summary>
    /// One measured parameter of a sample check. It holds its own copies of the definition line's
    /// MinSpec, MaxSpec, PassedFrom, PassedTo and Tolerance, so editing a TestDefinitionBody later
    /// does not change values already set here.
    /// </summary>
    [DataContract, Serializable]
    public class QcSampleCheckBody
    {

        [DataMember]
        public int TestBodyId { get; set; }

        [DataMember]
        public Int32 TestHeaderId { get; set; }

        [DataMember]
        public Int32 TestDefHeaderId { get; set; }

        [DataMember]
        public Int32 TestDefBodyId { get; set; }

        [DataMember]
        public Int32 ParameterId { get; set; }

        [DataMember]
        public decimal SampleSize { get; set; }

        [DataMember]
        public decimal ActualSampleSize { get; set; }

        [DataMember]
        public bool TestStatus { get; set; }

        [DataMember]
        public Int32 ResultType { get; set; }

        [DataMember]
        public decimal MinSpec { get; set; }

        [DataMember]
        public decimal MaxSpec { get; set; }

        [DataMember]
        public string PassedTo { get; set; }

        [DataMember]
        public string PassedFrom { get; set; }

        [DataMember]
        public decimal Tolerance { get; set; }

        /// <summary>
        /// Result is a short code, while the raw reading stays as text in Value.
        /// </summary>
        [DataMember]
        public short Result { get; set; }

        [DataMember]
        public string Value { get; set; }

        [DataMember]
        public Int32 TestedBy { get; set; }

        [DataMember]
        public string Remarks { get; set; }
        [DataMember]
        public string sPieceNo { get; set; }

        [DataMember]
        public string sParameterName { get; set; }

        [DataMember]
        public string sParameterUnitName { get; set; }

        [DataMember]
        public bool bConsumeDuringTest { get; set; }

        [DataMember]
        public decimal dLineWiseSampleQty { get; set; }

        [DataMember]
        public string[] arrReqBodyExtra { get; set; }

        [DataMember]
        public string[] arrSampleCheckBodyExtra { get; set; }

        [DataMember]
        public QCBodyExraFieldsBody[] arrQCExraFieldsBody { get; set; }

        /// <summary>
        /// Individual readings for this line, each tied to a parameter and a definition line by id.
        /// Null until assigned.
        /// </summary>
        [DataMember]
        public List<QCSampleCheckBodyValues> lstQCSampleCheckBodyValues { get; set; }

        [DataMember]
        public int iSampleSizeType { get; set; }

        [DataMember]
        public decimal dExternalSampleSize { get; set; }

    }

    /// <summary>
    /// Status of one test within a requisition: whether it is mandatory, whether QC is done, the
    /// result and the warehouses to use.
    /// </summary>
    [DataContract, Serializable]
    public class QcRequistionTestStatus
    {
        [DataMember]
        public int ReqHeaderId { get; set; }

        [DataMember]
        public Int32 TestDefHeaderId { get; set; }

        [DataMember]
        public string SampleOrTotalCheckNo { get; set; }

        [DataMember]
        public bool IsMandatory { get; set; }

        [DataMember]
        public bool bQCDone { get; set; }

        [DataMember]
        public bool bRequiitionClosed { get; set; }

        [DataMember]
        public int iResult { get; set; }

        [DataMember]
        public int iFailedWarehouse { get; set; }

        [DataMember]
        public int iPassedWarehouse { get; set; }

        [DataMember]
        public bool bReTestApplicable { get; set; }

        [DataMember]
        public bool bQCTagWiseDetails { get; set; }
    }

    /// <summary>
    /// One entry in the ordering of tests for a requisition line and product. Despite its prefix,
    /// bTestType is an Int16, not a bool.
    /// </summary>
    [DataContract, Serializable]
    public class QCTestSequence
    {
        [DataMember]
        public int ReqBodyId { get; set; }
        [DataMember]
        public Int32 TestDefHeaderId { get; set; }
        [DataMember]
        public string sTesNumber { get; set; }
        [DataMember]
        public Int32 iProductId { get; set; }
        [DataMember]
        public Int32 iSequence { get; set; }
        [DataMember]
        public bool IsMandatory { get; set; }

        [DataMember]
        public bool bQCDone { get; set; }
        [DataMember]
        public Int16 bTestType { get; set; }
    }

    /// <summary>
    /// Input for raising a stock transfer from QC. It wraps a QuantityBreakUpData object together
    /// with date, user, log and body ids.
    /// </summary>
    [DataContract, Serializable]
    public class QCStockVoucherData
    {
        [DataMember]
        public QuantityBreakUpData objQuantityBreakUpData { get; set; }
        [DataMember]
        public bool bInvTag { get; set; }

        [DataMember]
        public int iDate { get; set; }

        [DataMember]
        public bool bMaintainInventoryInAlternateUnit { get; set; }

        [DataMember]
        public Int32 iUserId { get; set; }
        [DataMember]
        public string strUser { get; set; }
        [DataMember]
        public Int32 iLogId { get; set; }

        [DataMember]
        public int iBodyId { get; set; }

        [DataMember]
        public int iStockTransferVoucher { get; set; }

    }

    /// <summary>
    /// Result details for one sample-check line, keyed by 64-bit ids. Without DataContract, every
    /// public read/write property is serialized.
    /// </summary>
    public class QCSampleCheckBodyDetails
    {
        [DataMember]
        public Int64 iBodyId { get; set; }
        [DataMember]
        public int iResult { get; set; }
        [DataMember]
        public Int64 iSampleTestHeaderId { get; set; }
        [DataMember]
        public List<QCSampleCheckBodyValues> lstQCSampleCheckBodyValues { get; set; }
        [DataMember]
        public string sPieceNo { get; set; }
        [DataMember]
        public string sRemarks { get; set; }
    }

    /// <summary>
    /// One reading: the parameter, the sample-check line and the definition line it belongs to, the
    /// raw text value and its result code.
    /// </summary>
    public class QCSampleCheckBodyValues
    {
        [DataMember]
        public Int32 iParameterId { get; set; }


        [DataMember]
        public Int32 iQCSampleCheckBodyId { get; set; }

        [DataMember]
        public Int32 iQCTestDefBodyId { get; set; }

        [DataMember]
        public string sValue { get; set; }

        [DataMember]
        public Int32 iResult { get; set; }
    }
}
