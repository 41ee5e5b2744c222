namespace Focus.TranSettings.DataStructs
{
    /// <summary>
    /// Inventory flags of a voucher type (bit flags).
    /// </summary>
    public enum InvFlags
    {
        AllowDsgnLayouts = 0x1
    }
}
