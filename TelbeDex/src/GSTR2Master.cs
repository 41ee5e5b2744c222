/*
 * Plain data classes for GST return work: Excel row shapes named for GSTR2 and GSTR4 sections,
 * containers that sort GSTR2Report rows into named lists, GSTR9 grid and data rows, a GSTR1 save
 * payload, a generic call result, report options, and grid rows for several monthly forms. No
 * class has a method or constructor, so every list or object property starts null and every number
 * starts at zero until a caller sets it. Producers fill these objects and consumers read them, and
 * no rule links one property to another. The namespace is opened several times, and C# merges
 * these blocks into one namespace.
 */
using System;
using System.Collections.Generic;

using System.Security.Cryptography;
using System.Windows.Forms;
using TelsaRix.Schema.Models.GSTR2A;

namespace TelbeDex
{
    /// <summary>
    /// Invoice numbers and dates stay as raw strings, so parsing and format checks happen
    /// elsewhere. Amounts are double, which can carry binary rounding (0.1 + 0.2 is not exactly
    /// 0.3), so round or allow a tolerance before comparing totals.
    /// </summary>
    public class G2ExcelCDNURInvoices
    {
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
        /// <summary>
        /// Eligibility is free text. The four ITC-prefixed doubles that follow mirror the IGST,
        /// CGST, SGST and Cess amounts above, and nothing here keeps either set consistent with the
        /// other.
        /// </summary>
        public string Eligibility { get; set; }
        public double ITCIGST { get; set; }
        public double ITCCGST { get; set; }
        public double ITCSGST { get; set; }
        public double ITCCess { get; set; }
    }

    /// <summary>
    /// The two G2NilDetails slots are null until assigned, so reading a field through either one
    /// needs a null check first.
    /// </summary>
    public class G2ExcelExempt
    {
        public G2NilDetails InterStateRegisteredExemp { get; set; }
        public G2NilDetails IntraStateRegisteredExemp { get; set; }
    }

    /// <summary>
    /// Each bucket defaults to 0, so a bucket that was never set adds nothing when the four are
    /// summed.
    /// </summary>
    public class G2NilDetails
    {
        public double cpddr { get; set; }
        public double NilRated { get; set; }
        public double Exempted { get; set; }
        public double NonGST { get; set; }
    }

    /// <summary>
    /// Holds ten independent GSTR2Report lists. Nothing stops one report object from sitting in two
    /// lists. A list that was never assigned is null rather than empty, so check before enumerating
    /// or calling Count.
    /// </summary>
    public class G2OnlineData
    {
        public List<GSTR2Report> lstMatchedData { get; set; }
        public List<GSTR2Report> lstMismatchedData { get; set; }
        public List<GSTR2Report> lstDNAData { get; set; }
        public List<GSTR2Report> lstDAAData { get; set; }
        public List<GSTR2Report> lstFIMPCDData { get; set; }
        public List<GSTR2Report> lstRCUR { get; set; }
        public List<GSTR2Report> lstG2Nil { get; set; }
        public List<GSTR2Report> lstG2AP { get; set; }
        public List<GSTR2Report> lstG2APATj { get; set; }
        public List<GSTR2Report> lstG2ITCReversal { get; set; }
    }

