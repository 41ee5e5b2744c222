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
        BatchBin,
        // 008's StockReconciliation's names (the batch/bin preference's kinds), and the current balance
        // shown with its receipts and issues (numbered on).
        MultipleBatch = Batch,
        MultipleBin = Bin,
        BatchWithBin = BatchBin,
        ShowCurrentBalance,
        // 010's stock reconciliation's names of by batch and by bin both ticked
        BatchAndBin = BatchBin,
        BatchOrBin = BatchBin
    }  
}
