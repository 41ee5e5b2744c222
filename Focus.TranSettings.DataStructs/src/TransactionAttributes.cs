namespace Focus.TranSettings.DataStructs
{
    /// <summary>
    /// Attributes of a transaction; numbered in order.
    /// </summary>
    public enum TransactionAttributes
    {
        IsUAEVAT
    }
}