    /// <summary>
    /// Holds seven lists. The matched, partial, probable, mismatched and availability lists match
    /// ones in G2BITC, but their names differ (lstNotAvailableinAcctsData against
    /// NotAvailableAcctsData), so copying between the two classes has to map each list by hand.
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
    /// Each tax head appears twice, once with an Accts prefix and once with a JSON prefix, so a
    /// single row carries both figures side by side. These are decimal, so they add exactly in base
    /// ten, unlike the double amounts on the Excel row classes.
    /// </summary>
    public class G2BITCData
    {
        public bool bITCAvbl { get; set; }
        public string SlNo { get; set; }
        /// <summary>
        /// iId, iParentId and bHeader are plain ints and a bool. No check here ties iParentId to an
        /// existing iId, and none makes a header row differ from any other row.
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
        /// <summary>
        /// sQuaterMonth is kept as named and is free text; no format is enforced.
        /// </summary>
        public string sQuaterMonth { get; set; }
    }
    /// <summary>
    /// All three values are strings, so whoever fills the object decides how numbers are formatted
    /// before they reach this view.
    /// </summary>
    public class G2BDetailView
    {
        public string sName { get; set; }
        public string sAccounts { get; set; }
        public string sGSTR2B { get; set; }
    }
    /// <summary>
    /// Message is free text and RecoType is an unconstrained int. The eight ITC lists come in
    /// Available and NotAvailable pairs: one unprefixed pair and one pair each for M1, M2 and M3.
    /// Every list stays null unless set.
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
        /// <summary>
        /// Nine GSTR2Report lists. The first six match the G2BOnlineData buckets by meaning but not
        /// by name. OthersData, FocusData and JsonData have no counterpart there, and
        /// lstImportofServicesData has none here.
        /// </summary>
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
    /// GSTIN and ReturnPeriod are unvalidated strings. ErrMsg travels in the same object as ITCData
    /// and Data, so a caller can receive partial data and an error message together and has to
    /// check both.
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
    /// iTab is a bare int that tags one list of rows. Nothing prevents two entries with the same
    /// iTab.
    /// </summary>
    public class GSTR2BNotifyData
    {
        public int iTab { get; set; }
        public List<GSTR2Report> Data { get; set; }
    }
    /// <summary>
    /// A single notification carries contact strings and any number of tab entries. TabData is null
    /// until assigned.
    /// </summary>
    public class GSTR2BNotify
    {
        public string sEmail { get; set; }
        public string sCustomer { get; set; }
        public string sGSTIN { get; set; }
        public List<GSTR2BNotifyData> TabData { get; set; }
    }
}

namespace TelbeDex
{
    public class GSTR4 { }
    /// <summary>
    /// ReverseCharge, InvType and Action are unconstrained strings. Rate, TaxableValue and Cess are
    /// double and default to 0 when a cell is not read.
    /// </summary>
    public class ExcelGSTR4B2BInvoices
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
        public double Cess { get; set; }
        public string Action { get; set; }
    }
}


namespace TelbeDex
{
    /// <summary>
    /// Differs from the B2B row in having no GSTIN or ReverseCharge field and in adding SupplyType.
    /// </summary>
    public class ExcelGSTR4B2BURInvoices
    {
        public string InvNo { get; set; }
        public string InvDate { get; set; }
        public double InvValue { get; set; }
        public string PlaceofSupply { get; set; }
        public string SupplyType { get; set; }
        public double Rate { get; set; }
        public double TaxableValue { get; set; }
        public double Cess { get; set; }
        public string Action { get; set; }
    }
}

namespace TelbeDex
{
    /// <summary>
    /// The smallest invoice-level row in this group: no GSTIN and no SupplyType, just invoice
    /// identity, place of supply and the shared Rate, TaxableValue, Cess and Action fields.
    /// </summary>
    public class ExcelGSTR4IMPSInvoices
    {        
        public string InvNo { get; set; }
        public string InvDate { get; set; }
        public double InvValue { get; set; }
        public string PlaceofSupply { get; set; }        
        public double Rate { get; set; }
        public double TaxableValue { get; set; }
        public double Cess { get; set; }
        public string Action { get; set; }
    }
}

namespace TelbeDex
{
    /// <summary>
    /// Carries both the note's own number and date and the adjusted invoice's number and date, all
    /// as strings. DocType and SupplyType are free text.
    /// </summary>
    public class ExcelGSTR4CDNRInvoices
    {
        public string GSTIN { get; set; }
        public string InvNo { get; set; }
        public string InvDate { get; set; }
        public string AdjInvNo { get; set; }
        public string AdjInvDate { get; set; }
        public string DocType { get; set; }
        public string SupplyType { get; set; }
        public string ReverseCharge { get; set; }
        public double InvValue { get; set; }
        public double Rate { get; set; }
        public double TaxableValue { get; set; }
        public double Cess { get; set; }
        public string Action { get; set; }
    }
}

