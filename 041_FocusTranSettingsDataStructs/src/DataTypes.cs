namespace Focus.TranSettings.DataStructs
{
    /// <summary>
    /// Data types of information-panel fields; numbered in order.
    /// </summary>
    public enum DataTypes
    {
        Image,
        Color,
        // 008's PDC conversion: the field kinds it formats (text, long text, time, date, integer) and
        // the decimal kind of the fields it creates; no source gives the ids: numbered on.
        String,
        LargeString,
        Time,
        Date,
        Integer,
        Float
    }
}
