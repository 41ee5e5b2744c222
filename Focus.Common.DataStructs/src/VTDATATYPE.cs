namespace Focus.Common.DataStructs
{
    /// <summary>
    /// VTDATATYPE: the names 028's voucher entry screen uses; no source gives their numbers: numbered in name order.
    /// </summary>
    public enum VTDATATYPE
    {
        BOOLEAN = 1,
    }
}
