/*
 * Defines two records: a wide voucher row that holds voucher, bill, product, tax and period fields
 * together, and a small per-product taxable-value holder. Both are plain auto-properties with
 * empty constructors, and neither computes anything. Dates in the voucher row are strings, Month
 * is a string and Year an int.
 */
using System.Xml.Serialization;

namespace TelbeDex
{
    /// <summary>
    /// Holds only CGST, SGST and IGST, with iIsIGST as an int beside them; nothing here decides
    /// which of them applies.
    /// </summary>
    public class ClsRMCVoucherData
    {
        public string vt { get; set; }
        public int VoucherType { get; set; }
        public string VoucherName { get; set; }
        public string VoucherNo { get; set; }
        public string VtVoucherNo { get; set; }
        public string BillNo { get; set; }
        public string BillDate { get; set; }
        /// <summary>
        /// Quantity, rate and Amount are separate decimals; Amount is not computed from dQuantity
        /// and dRate.
        /// </summary>
        public decimal dQuantity { get; set; }
        public decimal dRate { get; set; }
        public int BookNo { get; set; }
        public string Account { get; set; }
        public decimal Amount { get; set; }
        public int iProductCode { get; set; }
        public string sProductName { get; set; }
        public int iUnits { get; set; }
        public string sUnits { get; set; }
        public int iProductCategory { get; set; }
        public decimal CGST { get; set; }
        public decimal SGST { get; set; }
        public decimal IGST { get; set; }
        public string snarration { get; set; }
        public string sRemarks { get; set; }
        public string sNOD { get; set; }
        public int flag { get; set; }
        public string Voucherdate { get; set; }
        public string VNo { get; set; }
        public string VDate { get; set; }
        public string PurPmtVt { get; set; }
        public string PurPmtInvNo { get; set; }
        public string MultiTag { get; set; }
        public int iGroupId { get; set; }
        public string ProductCategory { get; set; }
        /// <summary>
        /// A string, unlike Amount, so any figures it holds stay as text here.
        /// </summary>
        public string LinewiseAmount { get; set; }
        public string Month { get; set; }
        public int Year { get; set; }
        public int iIsIGST { get; set; }
        public ClsRMCVoucherData() { }
    }

    /// <summary>
    /// Pairs an int product master id with a string HSN/SAC code and one decimal taxable value that
    /// starts at 0.
    /// </summary>
    public class ClsRCMFreight
    {
        public int iProductMasterId { get; set; }
        public string sHSNSAC { get; set; }
        public decimal TaxableValue { get; set; }

        public ClsRCMFreight() { }
    }
}
