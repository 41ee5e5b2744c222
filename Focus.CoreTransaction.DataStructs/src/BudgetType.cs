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
        // 008's Budget: the other names of the kinds above, what a budget holds (iBudgetType: value,
        // quantity or both), the columns a view shows and the kinds of budget lines; numbered on.
        AccountOnly = ByAccountByValue,
        ProductValueOnly = ByProductByValue,
        ProductQuantityValue = ByProductByQtyByValue,
        ProductQuantityOnly = ByProductByQty,
        Value = ByProductByQty + 1,
        Quantity,
        Both,
        Actual,
        Balance,
        TotalBudget,
        Free,
        BudgetItem,
        Limit,
        Original,
        Revision,
        Forecast,
        Opex
    }
}
