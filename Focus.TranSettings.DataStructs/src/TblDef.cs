namespace Focus.TranSettings.DataStructs
{
    /// <summary>
    /// Column data types of the table definitions; no source gives the numbers, numbered in order.
    /// </summary>
    public static class TblDef
    {
        public enum DataType
        {
            Currency,
            DateTime,
            Time,
            ShortText
        }
    }
}
