/*
 * Declares the data shapes for grouping invoice rows and ITC figures, with no constructors or
 * logic anywhere, so on a new instance every List property is null, strings are null, numbers are
 * zero and bools are false until a caller assigns them. GSTR2Report is the central row: most
 * container types here (G2OnlineData, G2BOnlineData, G2BITC, FocusDNADetails, GSTR2BExcelData,
 * GSTR2BNotifyData) are sets of List<GSTR2Report> split by outcome or section, while G2BITCData
 * carries ITC summary lines. The G2Excel* types hold comparable figures as double or text, and
 * GST_DataNA and GST_DataNADetails share the int iDNAId.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Newtonsoft.Json;

using System.Xml.Serialization;
using System.Windows.Media.TextFormatting;

namespace DradeVel.DataStructs
{
    /// <summary>
    /// Holds one record under iDNAId with a month number, a user id and a creation date and time;
    /// the date and time are long values, not DateTime, so no calendar check happens when they are
    /// set.
    /// </summary>
    public class GST_DataNA
    {
        public int iDNAId { get; set; }
        public int iMonth { get; set; }
        public int iUserId { get; set; }
        public long iCreatedDate { get; set; }
        public long iCreatedTime { get; set; }
    }

    /// <summary>
    /// Carries a bill, a vendor and a product with decimal amounts; iDNAId has the same name and
    /// type as GST_DataNA.iDNAId, iVendor and iProduct are ints like
    /// GSTR2DNAVendorDetails.iVendorId and GSTR2DNAProductDetails.iProductId, and iBillDate is a
    /// long, so values pass between these types without conversion.
    /// </summary>
    public class GST_DataNADetails
    {
        public int iBodyId { get; set; }
        public int iDNAId { get; set; }
        public string sBillNo { get; set; }
        public long iBillDate { get; set; }
        public int iVendor { get; set; }
        public string sGSTIN { get; set; }
        public string sBusinessType { get; set; }
        public int iProduct { get; set; }
        public string sHSNSAC { get; set; }

        public decimal fINVValue { get; set; }
        public decimal fTaxableValue { get; set; }
        public decimal fCGST { get; set; }
        public decimal fSGST { get; set; }
        public decimal fIGST { get; set; }
        public decimal fCess { get; set; }

        public string sFillingstatus { get; set; }
    }

    public class GSTR2DNAVendorDetails
    {
        public int iVendorId { get; set; }
        public string sMasterName { get; set; }
        public string sBusinessType { get; set; }
    }

    public class GSTR2DNAProductDetails
    {
        public int iProductId { get; set; }
        public string sMasterName { get; set; }
    }

    /// <summary>
    /// Holds only two strings, so sVNO is its sole key and any lookup on it is a text comparison,
    /// where a difference in case or spacing makes two numbers unequal.
    /// </summary>
    public class GSTR2ImportsDetails
    {
        public string sVNO { get; set; }
        public string sPrdType { get; set; }
    }

    /// <summary>
    /// The row shape behind most lists in this file, with decimal amounts. It holds the accounts
    /// fields, Json-prefixed copies (JsonGSTIN, JsonBillNo), lower-case fields such as chksum, pos,
    /// rchrg, inum, idt and elg, status and action codes, and per-cell colour flags. It carries no
    /// JSON attributes, so a default Newtonsoft serializer uses these exact property names, and
    /// several facts are stored twice with nothing keeping the copies in step.
    /// </summary>
    public class GSTR2Report
    {
        // BLGSTR2B's rows: the statement section (B2B, CDNR, ECO, ISD, …), the document kind, the
        // state id, place of supply and state code, the product and its HSN, IGST charged (1)
        public string ReportType { get; set; }
        public string DocType2 { get; set; }
        public int iState { get; set; }
        public string GSTState { get; set; }
        public string StateCode { get; set; }
        public string Product { get; set; }
        public string HSN { get; set; }
        public int IsIGST { get; set; }
        // Common
        public int SlNo { get; set; }
        public string GSTIN { get; set; }
        /// <summary>
        /// GSTIN and JsonGSTIN are separate strings with no link between them, and bGSTNColor is
        /// stored, not worked out from them, so a change to either string leaves the flag as it was
        /// until it is set again.
        /// </summary>
        public string JsonGSTIN { get; set; }
        public string CFS { get; set; }
        public string CFS3B { get; set; }
        public string ReturnPeriod { get; set; }

        // All
        public int VType { get; set; }
        public string VName { get; set; }

        /// <summary>
        /// InvNo/InvDate, BillNo/BillDate and inum/idt are three independent pairs of strings;
        /// dates are text, so comparing or sorting them as strings follows characters, not calendar
        /// order.
        /// </summary>
        public string InvNo { get; set; }
        public string InvDate { get; set; }

        // B2B, IMP - S, IMP - G, CDNR, CDNUR
        public string BillNo { get; set; }
        public string JsonBillNo { get; set; }
        public string BillDate { get; set; }

        // ICDN
        public string BillofEntryNo { get; set; }
        public string BillofEntryDate { get; set; }
        public string TypeofPurchase { get; set; }
        public decimal BillofEntryVal { get; set; }

        public int iTag { get; set; }
        public string ProdType { get; set; }
        public string ProdCategory { get; set; }
        public string CustomerVendor { get; set; }
        public string CustomerVendorEMail { get; set; }
        public string BusinessType { get; set; }
        public string Document { get; set; }
        public int VendorID { get; set; }
        public int ProductID { get; set; }
        public string Item { get; set; }
        public string HSNSAC { get; set; }
        public decimal InvValue { get; set; }
        public decimal TaxableValue { get; set; }
        public decimal CGST { get; set; }
        public decimal SGST { get; set; }
        public decimal IGST { get; set; }
        public decimal Cess { get; set; }
        public decimal ITC { get; set; }
        public decimal Rate { get; set; }
        /// <summary>
        /// Select and bSelect are two independent bools: setting one leaves the other false, so a
        /// reader must check the same property the writer set.
        /// </summary>
        public bool Select { get; set; }
        public string sReferenceType { get; set; }
        public int TypeofTaxpayers { get; set; }
        public string Typeofgrid { get; set; }
        public string Flag { get; set; }

        // chksum for all invoices
        public string chksum { get; set; }
        // pos for Credit Note (CDNR & CDNUR Only)
        // pos for Debit Note (B2BA Only)
        public string pos { get; set; }

        // For B2B, B2B - SEZ & B2BA
        // "Y"
        public string rchrg { get; set; }
        // Actual values as String
        public string inum { get; set; }
        // "06-02-2017", "13-03-2017"
        public string idt { get; set; }

        // For CDN/CDNUR
        // Retun Sales Incentive, Goods Return
        public string rsn { get; set; }

        // For Debit Notes
        public string p_gst { get; set; }

        // elg(Full, Partial, No)
        public string elg { get; set; }
        //** Action(Add, Save, Update, Other, Delete)
        public int Action { get; set; }

        /// <summary>
        /// Filing and Action are ints while Status and DGAction are free strings; none is validated
        /// when set.
        /// </summary>
        public int Filing { get; set; }

        public string Status { get; set; }
        public string DGAction { get; set; }
        public bool bSelect { get; set; }

        /// <summary>
        /// iRevChrg/RevChrg and iITCAvbl/ITCAvbl each hold one fact as an int and as a string in
        /// separate backing fields, so updating one of a pair leaves the other stale unless both
        /// are written; iVoucherITCAvbl is a third value tied to neither.
        /// </summary>
        public int iRevChrg { get; set; }
        public int iITCAvbl { get; set; }
        public string RevChrg { get; set; }
        public string ITCAvbl { get; set; }
        public int iVoucherITCAvbl { get; set; }
        public string DocType { get; set; }

        /// <summary>
        /// The Original* trio and the ISDOriginal* trio are two separate groups of the same three
        /// strings; filling one leaves the other null.
        /// </summary>
        public string OriginalInvNo { get; set; }
        public string OriginalInvDate { get; set; }
        public string OriginalDocType { get; set; }

        public string ISDOriginalInvNo { get; set; }
        public string ISDOriginalInvDate { get; set; }
        public string ISDOriginalDocType { get; set; }
        
        public string PortCode { get; set; }
        public string IMPRefDt { get; set; }
        public string IMPRecDt { get; set; }
        public int IMPIsamd { get; set; }

        public string sRemarks { get; set; }
        public string ITCReason { get; set; }
        public string MismatchReason { get; set; }

        // DNA Fields
        public string TypeofVoucher { get; set; }
        public string MonthYear { get; set; }
        public int IsSPERet { get; set; }
        public int IsSalRet { get; set; }

        /// <summary>
        /// The colour flags are stored bools defaulting to false; none is computed from the value
        /// it marks, so after a field is edited its flag keeps its old state until set again.
        /// </summary>
        public bool bGSTNColor { get; set; }
        public bool bBillNoColor { get; set; }
        public bool bBillDateColor { get; set; }
        public bool bTaxableColor { get; set; }
        public bool bCGSTColor { get; set; }
        public bool bSGSTColor { get; set; }
        public bool bIGSTColor { get; set; }
        public bool bCessColor { get; set; }
        public bool bInvValueColor { get; set; }
        public bool bDiffMonthColor { get; set; }//DIFFERENT MONTH INV COLOR
    }

    /// <summary>
    /// Bundles a GSTIN and return period with ITC summary lines, detail rows and an ErrMsg string;
    /// nothing makes ErrMsg and the lists exclusive, so a reader checks each on its own, and both
    /// lists are null until assigned.
    /// </summary>
    public class GSTR2BExcelData
    {
        public string GSTIN { get; set; }
        public string ReturnPeriod { get; set; }
        public List<G2BITCData> ITCData { get; set; }
        public List<GSTR2Report> Data { get; set; }
        public string ErrMsg { get; set; }
    }

    /// <summary>
    /// Keeps a period twice, as strings (FromPeriod, ToPeriod) and as DateTime (dtFromPeriod,
    /// dtToPeriod), with no link between the forms, so each must be set; an unset DateTime holds
    /// default(DateTime). bForPeriod and sForPeriodSEDates are further independent values.
    /// </summary>
    public class GSTR2ForPeriod
    {
        public int iCompanyId { get; set; }
        public bool bForPeriod { get; set; }
        public string FromPeriod { get; set; }
        public string ToPeriod { get; set; }
        public DateTime dtFromPeriod { get; set; }
        public DateTime dtToPeriod { get; set; }
        public string sForPeriodSEDates { get; set; }
    }

    /// <summary>
    /// Three lists of one row type, b2b, cn and dn; placement is up to the code filling them, and
    /// nothing stops one object appearing in more than one list.
    /// </summary>
    public class FocusDNADetails
    {
        public List<GSTR2Report> b2b { get; set; }
        public List<GSTR2Report> cn { get; set; }
        public List<GSTR2Report> dn { get; set; }
    }

    /// <summary>
    /// Each property has the same name and type as one on GSTR2Report, so a selection can be built
    /// from a GSTR2Report by name-for-name assignment; it keeps identity, dates, party, business
    /// type, flag and status but no amounts.
    /// </summary>
    public class SelectedData
    {
        public int VType { get; set; }
        // the voucher type's name, as the annual return (BLGSTR9.GSTR3BData) lists the invoices it takes
        public string VName { get; set; }
        public string InvNo { get; set; }
        public string InvDate { get; set; }
        public string GSTIN { get; set; }
        public string BillNo { get; set; }
        public string BillDate { get; set; }
        public string BusinessType { get; set; }
        public string Flag { get; set; }
        public string Status { get; set; }
    }

    /// <summary>
    /// Names a document by int VType, InvNo and GSTIN, then holds eight bools (Date, Rate,
    /// TaxableValue, InvValue, CGST, SGST, IGST, Cess) that default to false, and four strings
    /// (BusinessType, Document, exp_typ, pos) that keep values rather than flags.
    /// </summary>
    public class GSTDataDiff
    {
        public int VType { get; set; }
        public string InvNo { get; set; }
        public string GSTIN { get; set; }
        public bool Date { get; set; }
        public string BusinessType { get; set; }
        public bool Rate { get; set; }
        public bool TaxableValue { get; set; }
        public bool InvValue { get; set; }
        public bool CGST { get; set; }
        public bool SGST { get; set; }
        public bool IGST { get; set; }
        public bool Cess { get; set; }

        public string Document { get; set; }
        public string exp_typ { get; set; }
        public string pos { get; set; }
    }

    /// <summary>
    /// ExcelNil and G2ExcelExempt declare the same two properties, but NilDetails and G2NilDetails
    /// are distinct classes with identical members, so one can't be assigned to the other and
    /// values move field by field.
    /// </summary>
    public class ExcelNil
    {
        public NilDetails InterStateRegisteredExemp { get; set; }
        public NilDetails IntraStateRegisteredExemp { get; set; }
    }

    public class NilDetails
    {
        public double cpddr { get; set; }
        public double NilRated { get; set; }
        public double Exempted { get; set; }
        public double NonGST { get; set; }
    }

    /// <summary>
    /// Groups GSTR2Report rows into thirteen lists, plus metric rows and lstB2BJSON; all start
    /// null. The int counters below are stored separately, not computed from the lists, so adding
    /// or removing rows leaves them unchanged until they are reassigned.
    /// </summary>
    public class G2OnlineData
    {
        public List<GSTR2Report> lstMatchedData { get; set; }
        public List<GSTR2Report> lstPartialMatchedData { get; set; }
        public List<GSTR2Report> lstProbableMatchedData { get; set; }
        public List<GSTR2Report> lstMismatchedData { get; set; }
        public List<GSTR2Report> lstDNAData { get; set; }
        public List<GSTR2Report> lstDAAData { get; set; }
        public List<GSTR2Report> lstImportsServicesData { get; set; }
        public List<GSTR2Report> lstFIMPCDData { get; set; }
        public List<GSTR2Report> lstRCUR { get; set; }
        public List<GSTR2Report> lstG2Nil { get; set; }
        public List<GSTR2Report> lstG2AP { get; set; }
        public List<GSTR2Report> lstG2APATj { get; set; }
        public List<GSTR2Report> lstG2ITCReversal { get; set; }

        public List<GSTMetrics> lstMetric { get; set; }
        public List<B2BIMPRCMInvoices> lstB2BJSON { get; set; }

        public int InvoicesAccounts { get; set; }
        public int InvoicesGSTR2A { get; set; }
        public int VendorsGSTR2A { get; set; }
        public int MismatchedInvoices { get; set; }
        public int MismatchedVendors { get; set; }
        public int InvoicesReverseCharge { get; set; }
        public int InvoicesITCReversal { get; set; }

        public string sLogFilePath { get; set; }
    }

    /// <summary>
    /// Seven GSTR2Report lists, each null on a new instance; unlike G2OnlineData it carries no
    /// counters, metrics or log path.
    /// </summary>
    public class G2BOnlineData
    {
        public List<GSTR2Report> lstMatchedData { get; set; }
        public List<GSTR2Report> lstPartialMatchedData { get; set; }
        public List<GSTR2Report> lstProbableMatchedData { get; set; }
        public List<GSTR2Report> lstMismatchedData { get; set; }
        public List<GSTR2Report> lstNotAvailableinAcctsData { get; set; }
        public List<GSTR2Report> lstAvailableinAcctsData { get; set; }
        public List<GSTR2Report> lstImportofServicesData { get; set; }
    }
    
    /// <summary>
    /// One ITC summary line: each of IGST, CGST, SGST and Cess is held twice, Accts* and JSON*, as
    /// separate decimals, so a per-head gap is their difference, e.g. AcctsIGST 100 and JSONIGST 90
    /// leave 10; nothing here computes it.
    /// </summary>
    public class G2BITCData
    {
        // the statement section the ITC line sums (B2B, Amendments, ECO, ISD, …), as BLGSTR2B filters it
        public string ReportType { get; set; }
        public bool bITCAvbl { get; set; }
        /// <summary>
        /// A string here, though GSTR2Report.SlNo is an int, so copying between them needs a
        /// conversion.
        /// </summary>
        public string SlNo { get; set; }
        /// <summary>
        /// iId, iParentId and bHeader are plain values; no check here ties an iParentId to an
        /// existing iId.
        /// </summary>
        public int iId { get; set; }
        public int iParentId { get; set; }
        public bool bHeader { get; set; }
        public string Heading { get; set; }
        public decimal AcctsIGST { get; set; }
        public decimal AcctsCGST { get; set; }
        public decimal AcctsSGST { get; set; }
        public decimal AcctsCess { get; set; }
        public decimal JSONIGST { get; set; }
        public decimal JSONCGST { get; set; }
        public decimal JSONSGST { get; set; }
        public decimal JSONCess { get; set; }

        public string sQuaterMonth { get; set; }
    }

    /// <summary>
    /// Holds eight G2BITCData lists, an unprefixed available/not-available pair and one pair each
    /// for M1, M2 and M3, then nine GSTR2Report lists, plus a Message and an int RecoType; every
    /// list starts null.
    /// </summary>
    public class G2BITC
    {
        public string Message { get; set; }
        public int RecoType { get; set; }
        public List<G2BITCData> G2BITCAvailable { get; set; }
        public List<G2BITCData> G2BITCNotAvailable { get; set; }
        public List<G2BITCData> G2BM1ITCAvailable { get; set; }
        public List<G2BITCData> G2BM1ITCNotAvailable { get; set; }
        public List<G2BITCData> G2BM2ITCAvailable { get; set; }
        public List<G2BITCData> G2BM2ITCNotAvailable { get; set; }
        public List<G2BITCData> G2BM3ITCAvailable { get; set; }
        public List<G2BITCData> G2BM3ITCNotAvailable { get; set; }
        public List<GSTR2Report> MatchedData { get; set; }
        public List<GSTR2Report> PartialMatchedData { get; set; }
        public List<GSTR2Report> ProbableMatchedData { get; set; }
        public List<GSTR2Report> MismatchedData { get; set; }
        public List<GSTR2Report> NotAvailableAcctsData { get; set; }
        public List<GSTR2Report> AvailableAcctsData { get; set; }
        public List<GSTR2Report> OthersData { get; set; }
        public List<GSTR2Report> FocusData { get; set; }
        public List<GSTR2Report> JsonData { get; set; }
    }

    /// <summary>
    /// Ties a list of rows to an int iTab; GSTR2BNotify.TabData holds several of these, and nothing
    /// prevents two entries with the same iTab.
    /// </summary>
    public class GSTR2BNotifyData
    {
        public int iTab { get; set; }
        public List<GSTR2Report> Data { get; set; }
    }

    public class GSTR2BNotify
    {
        public string sEmail { get; set; }
        public string sCustomer { get; set; }
        public string sGSTIN { get; set; }
        public List<GSTR2BNotifyData> TabData { get; set; }
    }

    /// <summary>
    /// Every value, amounts included, is a string, so figures are held as text: comparing or
    /// sorting them as strings goes by characters, so "100" sorts before "20", and summing needs a
    /// parse first.
    /// </summary>
    public class G2ExcelData
    {
        public string SNO { get; set; }
        public string VName { get; set; }
        public string VNo { get; set; }
        public string VDate { get; set; }
        public string GSTIN { get; set; }
        public string Vendor { get; set; }
        public string BusinessType { get; set; }
        public string InvValue { get; set; }
        public string TaxableValue { get; set; }
        public string CGST { get; set; }
        public string SGST { get; set; }
        public string IGST { get; set; }
        public string Cess { get; set; }

        // B2B
        public string BillNo { get; set; }
        public string BillDate { get; set; }

        // DNA
        public string ProdCategory { get; set; }
    }

    /// <summary>
    /// Ten G2ExcelData lists, each null until assigned.
    /// </summary>
    public class G2ExportExcel
    {
        public List<G2ExcelData> MatchedData { get; set; }
        public List<G2ExcelData> MismatchedData { get; set; }
        public List<G2ExcelData> DNAData { get; set; }
        public List<G2ExcelData> DAAData { get; set; }
        public List<G2ExcelData> IMPData { get; set; }
        public List<G2ExcelData> URDData { get; set; }
        public List<G2ExcelData> OthersData { get; set; }

        public List<G2ExcelData> APRCMData { get; set; }
        public List<G2ExcelData> APADJRCMData { get; set; }
        public List<G2ExcelData> ITCReversalData { get; set; }
    }

    /// <summary>
    /// Amounts here and in the other G2Excel* invoice types are double, unlike the decimal amounts
    /// of GSTR2Report; C# converts decimal to double only by explicit cast, and double can't hold
    /// every decimal fraction exactly.
    /// </summary>
    public class G2ExcelHSN
    {
        public string HSN { get; set; }
        public string Description { get; set; }
        public string UQC { get; set; }
        public double TotalQuantity { get; set; }
        public double TotalValue { get; set; }
        public double TaxableValue { get; set; }
        public double IGST { get; set; }
        public double CGST { get; set; }
        public double SGST { get; set; }
        public double Cess { get; set; }
        public double Rate { get; set; }
    }

    /// <summary>
    /// Each tax head appears as a charged amount and again as ITC (ITCIGST, ITCCGST, ITCSGST,
    /// ITCCess), stored independently; Eligibility and ReverseCharge are free strings.
    /// </summary>
    public class G2ExcelB2BInvoices
    {
        public string GSTIN { get; set; }
        public string InvNo { get; set; }
        public string InvDate { get; set; }
        public double InvValue { get; set; }
        public string PlaceofSupply { get; set; }
        public string ReverseCharge { get; set; }
        public string InvType { get; set; }
        public double Rate { get; set; }
        public double TaxableValue { get; set; }
        public double IGST { get; set; }
        public double CGST { get; set; }
        public double SGST { get; set; }
        public double Cess { get; set; }
        public string Eligibility { get; set; }
        public double ITCIGST { get; set; }
        public double ITCCGST { get; set; }
        public double ITCSGST { get; set; }
        public double ITCCess { get; set; }
    }

    /// <summary>
    /// The same amount and ITC columns as G2ExcelB2BInvoices, but keyed by CustomerName instead of
    /// GSTIN and with SupplyType in place of ReverseCharge and InvType.
    /// </summary>
    public class G2ExcelB2BURInvoices
    {
        public string CustomerName { get; set; }
        public string InvNo { get; set; }
        public string InvDate { get; set; }
        public double InvValue { get; set; }
        public string PlaceofSupply { get; set; }
        public string SupplyType { get; set; }
        public double Rate { get; set; }
        public double TaxableValue { get; set; }
        public double IGST { get; set; }
        public double CGST { get; set; }
        public double SGST { get; set; }
        public double Cess { get; set; }
        public string Eligibility { get; set; }
        public double ITCIGST { get; set; }
        public double ITCCGST { get; set; }
        public double ITCSGST { get; set; }
        public double ITCCess { get; set; }
    }

    /// <summary>
    /// Carries IGST and Cess only, with no CGST, SGST or party field.
    /// </summary>
    public class G2ExcelIMPSInvoices
    {
        public string InvNo { get; set; }
        public string InvDate { get; set; }
        public double InvValue { get; set; }
        public string PlaceofSupply { get; set; }
        public double Rate { get; set; }
        public double TaxableValue { get; set; }
        public double IGST { get; set; }
        public double Cess { get; set; }
        public string Eligibility { get; set; }
        public double ITCIGST { get; set; }
        public double ITCCess { get; set; }
    }

    /// <summary>
    /// Keyed by port code and bill-of-entry number and date instead of an invoice number; like
    /// G2ExcelIMPSInvoices it holds only IGST and Cess.
    /// </summary>
    public class G2ExcelIMPGInvoices
    {
        public string PortCode { get; set; }
        public string BillOfEntryNo { get; set; }
        public string BillOfEntryDate { get; set; }
        public double BillOfEntryValue { get; set; }
        public string InvType { get; set; }
        public string SEZGSTN { get; set; }
        public double Rate { get; set; }
        public double TaxableValue { get; set; }
        public double IGST { get; set; }
        public double Cess { get; set; }
        public string Eligibility { get; set; }
        public double ITCIGST { get; set; }
        public double ITCCess { get; set; }
    }

    public class G2ExcelATADJInvoices
    {
        public string PlaceofSupply { get; set; }
        public double Rate { get; set; }
        public double NetAmount { get; set; }
        public double Cess { get; set; }
    }

    /// <summary>
    /// Carries two number-and-date pairs, InvNo/InvDate and AdjInvNo/AdjInvDate, with PreGST,
    /// DocType and ReasonIssueNote as strings.
    /// </summary>
    public class G2ExcelCDNRInvoices
    {
        public string GSTIN { get; set; }
        public string InvNo { get; set; }
        public string InvDate { get; set; }
        public string AdjInvNo { get; set; }
        public string AdjInvDate { get; set; }
        public string PreGST { get; set; }
        public string DocType { get; set; }
        public string ReasonIssueNote { get; set; }
        public string SupplyType { get; set; }
        public double InvValue { get; set; }
        public double Rate { get; set; }
        public double TaxableValue { get; set; }
        public double IGST { get; set; }
        public double CGST { get; set; }
        public double SGST { get; set; }
        public double Cess { get; set; }
        public string Eligibility { get; set; }
        public double ITCIGST { get; set; }
        public double ITCCGST { get; set; }
        public double ITCSGST { get; set; }
        public double ITCCess { get; set; }
    }

    /// <summary>
    /// Same members and types as G2ExcelCDNRInvoices with the adjusted pair declared first; the two
    /// are distinct classes, so one can't be passed where the other is expected.
    /// </summary>
    public class G2ExcelCDNURInvoices
    {
        public string GSTIN { get; set; }
        public string AdjInvNo { get; set; }
        public string AdjInvDate { get; set; }
        public string InvNo { get; set; }
        public string InvDate { get; set; }
        public string PreGST { get; set; }
        public string DocType { get; set; }
        public string ReasonIssueNote { get; set; }
        public string SupplyType { get; set; }
        public double InvValue { get; set; }
        public double Rate { get; set; }
        public double TaxableValue { get; set; }
        public double IGST { get; set; }
        public double CGST { get; set; }
        public double SGST { get; set; }
        public double Cess { get; set; }
        public string Eligibility { get; set; }
        public double ITCIGST { get; set; }
        public double ITCCGST { get; set; }
        public double ITCSGST { get; set; }
        public double ITCCess { get; set; }
    }

    public class G2ExcelExempt
    {
        public G2NilDetails InterStateRegisteredExemp { get; set; }
        public G2NilDetails IntraStateRegisteredExemp { get; set; }
    }

    public class G2NilDetails
    {
        public double cpddr { get; set; }
        public double NilRated { get; set; }
        public double Exempted { get; set; }
        public double NonGST { get; set; }
    }

    public class ValidateProduct
    {
        // 016's GSTR2AW.cs (the not-available check): a line's HSN (the HSN the check reads), party,
        // document (sInvNo) and rate per unit, gathered for the product check
        public string HSNSAC { get => HSN; set => HSN = value; }
        public int TypeofTaxpayers { get; set; }
        public string BusinessType { get; set; }
        public int iVoucherType { get; set; }
        /// <summary>
        /// Alias of sInvNo in the same way, so sInvoiceNo and sInvNo can never differ.
        /// </summary>
        public string sInvoiceNo { get => sInvNo; set => sInvNo = value; }
        public string sCustomerVendor { get; set; }
        public string TransDate { get; set; }
        public string sCustomerVendorCode { get; set; }
        public string ProdType { get; set; }
        public int iIndex { get; set; }
        public string sRateUnitWiseTaxPer { get; set; }
        // BLGSTR2B's product check of a document line: category and type, HSN, invoice, units, product
        public int iCategory { get; set; }
        public int iType { get; set; }
        /// <summary>
        /// Stored apart from HSN and HSNSAC, so it can hold a different code from them.
        /// </summary>
        public string sHSN { get; set; }
        public string sInvNo { get; set; }
        /// <summary>
        /// sUnit, sFUnit, iUnit, Units and FUnits are five independent values; none is derived from
        /// another.
        /// </summary>
        public string sUnit { get; set; }
        public string sFUnit { get; set; }
        public string sProduct { get; set; }
        public int iMasterId { get; set; }
        public string Name { get; set; }
        public string HSN { get; set; }
        public int iUnit { get; set; }
        public string Units { get; set; }
        public string FUnits { get; set; }
        public string ProductCode { get; set; }
        public string ProdCategory { get; set; }
        public string IsServc { get; set; }
        public int CNDNUnit { get; set; }
    }

    public partial class G2OnlineHSN
    {
        /// <summary>
        /// VType and InvNo tie each row to a document; every other column matches G2ExcelHSN in
        /// name and type.
        /// </summary>
        public int VType { get; set; }
        public string InvNo { get; set; }
        public string HSN { get; set; }
        public string Description { get; set; }
        public string UQC { get; set; }
        public double TotalQuantity { get; set; }
        public double TotalValue { get; set; }
        public double TaxableValue { get; set; }
        public double IGST { get; set; }
        public double CGST { get; set; }
        public double SGST { get; set; }
        public double Cess { get; set; }
        public double Rate { get; set; }
    }

    /// <summary>
    /// Type is a single char, so a code is one character and is '\0' when unset; the taxable value
    /// and four tax heads are double.
    /// </summary>
    public class GSTMetrics
    {
        public char Type { get; set; }
        public double TaxableValue { get; set; }
        public double CGST { get; set; }
        public double SGST { get; set; }
        public double IGST { get; set; }
        public double Cess { get; set; }
    }
}
