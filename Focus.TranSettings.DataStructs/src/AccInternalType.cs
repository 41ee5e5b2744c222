namespace Focus.TranSettings.DataStructs
{
    /// <summary>
    /// Internal account kinds; numbered in order.
    /// </summary>
    public enum AccInternalType
    {
        StockAdjustment,
        StockRevaluation
    }
}
