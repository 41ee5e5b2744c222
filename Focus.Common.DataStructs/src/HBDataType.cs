namespace Focus.Common.DataStructs
{
    /// <summary>
    /// Data types of the master fields the GST settings create (the combo is 9, as the other
    /// GST master fields number it).
    /// </summary>
    public enum HBDataType
    {
        EComboBox = 9
    }
}
