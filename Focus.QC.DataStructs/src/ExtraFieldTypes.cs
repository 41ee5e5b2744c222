namespace Focus.QC.DataStructs
{
    /// <summary>
    /// Kinds of a QC extra field (iFieldType) the MRP QC integration tests: numeric text, drop-down
    /// lists and the "value:text" list whose shown text is looked up. Not in the source: numbered
    /// in order as the code names them.
    /// </summary>
    public enum ExtraFieldTypes
    {
        TxtNumeric,
        DpDown,
        Amq,
        Dp
    }
}
