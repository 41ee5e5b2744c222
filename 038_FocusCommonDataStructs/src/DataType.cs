namespace Focus.Common.DataStructs
{
    /// <summary>
    /// Data types of fields; numbered in order.
    /// </summary>
    public enum DataType
    {
        EntityText,
        LinkedMasters,
        Dropdown,
        YesNo,
        NumericInteger,
        LookUp,
        String,
        Date,
        Master,
        Amount
    }
}
