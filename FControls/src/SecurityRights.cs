namespace FControls
{
    /// <summary>
    /// SecurityRights: the rights a voucher type's menu grants that the voucher screens test (the
    /// links window's customizing, the read right by which 028's entry window FVWindow opens the
    /// list of documents); no source gives the numbers: numbered after eTransaction's.
    /// </summary>
    public enum SecurityRights
    {
        LinkSettings = 5,
        ReadPermission = 6,
    }
}
