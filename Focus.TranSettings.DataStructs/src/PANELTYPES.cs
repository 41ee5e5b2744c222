namespace Focus.TranSettings.DataStructs
{
    /// <summary>
    /// Kinds of voucher panel; numbered in order.
    /// </summary>
    public enum PANELTYPES
    {
        INFORMATION
    }
}
