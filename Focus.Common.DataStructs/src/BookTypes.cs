namespace Focus.Common.DataStructs
{
    /// <summary>
    /// Which book a voucher row's amount is posted to: the accounts (financial) book.
    /// </summary>
    public enum BookTypes
    {
        Accounts = 0
    }
}
