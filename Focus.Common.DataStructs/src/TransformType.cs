namespace Focus.Common.DataStructs
{
    public enum TransformType
    {
        // how wndTransform reads a value: from a table, a fixed value, the text trimmed (no source gives numbers)
        Table,
        Fixed,
        Trim
    }
}
