/*
 * Declares plain data-transfer shapes for quality-control work: requisition status and settings,
 * edits to test results, total checks with per-piece bodies and parameter values, quantity
 * breakups with RMA splits, and breakdown records. The classes hold auto-properties and no logic,
 * and every property carries [DataMember], so DataContractSerializer writes each one under its own
 * property name. Renaming a property therefore changes the wire contract. Most classes nest others
 * through lists: a total-check header holds bodies, bodies hold parameter values, and
 * QCTotalCheckDetails bundles a definition header, its parameters, recorded rows and batch RMA
 * data. No property has an initializer, so strings, arrays and lists stay null until a caller sets
 * them.
 */
using System;
using System.Collections.Generic;
using Focus.Common;
using Focus.Common.DataStructs;
using System.Runtime.Serialization;

namespace Focus.QC.DataStructs
{
    /// <summary>
    /// Result record for one requisition: it pairs the requisition's id and number with a short
    /// status code, a success flag and an error message. The message is a plain string and may be
    /// null when nothing set it.
    /// </summary>
    [Serializable]
    [DataContract]
    public class RequisitionStatus
    {
        [DataMember]
        public int RequisitionId { get; set; }
        [DataMember]
        public String RequisitionNo { get; set; }
        [DataMember]
        public short iStatus { get; set; }
        [DataMember]
        public bool bResult { get; set; }
        [DataMember]
        public string sErrorMsg { get; set; }

    }

    /// <summary>
    /// Describes one configurable field: its id, internal name, caption, master type ids, data
    /// type, and flags for enabled state, alert display and extra-field status. RequisionSettings
    /// groups instances of this class by product and voucher.
    /// </summary>
    [Serializable]
    [DataContract]
    public class RequisionSettingDetails
    {
        [DataMember]
        public bool bStatus { get; set; }
        [DataMember]
        public int iFieldId { get; set; }
        [DataMember]
        public string sFieldName { get; set; }
        [DataMember]
        public string sCaption { get; set; }
        [DataMember]
        public int iMasterDataTypeId { get; set; }
        [DataMember]
        public int iMasterTypeId {get;set;}
        [DataMember]
        public bool bShowInAlert {get;set;}
        [DataMember]
        public bool bExtraField {get;set;}
        [DataMember]
        public int iDataType {get;set;}
    }

    /// <summary>
    /// Groups field settings into two separate lists, one for product-level and one for
    /// voucher-level fields, alongside voucher type ids and a flag for extra document fields.
    /// Either list can be null or empty, and a caller that loops over them has to allow for both.
    /// </summary>
    [Serializable]
    [DataContract]
    public class RequisionSettings
    {
        [DataMember]
        public List<RequisionSettingDetails> lstProductSettings { get; set; }
        [DataMember]
        public List<RequisionSettingDetails> lstVoucherSettings { get; set; }
        [DataMember]
        public int iVoucherType { get; set; }
        [DataMember]
        public bool bExtraDocFields { get; set; }
        [DataMember]
        public int iStockTransferVoucher { get; set; }
    }

    /// <summary>
    /// Carries an edit to an existing test result. It is the only class here marked with
    /// [DataContract] alone, without [Serializable], so only contract-based serializers handle it
    /// by attribute.
    /// </summary>
    [DataContract]
    public class QcModifyTestResult
    {
        [DataMember]
        public int Id { get; set; }
        [DataMember]
        public string DocNo { get; set; }
        /// <summary>
        /// The date is held as an int, not a DateTime. Any conversion is left to whatever reads or
        /// writes this value.
        /// </summary>
        [DataMember]
        public int Date { get; set; }
        [DataMember]
        public int ReqHeaderId { get; set; }
        [DataMember]
        public int TestHeaderId { get; set; }
        [DataMember]
        public int TestDefHeaderId { get; set; }
        [DataMember]
        public int FinalResult { get; set; }
        /// <summary>
        /// FinalResult and FinalResultModified sit side by side, so a request can hold the stored
        /// result and the new result at the same time.
        /// </summary>
        [DataMember]
        public int FinalResultModified { get; set; }
        [DataMember]
        public string sRemarks { get; set; }
        [DataMember]
        public long iTransactionId { get; set; }
        [DataMember]
        public int iWareHouseId { get; set; }
        [DataMember]
        public int iReqPrevWarehouse { get; set; }
        [DataMember]
        public int iUserId { get; set; }
        /// <summary>
        /// The extra-field headers and the three string arrays are separate, parallel members.
        /// Nothing here enforces that their lengths match.
        /// </summary>
        [DataMember]
        public QCExtraFieldsHeaders[] arrQCExtraFieldsHeaders { get; set; }
        
