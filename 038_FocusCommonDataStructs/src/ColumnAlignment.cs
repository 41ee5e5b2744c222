namespace Focus.Common.DataStructs
{
    public enum ColumnAlignment
    {
        Left,
        Center,
        Right
    }
}
