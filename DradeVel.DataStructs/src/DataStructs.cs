/*
 * Plain data holders with public auto-properties and no methods, carrying values named after
 * vouchers, masters, GST taxes, e-invoices and e-way bills between layers. Several classes nest
 * others. EInvoiceAPICall joins an EInvoiceAPI header, a string body and a GenEInvoiceData record.
 * EInvoiceAPICallResponse carries status fields plus nested response objects. RCMDeleteW and
 * RCMExceedW pair a voucher with ClsRMCVoucherData rows. No property has an initializer, so
 * strings, lists and nested objects start as null and numbers and bools start at zero or false,
 * and nothing validates or links related fields.
 */
using System.Collections.Generic;
using System.Xml.Serialization;
using System.Windows.Controls;
using System.Windows;


namespace DradeVel.DataStructs
{
    /// <summary>
    /// A flat row of voucher, customer, amount and acknowledgement fields with no nesting; dates
    /// such as VoucherDate, AckDt and EWBGenDt are strings, so parsing and format are left to
    /// whoever fills or reads them.
    /// </summary>
    public class BulkEInvoiceData
    {
        public int VType { get; set; }
        public string VoucherNo { get; set; }
        public string VoucherDate { get; set; }
        public string VoucherName { get; set; }
        /// <summary>
        /// VoucherType is a separate int from VType; the class does not tie them, so each must be
        /// set on its own.
        /// </summary>
        public int VoucherType { get; set; }
        /// <summary>
        /// Suspended and ServiceItemsOnly are ints rather than bools, so readers compare numbers,
        /// and an unset row reads 0.
        /// </summary>
        public int Suspended { get; set; }
        public int SNo { get; set; }
        public string CustomerName { get; set; }
        public string CustomerGSTIN { get; set; }
        public decimal TaxableValue { get; set; }
        public decimal Discount { get; set; }
        public decimal RoundOff { get; set; }
        public int HeaderId { get; set; }
        public int BodyId { get; set; }
        public string AckNo { get; set; }
        public string AckDt { get; set; }
        public string IRNNumber { get; set; }
        public string EWBNumber { get; set; }
        /// <summary>
        /// EWBDistance is an int, so a fractional distance cannot be held and an unset value reads
        /// 0 rather than missing.
        /// </summary>
        public int EWBDistance { get; set; }
        public string EWBGenDt { get; set; }
        public string EWBValiduptoDt { get; set; }
        public string EWBCancelDt { get; set; }
        public int TransactionType { get; set; }
        public string EINVCancelDt { get; set; }
        public string EINVReason { get; set; }
        public int TypeofTaxpayers { get; set; }
        /// <summary>
        /// iSupplyType and SupplyType are independent properties; setting the int does not update
        /// the string, or the reverse.
        /// </summary>
        public int iSupplyType { get; set; }
        public string SupplyType { get; set; }
        public int ExportMap { get; set; }
        public int ExportType { get; set; }
        public string BusinessType { get; set; }
        public int NNEType { get; set; }
        public int ServiceItemsOnly { get; set; }

    }

    /// <summary>
    /// Company preference record: identity fields, a preferred state and city, and a block of
    /// Dispatch-prefixed fields that are all strings except DispatchPin.
    /// </summary>
    public class EInvoicePreferencesData
    {
        public int iCDId { get; set; }
        public int iCompanyId { get; set; }
        public string sCompanyCode { get; set; }
        public string sCompanyName { get; set; }
        public string sLegalName { get; set; }
        public string GSTIN { get; set; }
        public string sPrefStateName { get; set; }
        /// <summary>
        /// iPrefStateMasterId and sPrefStateName are set independently, so nothing stops them from
        /// disagreeing.
        /// </summary>
        public int iPrefStateMasterId { get; set; }
        public string sPrefCityName { get; set; }
        public string DispatchGstin { get; set; }
        public string DispatchNm { get; set; }
        public string DispatchLglNm { get; set; }
        public string DispatchTrdNm { get; set; }
        public string DispatchAddr1 { get; set; }
        public string DispatchAddr2 { get; set; }
        public string DispatchLoc { get; set; }
        public string DispatchDst { get; set; }
        /// <summary>
        /// DispatchPin is an int, so it reads 0 when unset and keeps no leading zeros; any
        /// fixed-width text form has to be rebuilt by the caller.
        /// </summary>
        public int DispatchPin { get; set; }
        public string DispatchStcd { get; set; }
        public string DispatchPh { get; set; }
        public string DispatchEm { get; set; }
        public string PrefMobileNo { get; set; }
    }

