namespace Focus.Common.DataStructs
{
    /// <summary>
    /// ColumnLayoutProperties: the names 028's voucher entry screen uses; no source gives their numbers: numbered in name order.
    /// </summary>
    public static class ColumnLayoutProperties
    {
        public enum Behaviours
        {
            Document = 1,
            Password = 2,
        }
    }
}
