namespace Focus.TranSettings.DataStructs
{
    /// <summary>
    /// Where an external module is attached in the voucher wizard (cCore_ExternalModule.iLinkType):
    /// the voucher itself 5, a screen field 6, a layout (voucher) field 7, a view field 8, as the
    /// wizard's queries write these numbers.
    /// </summary>
    public enum ModuleLinksType
    {
        VOUCHERWIZDETAIL = 8,
        VOUCHERWIZSCREENFIELD = 6,
        VOUCHERWIZLAYOUTFIELD = 7,
        VOUCHERWIZ = 5
    }
}
