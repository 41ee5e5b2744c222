namespace Focus.TranSettings.DataStructs
{
    /// <summary>
    /// Kinds of transaction a voucher type is; numbered in order.
    /// </summary>
    public enum TransactionTypes
    {
        Opening,
        Sales,
        ReturnSales,
        DeliveryChallan,
        ProFormaInvoice,
        ReturnPurchase,
        Purchase,
        PurchaseOrder,
        PurchaseRequisition,
        Waybill
    }
}
