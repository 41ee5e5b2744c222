namespace Focus.Common.DataStructs
{
    /// <summary>
    /// What a reservation holds: plain stock, batches (with bins / RMA numbers), or stock
    /// reserved against a purchase order. 028's reservation pieces compare Reservations.ReserveType
    /// with 2 for a stock list and 3 for a batch, bin or RMA list: those are the numbers; the
    /// purchase order numbered on.
    /// </summary>
    public enum ReserveType
    {
        StockReservation = 2,
        BatchReservation = 3,
        Stock = StockReservation,
        Batch = BatchReservation,
        PurchaseOrder = 4,
        // 028's reservation pieces name the two kinds so too (other names)
        ReservedStock = StockReservation,
        ReservedStockRMABatchBin = BatchReservation,
        SalesToDispatch = BatchReservation,
        NORMAL = BatchReservation,
        AVAILABLE = BatchReservation,
    }
}
