namespace Focus.Common.DataStructs
{
    /// <summary>
    /// QueryType: the names 028's voucher entry screen uses; no source gives their numbers: numbered in name order.
    /// </summary>
    public enum QueryType
    {
        ProductMultipleMasterFilter = 1,
    }
}
