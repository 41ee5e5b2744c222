/*
 * Declares the property bags that carry return rows, Excel export rows, reconciliation results and
 * query settings. No type here holds logic beyond the two alias properties in VoucherDocs. The
 * container types nest the row types: GSTR1FocusSyncRecoData groups GSTR1Report lists with a
 * GSTR1Reco and a GSTR1UploadJs, GSTR1ReconciliationAPI pairs a GSTR1RecoData with summary rows,
 * and GSTInvoiceReturns carries a GSTR1RecoReport among its settings. A new object starts with
 * every reference property, lists included, at null, every number at zero and every bool at false,
 * so lists must be assigned before rows are added. No property checks or derives another, so
 * paired fields, such as a text date and an int date, agree only if the code filling them keeps
 * them in step.
 */
using System;
using System.Collections.Generic;
using TelbeDex;
using System.ComponentModel;
using System.Xml.Serialization;

using TelsaRix.Schema.Models.GSTR1;

namespace DradeVel.DataStructs
{
    public partial class GridB2CSInvoices
    {
        public int VType { get; set; }
        public string InvNo { get; set; }
        public string Type { get; set; }
        public string POSCode { get; set; }
        public string PlaceofSupply { get; set; }
        /// <summary>
        /// Rate, TaxableValue and the tax amounts below are independent doubles, and nothing here
        /// computes CGST, SGST or IGST from Rate. Double sums carry binary rounding: 0.1 + 0.2
        /// gives 0.30000000000000004, so totals built from these need rounding before they are
        /// compared.
        /// </summary>
        public double Rate { get; set; }
        public double TaxableValue { get; set; }
        public double Cess { get; set; }
        public double RoundOff { get; set; }
        public double OtherCharges { get; set; }
        public double Discount { get; set; }
        public string EcomTIN { get; set; }
        public string Document { get; set; }
        /// <summary>
        /// The date is text, so sorting rows by it compares characters, not days. With day-first
        /// text, "10-01" (10 January) sorts after "09-02" (9 February).
        /// </summary>
        public string InvDate { get; set; }        
        public double InvValue { get; set; }
        public double CGST { get; set; }
        public double SGST { get; set; }
        public double IGST { get; set; }
        public string BusinessType { get; set; }
    }

