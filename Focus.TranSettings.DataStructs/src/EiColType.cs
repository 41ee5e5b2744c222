namespace Focus.TranSettings.DataStructs
{
    /// <summary>
    /// Column types of the external import; numbered in order.
    /// </summary>
    public enum EiColType
    {
        Integer,
        ComboBox,
        String,
        Image,
        ComboLookUp,
        BigInt,
        Double
    }
}
