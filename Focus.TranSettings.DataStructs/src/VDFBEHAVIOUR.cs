namespace Focus.TranSettings.DataStructs
{
    /// <summary>
    /// How a voucher field behaves on screen; numbered in order.
    /// </summary>
    public enum VDFBEHAVIOUR
    {
        VDF_HIDDEN,
        VDF_READONLY,
        VDF_NORMAL
    }
}