namespace TelbeDex
{
    /// <summary>
    /// Like the CDNR row, but with no GSTIN or ReverseCharge, and with an extra InwardSupplyType
    /// string.
    /// </summary>
    public class ExcelGSTR4CDNURInvoices
    {
        public string InvNo { get; set; }
        public string InvDate { get; set; }
        public string AdjInvNo { get; set; }
        public string AdjInvDate { get; set; }
        public string DocType { get; set; }
        public string SupplyType { get; set; }
        public string InwardSupplyType { get; set; }
        public double InvValue { get; set; }
        public double Rate { get; set; }
        public double TaxableValue { get; set; }
        public double Cess { get; set; }
        public string Action { get; set; }
    }
}

namespace TelbeDex
{
    /// <summary>
    /// Has no invoice number, date or value, so rows of this kind can only be told apart by place
    /// of supply, supply type and rate.
    /// </summary>
    public class ExcelGSTR4ATADJInvoices
    {        
        public string PlaceofSupply { get; set; }
        public string SupplyType { get; set; }
        public double Rate { get; set; }
        public double TaxableValue { get; set; }
        public double Cess { get; set; }
        public string Action { get; set; }
    }
}

namespace TelbeDex
{
    /// <summary>
    /// Row is an int position and defaults to 0 if never set, so an unset row cannot be told apart
    /// from a row set to 0.
    /// </summary>
    public class ExcelTXOS
    {
        public int Row { get; set; }
        public double Turnover { get; set; }
    }

    /// <summary>
    /// All three header values are strings with no format enforced.
    /// </summary>
    public class ExcelHome
    {
        public string GSTIN { get; set; }
        public string FinancialYear { get; set; }
        public string TaxPeriod { get; set; }
    }

    /// <summary>
    /// Declared with no access modifier, so as a top-level class it defaults to internal and cannot
    /// be seen outside its assembly, unlike its public neighbours.
    /// </summary>
    class GSTR9 { }
    /// <summary>
    /// Pairs a month label with that month's rows. lstG9 is null until assigned.
    /// </summary>
    public class GSTR9DGV
    {
        public string sMonth { get; set; }
        public List<DGVGSTR9> lstG9 { get; set; }
    }    
    /// <summary>
    /// Has one list per numbered property plus the two HSN lists, thirteen in all, each holding
    /// month-labelled GSTR9DGV groups.
    /// </summary>
    public class GSTR9DataListM
    {
        public List<GSTR9DGV> lst4 { get; set; }
        public List<GSTR9DGV> lst5 { get; set; }
        public List<GSTR9DGV> lst6 { get; set; }
        public List<GSTR9DGV> lst7 { get; set; }
        public List<GSTR9DGV> lst8 { get; set; }
        public List<GSTR9DGV> lst9 { get; set; }
        public List<GSTR9DGV> lst10 { get; set; }
        public List<GSTR9DGV> lst14 { get; set; }
        public List<GSTR9DGV> lst15 { get; set; }
        public List<GSTR9DGV> lst16 { get; set; }
        public List<GSTR9DGV> lst19 { get; set; }
        public List<GSTR9DGV> lstHSNInword { get; set; }
        public List<GSTR9DGV> lstHSNOutword { get; set; }
    }

    /// <summary>
    /// Nine numbered lists. lst17 appears only here, while lst4, lst5, lst19 and the HSN lists
    /// appear only in GSTR9DataListM, so code shared between the two classes has to handle that
    /// difference.
    /// </summary>
    public class GSTR9ADataListM
    {
        public List<GSTR9DGV> lst6 { get; set; }
        public List<GSTR9DGV> lst7 { get; set; }
        public List<GSTR9DGV> lst8 { get; set; }
        public List<GSTR9DGV> lst9 { get; set; }
        public List<GSTR9DGV> lst10 { get; set; }
        public List<GSTR9DGV> lst14 { get; set; }
        public List<GSTR9DGV> lst15 { get; set; }
        public List<GSTR9DGV> lst16 { get; set; }
        public List<GSTR9DGV> lst17 { get; set; }
    }

