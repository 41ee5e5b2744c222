namespace Focus.TranSettings.DataStructs
{
    /// <summary>
    /// The display preferences (PreferenceCategories.Display) 028's pending-link status reads.
    /// No source gives the ids: numbered from 0.
    /// </summary>
    public enum DisplayPreferences
    {
        UseLocalDate,
        // 028's voucher print: mail the printed document as page images, their image format,
        // numbers with group separators; numbered on
        SendXPSAsImage,
        ImageFormat,
        ShowGroupSeparator,
    }
}
