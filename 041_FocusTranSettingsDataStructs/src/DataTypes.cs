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
    }
}
