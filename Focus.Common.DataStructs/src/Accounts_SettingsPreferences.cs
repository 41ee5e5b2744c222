namespace Focus.Common.DataStructs
{
    /// <summary>
    /// The account settings' preference fields (category PreferenceTypes.Accounts_Settings) 008's PDC
    /// document list reads: the two voucher types kept out of it. No source gives the ids: in order.
    /// </summary>
    public enum Accounts_SettingsPreferences
    {
        AccPDCbands,
        AccPDCReceive
    }
}
