namespace Focus.TranSettings.DataStructs
{
    /// <summary>
    /// Data types of information-panel fields; numbered in order.
    /// </summary>
    public enum DataTypes
    {
        Image,
        Color,
        // the voucher entry screen's names; no source gives their numbers: numbered on
        GridDecimal = 2,
        MasterSelection = 3,
        Tag = 4,
        // 008's PDC conversion: the field kinds it formats (text, long text, time, date, integer) and
        // the decimal kind of the fields it creates; no source gives the ids: numbered on.
        String = Tag + 1,
        LargeString,
        Time,
        Date,
        Integer,
        Float
    }
}
