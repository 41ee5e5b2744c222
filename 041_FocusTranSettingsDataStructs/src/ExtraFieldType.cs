namespace Focus.TranSettings.DataStructs
{
    /// <summary>
    /// Data types of extra fields; numbered in order.
    /// </summary>
    public enum ExtraFieldType
    {
        Int
    }
}