    public partial class CDNRCDNURInvoices
    {
        // 016's GSTR2AW.cs (the not-available check): the TDS/TCS flags and version of a row
        public int TDSApplicable { get; set; }
        public int TCSApplicable { get; set; }
        public string sVersion { get; set; }
        // BLGSTR2B's rows: the voucher type (VDocTag, iVoucherType), place of supply and state code,
        // IGST charged (1), the document kind
        public int VDocTag { get; set; }
        public int iVoucherType { get; set; }
        public string PlcSpl { get; set; }
        public string StateCode { get; set; }
        public int IsIGST { get; set; }
        public string DocumentType { get; set; }
        // "C" a credit note, "D" a debit note (as the returns read them)
        public string NoteType { get; set; }
        public int MultiEntity { get; set; }
        /// <summary>
        /// iDate is an int kept apart from InvDate, BillDate and the other text dates. The same
        /// holds for iPlaceofSupply beside PlaceofSupply and iState beside State: setting one never
        /// updates the other.
        /// </summary>
        public int iDate { get; set; }
        public int RefAdjVType { get; set; }
        public string RefAdjNo { get; set; }
        public string RefAdjVName { get; set; }
        public string RefAdjDate { get; set; }
        public string AdjInvNo { get; set; }
        /// <summary>
        /// ValidAdjInvNo and the other Valid-prefixed ints (ValidGSTIN, ValidPlaceofSupply,
        /// ValidInvValue, ValidRate) are plain stored values. None is computed here, so a value can
        /// change while its companion keeps its old number or the default 0.
        /// </summary>
        public int ValidAdjInvNo { get; set; }
        public double AdjInvValue { get; set; }
        public string AdjInvDate { get; set; }
        public string GSTIN { get; set; }
        public int ValidGSTIN { get; set; }
        public int ValidateGSTIN { get; set; }
        public int VType { get; set; }
        public string VName { get; set; }
        public string InvNo { get; set; }
        public string InvDate { get; set; }
        public string BillNo { get; set; }
        public string BillDate { get; set; }
        public string DocType { get; set; }
        public string URType { get; set; }
        public string JSONURType { get; set; }
        public string InwardSupplyType { get; set; }
        public int PurType { get; set; }
        public string ReasonIssueNote { get; set; }
        public string PlaceofSupply { get; set; }
        public int ValidPlaceofSupply { get; set; }
        public int iPlaceofSupply { get; set; }
        public string SupplyType { get; set; }
        public double InvValue { get; set; }
        public int ValidInvValue { get; set; }
        public int SalPurReturnType { get; set; }
        public double Rate { get; set; }
        public int ValidRate { get; set; }
        public double TaxableValue { get; set; }
        public double Cess { get; set; }
        public double RoundOff { get; set; }
        public double OtherCharges { get; set; }
        public double Discount { get; set; }
        public string BusinessType { get; set; }
        public string PreGST { get; set; }
        public int InclusiveTax { get; set; }
        public string NatureofDocument { get; set; }
        public int CNDNUnit { get; set; }
        public string Units { get; set; }
        public string FUnits { get; set; }
        public string HSN { get; set; }
        public string Product { get; set; }
        public double Quantity { get; set; }
        public string EcomType { get; set; }
        public string EcomTIN { get; set; }
        public string EComProduct { get; set; }
        /// <summary>
        /// iStatus and sErrorLog are independent: an error text can be present while iStatus still
        /// holds its default of 0.
        /// </summary>
        public int iStatus { get; set; }
        public string sErrorLog { get; set; }
        public int IsAdjInvFiled { get; set; }
        public int ValidAdjustment { get; set; }
        public string ProdCategory { get; set; }
        public string ProdType { get; set; }
        public int TypeofTaxpayers { get; set; }
        public string Document { get; set; }
        public int NumericPrefix { get; set; }
        public string IsEXPInvoice { get; set; }
        public string CustBType { get; set; }
        public string TypeofPurchase { get; set; }
        public int IsSPERet { get; set; }
        public int IsSalRet { get; set; }
        public string ProductCode { get; set; }
        public string State { get; set; }
        public int iState { get; set; }
        public string CVState { get; set; }
        public int CViState { get; set; }
        public string MonthYear { get; set; }
        public int ITCEligible { get; set; }
        public int iNoPaymentDays { get; set; }
        public int iPrevMonthNoPaymentDays { get; set; }
        /// <summary>
        /// The Pur-prefixed amounts are doubles kept apart from TaxableValue, CGST, SGST and IGST
        /// above. No balance is derived here, so PurBalanceAmount is whatever the filler stored.
        /// </summary>
        public double PurNetAmount { get; set; }
        public double PurIGSTAmount { get; set; }
        public double PurCGSTAmount { get; set; }
        public double PurSGSTAmount { get; set; }
        public double PurCess { get; set; }
        public double PurBalanceAmount { get; set; }
        public string CustomerVendor { get; set; }
        public string CustomerVendorCode { get; set; }
        public string CustomerVendorEMail { get; set; }
        public string SalesPurAccount { get; set; }
        public string ShippingTagName  { get; set; }
        public string ShippingTagCode { get; set; }
        public double  CGST { get; set; }
        public double SGST { get; set; }
        public double IGST { get; set; }
        public string flag { get; set; }
        public string chksum { get; set; }
        /// <summary>
        /// These four are decimal, while CGST, SGST and IGST above are double. C# converts double
        /// to decimal only by an explicit cast, and that cast throws OverflowException for NaN, an
        /// infinity or a value beyond decimal's range. Going from decimal to double can drop
        /// digits.
        /// </summary>
        public decimal tx_i { get; set; }
        public decimal tx_c { get; set; }
        public decimal tx_s { get; set; }
        public decimal tx_cs { get; set; }
        public string elg { get; set; }
        public string inv_typ { get; set; }
        public string suply_typ { get; set; }
        /// <summary>
        /// Action and Filing have the same names and int type in GSTR1Report and SelfInvoices, so a
        /// value copies between these rows without conversion.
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
        /// <summary>
        /// The reverse-charge and note-supply values each come in separate int and text forms, with
        /// a third JSON text form for the note supply type. All are independent properties, and
        /// iRevChrg below is a further int that nothing here ties to iReverseCharge.
        /// </summary>
        public int iReverseCharge { get; set; }
        public string ReverseCharge { get; set; }
        public int iNoteSupplyType { get; set; }
        public string NoteSupplyType { get; set; }
        public string JsonNoteSupplyType { get; set; }
        /// <summary>
        /// iFilingStatus and FiledDate also appear, with the same types, in GSTR1Report. Nothing
        /// links the status number to whether FiledDate is set.
        /// </summary>
        public int iFilingStatus { get; set; }
        public string FiledDate { get; set; }
        public int iRevChrg { get; set; }
        public int iITCAvbl { get; set; }
        public int iVoucherITCAvbl { get; set; }
    }

