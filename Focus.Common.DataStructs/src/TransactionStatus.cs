namespace Focus.Common.DataStructs
{
    /// <summary>
    /// Which status of a voucher (header) or of its rows (body) UpdateTransactionStatus sets.
    /// </summary>
    public enum TransactionStatus
    {
        Suspended = 0,
        Cancelled = 1,
        AuthStatus = 2,
        LinkStatus = 3
    }
}