    /// <summary>
    /// E-invoice fields (sEInv prefix with iStatus) and e-way bill fields (sEWayBill prefix with
    /// iEWayBillStatus) sit side by side; the two status ints are separate, so one can change
    /// without the other.
    /// </summary>
    public class GenEInvoiceData
    {
        public int iId { get; set; }
        public int iVoucherType { get; set; }
        public string sVoucherNo { get; set; }
        public string sEInvAckNo { get; set; }
        public string sEInvAckDt { get; set; }
        public string sEInvIRN { get; set; }
        /// <summary>
        /// The signed invoice and signed QR code are kept as plain strings; this class does no
        /// decoding into SignedQRCode_JWS or any other shape.
        /// </summary>
        public string sEInvSignedInvoice { get; set; }
        public string sEInvSignedQRCode { get; set; }
        public string sEInvCancelDate { get; set; }
        public string sEInvCancelReason { get; set; }
        public int iStatus { get; set; }
        public string sEWayBillNo { get; set; }
        public string sEWayBillGenDt { get; set; }
        public string sEWayBillValiduptoDt { get; set; }
        public string sEWayBillCancelDate { get;  set; }
        public string sEWayBillCancelReason { get; set; }
        public int iEWayBillStatus { get; set; }

        public int iGenType { get; set; }
    }

    /// <summary>
    /// If serialized by property name, Irn, CnlRsn and CnlRem become the keys exactly as written,
    /// so renaming a property changes the output.
    /// </summary>
    public class CancelEInvoiceData
    {
     public string Irn { get; set; }
     public string CnlRsn { get; set; }
     public string CnlRem { get; set; }
    }

   /// <summary>
   /// Same three-string shape as CancelEInvoiceData but with different names, so the two classes do
   /// not map onto each other by name when serialized.
   /// </summary>
   public  class CancelEWaybillData
   {
    public string ewbNo { get; set; }
    public string cancelRsnCode { get; set; }
    public string cancelRmrk { get; set; }
   }
   

    /// <summary>
    /// Request header holding voucher identity, company GSTIN and the sUserName, sPassword,
    /// sClientId and sClientSecret credentials as public strings, so any serializer or logger that
    /// walks public properties emits them too.
    /// </summary>
    public class EInvoiceAPI
    {
        /// <summary>
        /// iFocusCDID is a long while the other ids in this file are int; assigning it into an int
        /// needs an explicit cast, which can truncate large values.
        /// </summary>
        public long iFocusCDID { get; set; }
        public int iVoucherType { get; set; }
        public string sVoucherNo { get; set; }
        public string sCompanyCode { get; set; }
        public string sGSTIN { get; set; }
        public string sUserName { get; set; }
        public string sPassword { get; set; }
        public string sClientId { get; set; }
        public string sClientSecret { get; set; }
        /// <summary>
        /// sAPIaction is a free string; no set of allowed values is enforced here.
        /// </summary>
        public string sAPIaction { get; set; }

    }

    public class EInvoiceInfoDtl
    {
        public string InfCd { get; set; }
        public string Desc { get; set; }
    }

    /// <summary>
    /// data is typed object, so any decoded payload fits but readers must cast or inspect it; iss
    /// uses the JWT issuer claim name.
    /// </summary>
    public class SignedQRCode_JWS
    {
        public object data { get; set; }
        public string iss { get; set; }
    }
    /// <summary>
    /// Bundles one request: sHeader carries identity and credentials, sBody the payload already as
    /// text, and GenEInvData the voucher record.
    /// </summary>
    public class EInvoiceAPICall
    {
        public EInvoiceAPI sHeader { get; set; }
        public string sBody { get; set; }
        public GenEInvoiceData GenEInvData { get; set; }

    }