    public class AdjustedInvoiceData
    {
        /// <summary>
        /// ExcelExportType is text and ExportType is an int. They are stored separately and neither
        /// is derived from the other.
        /// </summary>
        public string ExcelExportType { get; set; }
        public int ExportType { get; set; }
        public string InvType { get; set; }
        public string BusinessType { get; set; }
        public string GSTIN { get; set; }
        public int TypeofTaxpayers { get; set; }
        /// <summary>
        /// State and iState follow the same text and int pairing as in CDNRCDNURInvoices, with no
        /// link between the two.
        /// </summary>
        public string State { get; set; }
        public int iState { get; set; }
    }

    public partial class GSTR1Report
    {
        /// <summary>
        /// Row type for every list in GSTR1FocusSyncRecoData except SyncB2CSData, and for five of
        /// GSTR1Reco's eleven lists. Select starts false, so a new row begins unselected.
        /// </summary>
        public int iHeaderId { get; set; }
        public string Typeofgrid { get; set; }
        public bool Select { get; set; }
        public int VType { get; set; }
        public string VName { get; set; }
        public string InvNo { get; set; }
        public string InvDate { get; set; }
        public string GSTIN { get; set; }
        public string CustomerVendor { get; set; }
        public string SalesPurAccount { get; set; }
        public double InvValue { get; set; }
        public double TaxableValue { get; set; }
        public double CGST { get; set; }
        public double IGST { get; set; }
        public double SGST { get; set; }
        public double Cess { get; set; }
        public double RoundOff { get; set; }
        public double OtherCharges { get; set; }
        public double Discount { get; set; }
        public string PlaceofSupply { get; set; }
        public string BusinessType { get; set; }
        public string ReverseCharge { get; set; }
        public string EcomTIN { get; set; }
        public string Document { get; set; }
        /// <summary>
        /// Status is text here, while GSTR1FocusSyncRecoData.Status is an int. Moving a value
        /// between them needs explicit parsing or formatting.
        /// </summary>
        public string Status { get; set; }
        public int Action { get; set; }
        public int Filing { get; set; }
        public double Rate { get; set; }
        /// <summary>
        /// Flag is capitalised here, while CDNRCDNURInvoices and SelfInvoices spell it flag. Code
        /// or serializers that match names case-sensitively, as XmlSerializer does, treat these as
        /// different names.
        /// </summary>
        public string Flag { get; set; }
        public string chksum { get; set; }
        /// <summary>
        /// The lower-case properties from CFS down to typ are separate from the capitalised ones
        /// above. Nothing here copies values between the two sets.
        /// </summary>
        public string CFS { get; set; }
        public string pos { get; set; }
        public string rchrg { get; set; }
        public string etin { get; set; }
        public string exp_typ { get; set; }
        public string sbpcode { get; set; }
        public string sbnum { get; set; }
        public string sbdt { get; set; }
        public string inum { get; set; }
        public string idt { get; set; }
        public string rsn { get; set; }
        public string p_gst { get; set; }
        public string typ { get; set; }
        public int iFilingStatus { get; set; }
        public string FiledDate { get; set; }
        public string sErrorLog { get; set; }
    }

    public class GSTSalesMetrics
    {
        /// <summary>
        /// Both values are decimal, so a difference between them is exact at this scale. For
        /// example, 100.10m - 100.00m gives 0.10, where the same subtraction in double gives
        /// 0.09999999999999432.
        /// </summary>
        public decimal dFocus { get; set; }
        public decimal dGST { get; set; }
    }

