namespace Focus.TranSettings.DataStructs
{
    /// <summary>
    /// Preference field ids of the accounts category that 010's PDC voucher details read: the
    /// accounting (FA) tag. No source gives the number: numbered from 0.
    /// </summary>
    public enum PreferenceHead
    {
        FATag
    }
}
