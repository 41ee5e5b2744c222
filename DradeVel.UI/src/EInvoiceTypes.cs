namespace DradeVel.UI
{
    /// <summary>
    /// The e-invoice voucher mapping's shipping-bill types (VoucherMapping.iVType); no source gives them: numbered on after the notes (5, 6).
    /// </summary>
    public enum EInvoiceTypes
    {
        ShippingBill = 7,
        ShippingBillToCustomer = 8
    }
}