    public class SelfInvoices
    {
        public int PurType { get; set; }
        /// <summary>
        /// RefAdjVType is an int, while AdjInvVt is text. Comparing the two needs a conversion
        /// first.
        /// </summary>
        public int RefAdjVType { get; set; }
        public string RefAdjVName { get; set; }
        public string VName { get; set; }
        public int VType { get; set; }
        public string InvNo { get; set; }
        public string InvDate { get; set; }
        public string AdjInvVt { get; set; }
        public string AdjInvNo { get; set; }
        public double InvValue { get; set; }
        public string HSN { get; set; }
        public string ProdCategory { get; set; }
        public string ProdType { get; set; }
        public string FUnits { get; set; }
        public string Units { get; set; }
        public string ReverseCharge { get; set; }
        public string GSTIN { get; set; }
        /// <summary>
        /// Each tax head has its own rate and amount, besides the single Rate below. Nothing
        /// derives an amount from its rate: a CGSTRate of 9 on a TaxableValue of 1000 yields a
        /// CGSTAmount of 90 only if the filler computes and stores it.
        /// </summary>
        public double CGSTRate { get; set; }
        public double CGSTAmount { get; set; }
        public double SGSTRate { get; set; }
        public double SGSTAmount { get; set; }
        public double IGSTRate { get; set; }
        public double IGSTAmount { get; set; }
        public double Cess { get; set; }
        public double Rate { get; set; }
        public int ValidRate { get; set; }
        public double TaxableValue { get; set; }
        public double Quantity { get; set; }
        public double Gross { get; set; }
        public string BillNo { get; set; }
        public string BillDate { get; set; }
        public string VNo { get; set; }
        public string BusinessType { get; set; }
        public string CustomerVendor { get; set; }
        public string flag { get; set; }
        public string chksum { get; set; }
        public string TypeofPurchase { get; set; }
        public string elg { get; set; }
        public string sply_ty { get; set; }
        public string SupplyType { get; set; }
        public string PlaceofSupply { get; set; }
        public int iPlaceofSupply { get; set; }
        public int Action { get; set; }
        public int Filing { get; set; }
        /// <summary>
        /// RMonth is free text, so nothing here checks its form.
        /// </summary>
        public string RMonth { get; set; }

    }

    public class InvalidBusinessTypeInvoices
    {
        public int VType { get; set; }
        public string VName { get; set; }
        public string InvNo { get; set; }
        public string InvDate { get; set; }
        public string CustomerVendor { get; set; }
        public string CustomerVendorCode { get; set; }
        public string BusinessType { get; set; }
        /// <summary>
        /// TaxPayersLogType and LogType are separate ints, and both read 0 until set.
        /// </summary>
        public int TaxPayersLogType { get; set; }
        public int LogType { get; set; }
    }

    public class ExcelB2BInvoices
    {
        public string GSTIN { get; set; }
        public string ReceiverName { get; set; }
        public string InvNo { get; set; }
        public string InvDate { get; set; }
        public double InvValue { get; set; }       
        public string PlaceofSupply { get; set; }
        public string ReverseCharge { get; set; }
        /// <summary>
        /// ApplicableTaxRate is text while Rate is a double. The same pairing recurs in the B2CL,
        /// B2CS, CDNR and CDNUR Excel rows, and the two are never reconciled here.
        /// </summary>
        public string ApplicableTaxRate { get; set; }
        public string InvType { get; set; }
        public string EcomTIN { get; set; }
        public double Rate { get; set; }       
        public double TaxableValue { get; set; }
        public double Cess { get; set; }
    }

    public class ExcelB2CLInvoices
    {
        public string InvNo { get; set; }
        public string InvDate { get; set; }
        public double InvValue { get; set; }
        public string PlaceofSupply { get; set; }
        public string ApplicableTaxRate { get; set; }
        public double Rate { get; set; }
        public double TaxableValue { get; set; }
        public double Cess { get; set; }
        public string EcomTIN { get; set; }
    }

    public class ExcelB2CSInvoices
    {
        /// <summary>
        /// Unlike the other Excel rows, this one has no invoice number or date. Rows are told apart
        /// only by Type, PlaceofSupply, the rates and Document.
        /// </summary>
        public string Type { get; set; }
        public string PlaceofSupply { get; set; }
        public string ApplicableTaxRate { get; set; }
        public double Rate { get; set; }
        public double TaxableValue { get; set; }
        public double Cess { get; set; }
        public string EcomTIN { get; set; }
        public string Document { get; set; }
    }

    public class ExcelCDNRInvoices
    {
        public string GSTIN { get; set; }
        public string ReceiverName { get; set; }
        public string InvNo { get; set; }
        public string InvDate { get; set; }
        /// <summary>
        /// DocType, ReverseCharge and NoteSupplyType are kept as text, unlike CDNRCDNURInvoices,
        /// which also keeps int forms of the last two. Export code reading from those rows must
        /// pick the text properties or format the ints.
        /// </summary>
        public string DocType { get; set; }
        public string PlaceofSupply { get; set; }
        public string ReverseCharge { get; set; }
        public string NoteSupplyType { get; set; }
        public double InvValue { get; set; }
        public string ApplicableTaxRate { get; set; }
        public double Rate { get; set; }
        public double TaxableValue { get; set; }
        public double Cess { get; set; }
    }

