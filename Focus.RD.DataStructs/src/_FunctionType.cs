namespace Focus.RD.DataStructs
{
    /// <summary>
    /// The kind of a report column's function (_ColumnFunction.FunctionType).
    /// </summary>
    public enum _FunctionType
    {
        Function,
        FormulalForColumn,
        DynamicColumn
    }
}
