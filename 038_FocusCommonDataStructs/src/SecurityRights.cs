namespace Focus.Common.DataStructs
{
    /// <summary>
    /// SecurityRights: the voucher entry's rights on its own settings (the links window's
    /// customizing); no source gives the number: numbered after eTransaction's.
    /// </summary>
    public enum SecurityRights
    {
        LinkSettings = 5,
    }
}