    /// <summary>
    /// Outcome of a call: two int status fields, a message, Irn, ACKNo and SignedInvoice as
    /// strings, and two nested responses; bEWayBill is a separate flag, and nothing forces the
    /// filled nested response to agree with it.
    /// </summary>
    public class EInvoiceAPICallResponse
    {
        public int iStatus { get; set; }
        public int status_from { get; set; }
        public string message { get; set; }
        public string Irn { get; set; }
        public string ACKNo { get; set; }
        public string SignedInvoice { get; set; }

      public bool bEWayBill { get; set; }

        /// <summary>
        /// Both nested properties share their type's name, so in code using this class, the
        /// identifier may resolve to the property or the type depending on context.
        /// </summary>
        public EInvoiceAPIResponse EInvoiceAPIResponse { get; set; }
        public EWBResponse EWBResponse { get; set; }
    }

    /// <summary>
    /// Same shape as METagInfo except that the first int is iSupplyNoteType instead of
    /// iMasterTypeId; EInvoiceMasterCheck carries one of each, so values must be copied field by
    /// field between them.
    /// </summary>
    public class HeaderInfo
    {
        public int iSupplyNoteType { get; set; }
        public string sMasterName { get; set; }
        public int iMasterId { get; set; }
        public string sGSTIN { get; set; }
    }

    public class METagInfo
    {
        public int iMasterTypeId { get; set; }
        public string sMasterName { get; set; }
        public int iMasterId { get; set; }
        public string sGSTIN { get; set; }
    }
    /// <summary>
    /// Groups a list of EInvoiceMasterData with one METagInfo and one HeaderInfo under an int tag
    /// type; callers set or null-check the list before iterating.
    /// </summary>
    public class EInvoiceMasterCheck
    {
        public int iEInvoiceTagType { get; set; }
        public List<EInvoiceMasterData> EInvoiceMasterData { get; set; }
        public METagInfo METagInfo { get; set; }
        public HeaderInfo HeaderInfo { get; set; }

    }
    /// <summary>
    /// All strings except iTyp, an int kept next to DocTyp and SupTyp with no link between them.
    /// </summary>
    public class EInvoiceTranDtls
    {
        public string SupTyp { get; set; }
        public string RegRev { get; set; }
        public string EcmGstin { get; set; }
        public int iTyp { get; set; }
        public string DocTyp { get; set; }
    }
    /// <summary>
    /// One note line tied to a header (iHeaderId) and body (iBodyId), with adjusted invoice details
    /// and, for each tax, an amount and a rate as separate decimals that are never computed from
    /// each other here.
    /// </summary>
    public class EInvoiceCNDNDtls
    {
        public int iHeaderId { get; set; }
        public int iBodyId { get; set; }
        public int VType { get; set; }
        public string InvNo { get; set; }
        /// <summary>
        /// InvDate is a string and iDate an int on the same row; they are set independently, so
        /// callers keep them in step.
        /// </summary>
        public string InvDate { get; set; }
        public int iDate { get; set; }
        public string BusinessType { get; set; }
        public int TypeofTaxpayers { get; set; }
        public string AdjInvVt { get; set; }
        public string AdjInvNo { get; set; }
        public decimal AdjInvValue { get; set; }
        public string AdjInvDate { get; set; }
        public decimal InvValue { get; set; }
        /// <summary>
        /// Rate sits alongside CGSTRate, SGSTRate, IGSTRate and CessRate; the class sums nothing,
        /// so any relation among them holds only if the filler sets it.
        /// </summary>
        public decimal Rate { get; set; }
        public decimal TaxableValue { get; set; }
        public decimal CGST { get; set; }
        public decimal SGST { get; set; }
        public decimal IGST { get; set; }
        public decimal Cess { get; set; }
        public decimal CGSTRate { get; set; }
        public decimal SGSTRate { get; set; }
        public decimal IGSTRate { get; set; }
        public decimal CessRate { get; set; }
        public int InclusiveTax { get; set; }
        public string Units { get; set; }
        public string FUnits { get; set; }
        public string HSN { get; set; }
        public string Product { get; set; }
        public string ProductCode { get; set; }
        public int iProductCategory { get; set; }
        public string ProductCategory { get; set; }
        public string ProductType { get; set; }
        public string IsServc { get; set; }
        /// <summary>
        /// iReverseCharge with ReverseCharge, and iNoteSupplyType with NoteSupplyType, each pair an
        /// int with a string stored separately.
        /// </summary>
        public int iReverseCharge { get; set; }
        public string ReverseCharge { get; set; }
        public int iNoteSupplyType { get; set; }
        public string NoteSupplyType { get; set; }
        /// <summary>
        /// OtherCharges is an int here but a decimal in ClsNotesTaxRates and ClsReturnsTax; copying
        /// from those needs an explicit conversion, and a cast drops the fraction, e.g. 12.75m
        /// becomes 12.
        /// </summary>
        public int OtherCharges { get; set; }
    }