        [DataMember]
        public string[] arrReqHeaderExtra { get; set; }
        [DataMember]
        public string[] arrModifyTestHeaderExtra { get; set; }
        [DataMember]
        public string[] arrTestDefHeaderExtra { get; set; } 
    }

    #region Total Check

    /// <summary>
    /// Header of one total-check document. It carries its ids, the tested product, four decimal
    /// quantities, approver and checker ids, RMA and prefix settings, and two body collections.
    /// Nothing checks that passed plus failed equals tested, or that any quantity stays within
    /// fQtyAvailable. For example, values of 10 tested, 7 passed and 2 failed are accepted
    /// unchanged.
    /// </summary>
    [Serializable]
    [DataContract]
    public class QCTotalCheckHeader
    {
        [DataMember]
        public string sDocNo { get; set; }
        
        /// <summary>
        /// The total-test header id is a long, while the requisition and definition ids next to it
        /// are int. Copying it into an int variable can overflow.
        /// </summary>
        [DataMember]
        public long iTotalTestHeaderId { get; set; }
        
        [DataMember]
        public int iDate { get; set; }
        
        [DataMember]
        public int iReqHeaderId { get; set; }
        
        [DataMember]
        public int iTestDefHeaderId { get; set; }
        
        [DataMember]
        public int iReqBodyId { get; set; }
        
        [DataMember]
        public int iProductId { get; set; }
        
        [DataMember]
        public int iFinalResult { get; set; }
        
        [DataMember]
        public string sNarration { get; set; }
        
        [DataMember]
        public int iApprovedBy { get; set; }
        
        [DataMember]
        public decimal fQtyAvailable { get; set; }
        
        [DataMember]
        public decimal fQtyFailed { get; set; }
        
        [DataMember]
        public decimal fQtyPassed { get; set; }
        
        [DataMember]
        public decimal fQtyTested { get; set; }
        
        [DataMember]
        public int iCheckedBy { get; set; }
        
        /// <summary>
        /// bPrefix and bRMA are typed int despite their b prefix, while TotalCheckTestsData.bRMA is
        /// a bool. Mapping between the two classes needs an explicit conversion.
        /// </summary>
        [DataMember]
        public int bPrefix { get; set; }
        
        [DataMember]
        public string sPrefix { get; set; }
        
        [DataMember]
        public int bRMA { get; set; }
        
        [DataMember]
        public int iUserId { get; set; }
        
        /// <summary>
        /// Values can be reached two ways: through this flat header-level list, or through each
        /// body's own lstQCSTotalCheckBodyValues. The two lists are independent and are not kept in
        /// sync.
        /// </summary>
        [DataMember]
        public List<QCTotalCheckBody> lstQCSTotalCheckBody { get; set; }
        
        [DataMember]
        public List<QCTotalCheckBodyValues> lstQCSTotalCheckBodyValues { get; set; }
        
        [DataMember]
        public int iSeriesTag { get; set; }        
        
        [DataMember]
        public int iAlertId { get; set; }       
        
        [DataMember]
        public bool bCloseRequisition { get; set; }
        [DataMember]
        public long iTransactionId { get; set; }
        [DataMember]
        public int iWareHouseId { get; set; }

        [DataMember]
        public QCExtraFieldsHeaders[] arrQCExtraFieldsHeaders { get; set; }
        [DataMember]
        public string[] arrTestDefHeaderExtra { get; set; }
        [DataMember]
        public string[] arrReqHeaderExtra { get; set; }
        [DataMember]
        public string[] arrTotalCheckHeaderExtra { get; set; }

        /// <summary>
        /// Holds TestDefPRT entries for the test definition. Like the other lists, it is null
        /// unless a caller assigns it.
        /// </summary>
        [DataMember]
        public List<TestDefPRT> lstPRTDetails { get; set; }

        //For Authorization
        [DataMember]
        public int iAuthStatus { get; set; }

    }

