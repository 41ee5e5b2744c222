namespace Focus.Common.DataStructs
{
    /// <summary>
    /// HeaderControlTypes: the names 028's voucher entry screen uses; no source gives their numbers: numbered in name order.
    /// </summary>
    public enum HeaderControlTypes
    {
        PasswordBox = 1,
    }
}
