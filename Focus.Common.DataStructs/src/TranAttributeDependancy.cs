namespace Focus.Common.DataStructs
{
    /// <summary>
    /// TranAttributeDependancy: the names 028's voucher entry screen uses; no source gives their numbers: numbered in name order.
    /// </summary>
    public enum TranAttributeDependancy
    {
        Account = 1,
        Product = 2,
        // the voucher entry screen's names; no source gives their numbers: numbered on
        ActionCode = 5,
        SalesType = 6,
    }
}
