/*
 * Carries the request and result shapes for three return layouts. StatuatoryReturns bundles the
 * options of one request: type of return, period, preferences and tag filters. Results are rows of
 * DGVGSTNormalForm, DGVGSTSahaj or DGVGSTSugam, grouped either under one month in DGVNormalForm,
 * DGVSahaj or DGVSugam, or per table in the three DataList classes. The three row classes repeat
 * one property set with no shared base, so a column change must be made in each class and in
 * whatever fills them.
 */
using System.Collections.Generic;

namespace DradeVel.DataStructs
{
    /// <summary>
    /// Pairs one month label with its rows; each row also has its own sMonth and RMonth, and
    /// nothing here keeps them equal to the wrapper's sMonth.
    /// </summary>
    public class DGVNormalForm
    {
        public string sMonth { get; set; }
        public List<DGVGSTNormalForm> lstNormalForm { get; set; }
    }
    /// <summary>
    /// Same month grouping as DGVNormalForm, for DGVGSTSahaj rows.
    /// </summary>
    public class DGVSahaj
    {
        public string sMonth { get; set; }
        public List<DGVGSTSahaj> lstSahaj { get; set; }
    }
    /// <summary>
    /// Same month grouping, for DGVGSTSugam rows.
    /// </summary>
    public class DGVSugam
    {
        public string sMonth { get; set; }
        public List<DGVGSTSugam> lstSugam { get; set; }
    }

    /// <summary>
    /// Options for one request. Every member is a plain settable value with only the language
    /// defaults, so unset ints are zero and unset strings and Preferences are null.
    /// </summary>
    public class StatuatoryReturns
    {
        public string sTypeofReturn { get; set; }
        public string sDateOption { get; set; }
        public string sMonthQuarterFY { get; set; }
        public GSTPreferences Preferences { get; set; }
        /// <summary>
        /// The period is passed as two long bounds, the same type GSTR9Data uses, while sYear and
        /// sMonthQuarterFY hold period text; nothing here keeps the text and the bounds consistent.
        /// </summary>
        public long iFromDate { get; set; }
        public long iToDate { get; set; }
        public int iOutput { get; set; }
        public string sYear { get; set; }
        /// <summary>
        /// iTag, sTag, sTagName and iTagMasterId are four independent values; setting one does not
        /// fill the others.
        /// </summary>
        public int iTag { get; set; }
        public string sTag { get; set; }
        public string sTagName { get; set; }
        public int iTagMasterId { get; set; }
        public int iTypeofTaxpayers { get; set; }
        public int iPrefPOSCode { get; set; }
        public int iTypeofPMTReturn { get; set; }
        public string sRetPrd { get; set; }
        /// <summary>
        /// Held as an int rather than a bool, so any integer can be stored here.
        /// </summary>
        public int iShipAddIsASeperateMaster { get; set; }

    }

