namespace Focus.Common.DataStructs
{
    /// <summary>
    /// The document a stock reservation is made against (Reservations.ResDocType): sales order,
    /// purchase order, internal (stock transfer) order, production (PDR) requisition, MRP's
    /// production requisition, production reservation, and the pending sales orders, purchase
    /// orders, planning (PIO) and subcontract job orders MRP plans from. Not in the source:
    /// numbered in order as 020 names them.
    /// </summary>
    public enum ResDocType
    {
        SO,
        PO,
        INT,
        PDR,
        MRPPDR,
        ProductionReservation,
        PendingSO,
        PendingPo,
        PendingPIO,
        PendingSJoborder
    }
}
