/*
 * Declares two string-only shapes: VoucherHeadder for document number, date, place of supply,
 * accounts, GSTIN and HSN, and VoucherBody for product, quantity, rate, taxable value and the four
 * tax amounts.
 */
namespace DradeVel.IXVEBEX
{
    public class VoucherHeadder
    {
        public string DocNumber { get; set; }

        public string DocDate { get; set; }

        public string PlaceofSupply { get; set; }

        public string CustomerAccount { get; set; }

        public string VendorAccount { get; set; }

        public string CustGSTIN { get; set; }

        public string ProductHSN { get; set; }

    }

    public class VoucherBody
    {
        public string ProductName { get; set; }

        public string Quantity { get; set; }

        public string Rate { get; set; }

        /// <summary>
        /// Amounts are strings here, and nothing in this class parses or checks them.
        /// </summary>
        public string TaxableValue{ get; set; }

        public string CGST { get; set; }

        public string SGST { get; set; }

        public string IGST { get; set; }

        public string Cess { get; set; }
    }
  
}
