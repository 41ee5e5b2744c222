namespace Focus.TranSettings.DataStructs
{
    /// <summary>
    /// Tabs of the master screens; numbered in order.
    /// </summary>
    public enum MasterTab
    {
        Identity
    }
}