    /// <summary>
    /// Describes one report column: caption, column name, source table with its key, and a join
    /// table with its key, all as strings, plus a bCustField flag; the class does not check that
    /// these names exist.
    /// </summary>
    public class GSTRReportBody
    {
        public int iRBId { get; set; }
        public int iReportId { get; set; }
        public int iFieldId { get; set; }
        public bool bCustField { get; set; }
        public string sCaption { get; set; }
        public string sColumn { get; set; }
        public string sTableName { get; set; }
        public string sTablePkey { get; set; }
        public string sJoinTableName { get; set; }
        public string sJoinPKey { get; set; }
        public int iHBSFM { get; set; }
    }

    public class TagDetails
    {
        public string TableName { get; set; }
        public string MasterName { get; set; }
    }

    /// <summary>
    /// Note tax row with document, invoice and party fields, per-tax decimal amounts, and three
    /// footer adjustments, each held as a decimal amount plus an int flag
    /// (RoundOff/bFooterRoundOff, OtherCharges/bFooterOthChg, Discount/bFooterDiscount).
    /// </summary>
    public class ClsNotesTaxRates
    {
        public int iDocDate { get; set; }
        /// <summary>
        /// The invoice date appears as int iInvDate and string sInvoiceDate, held separately with
        /// nothing keeping them equal.
        /// </summary>
        public string sInvioceNo { get; set; }
        public int iInvDate { get; set; }
        public string sInvoiceDate { get; set; }
        public int iBook { get; set; }
        public int iSubLedger { get; set; }
        public int iCode { get; set; }
        public int iBusinessTypes { get; set; }
        public decimal dInvoiceValue { get; set; }
        public int iInclusiveTax { get; set; }
        public int iStateCode { get; set; }
        public int iProduct { get; set; }
        public string sProductName { get; set; }
        public decimal CGST { get; set; }
        public decimal SGST { get; set; }
        public decimal IGST { get; set; }
        public decimal Cess { get; set; }
        public decimal GSTRate { get; set; }
        public decimal dCRDRAmount { get; set; }
        public int iTypeofPurchase { get; set; }
        public int iReasonForIssuingNote { get; set; }
        public int iPlaceofSupply { get; set; }
        public string sAbbr { get; set; }
        public string sVNo { get; set; }
        public int iNoteSupplyType { get; set; }
        public int iCDUnits { get; set; }

        /// <summary>
        /// iOtherCharges is an int next to the decimal OtherCharges; the two are independent.
        /// </summary>
        public int iOtherCharges { get; set; }
        public decimal RoundOff { get; set; }
        /// <summary>
        /// The b-prefixed footer flags are ints, not bools, so 0 is the unset value and readers
        /// compare numerically.
        /// </summary>
        public int bFooterRoundOff { get; set; }
        public decimal OtherCharges { get; set; }
        public int bFooterOthChg { get; set; }
        public decimal Discount { get; set; }
        public int bFooterDiscount { get; set; }


    }
    public class CLsCreditNotesBT
    {
        public int iVoucherType { get; set; }
        public string sSectionName { get; set; }
    }

