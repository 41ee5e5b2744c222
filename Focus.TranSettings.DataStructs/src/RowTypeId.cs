namespace Focus.TranSettings.DataStructs
{
    /// <summary>
    /// What a master rule is attached to; numbered in order.
    /// </summary>
    public enum RowTypeId
    {
        VOUCHERTYPEVIEW,
        VOUCHERTYPE,
        Main
    }
}
