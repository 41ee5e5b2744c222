namespace Focus.Common.DataStructs
{
    /// <summary>
    /// ACC_FIELDS: the names 028's voucher entry screen uses; no source gives their numbers: numbered in name order.
    /// </summary>
    public enum ACC_FIELDS
    {
        BANDREFNO = 1,
    }
}
