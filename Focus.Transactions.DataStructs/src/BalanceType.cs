namespace Focus.Transactions.DataStructs
{
    /// <summary>
    /// Which balance GetAccountBalance gives: the opening balance (before the date) or the
    /// closing balance (up to and including the date).
    /// </summary>
    public enum BalanceType
    {
        _Opening = 0,
        _Closing = 1
    }
}
