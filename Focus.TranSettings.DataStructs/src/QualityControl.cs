namespace Focus.TranSettings.DataStructs
{
    /// <summary>
    /// Preference field ids of the QualityControl category (named by the preference field captions); the source names none.
    /// </summary>
    public enum QualityControl
    {
    }
}
