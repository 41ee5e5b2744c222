/*
 * Declares InvoiceFilter, int and string criteria by return type, voucher type, party and product
 * ids, business type, GSTIN, HSN code and purchase type.
 */
namespace DradeVel.DataStructs
{
    public class InvoiceFilter
    {
        public int ReturnType { get; set; }
        public int iVoucherType { get; set; }
        public int iCustomerVendorMasterId { get; set; }
        public int iProductMasterId { get; set; }
        public string sBusinessType { get; set; }
        public string sGSTIN { get; set; }
        public string sHSNSACCode { get; set; }
        public int iTypeofPurchase { get; set; }
    }
}
