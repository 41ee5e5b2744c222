namespace FControls
{
    /// <summary>
    /// The data type of an advanced-search field (CtrlInfo.iDataType): numbers and flags go into
    /// the query as they are, texts quoted.
    /// </summary>
    public enum DataType
    {
        String,
        Int,
        Double,
        Text,
        Bool,
        Xml,
        FLOB
    }
}
