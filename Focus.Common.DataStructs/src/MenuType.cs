namespace Focus.Common.DataStructs
{
    /// <summary>
    /// MenuType: the names 028's voucher entry screen uses; no source gives their numbers: a transaction's menu entries are MenuType 1 (as the voucher popup reads the menu rights); Transact is the same.
    /// </summary>
    public enum MenuType
    {
        Transaction = 1,
        Transact = Transaction,
    }
}