    /// <summary>
    /// Every amount, including RateofTax, is a string, so totals need parsing first, and an empty
    /// or null value has to be handled before conversion.
    /// </summary>
    public class GSTR9Temp
    {
        public string Description { get; set; }
        public string sMonth { get; set; }
        public string TaxableValue { get; set; }
        public string IGSTAmount { get; set; }
        public string SGSTAmount { get; set; }
        public string CGSTAmount { get; set; }
        public string Cess { get; set; }
        public string RateofTax { get; set; }
    }
    /// <summary>
    /// One all-string shape serves several layouts: tax amounts, payment columns, interest, penalty
    /// and fee, and HSN lines with UQC and quantity. Any column a given row does not use simply
    /// stays null.
    /// </summary>
    public class DGVGSTR9
    {
        public string sMonth { get; set; }
        public string SNO { get; set; }
        public string Description { get; set; }
        public string TaxableValue { get; set; }
        public string CGST { get; set; }
        public string SGST { get; set; }
        public string IGST { get; set; }
        public string Cess { get; set; }
        public string Type { get; set; }
        public string TaxPayable { get; set; }
        public string Paidthroughcash { get; set; }
        public string Payable { get; set; }
        public string Paid { get; set; }
        public string Interest { get; set; }
        public string Penalty { get; set; }
        public string latefeeOthers { get; set; }
        public string TotalQuantity { get; set; }
        public string RateofTax { get; set; }
        public string Rate { get; set; }
        public string HSNCode { get; set; }
        public string UQC { get; set; }
        public string Turnover { get; set; }
    }
    /// <summary>
    /// TypeofTaxpayers is the only non-string member, an int that defaults to 0.
    /// </summary>
    public class GSTR9TempReturns
    {
        public string sMonth { get; set; }
        public string Description { get; set; }
        public string TaxableValue { get; set; }
        public string CGSTAmount { get; set; }
        public string SGSTAmount { get; set; }
        public string IGSTAmount { get; set; }
        public string Cess { get; set; }
        public string ProdType { get; set; }
        public string ProdCategory { get; set; }
        public string BusinessType { get; set; }
        public int TypeofTaxpayers { get; set; }
    }

    /// <summary>
    /// Amounts are decimal here, unlike the string amounts on DGVGSTR9, so moving data between the
    /// two means parsing and formatting. Turnover stays a string. iFromDate and iToDate are longs
    /// whose unit is not set by this class.
    /// </summary>
    public class GSTR9Data
    {
        public string sYear { get; set; }
        public long iFromDate { get; set; }
        public long iToDate { get; set; }        
        public string SNO { get; set; }        
        public decimal TaxableValue { get; set; }
        public decimal CGST { get; set; }
        public decimal SGST { get; set; }
        public decimal IGST { get; set; }
        public decimal Cess { get; set; }       
        public decimal TaxPayable { get; set; }
        public decimal Paidthroughcash { get; set; }
        public decimal Payable { get; set; }
        public decimal Paid { get; set; }
        public decimal Interest { get; set; }
        public decimal Penalty { get; set; }
        public decimal latefeeOthers { get; set; }
        public string Turnover { get; set; }
    }


    /// <summary>
    /// StartDate and EndDate are longs with no ordering check, so nothing stops StartDate from
    /// exceeding EndDate.
    /// </summary>
    public class MonthDates
    {
        public long StartDate { get; set; }
        public long EndDate { get; set; }
    }

    /// <summary>
    /// Uses short lower-case names such as txval and itc_typ. A serialiser that matches by property
    /// name will look for exactly these keys, so renaming a property changes the mapping. All
    /// values are strings.
    /// </summary>
    public class G9Properties
    {
        public string sno { get; set; }
        public string desc { get; set; }
        public string txval { get; set; }
        public string camt { get; set; }
        public string samt { get; set; }
        public string iamt { get; set; }
        public string csamt { get; set; }
        public string itc_typ { get; set; }
        public string txpyble { get; set; }
        public string txpaid { get; set; }
        public string txpaid_cash { get; set; }
        public string intr { get; set; }
        public string pen { get; set; }
        public string fee { get; set; }
        public string hsn_sc { get; set; }
        public string uqc { get; set; }
        public string qty { get; set; }
        public string rt { get; set; }
    }
}

