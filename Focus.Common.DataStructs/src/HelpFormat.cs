namespace Focus.Common.DataStructs
{
    /// <summary>
    /// HelpFormat: the names 028's voucher entry screen uses; no source gives their numbers: numbered in name order.
    /// </summary>
    public enum HelpFormat
    {
        OnlyName = 1,
        Verbose = 2,
    }
}
