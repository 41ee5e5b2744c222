/*
 * Declares data carriers for MRP planning, indent raising, posting, costing, file attachments and
 * issue grids. None of the types has logic, so callers set and read every value. For types marked
 * DataContract, DataContractSerializer writes only the DataMember properties. No member gives a
 * Name or Order, so the property names form the wire contract and members are written in
 * alphabetical order. DPRDetails, FileUploads and MRPIssuesData bundle lists or arrays of other
 * records so one object can travel as one message. Collection-typed members start out null, so
 * readers must check them before iterating.
 */
using System;
using System.Collections.Generic;

using System.Runtime.Serialization;
using Focus.Transactions.DataStructs;

namespace DravaTra.DataStructs
{
    /// <summary>
    /// Structure to MRP Order To Raise DPR.
    /// </summary>
    [DataContract, Serializable]
    public class MRPOrderToRaiseDPR
    {
        [DataMember]
        public bool bSelect { get; set; }
        /// <summary>
        /// iDate and dtDate are separate members, and so are iDueDate and dtDueDate. Assigning one
        /// form does not change the other, so code that fills this record must set each form its
        /// readers use.
        /// </summary>
        [DataMember]
        public int iDate { get; set; }
        [DataMember]
        public int iCustomerDueDate { get; set; }
        [DataMember]
        public int iDueDate { get; set; }
        [DataMember]
        public string sReplenishmentType { get; set; }
        [DataMember]
        public string sDocumentNo { get; set; } 
        [DataMember]
        public int iProductID { get; set; }
        [DataMember]
        public string sProductName { get; set; }
        [DataMember]
        public string sProductCode { get; set; }
        [DataMember]
        public double dQuantity { get; set; }
        /// <summary>
        /// dRemainingQuantity and dRemainingQty further down are two independent doubles. Each is
        /// serialized under its own name, and nothing here copies one into the other.
        /// </summary>
        [DataMember]
        public double dRemainingQuantity { get; set; } 
        [DataMember]
        public string sUnit { get; set; }
        [DataMember]
        public int iVendorID { get; set; }
        [DataMember]
        public long lTransactionID { get; set; }
        [DataMember]
        public int iDocumentType { get; set; }
        [DataMember]
        public int iUnitID { get; set; }
        /// <summary>
        /// The buying rate is decimal while the quantities are double, so a product such as
        /// (decimal)dQuantity * dBuyingRate needs an explicit cast. That cast throws
        /// OverflowException for a NaN, infinite or out-of-range double.
        /// </summary>
        [DataMember]
        public decimal dBuyingRate { get; set; }
        [DataMember]
        public double dRemainingQty{ get; set; }
        [DataMember]
        public int iWareHouseID { get; set; }
        [DataMember]
        public string sWarehouseName { get; set; }
        [DataMember]
        public int iIsGroup { get; set; }
        [DataMember]
        public string sProductionOrderNo { get; set; }
        /// <summary>
        /// Both production order ids are long, like iProdOrderId in MRPIssueToProductionOrder and
        /// ProductionOrderId in Costing, so copying ids between these records needs no narrowing.
        /// </summary>
        [DataMember]
        public long iProdOrderID { get; set; }
        [DataMember]
        public long iMainProdOrderID { get; set; }
        [DataMember]
        public string sRefOrderNo { get; set; }
        [DataMember]
        public int iIndentRaisedStatus { get; set; }
        [DataMember]
        public string sVoucherNo { get; set; }
        [DataMember]
        public DateTime dtDate { get; set; }
        [DataMember]
        public DateTime dtDueDate { get; set; }
        [DataMember]
        public string sOrderID { get; set; }
        [DataMember]
        public string sStatus { get; set; }
        [DataMember]
        public bool bStatus { get; set; }
        [DataMember]
        public bool bRaised { get; set; }
        [DataMember]
        public int iSlotcount { get; set; }
        [DataMember]
        public int iMRPID { get; set; }
        [DataMember]
        public long lPurchaseOrderID { get; set; }
        /// <summary>
        /// Null until assigned. DataContractSerializer writes a null list as nil rather than as an
        /// empty list, so readers get null back after a round trip.
        /// </summary>
        [DataMember]
        public List<FocusTags> lstBodyTags { get; set; }
        [DataMember]
        public int iSafetyLeadTime { get; set; }
        [DataMember]
        public long  lSalesOrderOrPIOId { get; set; }
        [DataMember]
        public int  iSalesOrder { get; set; }
        /// <summary>
        /// An array of lists: each element is its own List&lt;DocFields&gt;. Both the array and
        /// each element may be null, so a loop over the fields needs a null check at both levels.
        /// </summary>
        [DataMember]
        public List<DocFields>[] arrDocBodyFields { get; set; }
        [DataMember]
        public int iParentProductId { get; set; }
        [DataMember]
        public string sParentProductName { get; set; }
        [DataMember]
        public string sParentProductCode { get; set; }
        [DataMember]
        public int iBOMTagId { get; set; }
        [DataMember]
        public int iBOMTagValue { get; set; }
    }
    /// <summary>
    ///  Structure to FocusTags 
    /// </summary>
    [DataContract, Serializable]
    public class FocusTags
    {
        /// <summary>
        /// FieldValue is numeric while MasterName and FieldName are text, so a tag carries its
        /// value and its labels together. The three booleans below are independent, and this class
        /// enforces no combination of them.
        /// </summary>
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
    ///  Structure to DPR Details 
    /// </summary>
    [DataContract, Serializable]
    public class DPRDetails
    {
        /// <summary>
        /// The lists are independent and have no shared index. Any link between an entry in one
        /// list and an entry in another has to come from id fields such as iProductID or iVendorID.
        /// </summary>
        [DataMember]
        public List<MRPOrderToRaiseDPR> lstMRPOrderToRaiseDPR { get; set; }
        [DataMember]
        public List<MRPStockReservation> lstMRPStockReservation { get; set; } 
        [DataMember]
        public List<MRPProductsPolicyInfo> lstMRPProductDetails { get; set; } 
        /// <summary>
        /// lstVendorsHistory and lstVendorDetailsHistory share the VendorsHistory element type but
        /// are separate lists, each serialized under its own name.
        /// </summary>
        [DataMember]
        public List<VendorsHistory> lstVendorsHistory { get; set; } 
        [DataMember]
        public List<VendorsHistory> lstVendorDetailsHistory { get; set; }
    }
    /// <summary>
    ///  Structure to Vendors History
    /// </summary>
    [DataContract, Serializable]
    public class VendorsHistory
    {
        [DataMember]
        public string sVoucherNo { get; set; }
        [DataMember]
        public int iVoucherDate { get; set; }
        [DataMember]
        public int iVendorID { get; set; }
        [DataMember]
        public string sVendorName { get; set; }
        /// <summary>
        /// The member name is the serialized element name. Renaming this or any DataMember property
        /// breaks reading data written under the old name.
        /// </summary>
        [DataMember]
        public int iProdctID { get; set; }
        [DataMember]
        public DateTime dtVoucherDate { get; set; }
        [DataMember]
        public string sVendorCode { get; set; }
        [DataMember]
        public decimal dRate { get; set; }
        [DataMember]
        public string sProductName { get; set; }
        [DataMember]
        public string sProductCode { get; set; }
        [DataMember]
        public decimal dQty { get; set; }
    }
    /// <summary>
    ///  Structure to Focus 8 Posting Data
    /// </summary>
    [DataContract, Serializable]
    public class Focus8PostingBody
    {
        [DataMember]
        public int iBook { get; set; }
        [DataMember]
        public int iCode { get; set; }
        [DataMember]
        public int iUnitId { get; set; }

