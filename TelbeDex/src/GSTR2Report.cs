using System;

namespace TelbeDex
{
    /// <summary>
    /// One row of the GSTR-2 comparison. It holds accounting values, JSON values such as JsonGSTIN
    /// and JsonBillNo, server fields, and per-cell colour flags side by side.
    /// </summary>
    public class GSTR2Report
    {
        public string GSTIN { get; set; }
        public string JsonGSTIN { get; set; }
        public string CFS { get; set; }
        public string CFS3B { get; set; }
        public string ReturnPeriod { get; set; }
        public int VType { get; set; }
        public string VName { get; set; }
        public string InvNo { get; set; }
        public string InvDate { get; set; }
        public string BillNo { get; set; }
        public string JsonBillNo { get; set; }
        public string BillDate { get; set; }
        public string BillofEntryNo { get; set; }
        public string BillofEntryDate { get; set; }
        public string TypeofPurchase { get; set; }
        public decimal BillofEntryVal { get; set; }
        /// <summary>
        /// 1-Sales,2-Purchase Return,3-Debit Note
        /// </summary>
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
        /// <summary>
        /// Amounts are decimal here, so converting from the double-based upload rows can add
        /// rounding differences.
        /// </summary>
        public decimal InvValue { get; set; }
        public decimal TaxableValue { get; set; }
        public decimal CGST { get; set; }
        public decimal SGST { get; set; }
        public decimal IGST { get; set; }
        public decimal Cess { get; set; }
        /// <summary>
        /// ITC is kept apart from the tax heads because it depends on iITCAvbl, iVoucherITCAvbl and
        /// elg.
        /// </summary>
        public decimal ITC { get; set; }
        public decimal Rate { get; set; }
        public string MonthYear { get; set; }
        public bool Select { get; set; }
        /// <summary>
        /// To Identify ReferenceType for Calculating ITC under GSTR2 and AP/AR voucher type
        /// </summary>
        public string sReferenceType { get; set; }

        public int TypeofTaxpayers { get; set; }
        /// <summary>
        /// B-B2B,I-Imports,C-CDNR
        /// </summary>
        public string Typeofgrid { get; set; }
        /// <summary>
        /// Flag may hold multi-letter codes such as DM and NFJ, so test the whole string and not
        /// its first character.
        /// </summary>
        public bool bPrevNAAColor { get; set; }
        /// <summary>
        /// m-manually voucher Added,E-EarlierGSTPeriod,DM-DataMismatch,NA-Not Available,NFJ-Not Filed JSON
        /// </summary>
        public string Flag { get; set; }

        #region Server Table fields
        /// <summary>
        /// Fields in this region keep server/JSON names. Renaming them changes mapping to the
        /// server table.
        /// </summary>
        public string chksum { get; set; }
        public string pos { get; set; }
        /// <summary>
        /// Y-Yes,N-No
        /// </summary>
        public string rchrg { get; set; }
        public string inum { get; set; }
        public string idt { get; set; }
        public string rsn { get; set; }
        public string p_gst { get; set; }
        /// <summary>
        /// Y-E-Eligible,IS-Inelgible STPL,IP-Impres Personal,IC-Impres Cap,IO-Other,NA-NA
        /// </summary>
        public string elg { get; set; }
        /// <summary>
        /// Status holds F or A, while Flag holds the reconciliation codes. The two are separate.
        /// </summary>
        public int Action { get; set; }
        public int Filing { get; set; }
        /// <summary>
        /// Filed-F,Amended-A
        /// </summary>
        public string Status { get; set; }
        /// <summary>
        /// 0-No,1-Yes
        /// </summary>
        public int iRevChrg { get; set; }
        /// <summary>
        /// 0-No,1-Yes - To Calculate ITCIGST CGST SGST CESS
        /// </summary>
        public int iITCAvbl { get; set; }
        /// <summary>
        /// 0-No,1-Yes - ExcludeITCFlag false Yes, for Vouchers which has master NA flag
        /// </summary>
        public int iVoucherITCAvbl { get; set; }
        /// <summary>
        /// Returns I(Invoice),DN(Debit Note),CN(Credit Note)
        /// </summary>
        public string DocType { get; set; }
        /// <summary>
        /// Original* fields are used for notes that point at an earlier invoice. ISDOriginal* do
        /// the same for ISD documents.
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
        /// <summary>
        /// IMPIsamd is an int flag for the imports row and is not tied to Status.
        /// </summary>
        public int IMPIsamd { get; set; }
        /// <summary>
        /// Remarks - ChangedStatus/PriorNAA/DMJSON. For Audit trail and Reason shown in Invoice Grid
        /// </summary>
        public string sRemarks { get; set; }
        /// <summary>
        /// Yes-Purpose is slected in Reported in 2A. No-Slected other than Purpose
        /// </summary>
        public string ITCReason { get; set; }
        /// <summary>
        /// Reasons              
        /// changed Date,changed Tax Values/Invoice Value,Not Reported in Pur/DCN,Not Relealted to Company GSTIN,Default Business Type,Gross/Net Partial,Prior
        /// </summary>
        public string MismatchReason { get; set; }
        /// <summary>
        /// 0-Both,1-Local,2-Interstate
        /// </summary>
        public string TypeofVoucher { get; set; }
        /// <summary>
        /// Identification D-DebitSPERet or C-CreditSPERet
        /// </summary>
        public int IsSPERet { get; set; }

        /// <summary>
        /// Set 1 to data which has ShopsEstRetailScheme Flag
        /// </summary>
        public int IsSalRet { get; set; }
        #endregion

        #region FlagColors
        /// <summary>
        /// Each b*Color flag marks one grid cell for highlighting. bDiffMonthColor marks a row from
        /// another month.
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
        public bool bDiffMonthColor { get; set; }
        #endregion

    }
}
