namespace Focus.Common.DataStructs
{
    /// <summary>
    /// The level stock is reserved at (the inventory preference Preferences.StockReservation, or a
    /// product's own): 0 leaves it to the preference, as 008's reservation check reads it; product
    /// level (by batch/bin/RMA) and voucher level numbered on.
    /// </summary>
    public enum StockReservationType
    {
        ProductLevel = 1,
        VoucherLevel
    }
}
