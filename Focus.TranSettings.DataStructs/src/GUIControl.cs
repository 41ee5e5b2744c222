namespace Focus.TranSettings.DataStructs
{
    /// <summary>
    /// Input controls of a field; numbered in order.
    /// </summary>
    public enum GUIControl
    {
        ComboBox,
        Text,
        Date
    }
}