namespace TelbeDex
{
    /// <summary>
    /// gstin, fp, gt and b2b are lower-case like G9Properties, so the same rule about name-matched
    /// serialisation applies. gt is the only number and is a double. The region only groups lines
    /// in the editor and changes nothing at run time.
    /// </summary>
    public class SaveGSTR1
    {
        public string gstin { get; set; }
        public string fp { get; set; }
        public double gt { get; set; }
        #region B2b
        public List<B2b> b2b { get; set; }     
        #endregion
    }
    /// <summary>
    /// One ctin with its list of invoices. inv is null until assigned, so an empty group has to be
    /// set to an empty list explicitly.
    /// </summary>
    public class B2b
    {
        public string ctin { get; set; }
        public List<B2bInv> inv { get; set; }
    }
    /// <summary>
    /// iStatus and sMessage are unconstrained. obj is typed as object, so a caller has to cast it
    /// to the type the producer stored, and a wrong cast fails at run time.
    /// </summary>
    public class Result
    {
        public int iStatus { get; set; }
        public string sMessage { get; set; }
        public object obj { get; set; }
    }

    /// <summary>
    /// Bundles selection options: several date and period forms (strings and long bounds), tag
    /// filters, and taxpayer and place-of-supply preferences. iShipAddIsASeperateMaster is an int,
    /// not a bool, so any value other than 0 or 1 is possible.
    /// </summary>
    public class StatuatoryReturns
    {        
        public string sTypeofReturn { get; set; }
        public int iTypeofPMTReturn { get; set; }
        public string sDateOption { get; set; } 
        public string sMonthQuarterFY { get; set; }
        public GSTPreferences Preferences { get; set; }
        public long iFromDate { get; set; }
        public long iToDate { get; set; }
        public int iOutput { get; set; }
        public string sYear { get; set; }
        public int iTag { get; set; }
        public string sTag { get; set; }
        public string sTagMasterIds { get; set; }
        public string sTagName { get; set; }
        public string sEcomTINMasterName { get; set; }
        public int iTypeofTaxpayers { get; set; }
        
        public int iPrefPOSCode { get; set; }
        public string sCompanyName { get; set; }
        public string sRetPrd { get; set; }
        public int iShipAddIsASeperateMaster { get; set; }
    }
}

