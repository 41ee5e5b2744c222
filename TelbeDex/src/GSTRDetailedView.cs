/*
 * One flat row per voucher line: voucher and bill ids and dates as strings, the party's GSTIN and
 * business type, item and HSN/SAC code, and decimal invoice, taxable and tax amounts. Because
 * dates are strings, sorting them gives text order rather than date order.
 */
namespace TelbeDex
{
    public class GSTRDetailedView
    {
        public int iSId { get; set; }
        public string Vtype { get; set; }
        public string VNo { get; set; }
        public string VDate { get; set; }
        public string BillNo { get; set; }
        public string BillDate { get; set; }
        public string GSTIN { get; set; }
        public string CustomerVendor { get; set; }
        // Formatted
        public string BusinessType { get; set; }
        public string Item { get; set; }
        public string HSNSACCode { get; set; }
        public decimal InvValue { get; set; }
        public decimal TaxableValue { get; set; }
        public decimal CGST { get; set; }
        public decimal SGST { get; set; }
        public decimal IGST { get; set; }
        public decimal Cess { get; set; }

    }
}
