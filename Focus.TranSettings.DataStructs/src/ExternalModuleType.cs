namespace Focus.TranSettings.DataStructs
{
    /// <summary>
    /// Kinds of external module; numbered in order.
    /// </summary>
    public enum ExternalModuleType
    {
        Voucher
    }
}
