namespace Focus.TranSettings.DataStructs
{
    /// <summary>
    /// Preference field ids of the account-master category; no source gives the numbers, numbered in order.
    /// </summary>
    public enum AccountMasterPreferences
    {
        SecondApprovalTag,
        ApprovedForTag
    }
}