    public class ExcelCDNURInvoices
    {
        /// <summary>
        /// URType is text, matching the property of the same name and type in CDNRCDNURInvoices, so
        /// it copies across directly.
        /// </summary>
        public string URType { get; set; }
        public string InvNo { get; set; }
        public string InvDate { get; set; }
        public string DocType { get; set; }
        public string PlaceofSupply { get; set; }
        public double InvValue { get; set; }
        public string ApplicableTaxRate { get; set; }
        public double Rate { get; set; }
        public double TaxableValue { get; set; }
        public double Cess { get; set; }
    }

    public class ExcelEXPInvoices
    {
        public string ExportType { get; set; }
        public string InvNo { get; set; }
        public string InvDate { get; set; }
        public double InvValue { get; set; }       
        public string PortCode { get; set; }
        public string ShippingBillNo { get; set; }
        /// <summary>
        /// The shipping bill date is text, like the invoice date, so the text-sorting caveat noted
        /// for GridB2CSInvoices.InvDate applies here too.
        /// </summary>
        public string ShippingBillDate { get; set; }
        public double Rate { get; set; }
        public double TaxableValue { get; set; }
        public double Cess { get; set; }
    }

    public class ExcelEXEMP
    {
        /// <summary>
        /// The four groups start null, so code must assign a new ExcelEXEMPDetails before setting,
        /// for example, InterStateRegisteredExemp.NilRated; otherwise that access throws
        /// NullReferenceException.
        /// </summary>
        public ExcelEXEMPDetails InterStateRegisteredExemp { get; set; }
        public ExcelEXEMPDetails IntraStateRegisteredExemp { get; set; }
        public ExcelEXEMPDetails InterStateUnRegisteredExemp { get; set; }
        public ExcelEXEMPDetails IntraStateUnRegisteredExemp { get; set; }
    }

    public class ExcelHSN
    {
        public string HSN { get; set; }
        public string Description { get; set; }
        public string UQC { get; set; }
        /// <summary>
        /// TotalValue and TaxableValue are separate doubles, and nothing here checks TaxableValue
        /// against TotalValue.
        /// </summary>
        public double TotalQuantity { get; set; }
        public double TotalValue { get; set; }
        public double Rate { get; set; }
        public double TaxableValue { get; set; }
        public double IGST { get; set; }
        public double CGST { get; set; }
        public double SGST { get; set; }
        public double Cess { get; set; }
    }

    public class ExcelDocs
    {
        public string NatureofDocument { get; set; }
        /// <summary>
        /// Voucher number bounds are text, so an ordinal comparison puts "10" before "9". A range
        /// check on these strings is only as correct as their padding.
        /// </summary>
        public string VoucherNoFrom { get; set; }
        public string VoucherNoTo { get; set; }
        /// <summary>
        /// The counts are plain ints, and nothing here checks that CancelledVouchers stays at or
        /// below TotalVouchers.
        /// </summary>
        public int TotalVouchers { get; set; }
        public int CancelledVouchers { get; set; }
    }

    public class ExcelEXEMPDetails
    {
        /// <summary>
        /// The three values start at 0, so a group that was never filled reads as zero rather than
        /// missing.
        /// </summary>
        public double NilRated { get; set; }
        public double Exempted { get; set; }
        public double NonGST { get; set; }
    }