    /// <summary>
    /// Print view of a total check: it inherits every header member and adds a list of
    /// text-formatted value rows. The class carries no serialization attributes of its own.
    /// </summary>
    public class QCTotalCheckHeaderPrint : QCTotalCheckHeader
    {
       [DataMember]
        public List<QCTotalCheckBodyValuesPrint> lstQCTotalCheckBodyValuesPrint { get; set; }
    }

    /// <summary>
    /// One tested piece in a total check, identified by a piece number, with its result, remarks
    /// and its own list of parameter values.
    /// </summary>
    [Serializable]
    [DataContract]
    public class QCTotalCheckBody
    {
        [DataMember]
        public long iBodyId { get; set; }
        [DataMember]
        public long iTotalTestHeaderId { get; set; }
        [DataMember]
        public string sPieceNo { get; set; }
        [DataMember]
        public int iResult { get; set; }
        [DataMember]
        public string sRemarks { get; set; }
        /// <summary>
        /// Nested values for this piece. The body id also appears on each value row as
        /// iQCTotalTestBodyId, so the link exists both by nesting and by key.
        /// </summary>
        [DataMember]
        public List<QCTotalCheckBodyValues> lstQCSTotalCheckBodyValues { get; set; }
      
    }

    /// <summary>
    /// One measured parameter value. It ties a body (by long id) to a definition parameter (by int
    /// id) and stores the raw text value with an int result.
    /// </summary>
    [Serializable]
    [DataContract]
    public class QCTotalCheckBodyValues
    {
        [DataMember]
        public long iQCTotalTestBodyId { get; set; }
        [DataMember]
        public int iQCTestDefBodyId { get; set; }
        [DataMember]
        public string sValue { get; set; }
        [DataMember]
        public int iResult { get; set; }
        
    }
    
    /// <summary>
    /// Summary of one test definition inside total-check details: its name, its date as an int, a
    /// long iIsTested value and a decimal tested quantity.
    /// </summary>
    [Serializable]
    [DataContract]
    public class QCTotalTestDefinitionHeader
    {
        [DataMember]
        public int iTestDefHeaderId { get; set; }
        [DataMember]
        public int iDate { get; set; }
        [DataMember]
        public string sTestName { get; set; }
        [DataMember]
        public long iIsTested { get; set; }
        [DataMember]
        public decimal dTestedQty { get; set; }
    }

    /// <summary>
    /// One parameter of a test definition, with its unit, result type, decimal min and max spec,
    /// tolerance, and text bounds for passing. The i-prefixed names iUnitName and iResultTypeName
    /// are strings, not ints.
    /// </summary>
    [Serializable]
    [DataContract]
    public class QCTestDefinitionBody
    {
        [DataMember]
        public int iQCTestDefBodyId { get; set; }
        [DataMember]
        public int iTestDefHeaderId { get; set; }
        [DataMember]
        public int iParameterID { get; set; }
        [DataMember]
        public string ParameterName { get; set; }
        [DataMember]
        public string iUnitName { get; set; }
        [DataMember]
        public int iResultType { get; set; }
        [DataMember]
        public string iResultTypeName { get; set; }
        [DataMember]
        public decimal dMinSpec { get; set; }
        [DataMember]
        public string Resultvalue { get; set; }
        [DataMember]
        public decimal dMaxSpec { get; set; }
        [DataMember]
        public string sPassedFrom { get; set; }
        [DataMember]
        public string sPassedTo { get; set; }
        [DataMember]
        public decimal dTolerance { get; set; }
               
    }

    /// <summary>
    /// Has the same fields as QCTotalCheckBody but no nested value list. QCTotalCheckDetails
    /// returns body rows and value rows as separate flat lists.
    /// </summary>
    [Serializable]
    [DataContract]
    public class QCTotalTestBody
    {
        [DataMember]
        public long iBodyId { get; set; }
        [DataMember]
        public long iTotalTestHeaderId { get; set; }
        [DataMember]
        public string sPieceNo { get; set; }
        [DataMember]
        public int iResult { get; set; }
        [DataMember]
        public string sRemarks { get; set; }
       
    }

