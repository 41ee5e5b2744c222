namespace Focus.TranSettings.DataStructs
{
    /// <summary>
    /// Preference field ids of the Production category (named by the preference field captions); the source names none.
    /// </summary>
    public enum Production
    {
    }
}