    public partial class VoucherDocs
    {
        // 016's GSTR2AW.cs (the not-available check): the voucher's type and number text (the names VoucherType
        // and VoucherNo hold), its number and date
        public int iVoucherType { get => VoucherType; set => VoucherType = value; }
        /// <summary>
        /// iVoucherNo is an int stored apart from the text number behind VoucherNo and
        /// VoucherNumber. Changing one does not change the other.
        /// </summary>
        public int iVoucherNo { get; set; }
        public int iVoucherDate { get; set; }
        public string VoucherNumber { get => VoucherNo; set => VoucherNo = value; }
        /// <summary>
        /// Since iVoucherType and VoucherNumber are public read/write aliases, XmlSerializer writes
        /// the type under both VoucherType and iVoucherType, and the number under both VoucherNo
        /// and VoucherNumber. On reading, each setter writes the same storage, so whichever element
        /// is read last wins.
        /// </summary>
        public int VoucherType { get; set; }
        // the voucher type's name and invoice number the annual return (BLGSTR9.GSTR3BData) keeps for its check
        public string VName { get; set; }
        public string InvNo { get; set; }
        public string VoucherNo { get; set; }
        public string NatureofDocument { get; set; }
        /// <summary>
        /// These five have the same names and int types as in CDNRCDNURInvoices, and NumericPrefix
        /// and SuspendedDoc also appear in ExcelDocsCount, so values copy across without
        /// conversion.
        /// </summary>
        public int iStatus { get; set; }
        public int NumericPrefix { get; set; }
        public int SuspendedDoc { get; set; }
        public int AmendedDoc { get; set; }
        public int AmendedDocDiffMonth { get; set; }
    }

    public partial class ExcelDocsCount
    {
        /// <summary>
        /// VoucherType and VoucherNo match VoucherDocs in both name and type. This row type fills
        /// GSTR1UploadJs.lstPurInwardSupply.
        /// </summary>
        public int VoucherType { get; set; }
        public string VoucherNo { get; set; }
        public int TypeofDeliveryNote { get; set; }
        public int NumericPrefix { get; set; }
        public int SuspendedDoc { get; set; }
    }

    public class ExcelEXEMPTemp
    {
        /// <summary>
        /// The twelve fields are named so that each lines up with one of ExcelEXEMP's four groups
        /// of three. For example, IntraStateUnRegisteredExempted matches
        /// IntraStateUnRegisteredExemp.Exempted. Nothing here copies between the two shapes.
        /// </summary>
        public double InterStateRegisteredNilRated { get; set; }
        public double InterStateUnRegisteredNilRated { get; set; }
        public double IntraStateRegisteredNilRated { get; set; }
        public double IntraStateUnRegisteredNilRated { get; set; }
        public double InterStateRegisteredExempted { get; set; }
        public double InterStateUnRegisteredExempted { get; set; }
        public double IntraStateRegisteredExempted { get; set; }
        public double IntraStateUnRegisteredExempted { get; set; }
        public double InterStateRegisteredNonGST { get; set; }
        public double InterStateUnRegisteredNonGST { get; set; }
        public double IntraStateRegisteredNonGST { get; set; }
        public double IntraStateUnRegisteredNonGST { get; set; }
    }

    public class AggregateTurnover
    {
        public int MasterId { get; set; }
        public string GSTIN { get; set; }
        /// <summary>
        /// The turnover is decimal, unlike the double amounts on the invoice rows, so comparing it
        /// with their sums needs an explicit cast.
        /// </summary>
        public decimal dAggregateTurnover{ get; set; }
        /// <summary>
        /// iTurnoverConditionFlag is a plain int beside the amount, and nothing here sets it from
        /// dAggregateTurnover.
        /// </summary>
        public int iTurnoverConditionFlag { get; set; }
    }

    #region GSTR1 FOCUS V/s GSTR1 ONLINE Recoconciliation Data

    public class GSTR1FocusSyncRecoData
    {
        /// <summary>
        /// Every list starts null. The seven GSTR1Report lists share one row type, so a row can
        /// move from FocusData into MatchedData or MismatchedData without conversion.
        /// </summary>
        public List<GSTR1Report> FocusData { get; set; }
        public List<GSTR1Report> SyncData { get; set; }
        public List<GSTR1Report> FocusSummary { get; set; }
        public GSTR1Reco RecoData { get; set; }
        public List<GSTR1Report> AvailableAcctsData { get; set; }
        public List<GSTR1Report> NotAvailableAcctsData { get; set; }
        public List<GSTR1Report> MatchedData { get; set; }
        public List<GSTR1Report> MismatchedData { get; set; }
        public GSTR1UploadJs UploadJs { get; set; }
        public List<GridB2CSInvoices> SyncB2CSData { get; set; }
        public string sLogFilePath { get; set; }
        /// <summary>
        /// Status is an int here, and sLogFilePath is plain text that nothing here checks.
        /// </summary>
        public int Status { get; set; } 
    }

    public class GSTR1Reco
    {
        