    /// <summary>
    /// Same fields as QCTotalCheckBodyValues with a different member order. It serves as the flat
    /// value row inside QCTotalCheckDetails.
    /// </summary>
    [Serializable]
    [DataContract]
    public class QCTotalTestBody2
    {
        [DataMember]
        public long iQCTotalTestBodyId { get; set; }
        [DataMember]
        public int iQCTestDefBodyId { get; set; }
        [DataMember]
        public int iResult { get; set; }
        [DataMember]
        public string sValue { get; set; }


    }

    /// <summary>
    /// Bundles everything about one total check: the definition header, its parameter definitions,
    /// the recorded piece rows, the recorded value rows and batch RMA data. Rows must be matched to
    /// each other by id, since they are not nested.
    /// </summary>
    [Serializable]
    [DataContract]
    public class QCTotalCheckDetails
    {
        [DataMember]
        public QCTotalTestDefinitionHeader objQCTotalTestDefinitionHeader { get; set; }
        [DataMember]
        public List<QCTestDefinitionBody> lstQCTestDefinitionBody { get; set; }
        [DataMember]
        public List<QCTotalTestBody> lstQCTotalTestBody { get; set; }
        [DataMember]
        public List<QCTotalTestBody2> lstQCTotalTestBody2 { get; set; }
        /// <summary>
        /// A single object, not a list, so each details instance carries at most one batch.
        /// </summary>
        [DataMember]
        public BatchRMAData objBatchRMAData { get; set; }
        
    }

    /// <summary>
    /// Batch-level figures for RMA handling: an inventory tag, a long batch id, quantity, rate,
    /// batch number and a list of RMA numbers keyed by body id.
    /// </summary>
    [Serializable]
    [DataContract]
    public class BatchRMAData
    {
        [DataMember]
        public int iInvTag { get; set; }
        [DataMember]
        public long iBatchId { get; set; }
        [DataMember]
        public int iBodyId { get; set; }
        [DataMember]
        public decimal fQuantity { get; set; }
        [DataMember]
        public decimal fRate { get; set; }
        [DataMember]
        public string sBatchNo { get; set; }
        [DataMember]
        public List<RMAData> lstRMAData { get; set; }
    }

    [Serializable]
    [DataContract]
    public class RMAData
    {
        [DataMember]
        public int iBodyId { get; set; }
        [DataMember]
        public string sRMANo { get; set; }
    }

    /// <summary>
    /// Display row for printing. Result, spec limits and final result are all strings here, unlike
    /// the numeric types on QCTestDefinitionBody and QCTotalCheckBodyValues.
    /// </summary>
    [Serializable]
     [DataContract]
    public class QCTotalCheckBodyValuesPrint
    {
        [DataMember]
        public long iQCTotalTestBodyId { get; set; }
        [DataMember]
        public int iQCTestDefBodyId { get; set; }
        [DataMember]
        public string sValue { get; set; }
        [DataMember]
        public string sResult { get; set; }
        [DataMember]
        public string spieceNo { get; set; }
         [DataMember]
        public string sParmName { get; set; }
         [DataMember]
        public string minSpec { get; set; }
         [DataMember]
        public string MaxSpec { get; set; }
         [DataMember]
        public string sFinalResult { get; set; }
         [DataMember]
         public string sParameterUnits { get; set; }
         [DataMember]
         public int iParameterId { get; set; }
    }

    /// <summary>
    /// Summary of tests already run for a requisition, holding the RMA flag, the passed and failed
    /// warehouse ids, and flat lists of test headers and piece results.
    /// </summary>
    [Serializable]
    [DataContract]
    public class TotalCheckTestsData
    {
        [DataMember]
        public Boolean bRMA { get; set; }

        [DataMember]
        public int iPassedWareHouse { get; set; }

        [DataMember]
        public int iFailedWareHouse { get; set; }

        [DataMember]
        public List<TestsData> lstTestsData { get; set; }
        [DataMember]
        public List<TestsBodyData> lstTestsBodyData { get; set; }
        
    }

    [Serializable]
    [DataContract]
    public class TestsData
    {
        [DataMember]
        public long iTotalTestHeaderId { get; set; }

        [DataMember]
        public int iTestDefHeaderId { get; set; }

        [DataMember]
        public string sTestName { get; set; }

    }

    [Serializable]
    [DataContract]
    public class TestsBodyData
    {
        [DataMember]
        public long iTotalTestHeaderId { get; set; }