        [DataMember]
        public int iProductId { get; set; }
        /// <summary>
        /// Quantity and rate are decimal here, whereas MRPOrderToRaiseDPR.dQuantity is double.
        /// Filling this body from that record therefore needs a (decimal) cast, which throws
        /// OverflowException on NaN or infinity.
        /// </summary>
        [DataMember]
        public decimal dQuantity { get; set; }
        [DataMember]
        public decimal dRate { get; set; }
        [DataMember]
        public int iDueDate { get; set; }
        [DataMember]
        public List<FocusTags> Tags { get; set; }
        /// <summary>
        /// Same array-of-lists type as MRPOrderToRaiseDPR.arrDocBodyFields, so that value can be
        /// assigned across directly. The assignment shares the same lists rather than copying them.
        /// </summary>
        [DataMember]
        public List<DocFields>[] ExtraTags { get; set; }
    }   
    /// Structure to ProductList
    [DataContract, Serializable]
    public class ProductList
    {
        /// <summary>
        /// All four members are int, matching the same-named members of MRPOrderToRaiseDPR and
        /// VendorsHistory, so values copy across without conversion.
        /// </summary>
        [DataMember]
        public int iProdctID { get; set; }
        [DataMember]
        public int iVendorID { get; set; }
        [DataMember]
        public int iWareHouseID { get; set; } 
        [DataMember]
        public int iDueDate { get; set; } 

    }
    /// <summary>
    /// Has no serialization attributes, unlike most types here, so BinaryFormatter rejects it. ID
    /// and LID are separate int and long members, and setting one leaves the other at 0.
    /// </summary>
    public class IdNamepair
    {
        #region Properties

