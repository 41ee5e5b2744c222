namespace Focus.Common.DataStructs
{
    /// <summary>
    /// InvoiceType: the names 028's voucher entry screen uses; no source gives their numbers: numbered in name order.
    /// </summary>
    public enum InvoiceType
    {
        ExempRelPurchase = 1,
        ExempRelSales = 2,
        JournalInvoice = 3,
        ReverseChargePurchase = 4,
        ReverseChargeSales = 5,
    }
}