    /// <summary>
    /// An amount, iPOS, an item id and four tax amounts as decimals; no total is derived from them
    /// here.
    /// </summary>
    public class CLsPaymentsRVReceiptsDetails
    {
        public decimal dVAmount { get; set; }
        public int iPOS { get; set; }
        public int iItemId { get; set; }
        public decimal dCGST { get; set; }
        public decimal dSGST { get; set; }
        public decimal dIGST { get; set; }
        public decimal dCess { get; set; }
    }

    public class clsMastersData
    {
        public int iMasterId { get; set; }
        public string GSTIN { get; set; }
        public int iStateCode { get; set; }
        public int iCountry { get; set; }
        public string sCountry { get; set; }
        public string sCode { get; set; }
        public int iBusinessType { get; set; }
        public int iTaxPayer { get; set; }
        public string HSNSAC { get; set; }
        public int iBaseUnit { get; set; }
        public int iPrdCategory { get; set; }

    }

   

    /// <summary>
    /// Differs from clsMastersData: iMasterId is a string, the country is split into sCountry and
    /// iCountryCode, and name and group fields are added, so mapping needs a parse, e.g.
    /// int.Parse("42") gives 42, while non-numeric text throws.
    /// </summary>
    public class UpdateMasterData
    {
        public string iMasterId { get; set; }
        public string sName { get; set; }
        public string sCode { get; set; }
        public string GroupName { get; set; }
        public string GSTIN { get; set; }
        public int iStateCode { get; set; }
        public string sCountry { get; set; }
        public int iCountryCode { get; set; }
        public int iBusinessType { get; set; }
        public int iTaxPayer { get; set; }
        public string HSNSAC { get; set; }
        public int iPrdCategory { get; set; }
    }

    /// <summary>
    /// Three bool switches, one each for HSNSAC, port code and pin code, the values themselves, a
    /// state, and one message string per value; UpdateExternalMasterResponse repeats the switches
    /// and messages without the values.
    /// </summary>
    public class UpdateExternalMaster
    {
        public bool bHSNSAC { get; set; }
        public bool bPortCode { get; set; }
        public bool bPinCode { get; set; }
        public string sHSNSAC { get; set; }
        public string sPortCode { get; set; }
        /// <summary>
        /// iPincode is an int, so it reads 0 when unset.
        /// </summary>
        public int iPincode { get; set; }
        public string sState { get; set; }
        public string sHSNSACMsg { get; set; }
        public string sPortCodeMsg { get; set; }
        public string sPinCodeMsg { get; set; }
    }
    public class UpdateExternalMasterResponse
    {
        public bool bHSNSAC { get; set; }
        public bool bPortCode { get; set; }
        public bool bPinCode { get; set; }
        public string sHSNSACMsg { get; set; }
        public string sPortCodeMsg { get; set; }
        public string sPinCodeMsg { get; set; }
    }

    
 



    public class FCoreMaster
    {
        public int iMasterTypeId { get; set; }
        public string sCaption { get; set; }
        public int iDefault { get; set; }
        public string sMasterName { get; set; }
        public string sModule { get; set; }

    }

    /// <summary>
    /// Holds a list of its own type, so one instance can serve as a container of entries or as a
    /// node in a tree; code walking it recursively must stop at null lists.
    /// </summary>
    public class Saperatemaster
    {
        public int iMasterTypeId { get; set; }
        public string sCaption { get; set; }

        public List<Saperatemaster> saperatemasterinfo { get; set; }
    }

    /// <summary>
    /// Uses the same self-referencing list pattern as Saperatemaster, as do VoucherType,
    /// clsAccount, clscorProducts and MultiEntity.
    /// </summary>
    public class AccountTopost
    {
        public int iMasterId { get; set; }
        public string sName { get; set; }
        public List<AccountTopost> accountpostinfo { get; set; }
    }