        public string Name { get; set; }
        public int ID { get; set; }
        public long LID { get; set; }
        public int ParentID { get; set; }

        #endregion
    }
    /// <summary>
    /// No serialization attributes. dQuantity is double, the same type as
    /// MRPOrderToRaiseDPR.dQuantity.
    /// </summary>
    public class MRPPolicy
    {
        #region Properties

        public double dQuantity { get; set; }
        public int iVendorID { get; set; }
        public int iProductID { get; set; }
        public int iPolicyID { get; set; }

        #endregion
    }
    public class ProductPolicyInfo
    {
        #region Properties
        public int iProductID { get; set; }
        public int iPolicyID { get; set; }
        #endregion
    }
    /// <summary>
    /// dQuantity and dAvailStock are both double, so comparing or subtracting them needs no cast.
    /// </summary>
    public class AttachedPolicyDetailstoRaise
    {
        #region Properties

        public double dQuantity { get; set; }
        public double dAvailStock { get; set; }
        public int iVendorID { get; set; }
        public int iProductID { get; set; }

        #endregion
    }
    /// <summary>
    /// Has only an empty parameterless constructor and no members, so an instance carries no data.
    /// </summary>
    public class Issues
    {
        #region Constructor
        public Issues() 
        {

        }
        #endregion
    }
    /// <summary>
    /// MRP Issue To Production Order
    /// </summary>
    [DataContract, Serializable]
    public class MRPIssueToProductionOrder
    {
        #region Data Members

        [DataMember]
        public string sProduct { get; set; }
        /// <summary>
        /// A long, like the other production order ids in this file. iUnit below is an int id,
        /// unlike the string sUnit in MRPOrderToRaiseDPR.
        /// </summary>
        [DataMember]
        public long iProdOrderId { get; set; }
        [DataMember]
        public int iProductId { get; set; }
        [DataMember]
        public string sDescription { get; set; }
        [DataMember]
        public int iUnit { get; set; }
        [DataMember]
        public double dQuantity { get; set; }
        [DataMember]
        public decimal dRate { get; set; }

