namespace Focus.Masters.DataStructs
{
    /// <summary>
    /// A product's stock valuation method (iValuationMethod of mCore_Product_Props, read as a
    /// byte). The stored numbers are not in the source; numbered in order.
    /// </summary>
    public enum ValuationMethod : byte
    {
        Fifo,
        Lifo,
        Fifo2,
        AverageCost,
        AverageCostWithTag,
        Batch,
        StockStatement,
        OutwardByPO,
        Inward,
        CostPrice
    }
}