    /// <summary>
    /// Unrelated to the VoucherType properties in BulkEInvoiceData (int) and ClsReturnsTax
    /// (string), which share only the name.
    /// </summary>
    public class VoucherType
    {
        public int iVoucherType { get; set; }
        public string sName { get; set; }
        public string sAbbr { get; set; }
        public List<VoucherType> vouchertinfo { get; set; }
    }
    public class clsAccount
    {
        public int iMasterId { get; set; }
        public string sName { get; set; }
        public string sCode { get; set; }
        public string TIN { get; set; }
        public List<clsAccount> accountinfo { get; set; }

    }

    public class clscorProducts
    {
        public int iMasterId { get; set; }
        public string sName { get; set; }
        public string sCode { get; set; }
        public int iProductType { get; set; }
        public List<clscorProducts> productinfo { get; set; }
    }

    /// <summary>
    /// The list property is named MultiEntityData but holds MultiEntity items, not the
    /// MultiEntityData class, so its entries carry no GSTIN.
    /// </summary>
    public class MultiEntity
    {
        public int iMasterId { get; set; }
        public string sName { get; set; }
        public string sCode { get; set; }
        public List<MultiEntity> MultiEntityData { get; set; }
    }

    public class MultiEntityData
    {
        public int iMasterId { get; set; }
        public string sName { get; set; }
        public string sCode { get; set; }
        public string GSTIN { get; set; }
    }

    /// <summary>
    /// Wraps MultiEntityData entries, which do carry GSTIN, together with an error object; both
    /// start null, so readers check each rather than letting one imply the other.
    /// </summary>
    public class MultiEntityDataList
    {
        public List<MultiEntityData> MultiEntityData { get; set; }

        public Error error { get; set; }
    }
    /// <summary>
    /// Voucher row with bill, party, product, quantity and unit fields; rates (CGST, SGST, IGST)
    /// and amounts (CGSTAmount and the rest) are separate decimals, and none is derived from Amount
    /// here.
    /// </summary>
    public class ClsRMCVoucherData
    {
        public int Date { get; set; }
        public int iVoucherType { get; set; }
        public string sVoucherName { get; set; }
        public string sVNO { get; set; }
        public string sBillNo { get; set; }
        /// <summary>
        /// sBillDate and iBillDate are separate string and int properties with nothing keeping them
        /// equal.
        /// </summary>
        public string sBillDate { get; set; }
        public int iBillDate { get; set; }
        public int iBookNo { get; set; }
        public string sCutsVendor { get; set; }
        public int iSubLedger { get; set; }
        public decimal Amount { get; set; }
        public int iProductCode { get; set; }
        public string sProductName { get; set; }
        public decimal dQty { get; set; }
        public int iUnits { get; set; }
        public string sUnits { get; set; }
        public int iProductCategory { get; set; }
        public string sProductCategory { get; set; }
        public decimal CGST { get; set; }
        public decimal SGST { get; set; }
        public decimal IGST { get; set; }
        public decimal CGSTAmount { get; set; }
        public decimal SGSTAmount { get; set; }
        public decimal IGSTAmount { get; set; }
        public string snarration { get; set; }
        public string sRemarks { get; set; }
        public int iTagValue { get; set; }
        public int iGroupId { get; set; }
        public int iPurPmtType { get; set; }
        /// <summary>
        /// sMonth and sYear are strings, so comparison is textual unless converted; with ordinal
        /// comparison "10" sorts before "9".
        /// </summary>
        public string sMonth { get; set; }
        public string sYear { get; set; }
        public string SelfInvVoucherNo { get; set; }
        /// <summary>
        /// iIsIGST is an int next to both the IGST and the CGST/SGST fields; the class does not
        /// clear one side when the other is used.
        /// </summary>
        public int iIsIGST { get; set; }
        /// <summary>
        /// dExchangeRate defaults to 0, so multiplying an amount by an unset rate gives 0 rather
        /// than the amount.
        /// </summary>
        public decimal dExchangeRate { get; set; }
    }

    public class TransVoucherW
    {
        public int iLogId { get; set; }
        public int iCompId { get; set; }
        public int iLoginId { get; set; }
    }

