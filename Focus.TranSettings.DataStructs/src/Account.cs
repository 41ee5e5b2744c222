namespace Focus.TranSettings.DataStructs
{
    /// <summary>
    /// Preference field ids of the account category; numbered in order.
    /// </summary>
    public enum Account
    {
        GSTDefinedField
    }
}
