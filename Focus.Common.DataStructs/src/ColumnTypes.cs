namespace Focus.Common.DataStructs
{
    /// <summary>
    /// ColumnTypes: the names 028's voucher entry screen uses; no source gives their numbers: numbered in name order.
    /// </summary>
    public enum ColumnTypes
    {
        Amt = 1,
        LrAmt = 2,
        Qty = 3,
    }
}
