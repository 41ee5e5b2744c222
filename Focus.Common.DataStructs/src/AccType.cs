namespace Focus.Common.DataStructs
{
    /// <summary>
    /// Account types as mCore_Account.iAccountTypeId stores them (compared as a byte): cash and
    /// bank as AccountTypes.CashOrBank; the bank account, the LO account and the cash ledger
    /// are given by no source and take free numbers.
    /// </summary>
    public enum AccType : byte
    {
        BankAccount = 8,
        LOAccount,
        CashLedger
    }
}
