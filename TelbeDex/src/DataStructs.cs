/*
 * Defines public data-holding classes for tax rates, notes, vouchers, e-way bill and e-invoice
 * details, QR payment data, external master updates and GSTR report rows. Every member is a public
 * auto-implemented property, and there is no constructor, method or validation, so a new instance
 * holds null strings, zero numbers and false booleans until a caller assigns them. Instances share
 * no state and need no call order; what a field means depends only on how callers fill it and read
 * it. Money and rate fields are decimal in some classes and double in others, so moving a value
 * between them needs an explicit cast.
 */
using System;

namespace TelbeDex
{
    /// <summary>
    /// Holds one note's invoice identity, several coded choices stored as int, four tax rate
    /// columns, a credit or debit amount and footer adjustment amounts. The invoice date is plain
    /// text, so nothing checks its format or range here, and any code comparing dates has to parse
    /// it first.
    /// </summary>
    public class ClsNotesTaxRates
    {
        public string sInvioceNo { get; set; }
        public string sInvDate { get; set; }
        public decimal dInvValue { get; set; }
        public int iItem { get; set; }
        public int iUnit { get; set; }
        /// <summary>
        /// This int is a separate member from the decimal OtherCharges further down. Assigning one
        /// never changes the other, so code that fills one must not expect the other to follow.
        /// </summary>
        public int iOtherCharges { get; set; }
        public int iPlaceofSupply { get; set; }
        public int iInclusiveTax { get; set; }
        public int iTypeofPurchase { get; set; }
        public int iReasonIssNote { get; set; }
        public int iBusinessTypes { get; set; }
        public int iStateCode { get; set; }  
        public decimal CGST { get; set; }
        public decimal SGST { get; set; }
        public decimal IGST { get; set; }
        public decimal Cess { get; set; }
        public decimal GSTRate { get; set; }
        public int iBook { get; set; }
        public int iCode { get; set; }
        public decimal dCRDRAmount { get; set; }
        public string sAbbr { get; set; }
        public string sVNo { get; set; }
        public int iNoteSupplyType { get; set; }
        /// <summary>
        /// An unset instance leaves this at 0. Decimal division by 0 throws DivideByZeroException
        /// rather than giving infinity as double does, so code that divides by this rate has to
        /// check it first.
        /// </summary>
        public decimal dExchangeRate { get; set; }
        public decimal RoundOff { get; set; }
        /// <summary>
        /// Despite the b prefix this is an int, not a bool, so any integer can be stored in it.
        /// Whoever reads it as a flag must decide how values other than 0 and 1 are treated. The
        /// same holds for bFooterOthChg and bFooterDiscount, each paired with the decimal amount
        /// above it.
        /// </summary>
        public int bFooterRoundOff { get; set; }
        public decimal OtherCharges { get; set; }
        public int bFooterOthChg { get; set; }
        public decimal Discount { get; set; }
        public int bFooterDiscount { get; set; }
    }
    /// <summary>
    /// Carries one bill's book, date text, type code, invoice value, state code, product,
    /// inclusive-tax code and four decimal tax columns. It has no voucher number field, so a caller
    /// that needs to trace the row back to a voucher must keep that number elsewhere.
    /// </summary>
    public class ClsBillwiseAdjDetails
    {
        public int iBook { get; set; }
        public string sDate { get; set; }
        public int iBType { get; set; }
        public decimal dInvoiceValue { get; set; }
        public int iStateCode { get; set; }
        public int iProduct { get; set; }
        public int iInclusiveTax { get; set; }
        public decimal CGST { get; set; }
        public decimal SGST { get; set; }
        public decimal IGST { get; set; }
        public decimal Cess { get; set; }
    }
    /// <summary>
    /// A pair of voucher type code and voucher number. The two classes below differ from this one
    /// in name casing only by the prefix, and C# names are case-sensitive, so CLs, Cls and cls must
    /// be typed exactly as declared.
    /// </summary>
    public class CLsBillwiseVouchers
    {
        public int iVoucherType { get; set; }
        public string sVoucherNo { get; set; }
    }
    /// <summary>
    /// Same two-field shape as clsTriggerData without iNOD. The two are distinct types, so one
    /// cannot be passed where the other is expected without copying the fields across.
    /// </summary>
    public class CLsCreditNotesBT
    {
        public int iVoucherType { get; set; }
        public string sSectionName { get; set; }
    }
    /// <summary>
    /// DebitAc and CreditAc are plain ints and the two bools are independent of them. Nothing ties
    /// a true bDebitAcctToPost to a nonzero DebitAc, so a caller must check both before using an
    /// account.
    /// </summary>
    public class AccountToPost
    {
        public string sFieldName { get; set; }
        public string sColumn { get; set; }
        public int DebitAc { get; set; }
        public int CreditAc { get; set; }
        public bool bDebitAcctToPost { get; set; }
        public bool bCreditAcctToPost { get; set; }
    }
    /// <summary>
    /// Keeps the voucher type twice, as the string VoucherType and the int iVType, plus the
    /// separate string sVt. Nothing keeps these in agreement, so code that sets one must set the
    /// others itself.
    /// </summary>
    public class ClsReturnsTax
    {
        public string sVt { get; set; }
        public string VoucherType { get; set; }
        public int iVType { get; set; }
        public string sInvoiceNo { get; set; }
        public string sDate { get; set; }
        public decimal dAmount { get; set; }
        public int iStateCode { get; set; }
        public string sType { get; set; }
        public string sDB { get; set; }
        public int iBook { get; set; }
        public decimal RoundOff { get; set; }
        /// <summary>
        /// Same int-as-flag convention as in ClsNotesTaxRates: any integer fits, and the decimal
        /// amount above it is stored separately from the flag.
        /// </summary>
        public int bFooterRoundOff { get; set; }
        public decimal OtherCharges { get; set; }
        public int bFooterOthChg { get; set; }
        public decimal Discount { get; set; }
        public int bFooterDiscount { get; set; }
    }
    /// <summary>
    /// Although iStateCode, iBusinessType and iTaxPayer carry an i prefix, they are strings, while
    /// iMasterId and iPrdCategory are ints. Code doing arithmetic or comparisons on them must parse
    /// the text, and parsing can fail on empty or non-digit values.
    /// </summary>
    public class clsMastersData
    {
        public int iMasterId { get; set; }
        public string GSTIN { get; set; }
        public string iStateCode { get; set; }
        public string sCountry { get; set; }
        public string iBusinessType { get; set; }
        public string iTaxPayer { get; set; }
        public string HSNSAC { get; set; }
        public string sUnits { get; set; }
        public int iPrdCategory { get; set; }
    }
    /// <summary>
    /// Adds the int iNOD to the voucher type and section name pair; an unset iNOD reads as 0, which
    /// looks the same as a real zero.
    /// </summary>
    public class clsTriggerData
    {
        public int iVoucherType { get; set; }
        public string sSectionName { get; set; }
        public int iNOD { get; set; }
    }
    /// <summary>
    /// sVType and sRefId are ints despite their s prefix, and dRefAmt is decimal. Only sVNO and
    /// sVName hold text.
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
    /// Apart from ApprDist, every field is a string, including dates, pincodes and state codes.
    /// Values are stored exactly as assigned, with no format check, so code that needs a date or
    /// number must parse it and handle failure.
    /// </summary>
    public class ClsEWayBillDetails
    {
        public string supType { get; set; }
        public string subType { get; set; }
        public string subSupplyDesc { get; set; }
        public string DocType { get; set; }
        public string TransactionType { get; set; }
        public string EtransType { get; set; }
        public string DocNO { get; set; }
        public string DocNODate { get; set; }
        public string CustName { get; set; }
        public string CusGSTIN { get; set; }
        public string CusAddr { get; set; }
        public string CusPlace { get; set; }
        /// <summary>
        /// Kept as a string, unlike UpdateExternalMaster.iPincode, which is an int. A string keeps
        /// any leading zeros; converting to int drops them and fails on non-digit text.
        /// </summary>
        public string CusPincode { get; set; }
        public string actFromStateCode { get; set; }
        public string Cusstate { get; set; }
        public string PrfName { get; set; }
        public string PrfGSTIN { get; set; }
        public string PrfAddr { get; set; }
        public string PrfPlace { get; set; }
        public string PrfPincode { get; set; }
        public string actToStateCode { get; set; }
        public string Prfstate { get; set; }
        public string TransMode { get; set; }
        public string TransName { get; set; }
        public string TransId { get; set; }
        public string VehNo { get; set; }
        /// <summary>
        /// The only int in this class. An unset instance reads 0, which cannot be told apart from a
        /// real distance of zero.
        /// </summary>
        public int ApprDist { get; set; }
        public string TransDoc { get; set; }
        public string TransDate { get; set; }
        public string vehicleType { get; set; }
        /// <summary>
        /// The e-way bill number and the four date fields after it are independent strings. Nothing
        /// clears the validity date when a cancel or reject date is set, so readers must check each
        /// field themselves.
        /// </summary>
        public string EWayBillNo { get; set; }
        public string EWBGenDt { get; set; }
        public string EWBValiduptoDt { get; set; }
        public string EWBCancelDt { get; set; }
        public string EWBRejectDt { get; set; }
        public string TripsheetNo {get;set;}
        public string TripsheetDt { get; set; }
        public string IRNNumber { get; set; }
        public string AckNo { get; set; }
        public string AckDt { get; set; }
    }
    /// <summary>
    /// Dispatch and shipping address details as plain strings, each address split into two lines
    /// plus a location. Shipping has both a legal and a trade name, while dispatch has one name
    /// field.
    /// </summary>
    public class EWBEINVDispatchShipDetails
    {
        public string DispatchNm { get; set; }
        public string DispatchAddr1 { get; set; }
        public string DispatchAddr2 { get; set; }
        public string DispatchLoc { get; set; }
        public string ShippingLglNm { get; set; }
        public string ShippingTrdNm { get; set; }
        public string ShippingAddr1 { get; set; }
        public string ShippingAddr2 { get; set; }
        public string ShippingLoc { get; set; }
    }
    /// <summary>
    /// Quantity is a string while the amounts are decimals. The rate columns and the amount columns
    /// are separate members, so with TaxValue 1000 and CGST 9 assigned, CGSTAmt still reads 0 until
    /// a caller sets it.
    /// </summary>
    public class ClsEWayBillTestingItemDetails
    {
        public string PrdName { get; set; }
        public string HSN { get; set; }
        public string Quantity { get; set; }
        public string Unit { get; set; }
        public decimal TaxValue { get; set; }
        public decimal CGST { get; set; }
        public decimal SGST { get; set; }
        public decimal IGST { get; set; }
        public decimal Cess { get; set; }
        public decimal TaxAmount { get; set; }
        public decimal CGSTAmt { get; set; }
        public decimal SGSTAmt { get; set; }
        public decimal IGSTAmt { get; set; }
        public decimal CessAmt { get; set; }
        /// <summary>
        /// TotInvAmt is not computed from TaxValue, TaxAmount or the per-tax amounts; it holds
        /// whatever the caller stores.
        /// </summary>
        public decimal TotInvAmt { get; set; }
    }
    public partial class MAccount
    {
        /// <summary>
        /// BusinessType is a string here, while TypeofTaxpayer, iAccountType and State are ints.
        /// clsMastersData stores the matching values as strings, so copying between the two types
        /// needs parsing or formatting.
        /// </summary>
        public string Name { get; set; }
        public string Code { get; set; }
        public string GSTIN { get; set; }
        public string BusinessType { get; set; }
        public int TypeofTaxpayer { get; set; }
        public int iAccountType { get; set; }
        public int State { get; set; }
    }
    public partial class MProduct
    {
        /// <summary>
        /// Row and MasterId are separate ints next to four decimal tax columns. An unset tax column
        /// reads 0, the same as a real zero rate.
        /// </summary>
        public int Row { get; set; }
        public int MasterId { get; set; }
        public decimal CGST { get; set; }
        public decimal SGST { get; set; }
        public decimal IGST { get; set; }
        public decimal Cess { get; set; }
    }
    public partial class EItems
    {
        /// <summary>
        /// Qty, UnitPrice and AssAmt are stored independently, so AssAmt is not Qty times UnitPrice
        /// unless a caller makes it so. For example, Qty 2 and UnitPrice 50 leave AssAmt at 0 until
        /// it is assigned.
        /// </summary>
        public int iMasterId { get; set; }
        public decimal Qty { get; set; }
        public decimal UnitPrice { get; set; }
        public decimal CGST { get; set; }
        public decimal SGST { get; set; }
        public decimal IGST { get; set; }
        public decimal Cess { get; set; }
        public decimal AssAmt { get; set; }
    }
    /// <summary>
    /// Pairs a voucher type and name with two int counters, GENeInvoice and CANeInvoice, which
    /// default to 0 and are never changed inside this class.
    /// </summary>
    public class EInvoiceDashboardReport
    {
        public int iVoucherType { get; set; }
        public string sVoucherName { get; set; }
        public int GENeInvoice { get; set; }
        public int CANeInvoice { get; set; }
    }
    /// <summary>
    /// The acknowledgement number and date are strings, while iStatus and iRegenstatus are ints
    /// with no range check, so any integer can appear in them.
    /// </summary>
    public class EInvoiceDataReport
    {
        public int iId { get; set; }
        public int iVoucherType { get; set; }
        public string sVoucherName { get; set; }
        public string sVoucherNo { get; set; }
        public string sEInvAckNo { get; set; }
        public string sEInvAckDt { get; set; }
        public int iStatus { get; set; }
        public int iRegenstatus { get; set; }
    }
    /// <summary>
    /// Each tax column is decimal, and TotGSTAmt is stored separately. It is not summed from CGST,
    /// SGST, IGST and Cess, so the total and the parts can disagree if a caller sets them
    /// inconsistently.
    /// </summary>
    public class B2CQRData
    {
        public string SellerGstin { get; set; }
        public string PayeeBankAccountNo { get; set; }
        public string IFSC { get; set; }
        public string INVNo { get; set; }
        public string INVDt { get; set; }
        public decimal TotInvVal { get; set; }
        public decimal TotGSTAmt { get; set; }
        public decimal CGST { get; set; }
        public decimal SGST { get; set; }
        public decimal IGST { get; set; }
        public decimal Cess { get; set; }
        public decimal CessNonAdvol { get; set; }
    }
    /// <summary>
    /// Carries both sAccountNo and PayeeBankAccountNo as separate strings. Nothing keeps them
    /// equal, so code that reads one should not assume it matches the other.
    /// </summary>
    public class QRCodeBankData
    {
        public string sCompanyName { get; set; }
        public string sLegalName { get; set; }
        public string sGSTIN { get; set; }
        public string sAccountNo { get; set; }
        public string PayeeBankAccountNo { get; set; }
        public string sBranchIFSC { get; set; }
        public string sUPIID { get; set; }
    }
    public partial class B2CQRcodeEntryData
    {
        /// <summary>
        /// Taxable value, rates and amounts are all stored, not derived. Each footer amount is
        /// followed by an int flag such as bFooterRoundOff, and the flag's meaning is left to
        /// callers.
        /// </summary>
        public decimal InvValue { get; set; }
        public decimal dTaxableValue { get; set; }
        public decimal RoundOff { get; set; }
        public int bFooterRoundOff { get; set; }
        public decimal OtherCharges { get; set; }
        public int bFooterOthChg { get; set; }
        public decimal Discount { get; set; }
        public int bFooterDiscount { get; set; }
        /// <summary>
        /// CesNonAdValRate and CesNonAdVal are separate decimals, so setting the rate does not
        /// compute the amount.
        /// </summary>
        public decimal CesNonAdValRate {get;set;}
        public decimal CesNonAdVal { get; set; }
        public int bFooterCesNonAdVal { get; set; }
        public decimal StateCesRate { get; set; }
        public decimal StateCesAmt { get; set; }
        public int bFooterStateCes { get; set; }
        public decimal StateCesNonAdvlAmt { get; set; }
        public int bFooterStateCesNonAdvlAmt { get; set; }
        /// <summary>
        /// dRate sits beside the per-tax rates dCGST, dSGST, dIGST and dCess, and nothing keeps it
        /// equal to their sum or to any one of them.
        /// </summary>
        public decimal dRate { get; set; }
        public decimal dCGST { get; set; }
        public decimal dSGST { get; set; }
        public decimal dIGST { get; set; }
        public decimal dCess { get; set; }
        public decimal dCGSTAmt { get; set; }
        public decimal dSGSTAmt { get; set; }
        public decimal dIGSTAmt { get; set; }
        public decimal dCessAmt { get; set; }
    }
    /// <summary>
    /// A request shape: each bool selects one of the three codes, each code has its own value
    /// field, and each has a message string. iPincode is an int while the other codes are strings.
    /// </summary>
    public class UpdateExternalMaster
    {
        public bool bHSNSAC { get; set; }
        public bool bPortCode { get; set; }
        public bool bPinCode { get; set; }
        public string sHSNSAC { get; set; }
        public string sPortCode { get; set; }
        public int iPincode { get; set; }
        public string sState { get; set; }
        public string sHSNSACMsg { get; set; }
        public string sPortCodeMsg { get; set; }
        public string sPinCodeMsg { get; set; }
    }
    /// <summary>
    /// Repeats the three bools and messages of UpdateExternalMaster but not the codes themselves. A
    /// caller that needs to know which code a message refers to must keep the request alongside
    /// this response.
    /// </summary>
    public class UpdateExternalMasterResponse
    {
        public bool bHSNSAC { get; set; }
        public bool bPortCode { get; set; }
        public bool bPinCode { get; set; }
        public string sHSNSACMsg { get; set; }
        public string sPortCodeMsg { get; set; }
        public string sPinCodeMsg { get; set; }
    }
    /// <summary>
    /// Month and both status values are plain strings, so ordering by sMonth is textual, not by
    /// calendar, unless a caller parses it.
    /// </summary>
    public class ReturnsFYStatus
    {
        public string sMonth { get; set; }
        public string sGSTR1IFFStatus { get; set; }
        public string sGSTR3BStatus { get; set; }
    }
    /// <summary>
    /// Three strings with no length check. ISO 3166 alpha-2 codes have two letters, but
    /// ISOAlpha2Code accepts any text, including null or empty.
    /// </summary>
    public class ISOAlpha2
    {
        public string Name { get; set; }
        public string Code { get; set; }
        public string ISOAlpha2Code { get; set; }
    }
    /// <summary>
    /// Date_ is an int here, while most classes in this file keep dates as strings and GST_Header
    /// uses long. Converting between these needs code outside these types.
    /// </summary>
    public class GSTR1
    {
        public int Date_ { get; set; }
        public string VoucherNo { get; set; }
        public int BookNo { get; set; }
        public int iTag { get; set; }
        public string hsn_sc { get; set; }
        public int ProductCode { get; set; }
        /// <summary>
        /// grsval, txval and the three tax amounts are independent decimals; InvoiceTotal is not
        /// their sum unless a caller stores it that way.
        /// </summary>
        public decimal grsval { get; set; }
        public decimal txval { get; set; }
        public decimal camt { get; set; }
        public decimal samt { get; set; }
        public decimal iamt { get; set; }
        public decimal InvoiceTotal { get; set; }
        public string GSTIN { get; set; }
    }
    /// <summary>
    /// Describes one report column: caption, column and table names, join table and key, a field id
    /// and bCustField. Strings here are stored as given, so a null or empty table name is not
    /// rejected.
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
        public string sFocusFieldCaption { get; set; }
    }
    public partial class GSTR1Filter
    {
        /// <summary>
        /// Month is an int and sMonth a string, both present. Filter ints such as Customer, Product
        /// and TagVal default to 0 when unset.
        /// </summary>
        public int Month { get; set; }
        public string sMonth { get; set; }
        public int Customer { get; set; }
        public string GSTIN { get; set; }
        public string HSNSACCode { get; set; }
        public int Product { get; set; }
        public int TagVal { get; set; }
    }
    public partial class MainGSTR1Report
    {
        /// <summary>
        /// Select is a bool, so a new row starts unselected. VoucherType is an int and VType a
        /// string, and nothing links the two.
        /// </summary>
        public bool Select { get; set; }
        public int VoucherType { get; set; }
        public string VType { get; set; }
        public string VNo { get; set; }
        public string VDate { get; set; }
        public int iTag { get; set; }
        public string GSTIN { get; set; }
        public string CustomerVendor { get; set; }
        public string SalesAccountPurAccount { get; set; }
        public decimal InvValue { get; set; }
        public decimal TaxableValue { get; set; }
        public decimal CGST { get; set; }
        public decimal SGST { get; set; }
        public decimal IGST { get; set; }
        public decimal Cess { get; set; }
        public string PlaceofSupply { get; set; }
        public string BusinessTypes { get; set; }
        public string ReverseCharge { get; set; }
        public string Status { get; set; }
        public string Flag { get; set; }
    }
    /// <summary>
    /// Created and modified dates and times are longs, unlike the int or string dates elsewhere.
    /// Each field starts at 0 until assigned.
    /// </summary>
    public class GST_Header
    {
        public int iGSTRId { get; set; }
        public string sReturnForm { get; set; }
        public int iReturnType { get; set; }
        public int iMonth { get; set; }
        public string sMain_Tabid { get; set; }
        public string sSub_Tabid { get; set; }
        public int iUserId { get; set; }
        public long iCreatedDate { get; set; }
        public long iCreatedTime { get; set; }
        public long iModifiedDate { get; set; }
        public long iModifiedTime { get; set; }
    }
    /// <summary>
    /// iGSTRId has the same name and type as GST_Header.iGSTRId, but nothing here links the two.
    /// Pairing rows with a header depends on callers matching the values.
    /// </summary>
    public class GST_Data
    {
        public int iBodyId { get; set; }
        public int iGSTRId { get; set; }
        public int iVoucherType { get; set; }
        public string sVoucherNo { get; set; }
        public string sBusinessType { get; set; }
        public int iFlag { get; set; }
    }
    public partial class ATInvoices
    {
        /// <summary>
        /// Amounts and rates here are double, unlike the decimal fields earlier in the file, so a
        /// cast is needed to move values across. CSGSTAmount is a separate member from CGSTAmount
        /// and SGSTAmount.
        /// </summary>
        public int MultiEntity { get; set; }
        public int iDate { get; set; }
        public string VName { get; set; }
        public int VType { get; set; }
        public string VoucherNo { get; set; }
        public string NatureofDocument { get; set; }
        public string Document { get; set; }
        public string SupplyType { get; set; }
        public string PlaceofSupply { get; set; }
        /// <summary>
        /// The Valid fields are ints set by callers; nothing in this class computes them from the
        /// value they sit next to.
        /// </summary>
        public int ValidPlaceofSupply { get; set; }
        public int iPlaceofSupply { get; set; }
        public double CSGSTAmount { get; set; }
        public double CSGSTRate { get; set; }
        public double IGSTAmount { get; set; }
        public double IGSTRate { get; set; }
        public double Rate { get; set; }
        public int ValidRate { get; set; }
        public double Cess { get; set; }
        public double NewRefAmount { get; set; }
        public int ValidCustomerType { get; set; }
        public string CustomerName { get; set; }
        public int InclusiveTaxYH { get; set; }
        public double NetAmount { get; set; }
        public int NilTax { get; set; }
        public int iStatus { get; set; }
        public int NumericPrefix { get; set; }
        public double TaxableValue { get; set; }
        public string GSTIN { get; set; }
        public string InvDate { get; set; }
        public string CustomerVendor { get; set; }
        public string SalesPurAccount { get; set; }
        public double CGSTAmount { get; set; }
        public double CGSTRate { get; set; }
        public double SGSTAmount { get; set; }
        public double SGSTRate { get; set; }
        /// <summary>
        /// Action, Filing, SuspendedDoc, AmendedDoc, AmendedDocDiffMonth and iFilingStatus are ints
        /// with no range limits, all defaulting to 0.
        /// </summary>
        public int Action { get; set; }
        public int Filing { get; set; }
        public string OriginalInvNo { get; set; }
        public string OriginalInvDate { get; set; }
        public string OriginalMonthName { get; set; }
        public string OriginalMonth { get; set; }
        public int SuspendedDoc { get; set; }
        public int AmendedDoc { get; set; }
        public int AmendedDocDiffMonth { get; set; }
        public int iFilingStatus { get; set; }
    }
    public partial class ATADJInvoices
    {
        /// <summary>
        /// Same double amount and int Valid conventions as ATInvoices. It carries both the invoice
        /// it refers to, in SalInvNo and SalInvVName, and its own InvNo and InvDate.
        /// </summary>
        public int MultiEntity { get; set; }
        public int iDate { get; set; }
        public string SalInvNo { get; set; }
        public string SalInvVName { get; set; }
        public int VType { get; set; }
        public string VName { get; set; }
        public string InvNo { get; set; }
        public string InvDate { get; set; }
        public string NatureofDocument { get; set; }
        public string Document { get; set; }
        public string PlaceofSupply { get; set; }
        public int ValidPlaceofSupply { get; set; }
        public int iPlaceofSupply { get; set; }
        public string SupplyType { get; set; }
        public double Rate { get; set; }
        public int ValidRate { get; set; }
        public double AdjAmount { get; set; }
        public double Cess { get; set; }
        public int ValidCustomerType { get; set; }
        public string CustomerName { get; set; }
        public int iStatus { get; set; }
        public int NumericPrefix { get; set; }
        public string GSTIN { get; set; }
        public string BusinessType { get; set; }
        public string CustomerVendor { get; set; }
        public string SalesPurAccount { get; set; }
        public double TaxableValue { get; set; }
        public double CGSTAmount { get; set; }
        public double CGSTRate { get; set; }
        public double SGSTAmount { get; set; }
        public double SGSTRate { get; set; }
        public double IGSTAmount { get; set; }
        public double IGSTRate { get; set; }
        public int Action { get; set; }
        public int Filing { get; set; }
        public int iFilingStatus { get; set; }
    }
    /// <summary>
    /// A plain class, not partial, mixing double amounts with string product fields, a string
    /// sErrorLog and a string flag. BillNo and BillDate are strings separate from VoucherNo and
    /// VoucherDate.
    /// </summary>
    public class ATADJAT3BInvoices
    {
        public int MultiEntity { get; set; }
        public int iDate { get; set; }
        public string SalPurInvNo { get; set; }
        public string SalPurInvVName { get; set; }
        public string VName { get; set; }
        public int VType { get; set; }
        public string VoucherNo { get; set; }
        public string VoucherDate { get; set; }
        public string NatureofDocument { get; set; }
        public string PlaceofSupply { get; set; }
        public int iPlaceofSupply { get; set; }
        public int ValidPlaceofSupply { get; set; }
        public double TaxableValue { get; set; }
        public double CSGSTAmount { get; set; }
        public double CSGSTRate { get; set; }
        public double IGSTAmount { get; set; }
        public double IGSTRate { get; set; }
        public double CGSTAmount { get; set; }
        public double CGSTRate { get; set; }
        public double SGSTAmount { get; set; }
        public double SGSTRate { get; set; }
        public double Rate { get; set; }
        public int ValidRate { get; set; }
        public double Cess { get; set; }
        public double CessRate { get; set; }
        public double AdjAmount { get; set; }
        public double NewRefAmount { get; set; }
        public int ValidCustomerType { get; set; }
        public string CustomerName { get; set; }
        public string GSTIN { get; set; }
        public string CustomerVendor { get; set; }
        public string SalesPurAccount { get; set; }
        public int InclusiveTax { get; set; }
        public string BusinessType { get; set; }
        public double NetAmount { get; set; }
        public int NilTax { get; set; }
        public string ProdCategory { get; set; }
        public string ProdType { get; set; }
        public string Product { get; set; }
        public int TypeofTaxpayers { get; set; }
        public int iStatus { get; set; }
        public string sErrorLog { get; set; }
        public string flag { get; set; }
        public string BillNo { get; set; }
        public string BillDate { get; set; }
        public int Action { get; set; }
        public int Filing { get; set; }
    }
    /// <summary>
    /// Holds double tax amounts and rates for one voucher with an int GSTFlag. Rate is stored apart
    /// from the per-tax rates and is not derived from them.
    /// </summary>
    public class ReceiptRates
    {
        public string VName { get; set; }
        public int VType { get; set; }
        public string VoucherNo { get; set; }
        public double IGSTAmount { get; set; }
        public double IGSTRate { get; set; }
        public double CGSTAmount { get; set; }
        public double CGSTRate { get; set; }
        public double SGSTAmount { get; set; }
        public double SGSTRate { get; set; }
        public double Rate { get; set; }
        public double Cess { get; set; }
        public int GSTFlag { get; set; }
    }
    /// <summary>
    /// VoucherType is a string here, whereas most classes in this file keep a voucher type as an
    /// int, so comparisons with them need a conversion.
    /// </summary>
    public class DuplicateVoucher
    {
        public string VoucherNo { get; set; }
        public string VoucherType { get; set; }
    }
    public partial class B2BB2CEXPInvoices
{
/// <summary>
/// The widest row type here: amounts are double, each Valid field is an int that callers set
/// separately, and each footer amount has an int flag.
/// </summary>
public string GSTIN { get; set; }
public int ValidGSTIN { get; set; }
public int TypeofTaxpayers { get; set; }
public int ValidTypeofTaxpayers { get; set; }
public int VType { get; set; }
public string VName { get; set; }
public string InvNo { get; set; }
public string InvDate { get; set; }
public double InvValue { get; set; }
public int ValidInvValue { get; set; }
public string PlaceofSupply { get; set; }
public int ValidPlaceofSupply { get; set; }
public int iPlaceofSupply { get; set; }
public string ReverseCharge { get; set; }
public double CGST { get; set; }
public double CGSTAmount { get; set; }
public double IGST { get; set; }
public double IGSTAmount { get; set; }
public double SGST { get; set; }
public double SGSTAmount { get; set; }
public double RoundOff { get; set; }
public int bFooterRoundOff { get; set; }
public double OtherCharges { get; set; }
public int bFooterOthChg { get; set; }
public double Discount { get; set; }
public int bFooterDiscount { get; set; }
/// <summary>
/// CesNonAdValAmt and CesNonAdVal are two doubles stored independently. Like the state cess fields
/// that follow, each comes with an int footer flag.
/// </summary>
public double CesNonAdValAmt { get; set; }
public double CesNonAdVal { get; set; }
public int bFooterCesNonAdVal { get; set; }
public double StateCesRate { get; set; }
public double StateCesAmt { get; set; }
public int bFooterStateCes { get; set; }
public double StateCesNonAdvlAmt { get; set; }
public int bFooterStateCesNonAdvlAmt { get; set; }
public double Rate { get; set; }
public int ValidRate { get; set; }
public double TaxableValue { get; set; }
public string BusinessType { get; set; }
public string EcomType { get; set; }
public string EcomTIN { get; set; }
public string InvType { get; set; }
public string ExportType { get; set; }
public string PortCode { get; set; }
public int ValidPortCode { get; set; }
public string ShippingBillNo { get; set; }
public int ValidShippingBillNo { get; set; }
public string ShippingBillDate { get; set; }
/// <summary>
/// Cess is a double with no range check, so negative or very large values pass through unchanged.
/// </summary>
public double Cess { get; set; }
public int ValidCustomerType { get; set; }
public string ProdCategory { get; set; }
public string EComProduct { get; set; }
public string ProdType { get; set; }
public int ValidProduct { get; set; }
public string Units { get; set; }
public string FUnits { get; set; }
public string HSN { get; set; }
public string Product { get; set; }
/// <summary>
/// Quantity, Gross and IndtaGross are separate doubles, and Gross is not computed from Quantity.
/// </summary>
public double Quantity { get; set; }
public double Gross { get; set; }
public double IndtaGross { get; set; }
public string NatureofDocument { get; set; }
public string Document { get; set; }
public int iStatus { get; set; }
public int NumericPrefix { get; set; }
public string CustomerVendorCode { get; set; }
public string SalesPurAccountCode { get; set; }
public string ProductCode { get; set; }
public string CustBType { get; set; }
public int LogType { get; set; }
public string CustomerVendor { get; set; }
public string ShippingTagName { get; set; }
public string ShippingTagCode { get; set; }
public string SalesPurAccount { get; set; }
public string flag { get; set; }
public string CVState { get; set; }
public int CViState { get; set; }
public int Action { get; set; }
public int Filing { get; set; }
public string B2CBType { get; set; }
public string OriginalInvNo { get; set; }
public string OriginalInvDate { get; set; }
public string OriginalMonthName { get; set; }
public string OriginalMonth { get; set; }
/// <summary>
/// SuspendedDoc, AmendedDoc, AmendedDocDiffMonth and iFilingStatus are ints defaulting to 0. The
/// original invoice fields above them are strings that stay null unless a caller fills them.
/// </summary>
public int SuspendedDoc { get; set; }
public int AmendedDoc { get; set; }
public int AmendedDocDiffMonth { get; set; }
public int iFilingStatus { get; set; }
}
}
