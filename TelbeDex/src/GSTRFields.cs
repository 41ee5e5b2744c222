namespace TelbeDex
{
    /// <summary>
    /// Line-level form of MainGSTR1AReport with item, HSN/SAC and rate added. It has no TaxAmount.
    /// </summary>
    public class GSTRFields
    {
        public int VoucherType { get; set; }
        /// <summary>
        /// Vtype is a name string, while VoucherType holds the numeric type.
        /// </summary>
        public string Vtype { get; set; }
        public string VNo { get; set; }
        public string VDate { get; set; }
        public string BillNo { get; set; }
        public string BillDate { get; set; }
        /// <summary>
        /// 1-Sales,2-Purchase Return,3-Debit Note
        /// </summary>
        public int iTag { get; set; }
        public string GSTIN { get; set; }
        public string CustomerVendor { get; set; }
        // Formatted
        public string BusinessType { get; set; }
        public string Item { get; set; }
        public string HSNSAC { get; set; }
        public decimal InvValue { get; set; }
        public decimal TaxableValue { get; set; }
        public decimal CGST { get; set; }
        public decimal SGST { get; set; }
        public decimal IGST { get; set; }
        public decimal Cess { get; set; }
        public decimal Rate { get; set; }
        /// <summary>
        /// ImportOnly
        /// </summary>
        public string Status { get; set; }
        public bool Select { get; set; }
        /// <summary>
        /// m-manually voucher Added
        /// </summary>
        public string Flag { get; set; }

        /// <summary>
        /// To Identify ReferenceType for Calculating ITC under GSTR2 and AP/AR voucher type
        /// </summary>
        public string sReferenceType { get; set; }
    }
}
