/*
 * Declares serializable message classes that hold posting settings, row arrays, quantities and tag
 * values, with no logic of their own. Any rule about these values is kept by the code that fills
 * and reads them. ITJWPostingDetails and RFJWPostingDetails each carry header settings plus an
 * array of rows. MRPPIO nests one MRPPIOHeader and a list of MRPPIOBody rows, both tagged through
 * PIOTags, and MRPPIOXL repeats that shape with IdNamePair tag lists added. No DataMember sets
 * Name or Order, so wire names equal the property names and DataContractSerializer writes members
 * alphabetically. [Serializable] formatters store the auto-property backing fields, whose names
 * come from the property names, so renaming a property changes both payload formats.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using Focus.Common.DataStructs;
using Focus.Transactions.DataStructs;

namespace DravaTra.DataStructs
{
    /// <summary>
    /// Gathers vendor, order, voucher, account and tag settings together with the row array
    /// SaveIssueToJobWorkerData and the PODetails quantities, so a single object carries a whole
    /// posting.
    /// </summary>
    [Serializable]
    [DataContract]
    public class ITJWPostingDetails
    {
        [DataMember]
        public Int32 VendorId { get; set; }
        [DataMember]
        public String JobOrderNo { get; set; }
        [DataMember]
        public String JobOrderDate { get; set; }
        /// <summary>
        /// Typed double, while the quantities in MRPPQDetailsIssueToJobWorker are decimal. Moving a
        /// value between the two needs an explicit cast, and double keeps only about 15 to 17
        /// significant digits.
        /// </summary>
        [DataMember]
        public double ProductionQty { get; set; }
        [DataMember]
        public Boolean TrackDocBasedOnOrder { get; set; }
        [DataMember]
        public Boolean EnableInvTag { get; set; }
        [DataMember]
        public Boolean WarehousewiseProduction { get; set; }
        [DataMember]
        public String ProductionOrderNo { get; set; }
        [DataMember]
        public Int32 JobOrderId { get; set; }
        [DataMember]
        public Int32 PostingVoucherType { get; set; }
        [DataMember]
        public String VoucherSeries { get; set; }
        /// <summary>
        /// No collection property in these classes has an initializer. A new instance, or a payload
        /// that omits the member, leaves it null, so readers must test for null before iterating.
        /// </summary>
        [DataMember]
        public MRPIssueToJobWorker[] SaveIssueToJobWorkerData { get; set; }
        [DataMember]
        public String sVoucherNo { get; set; }
        [DataMember]
        public Int32 iLoginHandle { get; set; }
        [DataMember]
        public String sWarehouseTagName { get; set; }
        [DataMember]
        public Boolean bIssueToJobWorker { get; set; }
        [DataMember]
        public Boolean bEnablePostingForCost { get; set; }
        [DataMember]
        public Int32 iStockAccount { get; set; }
        [DataMember]
        public Int32 iWipAccount { get; set; }
        [DataMember]
        public Boolean bPostIndividualJVForIssueAndReceipt { get; set; }
        [DataMember]
        public Boolean bPickStockAccountFromProduct { get; set; }
        [DataMember]
        public Int32 iJVIssueVoucher { get; set; }
        /// <summary>
        /// Header tags are a flat array.
        /// </summary>
        [DataMember]
        public FocusTags[] arrFocusHeaderTags { get; set; }
        /// <summary>
        /// Body tags are an array of lists, so each element holds its own FocusTags list and may
        /// itself be null.
        /// </summary>
        [DataMember]
        public List<FocusTags>[] arrFocusBodyTags { get; set; }
        [DataMember]
        public int iUserId { get; set; }
        [DataMember]
        public Int32 iFATag { get; set; }
        [DataMember]
        public Int32 iInvTag { get; set; }
        [DataMember]
        public Boolean bEnableRMA { get; set; }
        /// <summary>
        /// Production order quantities travel beside the row array. Nothing in this class keeps the
        /// two collections the same length or in the same order.
        /// </summary>
        [DataMember]
        public List<MRPPQDetailsIssueToJobWorker> PODetails { get; set; }
        [DataMember]
        public bool bCostingBasedonIssuedQuantityinJobWorker { get; set; }
        [DataMember]
        public DocFields[] arrDocFields { get; set; }
        /// <summary>
        /// Same array-of-lists shape as arrFocusBodyTags, with DocFields in place of tags.
        /// </summary>
        [DataMember]
        public List<DocFields>[] arrDocBodyFields { get; set; }
        [DataMember]
        public Int32 iProcessId { get; set; }
    }

    [Serializable]
    [DataContract]
    public class MRPPQDetailsIssueToJobWorker
    {
		/// <summary>
		/// Typed long, wider than the Int32 iProductionOrderId in JobOrderPOQtys and
		/// ProductionPlanManualPO. Copying it there needs an explicit cast, which in an unchecked
		/// context wraps any value above 2,147,483,647 to a negative number.
		/// </summary>
		[DataMember]
        public long ProductionOrderID { get; set; }
        /// <summary>
        /// Decimal arithmetic is exact for these base-ten quantities: 0.1 + 0.2 gives exactly 0.3,
        /// where the double ProductionQty on ITJWPostingDetails gives 0.30000000000000004.
        /// </summary>
        [DataMember]
        public decimal ProductionQty { get; set; }
        [DataMember]
        public decimal ActualQty { get; set; }
    }
    /// <summary>
    /// Has no members and neither DataContract nor Serializable, so an instance carries no data.
    /// </summary>
    public class MRPJobOrderReceiptsData
    {
    }
    [Serializable]
    [DataContract]
    public class RFJWBody
    {
        /// <summary>
        /// Typed Int64, matching MRPPQDetailsIssueToJobWorker.ProductionOrderID rather than the
        /// Int32 id in JobOrderPOQtys.
        /// </summary>
        [DataMember]
        public Int64 iProductionOrderId { get; set; }
        [DataMember]
        public Int32 iProcessId { get; set; }
        [DataMember]
        public string sProcessName { get; set; }
        [DataMember]
        public Int32 iProductId { get; set; }
        [DataMember]
        public string sProductionOrderNo { get; set; }
        [DataMember]
        public string sProductName { get; set; }
        [DataMember]
        public string sProductCode { get; set; }
        /// <summary>
        /// These receipt quantities are independent decimals. The class does not derive
        /// dQtyToRecieve from dIssuedQty and dAlreadyRecievedQty, so any such balance is left to
        /// the code that fills the row.
        /// </summary>
        [DataMember]
        public decimal dAlreadyRecievedQty { get; set; }
        [DataMember]
        public decimal dDefaultRecievedQty { get; set; }
        [DataMember]
        public decimal dActualQty { get; set; }
        [DataMember]
        public decimal dQtyToRecieve { get; set; }
        [DataMember]
        public decimal dIssuedQty { get; set; }
        [DataMember]
        public string sBatchNo { get; set; }
        [DataMember]
        public Int32 iExpiry { get; set; }
        /// <summary>
        /// A date held as text, with no format enforced. Parsing and comparison depend on whatever
        /// format the sender used.
        /// </summary>
        [DataMember]
        public string sDate { get; set; }
        [DataMember]
        public Int32 iWarehouseId { get; set; }
        [DataMember]
        public Int32 iTestQC { get; set; }
        [DataMember]
        public Int32 iAllottedTo { get; set; }
        [DataMember]
        public decimal dFrequency { get; set; }
        [DataMember]
        public Int32 iParentWarehouse { get; set; }
        [DataMember]
        public string sSalesOrder { get; set; }
        [DataMember]
        public Int32 iType { get; set; }
        [DataMember]
        public Boolean bStatus { get; set; }
        [DataMember]
        public decimal dAlteredQty { get; set; }
        [DataMember]
        public string sVoucherNo { get; set; }
        [DataMember]
        public Int32 iHeaderId { get; set; }
        [DataMember]
        public Int32 iBodyId { get; set; }
        [DataMember]
        public Int32 iUnitId { get; set; }
        [DataMember]
        public string sRMA { get; set; }
        [DataMember]
        public Boolean bNoRMA { get; set; }
        [DataMember]
        public Boolean bRMAExists { get; set; }
        /// <summary>
        /// dRate is decimal but dJobOrderCost is double, so combining them, for example rate times
        /// quantity against cost, needs an explicit conversion.
        /// </summary>
        [DataMember]
        public decimal dRate { get; set; }
        [DataMember]
        public double dJobOrderCost { get; set; }
        [DataMember]
        public Int32 iIsQC { get; set; }
        [DataMember]
        public Int32 iQCCount { get; set; }
        [DataMember]
        public decimal dActualRaisedQty { get; set; }
        [DataMember]
        public bool bRaiseQC { get; set; }
        /// <summary>
        /// Null unless set, and its length is not tied to any other member.
        /// </summary>
        [DataMember]
        public Double[] arrDetailRates { get; set; }
        [DataMember]
        public Int32 iWorkcenterId { get; set; }
        [DataMember]
        public bool bIsClose { get; set; }
        [DataMember]
        public bool bJOStatus { get; set; }
        /// <summary>
        /// Elements are typed object. DataContractSerializer can round-trip only contents whose
        /// runtime types are primitives or registered known types, and any other type fails at
        /// serialization.
        /// </summary>
        [DataMember]
        public List<object[]> objTags { get; set; }
        [DataMember]
        public string sRefOrderNo { get; set; }
    }

    /// <summary>
    /// Holds the receipt counterpart of ITJWPostingDetails with prefixed names such as sJobOrderNo
    /// for JobOrderNo. Because wire names follow property names, a payload written for one class
    /// does not fill the matching members of the other without mapping.
    /// </summary>
    [Serializable]
    [DataContract]
    public class RFJWPostingDetails
    {
        [DataMember]
        public string sJobOrderNo { get; set; }
        [DataMember]
        public Int32 iShift { get; set; }
        [DataMember]
        public string sJobOrderDate { get; set; }
        [DataMember]
        public Int32 iJobOrderId { get; set; }
        [DataMember]
        public Int32 iVendorId { get; set; }
        [DataMember]
        public FocusTags[] arrFocusHeaderTags { get; set; }
        [DataMember]
        public List<FocusTags>[] arrFocusBodyTags { get; set; }
        [DataMember]
        public int iUserId { get; set; }
        [DataMember]
        public Int32 iFATag { get; set; }
        [DataMember]
        public Int32 iInvTag { get; set; }
        [DataMember]
        public Boolean bTrackDocBasedOnOrder { get; set; }
        [DataMember]
        public Boolean bEnableInvTag { get; set; }
        [DataMember]
        public Boolean bWarehousewiseProduction { get; set; }
        [DataMember]
        public Int32 iPostingVoucherType { get; set; }
        [DataMember]
        public string sVoucherSeries { get; set; }
        /// <summary>
        /// Serialized under the property name exactly as spelled, so any client must match that
        /// name character for character.
        /// </summary>
        [DataMember]
        public RFJWBody[] RececiptsFromJobWorkerData { get; set; }
        [DataMember]
        public String sVoucherNo { get; set; }
        [DataMember]
        public Int32 iLoginHandle { get; set; }
        [DataMember]
        public String sWarehouseTagName { get; set; }
        [DataMember]
        public Int32 iStockAccount { get; set; }
        [DataMember]
        public Int32 iWipAccount { get; set; }
        [DataMember]
        public Boolean bPostIndividualJVForIssueAndReceipt { get; set; }
        [DataMember]
        public Boolean bPickStockAccountFromProduct { get; set; }
        [DataMember]
        public Int32 iJVIssueVoucher { get; set; }
        [DataMember]
        public Boolean bEnableRMA { get; set; }
        [DataMember]
        public bool bCostingBasedonIssuedQuantityinJobWorker { get; set; }
        [DataMember]
        public DocFields[] arrDocFields { get; set; }
        [DataMember]
        public List<DocFields>[] arrDocBodyFields { get; set; }
    }

    [Serializable]
    [DataContract]
    public class JobOrderPOQtys
    {
        /// <summary>
        /// Typed Int32, so a long production order id from RFJWBody or MRPPQDetailsIssueToJobWorker
        /// must be narrowed before it fits here.
        /// </summary>
        [DataMember]
        public Int32 iProductionOrderId { get; set; }
        [DataMember]
        public Int32 ijobOrderId { get; set; }
        /// <summary>
        /// The initializer runs only when the class is constructed in code. DataContractSerializer
        /// creates instances without running initializers, so a payload that omits bResult yields
        /// false, not true.
        /// </summary>
        [DataMember]
        public bool bResult { get; set; } = true;
        [DataMember]
        public decimal dTotalRelesaedQty { get; set; }
        [DataMember]
        public decimal dAlreadyReceivedQty { get; set; }
    }

    [Serializable]
    [DataContract]
    public class MRPPIO
    {
        /// <summary>
        /// One header and a list of body rows. lstBody starts null, not empty.
        /// </summary>
        [DataMember]
        public MRPPIOHeader header { get; set; }
        [DataMember]
        public List<MRPPIOBody> lstBody { get; set; }
        [DataMember]
        public int iUserId { get; set; }
    }
    [Serializable]
    [DataContract]
    public class MRPPIOHeader
    {
        [DataMember]
        public Int32 iPIOId { get; set; }
        [DataMember]
        public String sDocNo { get; set; }
        /// <summary>
        /// The date exists both as an Int32 and as the DateTime below. The class does not keep the
        /// two in step, so code that sets one must also set the other.
        /// </summary>
        [DataMember]
        public Int32 iDate { get; set; }
        /// <summary>
        /// When unset, a DateTime defaults to DateTime.MinValue, which is still a valid value and
        /// is serialized as such.
        /// </summary>
        [DataMember]
        public DateTime DocumentDate { get; set; }
        [DataMember]
        public DateTime DocumentDueDate { get; set; }
        [DataMember]
        public List<PIOTags> arrTagsValues { get; set; }
        /// <summary>
        /// An Int32 counterpart of DocumentDueDate, likewise kept in step only by callers.
        /// </summary>
        [DataMember]
        public Int32 iDocumentDuedate { get; set; }
        [DataMember]
        public Int32 iAuthStatus { get; set; }
    }
    [Serializable]
    [DataContract]
    public class MRPPIOBody
    {
        [DataMember]
        public Int32 iDetailId { get; set; }
        [DataMember]
        public Int32 iPIOId { get; set; }
        [DataMember]
        public Int32 iProductId { get; set; }
        [DataMember]
        public decimal dQuantity { get; set; }
        [DataMember]
        public decimal dQuantityInBase { get; set; }
        [DataMember]
        public Int32 iUnit { get; set; }
        [DataMember]
        public Int32 iInvTag { get; set; }
        [DataMember]
        public Int32 iDueDate { get; set; }
        /// <summary>
        /// Typed Int64, unlike the Int32 ids elsewhere in this header and row.
        /// </summary>
        [DataMember]
        public Int64 iProdOrderId { get; set; }
        [DataMember]
        public List<PIOTags> arrPIOTags { get; set; }
        /// <summary>
        /// Typed Int32, not bool, so it can hold values other than 0 and 1.
        /// </summary>
        [DataMember]
        public Int32 bStatus { get; set; }
        [DataMember]
        public decimal dActualQuantity { get; set; }
        [DataMember]
        public Int32 iActualDueDate { get; set; }
        [DataMember]
        public Boolean bRePlanRequired { get; set; }
        [DataMember]
        public Boolean bRePlanCompleted { get; set; }
        /// <summary>
        /// Typed Int16, so values above 32,767 do not fit without a cast.
        /// </summary>
        [DataMember]
        public Int16 iUpdateStatus { get; set; }
        [DataMember]
        public Boolean IsPlanned { get; set; }
        [DataMember]
        public Int32 iFaTag { get; set; }
        [DataMember]
        public List<IdNamePair> lstExtraInfoData { get; set; }
        [DataMember]
        public string ItemCode { get; set; }
        [DataMember]
        public string ItemName { get; set; }
    }
    /// <summary>
    /// One tag id and value pair keyed by iDetailId. It is shared by header arrTagsValues and body
    /// arrPIOTags, so a change to it affects both.
    /// </summary>
    [Serializable]
    [DataContract]
    public class PIOTags
    {
        [DataMember]
        public Int32 iDetailId { get; set; }
        [DataMember]
        public Int32 iTagId { get; set; }
        [DataMember]
        public Int32 iTagValue { get; set; }
    }

    /// <summary>
    /// A flat result row carrying document, product, quantity and date values.
    /// </summary>
    [Serializable]
    [DataContract]
    public class SearchPIOData
    {
        [DataMember]
        public String sDocNo { get; set; }
        [DataMember]
        public String sProductName { get; set; }
        [DataMember]
        public String sProductCode { get; set; }
        [DataMember]
        public decimal dQuantity { get; set; }
        [DataMember]
        public DateTime DocumentDate { get; set; }
        [DataMember]
        public DateTime DocumentDueDate { get; set; }
        /// <summary>
        /// An Int32 count carried on the row itself, separate from the row's other values.
        /// </summary>
        [DataMember]
        public Int32 iTotalRecord { get; set; }

    }
    /// <summary>
    /// Reports one outcome as a success flag with a message and document number. Nothing enforces
    /// that strErrorMessage is set only when bSucceed is false.
    /// </summary>
    [Serializable]
    [DataContract]
    public class PIOXLStatus
    {
        [DataMember]
        public bool bNewDocNo { get; set; }
        [DataMember]
        public String sDocNo { get; set; }
        [DataMember]
        public bool bSucceed { get; set; }
        [DataMember]
        public string strErrorMessage { get; set; }
    }
    /// <summary>
    /// Same shape as MRPPIO, with XL header and body types in place of the plain ones.
    /// </summary>
    [Serializable]
    [DataContract]
    public class MRPPIOXL
    {
        [DataMember]
        public MRPPIOHeaderXL header { get; set; }
        [DataMember]
        public List<MRPPIOBodyXL> lstBody { get; set; }
        [DataMember]
        public int iUserId { get; set; }
    }
    /// <summary>
    /// Matches MRPPIOHeader except that iAuthStatus is absent and lstHeaderTags is added.
    /// </summary>
    [Serializable]
    [DataContract]
    public class MRPPIOHeaderXL
    {
        [DataMember]
        public Int32 iPIOId { get; set; }
        [DataMember]
        public String sDocNo { get; set; }
        [DataMember]
        public Int32 iDate { get; set; }
        [DataMember]
        public DateTime DocumentDate { get; set; }
        [DataMember]
        public DateTime DocumentDueDate { get; set; }
        [DataMember]
        public List<PIOTags> arrTagsValues { get; set; }
        [DataMember]
        public Int32 iDocumentDuedate { get; set; }
        /// <summary>
        /// An IdNamePair list held beside arrTagsValues. The two tag lists are independent, and the
        /// class does not reconcile them.
        /// </summary>
        [DataMember]
        public List<IdNamePair> lstHeaderTags { get; set; }
    }
    /// <summary>
    /// Matches MRPPIOBody with lstBodyTags added, so code that copies between the two types must
    /// handle that extra list.
    /// </summary>
    [Serializable]
    [DataContract]
    public class MRPPIOBodyXL
    {
        [DataMember]
        public Int32 iDetailId { get; set; }
        [DataMember]
        public Int32 iPIOId { get; set; }
        [DataMember]
        public Int32 iProductId { get; set; }
        [DataMember]
        public decimal dQuantity { get; set; }
        [DataMember]
        public decimal dQuantityInBase { get; set; }
        [DataMember]
        public Int32 iUnit { get; set; }
        [DataMember]
        public Int32 iInvTag { get; set; }
        [DataMember]
        public Int32 iDueDate { get; set; }
        [DataMember]
        public Int64 iProdOrderId { get; set; }
        [DataMember]
        public List<PIOTags> arrPIOTags { get; set; }
        [DataMember]
        public Int32 bStatus { get; set; }
        [DataMember]
        public decimal dActualQuantity { get; set; }
        [DataMember]
        public Int32 iActualDueDate { get; set; }
        [DataMember]
        public Boolean bRePlanRequired { get; set; }
        [DataMember]
        public Boolean bRePlanCompleted { get; set; }
        [DataMember]
        public Int16 iUpdateStatus { get; set; }
        [DataMember]
        public Boolean IsPlanned { get; set; }
        [DataMember]
        public Int32 iFaTag { get; set; }
        [DataMember]
        public List<IdNamePair> lstExtraInfoData { get; set; }
        [DataMember]
        public List<IdNamePair> lstBodyTags { get; set; }
        [DataMember]
        public string ItemCode { get; set; }
        [DataMember]
        public string ItemName { get; set; }
    }

    /// <summary>
    /// Holds a name, code, id and extra info value for one master record, each an independent
    /// value.
    /// </summary>
    [Serializable]
    [DataContract]
    public class MastersIdNameCode
    {
        [DataMember]
        public string sName { get; set; }
        [DataMember]
        public string sCode { get; set; }
        [DataMember]
        public int iMasterId { get; set; }
        [DataMember]
        public int iExtraInfo { get; set; }
    }
}
