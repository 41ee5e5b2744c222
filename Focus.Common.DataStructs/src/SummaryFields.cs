namespace Focus.Common.DataStructs
{
    /// <summary>
    /// SummaryFields: the names 028's voucher entry screen uses; no source gives their numbers: numbered in name order.
    /// </summary>
    public enum SummaryFields
    {
        Net = 1,
    }
}
