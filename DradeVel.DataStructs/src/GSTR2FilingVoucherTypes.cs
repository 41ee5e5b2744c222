namespace DradeVel.DataStructs
{
    /// <summary>
    /// The voucher types the GSTR-2 filing leaves out of its invoices (GSTR2Filing.Products): the
    /// purchase challan, purchase order and sale challan.
    /// </summary>
    public class GSTR2FilingVoucherTypes
    {
        public int PurchaseChallanVoucherType { get; set; }
        public int PurchaseOrderVoucherType { get; set; }
        public int SaleChallanVoucherType { get; set; }
    }
}
