namespace Focus.TranSettings.DataStructs
{
    /// <summary>
    /// Data types of voucher-field controls; numbered in order.
    /// </summary>
    public enum ControlDataType
    {
        String,
        Grid,
        DropDown,
        Integer,
        Master,
        Date,
        Double,
        Bool,
        Time
    }
}
