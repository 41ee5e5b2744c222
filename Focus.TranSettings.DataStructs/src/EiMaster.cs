namespace Focus.TranSettings.DataStructs
{
    /// <summary>
    /// Master settings of the external import; numbered in order.
    /// </summary>
    public enum EiMaster
    {
        TableArea,
        TableName
    }
}