        [DataMember]
        public int iTestDefHeaderId { get; set; }

        [DataMember]
        public string sPieceNo { get; set; }

        /// <summary>
        /// Piece result stored as a byte (0 to 255), while QCTotalCheckBody uses int. Copying from
        /// an int result needs a narrowing cast that can overflow.
        /// </summary>
        [DataMember]
        public byte iResult { get; set; }
    }
    #endregion

    #region Quantity Breakup

    /// <summary>
    /// Compact header of a quantity breakup: the document number, requisition, product, total,
    /// passed and failed quantities, and the approver.
    /// </summary>
    [Serializable]
    [DataContract]
    public class QuantityBreakUpHeader
    {
        [DataMember]
        public string sDocNo { get; set; }

        [DataMember]
        public int iReqHeaderId { get; set; }

        [DataMember]
        public int iProductId { get; set; }

        [DataMember]
        public decimal fQuantity { get; set; }

        [DataMember]
        public decimal fPassedQuantity { get; set; }

        [DataMember]
        public decimal fFailedQuantity { get; set; }

        [DataMember]
        public int iApprovedBy { get; set; }
    }

    /// <summary>
    /// One piece in a breakup, linked to its header by a long id, with a byte result.
    /// </summary>
    [Serializable]
    [DataContract]
    public class QuantityBreakUpBody
    {
        [DataMember]
        public long iHeaderId { get; set; }

        [DataMember]
        public string sPieceNumber { get; set; }

        [DataMember]
        public byte iResult { get; set; }       
    }

    /// <summary>
    /// Full request for saving a quantity breakup. It carries header fields, piece rows, warehouse
    /// targets, RMA split quantities, extra fields, header tags and authorization status. bClose
    /// and iTransactionId sit beside the quantities, and nothing here constrains how they combine.
    /// </summary>
    [Serializable]
    [DataContract]
    public class QuantityBreakUpData
    {
        /// <summary>
        /// Id of the breakup itself, typed long like the header ids in the total-check classes.
        /// </summary>
        [DataMember]
        public long iBreakUpId { get; set; }

        [DataMember]
        public bool bClose { get; set; }

        [DataMember]
        public int iPassedWareHouse { get; set; }

        [DataMember]
        public int iFailedWareHouse { get; set; }

        [DataMember]
        public long iTransactionId { get; set; }

        [DataMember]
        public string sDocNo { get; set; }

        [DataMember]
        public int iReqHeaderId { get; set; }

        [DataMember]
        public int iProductId { get; set; }

        [DataMember]
        public int iDate { get; set; }

        [DataMember]
        public decimal fQuantity { get; set; }

        [DataMember]
        public decimal fPassedQuantity { get; set; }

        [DataMember]
        public decimal fFailedQuantity { get; set; }

        [DataMember]
        public int iApprovedBy { get; set; }

        [DataMember]
        public string sRemarks { get; set; }

        /// <summary>
        /// Piece-level results. This list is separate from lstQuantityBreakUpQuantities below,
        /// which records quantity splits, not individual pieces.
        /// </summary>
        [DataMember]
        public List<QuantityBreakUpBody> lstQuantityBreakUpBody { get; set; }


        #region RMA

        /// <summary>
        /// The RMA group: the flag, average rate, split quantities and the FA and inventory tag
        /// values are carried together.
        /// </summary>
        [DataMember]
        public bool bRMA { get; set; }

        [DataMember]
        public decimal dAverageRate { get; set; }

        /// <summary>
        /// Each entry splits part of the quantity with its own reason, passed flag, warehouses, RMA
        /// numbers and tags. No total of dQSplityQuantity across entries is checked against
        /// fQuantity.
        /// </summary>
        [DataMember]
        public List<QuantityBreakUpQuantities> lstQuantityBreakUpQuantities { get; set; }

        [DataMember]
        public int iFATag { get; set; }

        [DataMember]
        public int iInvTag { get; set; }

        #endregion

        [DataMember]
        public QCExtraFieldsHeaders[] arrQCExtraFieldsHeaders { get; set; }

        [DataMember]
        public string[] arrReqHeaderExtra { get; set; }

        [DataMember]
        public string[] arrQuantityBreakupHeaderExtra { get; set; }

        #region Requisition Settings

