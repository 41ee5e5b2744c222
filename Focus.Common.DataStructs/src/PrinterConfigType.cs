namespace Focus.Common.DataStructs
{
    /// <summary>
    /// What a POS printer configuration prints (PrinterConfig.TypeId): a new order, a kitchen
    /// (production) order or its void, the bill, the bill settlement. No source gives the numbers;
    /// numbered in order.
    /// </summary>
    public enum PrinterConfigType
    {
        New,
        ProductionOrder,
        ProductionOrderVoid,
        Bill,
        BillSettelment
    }
}
