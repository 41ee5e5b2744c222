namespace Focus.CoreTransaction.DataStructs
{
    /// <summary>
    /// None is 0, the default for an unset StockPostDetails.iBatchBinType.
    /// </summary>
    public enum BatchBinType
    {
        None,
        Batch,
        Bin,
        BatchBin
    }  
}