        /// <summary>
        /// Tag definitions and values applied at header level. The split rows carry their own lists
        /// in lstBodyTags.
        /// </summary>
        [DataMember]
        public List<QCFocusTags> lstHeaderTags { get; set; }

        [DataMember]
        public int iUnitId { get; set; }

        [DataMember]
        public string[] arrTestDefHeaderExtra{ get; set; }

        [DataMember]
        public int iUserId { get; set; }

         /// <summary>
         /// Authorization status, held as an int here and on QCTotalCheckHeader.
         /// </summary>
         [DataMember]
        public int iAuthStatus { get; set; }

        #endregion        
    }

    #region Requistion Settings

    /// <summary>
    /// Describes one tag field: its master type, position, name, selected value, index, FA and
    /// inventory flags, mandatory flag and a text filter. Header and split rows both use it.
    /// </summary>
    [Serializable]
    [DataContract]
    public class QCFocusTags
    {
        [DataMember]
        public int iMasterType { get; set; }

        [DataMember]
        public int iPos { get; set; }

        [DataMember]
        public string MasterName { get; set; }

        [DataMember]
        public int FieldValue { get; set; }

        [DataMember]
        public string FieldName { get; set; }

        [DataMember]
        public int FieldIndex { get; set; }

        [DataMember]
        public bool FATag { get; set; }

        [DataMember]
        public bool InvTag { get; set; }

        [DataMember]
        public bool bMandatory { get; set; }

        [DataMember]
        public string sFilter { get; set; }
    }

    /// <summary>
    /// One split of a breakup quantity. It carries the reason id, split amount, passed flag, the
    /// warehouse for each outcome, RMA numbers, body tags and extra fields as id-name pairs.
    /// </summary>
    [Serializable]
    [DataContract]
    public class QuantityBreakUpQuantities
    {
        [DataMember]
        public int Id { get; set; }

        [DataMember]
        public long IHeaderId { get; set; }

        /// <summary>
        /// The reason is stored as an int id, with no text alongside it.
        /// </summary>
        [DataMember]
        public int iStandardReson { get; set; }

        [DataMember]
        public decimal dQSplityQuantity { get; set; }

        /// <summary>
        /// RMA numbers appear both as an array and as a single string. They are independent members
        /// and are not derived from each other.
        /// </summary>
        [DataMember]
        public string[] arrRMA { get; set; }

        [DataMember]
        public string sRMA { get; set; }

        [DataMember]
        public int iFailedWarehouse { get; set; }

        [DataMember]
        public bool bPassed { get; set; }

        [DataMember]
        public int iPassedWarehouse { get; set; }

        /// <summary>
        /// Body-level tags, in the same shape as QuantityBreakUpData.lstHeaderTags.
        /// </summary>
        [DataMember]
        public List<QCFocusTags> lstBodyTags { get; set; }

        [DataMember]
        public List<IdNamePair> lstBodyExtraFields { get; set; }

    }

    #endregion

    #endregion
  
   
    #region BreakDown

    /// <summary>
    /// Breakdown record for a work center: start and end dates and times, the shift, remarks, and
    /// creation and modification stamps. All dates and times are held as ints.
    /// </summary>
    [Serializable]
    [DataContract]
    public class QCBreakDownData
    {
        [DataMember]
        public int id { get; set; }
        [DataMember]
        public int iWorkcenter { get; set; }
        [DataMember]
        public int iStartDate { get; set; }
        [DataMember]
        public int iEndDate { get; set; }
        [DataMember]
        public int iStartTime { get; set; }
        [DataMember]
        public int iEndTime { get; set; }
        [DataMember]
        public string sRemarks { get; set; }
        /// <summary>
        /// iCreatedBy and iModifiedBy are strings despite their i prefix, while user ids elsewhere
        /// in this file are int.
        /// </summary>
        [DataMember]
        public string iCreatedBy { get; set; }
        [DataMember]
        public string iModifiedBy { get; set; }
        [DataMember]
        public int iCreatedDate { get; set; }
        [DataMember]
        public int iCreatedTime { get; set; }
        [DataMember]
        public int iModifiedDate { get; set; }
        [DataMember]
        public int iModifiedTime { get; set; }
        [DataMember]
        public int iShiftId { get; set; }
        [DataMember]
        public string sShiftName { get; set; }

    }
    #endregion
}
