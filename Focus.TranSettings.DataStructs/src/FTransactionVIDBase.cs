namespace Focus.TranSettings.DataStructs
{
    /// <summary>
    /// Base ids of transaction view ids; numbered in order.
    /// </summary>
    public enum FTransactionVIDBase
    {
        VIDMAST,
        VIDMAST_GRP
    }
}
