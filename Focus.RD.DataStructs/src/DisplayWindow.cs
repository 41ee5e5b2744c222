namespace Focus.RD.DataStructs
{
    /// <summary>
    /// Where the invoice designer shows its document: its own window (Screen, WPFWindow), a print
    /// preview (PREVIEW, FlashCom). Numbered in order.
    /// </summary>
    public enum DisplayWindow
    {
        Screen,
        WPFWindow,
        PREVIEW,
        FlashCom,
        Preview = PREVIEW
    }
}
