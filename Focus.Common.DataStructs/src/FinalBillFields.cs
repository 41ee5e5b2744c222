namespace Focus.Common.DataStructs
{
    /// <summary>
    /// FinalBillFields: the names 028's voucher entry screen uses; no source gives their numbers: numbered in name order.
    /// </summary>
    public enum FinalBillFields
    {
        BookExchangeRate = 1,
    }
}