    /// <summary>
    /// One row for the Sugam layout. All amounts, and even NumberofRecords, are strings, so a
    /// caller parses them before any arithmetic, and an empty string passes through untouched.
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
        /// <summary>
        /// A generic amount column beside InvoiceValue and TaxableValue; which of them a table
        /// fills is left to the code that builds the rows.
        /// </summary>
        public string Value { get; set; }
        //3.1 details of outward suppies 
        public string Integratedtax { get; set; }
        public string Centraltax { get; set; }
        public string Statetax { get; set; }
        public string StateUTtax { get; set; }
        /// <summary>
        /// CGST, SGST, SGSTUTGST and IGST form a second set of tax columns beside Centraltax,
        /// Statetax, StateUTtax and Integratedtax; they are separate properties and nothing here
        /// copies between the sets.
        /// </summary>
        public string CGST { get; set; }
        public string SGST { get; set; }
        public string SGSTUTGST { get; set; }
        public string IGST { get; set; }
        public string Cess { get; set; }
        //3.2 inter state supply to UnRegistered/Composition/UIN holders
        public string TypeofTax { get; set; }
        //Tax /Interest
        public string IntrestCGST { get; set; }
        /// <summary>
        /// The Intrest columns are distinct from the Interest columns further down, such as
        /// InterestCGST; a value written to one is not seen through the other.
        /// </summary>
        public string IntrestSGST { get; set; }
        public string IntrestIGST { get; set; }
        public string IntrestCess { get; set; }
        public string LateFeeCGST { get; set; }
        public string LateFeeSGST { get; set; }
        //3.2 Table[1,5]     
        public string TaxPayableRC { get; set; }
        public string TaxPayableOtherRC { get; set; }
        //3.1.1 Table5 Details of Advances,..RC
        public string TaxAlreadyPaidRC { get; set; }
        public string TaxAlreadyPaidOtherRC { get; set; }
        /// <summary>
        /// Stored values; nothing here derives them from the TaxPayable or TaxAlreadyPaid columns
        /// above.
        /// </summary>
        public string AdjNegtiveRC { get; set; }       
        public string AdjNegtiveOtherRC { get; set; }
        //6.1 Payment of tax,interest,penalty and other
        public string PaidthroughITCIntegratedtax { get; set; }
        public string PaidthroughITCCentraltax { get; set; }
        public string PaidthroughITCStateUTtax { get; set; }
        public string PaidthroughITCCess { get; set; }
        /// <summary>
        /// The three PaidinCash columns stand apart from the four PaidthroughITC columns, and no
        /// total across them is kept here.
        /// </summary>
        public string PaidinCashTaxCess { get; set; }
        public string PaidinCashInterest { get; set; }
        public string PaidinCashLateFee { get; set; }
        public string TaxCess { get; set; }
        /// <summary>
        /// Intrest and Interest are two separate properties of the same row.
        /// </summary>
        public string Intrest { get; set; }
        public string Interest { get; set; }
        public string LateFee { get; set; }

        /// <summary>
        /// Tax, Penalty, Fee, Other and Total are plain stored strings; Total is not computed from
        /// the other four.
        /// </summary>
        public string Tax { get; set; }
        public string Penalty { get; set; }
        public string Fee { get; set; }
        public string Other { get; set; }
        public string Total { get; set; }



        /// <summary>
        /// Repeats the interest split under both naming styles, CGST style and Centraltax style, as
        /// seven independent properties.
        /// </summary>
        public string InterestCGST { get; set; }
        public string InterestSGST { get; set; }
        public string InterestIGST { get; set; }
        public string InterestIntegratedtax { get; set; }
        public string InterestCentraltax { get; set; }
        public string InterestStateUTtax { get; set; }
        public string InterestCess { get; set; }