        #endregion
    }
    /// <summary>
    /// Structure Costing
    /// </summary>
    [DataContract, Serializable]
    public class Costing
    {
        [DataMember]
        public long ProductionOrderId { get; set; }
        [DataMember]
        public int ProductId { get; set; }
        [DataMember]
        public decimal QtyToRecieve { get; set; }
        [DataMember]
        public decimal Rate { get; set; }
        [DataMember]
        public int iNode { get; set; }
        [DataMember]
        public decimal dQuantity { get; set; }
        [DataMember]
        public decimal dPartialReleasedQuantity { get; set; }
        /// <summary>
        /// dPrtInputCost is double while the other amounts are decimal. C# does not mix the two
        /// implicitly, so adding it to dDone or Rate needs an explicit cast.
        /// </summary>
        [DataMember]
        public double dPrtInputCost { get; set; }
        [DataMember]
        public decimal dDone { get; set; }
        [DataMember]
        public decimal dAlreadyRecieved { get; set; }
        [DataMember]
        public decimal dAlreadyRecievedOverAll { get; set; }
        [DataMember]
        public int iStatus { get; set; }
        [DataMember]
        public decimal dActualPlannedQuantityForWC { get; set; }
        [DataMember]
        public decimal dTotalPlanned { get; set; }
        [DataMember]
        public int iOutputType { get; set; }
    }
    [DataContract, Serializable]
    public class ExtraFields
    {
        [DataMember]
        public string ExtraFieldName { get; set; }
        /// <summary>
        /// Typed as Object, so DataContractSerializer writes the runtime type of the value.
        /// Primitives and strings round-trip, but other runtime types must be declared as known
        /// types, or serialization throws.
        /// </summary>
        [DataMember]
        public Object ExtraFieldValue { get; set; }
        [DataMember]
        public string ExtraFieldDefaultValue { get; set; }
        [DataMember]
        public string StringValues { get; set; }
        [DataMember]
        public int ExtraFieldIndex { get; set; }
        [DataMember]
        public int FieldType { get; set; }
        [DataMember]
        public long ProductionOrderId { get; set; }
        [DataMember]
        public int ProductId { get; set; }
        [DataMember]
        public bool IsMandatory { get; set; }
        [DataMember]
        public string VariableName { get; set; }
        [DataMember]
        public string Caption { get; set; }
    }
    /// <summary>
    /// dTotalPlannedQty is decimal, the same type as Costing.dTotalPlanned and
    /// costingstruct.dTotalPlanned, so values copy across without a cast.
    /// </summary>
    [DataContract, Serializable]
    public class TotalPlannedDetailsAtThisLevel
    {
        [DataMember]
        public long iProdOrderId { get; set; }
        [DataMember]
        public int iProcessId { get; set; }
        [DataMember]
        public int iProductId { get; set; }
        [DataMember]
        public decimal dTotalPlannedQty { get; set; }
    }
    /// <summary>
    /// Serializable without DataContract, so both DataContractSerializer and BinaryFormatter
    /// serialize its fields rather than its properties. The stored names therefore differ from the
    /// property names shown.
    /// </summary>
    [Serializable]
    public class CostingData
    {
        public int iCostCenter { get; set; }
        public int iCapacity { get; set; }
        public int iCostAccount { get; set; }
        public double dValue { get; set; }
        public double fQty { get; set; }
        public int iWorkCenter { get; set; }
        public bool bStaticValue { get; set; }
        public int iCapacityCatogeory { get; set; }
    }
    /// <summary>
    /// Same members as CostingData except that iProcessId replaces iCostCenter, so converting
    /// between the two needs a member-by-member copy.
    /// </summary>
    [Serializable]
    public class CapacityCostingData
    {
        public int iWorkCenter { get; set; }
        public int iProcessId { get; set; }
        public int iCapacity { get; set; }
        public int iCostAccount { get; set; }
        public double dValue { get; set; }
        public double fQty { get; set; }
        public bool bStaticValue { get; set; }
        public int iCapacityCatogeory { get; set; }
    }
    [Serializable]
    public class IdRateQty
    {
        /// <summary>
        /// dOutputType holds an int, the same type as Costing.iOutputType, so it copies without
        /// conversion. dQuantity is double while dRate is decimal, so their product needs a cast.
        /// </summary>
        public int iProductId { get; set; }
        public double dQuantity { get; set; }
        public decimal dRate { get; set; }
        public bool bMainProduct { get; set; }
        public long iProductionOrderID { get; set; }
        public int iProcess { get; set; }
        public double dCostPercent { get; set; }
        public int dOutputType { get; set; }
    }
    [Serializable]
    public class costingstruct
    {
        /// <summary>
        /// Public fields, not properties, each initialized to its type's default value. Removing an
        /// initializer leaves a new instance at the same 0 and false values.
        /// </summary>
        public int iProcessId= 0;
        public double dTotalProductCost = 0;
        public double dQty = 0;
        public double dCapacityCost = 0;
        public double dInputCost = 0;
        public double dPrtInputCost = 0;
        /// <summary>
        /// The only decimal among these fields, so combining it with the double totals above needs
        /// an explicit cast.
        /// </summary>
        public decimal dTotalPlanned = 0;
        public bool bStaticValue = false;
    }
    [Serializable]
    public class ProductRates
    { 
        public bool bRateType { get; set; }
        public int iIndex { get; set; }
        public int iPartyId { get; set; }
        public string strDate { get; set; }
        public int iProductId { get; set; }
        public double dQty { get; set; }
        public double dScrapQty { get; set; }
        /// <summary>
        /// A byte, so it holds 0 to 255. Assigning an int needs an explicit cast, which wraps in
        /// unchecked code: (byte)256 gives 0 and (byte)300 gives 44.
        /// </summary>
        public byte iScrapType { get; set; }
        public decimal dRate { get; set; }
    }
    [Serializable]
    public class NodeDetails
    {
        public int iNodeId { get; set; }
        /// <summary>
        /// All quantities and amounts here are decimal, unlike the double values in CostingData and
        /// CapacityCostingData.
        /// </summary>
        public decimal dDuration { get; set; }
        public decimal dQty { get; set; }
        public decimal dRate { get; set; }
        public decimal dIssueQty { get; set; }
        public int iWorkCenterId{ get; set; }
        public int iCostingAccount { get; set; }
        public bool bConsistsMultipleWorkCentres { get; set; }
    }
    [Serializable]
    public class DetailPrices
    {
        public int CostingType { get; set; }
        public int CategoryID { get; set; }
        public string CategoryName { get; set; }
        /// <summary>
        /// Double, while the DetailCosting flags below are separate members. Nothing here ties a
        /// DetailPrices entry to a DetailCosting entry except a shared CostingType value.
        /// </summary>
        public double CategoryWiseCost { get; set; }
        public bool IsCategoryCheck { get; set; }
        public int MapField { get; set; }
    }
    [Serializable]
    [DataContract]
    public class DetailCosting
    {
        [DataMember]
        public bool bSelect { get; set; }
        [DataMember]
        public int CostingType { get; set; }
        [DataMember]
        public string CostingTypeName { get; set; }
        /// <summary>
        /// ScreenField and SceenFieldId are two separate int members. ColMap below is a short, so
        /// it holds -32768 to 32767.
        /// </summary>
        [DataMember]
        public int ScreenField { get; set; }
        [DataMember]
        public int AccountToPost { get; set; }
        [DataMember]
        public int SceenFieldId { get; set; }
        [DataMember]
        public short ColMap { get; set; }
    }
    /// <summary>
    /// Declares no members, so an instance carries no data.
    /// </summary>
    public class MRPDocuments
    {

    }
    [DataContract, Serializable]
    public class FileUploads
    {
        [DataMember]
        public long lId { get; set; }
        [DataMember]
        public int iMenuId { get; set; }
        /// <summary>
        /// MRPScreen and ModuleType are enum-typed members, so their values are serialized by enum
        /// member name.
        /// </summary>
        [DataMember]
        public MRPScreens MRPScreen { get; set; }
        [DataMember]
        public long RecordId { get; set; }
        [DataMember]
        public Focus.Common.DataStructs.Module ModuleType { get; set; }
        [DataMember]
        public string sRemarks { get; set; }
        /// <summary>
        /// Null until assigned. Each FilesData entry carries its own lId alongside the lId of this
        /// upload.
        /// </summary>
        [DataMember]
        public List<FilesData> lstFilesData { get; set; }
    }
    [DataContract, Serializable]
    public class FilesData
    {
        [DataMember]
        public long lId { get; set; }
        [DataMember]
        public string sFileName { get; set; }
        /// <summary>
        /// sBase64String and vbFile are separate members that can both hold file content, and
        /// nothing here keeps them in step. Base64 text takes four characters per three bytes,
        /// rounded up, so a 10-byte file gives 16 characters.
        /// </summary>
        [DataMember]
        public string sBase64String { get; set; }
        [DataMember]
        public byte[] vbFile { get; set; }
        [DataMember]
        public int iUpdateStatus { get; set; }
        [DataMember]
        public int iCreatedBy { get; set; }
        /// <summary>
        /// Creation and modification are each split into an int date member and an int time member,
        /// stored independently.
        /// </summary>
        [DataMember]
        public int iCreatedDate { get; set; }
        [DataMember]
        public int iCreatedTime { get; set; }
        [DataMember]
        public int iModifiedBy { get; set; }
        [DataMember]
        public int iModifiedDate { get; set; }
        [DataMember]
        public int iModifiedTime { get; set; }
    }
    [DataContract, Serializable]
    public class DocRecordStatus
    {
        /// <summary>
        /// The record id is long, while the status and message are separate members that callers
        /// pair with it.
        /// </summary>
        [DataMember]
        public long iRecordId { get; set; }
        [DataMember]
        public string sMessage { get; set; }
        [DataMember]
        public int iRecordStatus { get; set; }
    }
    /// <summary>
    /// Declares no members, so an instance carries no data.
    /// </summary>
    public class MRPEnums
    {}
    [DataContract, Serializable]
    public class MRPIssuesData
    {
        #region Data Members
        /// <summary>
        /// arrHeader and arrBody are separate arrays. Their lengths are not tied to each other, and
        /// either may be null.
        /// </summary>
        [DataMember]
        public MRPIssuesHeaderGrid[] arrHeader { get; set; }
        [DataMember]
        public MRPIssuesBodyGrid[] arrBody { get; set; }
        #endregion
    }
    [DataContract, Serializable]
    public class MRPIssuesHeaderGrid
    {
        #region Data Members
        [DataMember]
        public int Id { get; set; }
        [DataMember]
        public int iParentId { get; set; }
        [DataMember]
        public string sName { get; set; }
        [DataMember]
        public bool bSelect { get; set; }
        [DataMember]
        public int iOrderStatus { get; set; }
        [DataMember]
        public int ilvl { get; set; }
        /// <summary>
        /// iStartDate is long, while the other ids and codes in this row are int.
        /// </summary>
        [DataMember]
        public long iStartDate { get; set; }
        [DataMember]
        public decimal dReceivedQuatity { get; set; }
        [DataMember]
        public int iMaterialId { get; set; }
        [DataMember]
        public int iWareHouseId { get; set; }
        /// <summary>
        /// Decimal, like dQuantity and dReceivedQuatity, so these quantities combine without casts.
        /// </summary>
        [DataMember]
        public decimal fProductionOrderQuantity { get; set; }
        [DataMember]
        public int iWIPAccount { get; set; }
        [DataMember]
        public decimal dQuantity { get; set; }
        [DataMember]
        public string sProductName { get; set; }
        [DataMember]
        public string sProductCode { get; set; }
        [DataMember]
        public int iCanIssueOn { get; set; }
        [DataMember]
        public int iWorkCenter { get; set; }
        [DataMember]
        public int iProcessId { get; set; }
        [DataMember]
        public int iProcessMasterId { get; set; }
        #endregion
    }
}