        /// <summary>
        /// The first five sections reuse GSTR1Report. The rest hold library row types, except
        /// doc_issue, which reuses VoucherDocs.
        /// </summary>
        public List<GSTR1Report> b2b { get; set; }
        public List<GSTR1Report> b2cl { get; set; }
        public List<GSTR1Report> exp { get; set; }
        public List<GSTR1Report> cdnr { get; set; }
        public List<GSTR1Report> cdnur { get; set; }
        public List<ATInvoices> at { get; set; }
        public List<ATADJInvoices> txpd { get; set; }
        public List<B2BB2CEXPInvoices> nil { get; set; }
        /// <summary>
        /// The type is written with its full namespace, which selects the
        /// TelsaRix.Schema.Models.GSTR1 type even if another imported namespace also declares a
        /// B2CSJs.
        /// </summary>
        public List<TelsaRix.Schema.Models.GSTR1.B2CSJs> b2cs { get; set; }
        public List<B2BB2CEXPInvoices> hsn { get; set; }
        public List<VoucherDocs> doc_issue { get; set; }
    }

    public class GSTR1RecoData
    {
        /// <summary>
        /// Sections share their names with GSTR1Reco but hold library types. Here nil, hsn and
        /// doc_issue are single objects rather than lists, so code moving data between the two
        /// shapes must wrap or unwrap those three.
        /// </summary>
        public List<B2B_Outward> b2b { get; set; }
        public List<B2CL_Outward> b2cl { get; set; }
        public List<B2CS_Outward> b2cs { get; set; }
        public NilRated_Outward nil { get; set; }
        public List<EXP_Outward> exp { get; set; }
        public List<AT_Outward> at { get; set; }
        public List<TaxPaidData_Outward> txpd { get; set; }
        public List<CDNR_Outward> cdnr { get; set; }
        public List<CDNUR_Outward> cdnur { get; set; }
        public HSN_Summary hsn { get; set; }
        public Doc_Issued doc_issue { get; set; }
    }

    public class GSTR1RecoSummary
    {
        /// <summary>
        /// SlNo is text beside an int iId. Sorting by SlNo compares characters, so "10" comes
        /// before "2".
        /// </summary>
        public string SlNo { get; set; }
        public int iId { get; set; }
        public string Heading { get; set; }
        /// <summary>
        /// The counts are text while the amounts are decimal, so a count must be parsed before it
        /// is summed or compared with the other side's count.
        /// </summary>
        public string AcctsTotalCount { get; set; }
        public decimal AcctsTaxableValue { get; set; }
        public decimal AcctsIGST { get; set; }
        public decimal AcctsCGST { get; set; }
        public decimal AcctsSGST { get; set; }
        public decimal AcctsCess { get; set; }
        public string JSONTotalCount { get; set; }
        public decimal JSONTaxableValue { get; set; }
        public decimal JSONIGST { get; set; }
        public decimal JSONCGST { get; set; }
        public decimal JSONSGST { get; set; }
        public decimal JSONCess { get; set; }
    }

    public class GSTR1ReconciliationAPI
    {
        /// <summary>
        /// Both parts start null. A consumer should check RecoData and RecoSummary before use.
        /// </summary>
        public GSTR1RecoData RecoData { get; set; }
        public List<GSTR1RecoSummary> RecoSummary { get; set; }
    }

    public class GSTR1RecoReport
    {
        /// <summary>
        /// GSTR1Total is a library type. Summary reuses GSTR1RecoSummary rows, the same type that
        /// GSTR1ReconciliationAPI carries.
        /// </summary>
        public GSTR1_Total GSTR1Total { get; set; }
        public List<GSTR1RecoSummary> Summary { get; set; }
    }

    public class GSTR1UploadJs
    {
        /// <summary>
        /// Every list starts null. Five lists share B2BB2CEXPInvoices and three share
        /// CDNRCDNURInvoices, so a row can move between lists of the same type unchanged.
        /// </summary>
        public List<B2BB2CEXPInvoices> lstB2BUploadJs { get; set; }
        public List<B2BB2CEXPInvoices> lstEXPUploadJs { get; set; }
        public List<B2BB2CEXPInvoices> lstB2CLUploadJs { get; set; }
        public List<TelsaRix.Schema.Models.GSTR1.B2CSJs> lstB2CSUploadJs { get; set; }
        public List<CDNRCDNURInvoices> lstCDNURUploadJsB2CS { get; set; }
        public List<CDNRCDNURInvoices> lstCDNURUploadJsB2CL { get; set; }
        public List<ATInvoices> lstATUploadJs { get; set; }
        public List<ATADJInvoices> lstATADJUploadJs { get; set; }
        public List<CDNRCDNURInvoices> lstCDNRUploadJs { get; set; }
        public List<B2BB2CEXPInvoices> lstHSNTempJs { get; set; }
        public List<B2BB2CEXPInvoices> lstExempInvoicesJs { get; set; }
        public List<VoucherDocs> lstVoucherDocsJs { get; set; }
        public List<G2OnlineHSN> lstHSNSalReturnsTempJs { get; set; }
        public List<VoucherMapping> lstDeliveryNotes { get; set; }
        public List<ExcelDocsCount> lstPurInwardSupply { get; set; }
    }