        public string LateFeeCentraltax { get; set; }
        public string LateFeeStateUTtax { get; set; }
        /// <summary>
        /// A count kept as text, like the amounts.
        /// </summary>
        public string NumberofRecords { get; set; }

    }

    /// <summary>
    /// One row for the Sahaj layout, with the same properties as DGVGSTSugam but as an unrelated
    /// class, so rows of one cannot be stored in a list of the other.
    /// </summary>
    public class DGVGSTSahaj
    {
        public string sMonth { get; set; }
        public string RMonth { get; set; }
        public string SNO { get; set; }
        public string Description { get; set; }
        public string TypeofSupply { get; set; }
        public string InvoiceValue { get; set; }
        public string TaxableValue { get; set; }
        public string Value { get; set; }
        //3.1 details of outward suppies 
        public string Integratedtax { get; set; }
        public string Centraltax { get; set; }
        public string Statetax { get; set; }
        public string StateUTtax { get; set; }
        public string CGST { get; set; }
        public string SGST { get; set; }
        public string SGSTUTGST { get; set; }
        public string IGST { get; set; }
        public string Cess { get; set; }
        //3.2 inter state supply to UnRegistered/Composition/UIN holders
        public string TypeofTax { get; set; }
        //Tax /Interest
        public string IntrestCGST { get; set; }
        public string IntrestSGST { get; set; }
        public string IntrestIGST { get; set; }
        public string IntrestCess { get; set; }
        public string LateFeeCGST { get; set; }
        public string LateFeeSGST { get; set; }
        //3.2 Table[1,5]     
        public string TaxPayableRC { get; set; }
        public string TaxPayableOtherRC { get; set; }
        //3.1.1 Table5 Details of Advances,..RC
        public string TaxAlreadyPaidRC { get; set; }
        public string TaxAlreadyPaidOtherRC { get; set; }
        public string AdjNegtiveRC { get; set; }
        public string AdjNegtiveOtherRC { get; set; }
        //6.1 Payment of tax,interest,penalty and other
        public string PaidthroughITCIntegratedtax { get; set; }
        public string PaidthroughITCCentraltax { get; set; }
        public string PaidthroughITCStateUTtax { get; set; }
        public string PaidthroughITCCess { get; set; }
        public string PaidinCashTaxCess { get; set; }
        public string PaidinCashInterest { get; set; }
        public string PaidinCashLateFee { get; set; }
        public string TaxCess { get; set; }
        public string Intrest { get; set; }
        public string Interest { get; set; }
        public string LateFee { get; set; }

        public string Tax { get; set; }
        public string Penalty { get; set; }
        public string Fee { get; set; }
        public string Other { get; set; }
        public string Total { get; set; }

        /// <summary>
        /// Same interest columns as in DGVGSTSugam; the Intrest spellings above remain distinct
        /// properties.
        /// </summary>
        public string InterestCGST { get; set; }
        public string InterestSGST { get; set; }
        public string InterestIGST { get; set; }
        public string InterestIntegratedtax { get; set; }
        public string InterestCentraltax { get; set; }
        public string InterestStateUTtax { get; set; }
        public string InterestCess { get; set; }


        public string LateFeeCentraltax { get; set; }
        public string LateFeeStateUTtax { get; set; }
        public string NumberofRecords { get; set; }

    }
    /// <summary>
    /// One row for the normal layout: the Sugam and Sahaj property set plus Totaltax.
    /// </summary>
    public class DGVGSTNormalForm
    {
        public string sMonth { get; set; }
        public string RMonth { get; set; }
        public string SNO { get; set; }
        public string Description { get; set; }
        public string TypeofSupply { get; set; }
        public string InvoiceValue { get; set; }
        public string TaxableValue { get; set; }
        public string Value { get; set; }
        //3.1 details of outward suppies 
        public string Integratedtax { get; set; }
        public string Centraltax { get; set; }
        public string Statetax { get; set; }
        public string StateUTtax { get; set; }
        /// <summary>
        /// Only this layout has Totaltax; it is stored, not summed from the four tax columns before
        /// it.
        /// </summary>
        public string Totaltax { get; set; }
        public string CGST { get; set; }
        public string SGST { get; set; }
        public string SGSTUTGST { get; set; }
        public string IGST { get; set; }
        public string Cess { get; set; }
        //3.2 inter state supply to UnRegistered/Composition/UIN holders
        public string TypeofTax { get; set; }
        //Tax /Interest
        public string IntrestCGST { get; set; }
        public string IntrestSGST { get; set; }
        public string IntrestIGST { get; set; }
        public string IntrestCess { get; set; }
        public string LateFeeCGST { get; set; }
        public string LateFeeSGST { get; set; }
        //3.2 Table[1,5]     
        public string TaxPayableRC { get; set; }
        public string TaxPayableOtherRC { get; set; }
        //3.1.1 Table5 Details of Advances,..RC
        public string TaxAlreadyPaidRC { get; set; }
        public string TaxAlreadyPaidOtherRC { get; set; }
        public string AdjNegtiveRC { get; set; }
        public string AdjNegtiveOtherRC { get; set; }
        //6.1 Payment of tax,interest,penalty and other
        public string PaidthroughITCIntegratedtax { get; set; }
        public string PaidthroughITCCentraltax { get; set; }
        public string PaidthroughITCStateUTtax { get; set; }
        public string PaidthroughITCCess { get; set; }
        public string PaidinCashTaxCess { get; set; }
        public string PaidinCashInterest { get; set; }
        public string PaidinCashLateFee { get; set; }
        public string TaxCess { get; set; }
        public string Intrest { get; set; }
        public string Interest { get; set; }
        public string LateFee { get; set; }

        public string Tax { get; set; }
        public string Penalty { get; set; }
        public string Fee { get; set; }
        public string Other { get; set; }
        public string Total { get; set; }

        public string InterestCGST { get; set; }
        public string InterestSGST { get; set; }
        public string InterestIGST { get; set; }
        public string InterestIntegratedtax { get; set; }
        public string InterestCentraltax { get; set; }
        public string InterestStateUTtax { get; set; }
        public string InterestCess { get; set; }


        public string LateFeeCentraltax { get; set; }
        public string LateFeeStateUTtax { get; set; }
        public string NumberofRecords { get; set; }

    }

    /// <summary>
    /// One row list per return table for the Sugam layout, from 3A to 8; each list is null until
    /// assigned, so readers check for null before iterating.
    /// </summary>
    public class GSTSugamDataList
    {
        public List<DGVGSTSugam> lstTbl_3A { get; set; }
        public List<DGVGSTSugam> lstTbl_3B { get; set; }
        public List<DGVGSTSugam> lstTbl_3C { get; set; }
        public List<DGVGSTSugam> lstTbl_3D { get; set; }
        public List<DGVGSTSugam> lstTbl_4A { get; set; }
        public List<DGVGSTSugam> lstTbl_4B { get; set; }
        public List<DGVGSTSugam> lstTbl_4C { get; set; }
        public List<DGVGSTSugam> lstTbl_4D { get; set; }
        public List<DGVGSTSugam> lstTbl_4E { get; set; }
        public List<DGVGSTSugam> lstTbl_5 { get; set; }
        public List<DGVGSTSugam> lstTbl_6 { get; set; }
        public List<DGVGSTSugam> lstTbl_7 { get; set; }
        public List<DGVGSTSugam> lstTbl_8 { get; set; }
    }
    /// <summary>
    /// Same per-table lists as GSTSugamDataList, typed for Sahaj rows.
    /// </summary>
    public class GSTSahajDataList
    {
        public List<DGVGSTSahaj> lstTbl_3A { get; set; }
        public List<DGVGSTSahaj> lstTbl_3B { get; set; }
        public List<DGVGSTSahaj> lstTbl_3C { get; set; }
        public List<DGVGSTSahaj> lstTbl_3D { get; set; }
        public List<DGVGSTSahaj> lstTbl_4A { get; set; }
        public List<DGVGSTSahaj> lstTbl_4B { get; set; }
        public List<DGVGSTSahaj> lstTbl_4C { get; set; }
        public List<DGVGSTSahaj> lstTbl_4D { get; set; }
        public List<DGVGSTSahaj> lstTbl_4E { get; set; }
        public List<DGVGSTSahaj> lstTbl_5 { get; set; }
        public List<DGVGSTSahaj> lstTbl_6 { get; set; }
        public List<DGVGSTSahaj> lstTbl_7 { get; set; }
        public List<DGVGSTSahaj> lstTbl_8 { get; set; }
    }
    /// <summary>
    /// Per-table lists for the normal layout; unlike the Sugam and Sahaj lists it also has
    /// lstTbl_3E.
    /// </summary>
    public class GSTNormalFormDataList
    {
        public List<DGVGSTNormalForm> lstTbl_3A { get; set; }
        public List<DGVGSTNormalForm> lstTbl_3B { get; set; }
        public List<DGVGSTNormalForm> lstTbl_3C { get; set; }
        public List<DGVGSTNormalForm> lstTbl_3D { get; set; }
        public List<DGVGSTNormalForm> lstTbl_3E { get; set; }
        public List<DGVGSTNormalForm> lstTbl_4A { get; set; }
        public List<DGVGSTNormalForm> lstTbl_4B { get; set; }
        public List<DGVGSTNormalForm> lstTbl_4C { get; set; }
        public List<DGVGSTNormalForm> lstTbl_4D { get; set; }
        public List<DGVGSTNormalForm> lstTbl_4E { get; set; }
        public List<DGVGSTNormalForm> lstTbl_5 { get; set; }
        public List<DGVGSTNormalForm> lstTbl_6 { get; set; }
        public List<DGVGSTNormalForm> lstTbl_7 { get; set; }
        public List<DGVGSTNormalForm> lstTbl_8 { get; set; }
    }
}
