namespace Focus.TranSettings.DataStructs
{
    /// <summary>
    /// Preference field ids of the transaction-vouchers category; numbered in order.
    /// </summary>
    public enum TranCategories
    {
        PricePolicyVoucher,
        SalesQuotation,
        PurchaseRequisitionVoucher
    }
}