    public class GSTRReportDataSaving
    {
        /// <summary>
        /// Every field is text, including Vtype. It is spelt with a lower-case t, unlike the int
        /// VType on the row types, so copying from those rows needs formatting as well as a name
        /// mapping.
        /// </summary>
        public string Status { get; set; }        
        public string Vtype { get; set; }        
        public string InvoiceNo { get; set; }        
        public string InvoiceDate { get; set; }        
        public string GSTIN { get; set; }        
        public string CustomerVendor { get; set; }        
        public string BusinessType { get; set; }        
        public string Flag { get; set; }        
        public string BillNo { get; set; }        
        public string BillDate { get; set; }

    }

    #endregion

    public class GSTInvoiceReturns
    {
        /// <summary>
        /// Every option starts at its default, with bools false, ints 0 and references null, so any
        /// setting a caller does not set stays off or empty.
        /// </summary>
        public int GSTReturnType { get; set; }
        public int SourceType { get; set; }
        public bool bFocusOnlineReport { get; set; }
        public int iMultiEntityMasterId { get; set; }
        public string sMultiEntityGroupMasterIds { get; set; }
        public int iVoucherType { get; set; }
        public string sBusinessType { get; set; }
        public string sDateMonth { get; set; }
        public string sStartEndDate { get; set; }
        public int iPrefPlaceofSupply { get; set; }
        public int iShipAddIsASeperateMaster { get; set; }
        public string sShipAddIsASeperateMasterName { get; set; }
        /// <summary>
        /// Filter and VoucherMapping start null and are not created here.
        /// </summary>
        public InvoiceFilter Filter { get; set; }
        public List<GSTFieldsMapping> VoucherMapping { get; set; }
        /// <summary>
        /// These text settings are stored as given, and nothing here checks or escapes them.
        /// </summary>
        public string sDataColumns { get; set; }
        public string sDataColumnsGroupBy { get; set; }
        public string sWhereCondition { get; set; }
        public int iFilingStatus { get; set; }
        public bool bReturnsOnline { get; set; }
        public bool bSubLedger { get; set; }
        public int iEnableCrDrBodyFldsQuery { get; set; }
        public int iAggregateTurnover { get; set; }
        public bool bExcludeInvData { get; set; }
        public bool bReconciliation { get; set; }
        public bool bLyteVersion { get; set; }
        public bool bTurnoverCondition { get; set; }
        public GSTR1RecoReport R1RecoReport { get; set; }
        public bool bGSTR2B { get; set; }
        public bool bFiledDateChecked { get; set; }
        public string sFilterQuery { get; set; }
        public bool bAdvancePayment { get; set; }
        public bool bDetailedView { get; set; }
        /// <summary>
        /// The two GSTR2Report lists and GSTR2ForPeriod start null, like the other references.
        /// </summary>
        public List<GSTR2Report> lstGB2B { get; set; }
        public List<GSTR2Report> lstGCDN { get; set; }
        public GSTR2ForPeriod GSTR2ForPeriod { get; set; }
        public bool bRecoClosedCompany { get; set; }
        public string sTableJoin { get; set; }
        public bool bValidateGSTIN { get; set; }
        public int iShippingDetails { get; set; }
        public bool bMonthlyReport { get; set; }

        public string sYear { get; set; }
        /// <summary>
        /// FromDate and ToDate are text, while iStartDate and iEndDate below are ints. The two
        /// pairs are independent, so a caller setting one pair leaves the other at null or 0.
        /// </summary>
        public string FromDate { get; set; }
        public string ToDate { get; set; }
        public bool bInwardHSNFY { get; set; }

        public int iStartDate { get; set; }
        public int iEndDate { get; set; }
    }
}
