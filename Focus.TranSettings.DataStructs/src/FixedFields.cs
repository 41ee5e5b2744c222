namespace Focus.TranSettings.DataStructs
{
    /// <summary>
    /// Fixed fields of the information panel; numbered in order.
    /// </summary>
    public enum FixedFields
    {
        ClosingBalance3
    }
}
