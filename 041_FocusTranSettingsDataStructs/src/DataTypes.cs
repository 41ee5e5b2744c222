namespace Focus.TranSettings.DataStructs
{
    /// <summary>
    /// Data types of information-panel fields; numbered in order.
    /// </summary>
    public enum DataTypes
    {
        Image,
        Color
    }
}
