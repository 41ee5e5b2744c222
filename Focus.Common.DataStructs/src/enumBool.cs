namespace Focus.Common.DataStructs
{
    /// <summary>
    /// A bit column's values as the SQL compares them (bVersion, bSuspended = 0 for live vouchers).
    /// </summary>
    public enum enumBool
    {
        False = 0
    }
}