namespace TelbeDex
{
    /// <summary>
    /// These three wrappers share one pattern: a month label plus a list of form rows, null until
    /// assigned.
    /// </summary>
    public class DGVSahaj
    {
        public string sMonth { get; set; }
        public List<DGVGSTSahaj> lstSahaj { get; set; }
    }
    public class DGVSugam
    {
        public string sMonth { get; set; }
        public List<DGVGSTSugam> lstSugam { get; set; }
    }
    public class DGVNormalForm
    {
        public string sMonth { get; set; }
        public List<DGVGSTNormalForm> lstNormalForm { get; set; }
    }
    /// <summary>
    /// Has exactly the same string columns as DGVGSTSahaj, but the two are separate types, so rows
    /// of one cannot be assigned to the other without copying field by field.
    /// </summary>
    public class DGVGSTSugam
    {
        public string sMonth { get; set; }
        public string RMonth { get; set; }
        public string SNO { get; set; }
        public string Description { get; set; }
        public string TypeofSupply { get; set; }
        public string InvoiceValue { get; set; }
        public string TaxableValue { get; set; }
        public string CGST { get; set; }
        public string SGST { get; set; }
        public string IGST { get; set; }
        public string Cess { get; set; }
        public string Integratedtax { get; set; }
        public string Centraltax { get; set; }
        public string Statetax { get; set; }
        public string StateUTtax { get; set; }
        public string TypeofTax { get; set; }
        public string InterestCGST { get; set; }
        public string InterestSGST { get; set; }
        public string InterestIGST { get; set; }
        public string InterestCess { get; set; }
        public string LateFeeCGST { get; set; }
        public string LateFeeSGST { get; set; }
        public string TaxPayableRC { get; set; }
        public string TaxPayableOtherRC { get; set; }
        public string TaxAlreadyPaidRC { get; set; }
        public string TaxAlreadyPaidOtherRC { get; set; }
        public string AdjNegtiveRC { get; set; }
        public string AdjNegtiveOtherRC { get; set; }
        public string TaxCess { get; set; }
        public string Interest { get; set; }
        public string LateFee { get; set; }
        public string Tax { get; set; }
        public string Penalty { get; set; }
        public string Fee { get; set; }
        public string Other { get; set; }
        public string Total { get; set; }
    }    
    public class DGVGSTSahaj
    {
        public string sMonth { get; set; }
        public string RMonth { get; set; }
        public string SNO { get; set; }
        public string Description { get; set; }
        public string TypeofSupply { get; set; }
        public string InvoiceValue { get; set; }
        public string TaxableValue { get; set; }
        public string CGST { get; set; }
        public string SGST { get; set; }
        public string IGST { get; set; }
        public string Cess { get; set; }
        public string Integratedtax { get; set; }
        public string Centraltax { get; set; }
        public string Statetax { get; set; }
        public string StateUTtax { get; set; }
        public string TypeofTax { get; set; }
        public string InterestCGST { get; set; }
        public string InterestSGST { get; set; }
        public string InterestIGST { get; set; }
        public string InterestCess { get; set; }
        public string LateFeeCGST { get; set; }
        public string LateFeeSGST { get; set; }
        public string TaxPayableRC { get; set; }
        public string TaxPayableOtherRC { get; set; }
        public string TaxAlreadyPaidRC { get; set; }
        public string TaxAlreadyPaidOtherRC { get; set; }
        public string AdjNegtiveRC { get; set; }
        public string AdjNegtiveOtherRC { get; set; }
        public string TaxCess { get; set; }
        public string Interest { get; set; }
        public string LateFee { get; set; }
        public string Tax { get; set; }
        public string Penalty { get; set; }
        public string Fee { get; set; }
        public string Other { get; set; }
        public string Total { get; set; }
    }
    /// <summary>
    /// Replaces sMonth with sMonthQuarter and adds long iTag, iFromDate and iToDate, sYear, and
    /// trailing columns such as NumberofRecords and bExpand. bExpand is a string, so a flag value
    /// has to be parsed before use.
    /// </summary>
    public class DGVGSTNormalForm
    {
        public long iTag { get; set; }
        public long iFromDate { get; set; }
        public long iToDate { get; set; }
        public string sYear { get; set; }
        public string sMonthQuarter { get; set; }
        public string RMonth { get; set; }
        public string SNO { get; set; }
        public string Description { get; set; }
        public string TypeofSupply { get; set; }
        public string InvoiceValue { get; set; }
        public string TaxableValue { get; set; }
        public string CGST { get; set; }
        public string SGST { get; set; }
        public string IGST { get; set; }
        public string Cess { get; set; }
        public string Integratedtax { get; set; }
        public string Centraltax { get; set; }
        public string Statetax { get; set; }
        public string StateUTtax { get; set; }
        public string TypeofTax { get; set; }
        public string InterestCGST { get; set; }
        public string InterestSGST { get; set; }
        public string InterestIGST { get; set; }
        public string InterestCess { get; set; }
        public string LateFeeCGST { get; set; }
        public string LateFeeSGST { get; set; }
        public string TaxPayableRC { get; set; }
        public string TaxPayableOtherRC { get; set; }
        public string TaxAlreadyPaidRC { get; set; }
        public string TaxAlreadyPaidOtherRC { get; set; }
        public string AdjNegtiveRC { get; set; }
        public string AdjNegtiveOtherRC { get; set; }
        public string TaxCess { get; set; }
        public string Interest { get; set; }
        public string LateFee { get; set; }
        public string Tax { get; set; }
        public string Penalty { get; set; }
        public string Fee { get; set; }
        public string Other { get; set; }
        public string Total { get; set; }
        public string OutwardInwardSupplyType { get; set; }
        public string NumberofRecords { get; set; }
        public string bExpand { get; set; }
        public string StatetaxUTtax { get; set; }
        public string Totaltaxablevalue { get; set; }
        public string DocumentType { get; set; }
        public string NoofInvoices { get; set; }        
    }
}
