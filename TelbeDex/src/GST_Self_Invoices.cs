/*
 * GSTR1A declares no members. MainGSTR1AReport is a flat report row with voucher fields, an iTag
 * kind code, party details, decimal amounts per tax head, and Select and Flag values for picking
 * and marking rows.
 */
namespace TelbeDex
{
    public class GSTR1A
    {

    }
    public class MainGSTR1AReport
    {
        public string VType { get; set; }
        public string VNo { get; set; }
        public string VDate { get; set; }
        /// <summary>
        /// 1-Sales,2-Purchase Return,3-Debit Note
        /// </summary>
        public int iTag { get; set; }
        public string GSTIN { get; set; }
        public string CustomerVendor { get; set; }
        // Formatted
        public string BusinessType { get; set; }
        public decimal InvValue { get; set; }
        public decimal TaxableValue { get; set; }
        public decimal CGST { get; set; }
        public decimal SGST { get; set; }
        public decimal IGST { get; set; }
        /// <summary>
        /// TaxAmount is its own property beside CGST, SGST and IGST, and nothing here keeps it
        /// equal to their sum.
        /// </summary>
        public decimal TaxAmount { get; set; }
        public decimal Cess { get; set; }
        /// <summary>
        /// ImportOnly
        /// </summary>
        public string Status { get; set; }
        public bool Select { get; set; }
        /// <summary>
        /// m-manually voucher Added
        /// </summary>
        public string Flag { get; set; }
      
    }
}
