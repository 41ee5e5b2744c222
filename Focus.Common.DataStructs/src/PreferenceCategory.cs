namespace Focus.Common.DataStructs
{
    /// <summary>
    /// The category of a company preference (iCategory of cCore_PreferenceVal / cCore_PreferenceText).
    /// </summary>
    public enum PreferenceCategory
    {
        General,
        Inventory,
        AccountMaster,
        Commerce,
        UserRoles,
        ProngHorn,
        MailSettings,
        AlertSettings
    }
}
