namespace Focus.TranSettings.DataStructs
{
    /// <summary>
    /// Tab categories of the master screens; numbered in order.
    /// </summary>
    public enum MasterTabCategory
    {
        Accounting
    }
}
