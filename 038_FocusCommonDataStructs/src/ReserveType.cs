namespace Focus.Common.DataStructs
{
    /// <summary>
    /// What a reservation holds: plain stock, batches (with bins / RMA numbers), or stock
    /// reserved against a purchase order.
    /// </summary>
    public enum ReserveType
    {
        StockReservation,
        BatchReservation,
        Stock,
        Batch,
        PurchaseOrder
    }
}
