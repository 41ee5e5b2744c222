namespace DradeVel.IXVEBEX
{
    /// <summary>
    /// The field data types the sales/purchase import templates format (a date column, a
    /// drop-down list). No source gives the ids: numbered in order.
    /// </summary>
    public static class FMasterConstants
    {
        public enum DataTypes
        {
            Date,
            Dropdown
        }
    }
}