    /// <summary>
    /// Pairs one MetaDataVoucher with ClsRMCVoucherData rows, an int voucher type and a string
    /// invoice number.
    /// </summary>
    public class RCMDeleteW
    {
        public MetaDataVoucher VoucherData { get; set; }
        public List<ClsRMCVoucherData> RCMData { get; set; }
        public int RCMVType { get; set; }
        public string SelfInvoiceNo { get; set; }
    }

    /// <summary>
    /// Rates and values are strings, so callers parse them, e.g. decimal.Parse("18") gives 18,
    /// while an empty or null string throws.
    /// </summary>
    public class RCMSetValues
    {
        public string CGST { get; set; }
        public string CGSTValue { get; set; }
        public string SGST { get; set; }
        public string SGSTValue { get; set; }
        public string IGST { get; set; }
        public string IGSTValue { get; set; }
        public int iPurPmtType { get; set; }

    }

    /// <summary>
    /// Adds to the RCMDeleteW shape a product list, four bool switches, a voucher prefix, an int
    /// voucher type and two message strings; unset bools read false.
    /// </summary>
    public class RCMExceedW
    {
        public MetaDataVoucher VoucherData { get; set; }
        public List<ClsRMCVoucherData> RCMData { get; set; }
        public List<ValidateProduct> Products { get; set; }
        public bool bReverseCharge { get; set; }
        public bool bRCMCalculate { get; set; }
        public bool bClearData { get; set; }
        public bool bMultiEntity { get; set; }
        public string sVoucherPrx { get; set; }
        public int iRCMVType { get; set; }
        public string sMessage { get; set; }
        public string sSelfInvoicePostedVNo { get; set; }
    }

    /// <summary>
    /// Carries header, body and screen field lists, with the CGST and SGST column names as strings.
    /// </summary>
    public class RCMResetSave
    {
        public int iVoucherType { get; set; }
        public int iPurPmtType { get; set; }
        public List<IDNameTag> HeaderFlds { get; set; }
        public List<IDNameTag> BodyFlds { get; set; }
        public List<ClsScreenFields> ScrFlds { get; set; }
        public string sCGSTCol { get; set; }
        public string sSGSTCol { get; set; }
    }

    /// <summary>
    /// sVType and sRefId are declared int, so they default to 0 and hold no text.
    /// </summary>
    public class ClsAdjustVoucherDetails
    {
        public string sVNO { get; set; }
        public string sVName { get; set; }
        public int sVType { get; set; }
        public int sRefId { get; set; }
        public decimal dRefAmt { get; set; }
    }

    /// <summary>
    /// Repeats the footer amount and int flag pairs of ClsNotesTaxRates and adds bIsPrevAccYear;
    /// VoucherType is a string here, and sVt is another string kept next to the int iVType.
    /// </summary>
    public class ClsReturnsTax
    {
       
            public string sVt { get; set; }
            public string VoucherType { get; set; }

            public int iVType { get; set; }
            
            public string sInvoiceNo { get; set; }

            public int iDate { get; set; }
            public decimal dAmount { get; set; }

            public int iStateCode { get; set; }

            public string sType { get; set; }

            public int iYearID { get; set; }
             public int iBook { get; set; }
            public int iSubLedger { get; set; }

            public int iIsIGST { get; set; }

        public int iNoteSupplyType { get; set; }
        public decimal RoundOff { get; set; }
        public int bFooterRoundOff { get; set; }
        public decimal OtherCharges { get; set; }
        public int bFooterOthChg { get; set; }
        public decimal Discount { get; set; }
        public int bFooterDiscount { get; set; }
        public int bIsPrevAccYear { get; set; }
    }

    /// <summary>
    /// Three string properties named after the taxes; unlike the decimal tax fields elsewhere in
    /// this file, they hold text.
    /// </summary>
    public class CLSRatesColumns
    {
        public string CGST { get; set; }

        public string SGST { get; set; }

        public string IGST { get; set; }
    }
    /// <summary>
    /// Wraps a list named data; an empty result and a missing one look different unless whoever
    /// fills it assigns an empty list.
    /// </summary>
    public class ClsReferences
    {
        public List<ReferenceDetails> data { get; set; }
    }
}
