/*
 * Defines a display row for invoices and a smaller record of invoices flagged by business type.
 * The row carries voucher, party, amounts, filing fields, free-form strings, per-column colour
 * flags and remarks. Neither class runs code, so every flag and amount holds only what callers
 * set.
 */
using TelsaRix.Schema;
using System;

namespace TelbeDex
{
    public class GSTR1Report
    {
        /// <summary>
        /// Select is a bool that starts false, and nothing here sets it.
        /// </summary>
        public bool Select { get; set; }
        public int VType { get; set; }
        public string VName { get; set; }
        public string InvNo { get; set; }
        public string InvDate { get; set; }
        public string GSTIN { get; set; }
        public string CustomerVendor { get; set; }
        public string SalesPurAccount { get; set; }
        public double InvValue { get; set; }
        public double RoundOff { get; set; }
        public double OtherCharges { get; set; }
        public double Discount { get; set; }
        public double TaxableValue { get; set; }
        public double CGST { get; set; }
        public double IGST { get; set; }
        public double SGST { get; set; }
        public double Cess { get; set; }
        public string PlaceofSupply { get; set; }
        public string BusinessType { get; set; }
        public string ReverseCharge { get; set; }
        public string EcomTIN { get; set; }
        public string Document { get; set; }
        /// <summary>
        /// Status is a string kept apart from the int iFilingStatus, and Action and Filing are
        /// further ints. None of them updates another.
        /// </summary>
        public string Status { get; set; }
        public int Action { get; set; }
        public int Filing { get; set; }
        public double Rate { get; set; }
        public string Flag { get; set; }
        public string chksum { get; set; }
        /// <summary>
        /// CFS through irngendate are all strings with no format check, and each stays null until
        /// set.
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
        public string irn { get; set; }
        public string irngendate { get; set; }
        public string ProdCategory { get; set; }
        public int iFilingStatus { get; set; }
        public string sErrorLog { get; set; }
        /// <summary>
        /// The b-prefixed Color flags are bools that start false. This class never sets them, so
        /// each turns true only when a caller writes it.
        /// </summary>
        public bool bGSTNColor { get; set; }
        public bool bInvDateColor { get; set; }
        public bool bTaxableColor { get; set; }
        public bool bCGSTColor { get; set; }
        public bool bSGSTColor { get; set; }
        public bool bIGSTColor { get; set; }
        public bool bCessColor { get; set; }
        public bool bInvValueColor { get; set; }
        public bool bDiffMonthColor { get; set; }
        /// <summary>
        /// sRemarks, MismatchReason and sErrorLog start null, so readers must allow for null.
        /// </summary>
        public string sRemarks { get; set; }
        public string MismatchReason { get; set; }
    }

    /// <summary>
    /// Holds voucher, party and business-type fields plus two separate log-type ints,
    /// TaxPayersLogType and LogType, neither derived from the other.
    /// </summary>
    public class InvalidBusinessTypeInvoices
    {
        public int VType { get; set; }
        public string VName { get; set; }
        public string InvNo { get; set; }
        public string InvDate { get; set; }
        public string CustomerVendor { get; set; }
        public string CustomerVendorCode { get; set; }
        public string BusinessType { get; set; }
        public int TaxPayersLogType { get; set; }
        public int LogType { get; set; }
    }
}
