namespace Focus.TranSettings.DataStructs
{
    /// <summary>
    /// Where an external module is attached in the voucher wizard; numbered in order.
    /// </summary>
    public enum ModuleLinksType
    {
        VOUCHERWIZDETAIL,
        VOUCHERWIZSCREENFIELD,
        VOUCHERWIZLAYOUTFIELD,
        VOUCHERWIZ
    }
}
