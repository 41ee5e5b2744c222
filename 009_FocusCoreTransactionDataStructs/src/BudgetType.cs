namespace Focus.CoreTransaction.DataStructs
{
    /// <summary>
    /// Implicit values from 0; reordering changes stored numbers.
    /// </summary>
    public enum BudgetType
    {
        ByAccountByValue,
        ByProductByValue,
        ByProductByQtyByValue,
        ByProductByQty,
    }
}
