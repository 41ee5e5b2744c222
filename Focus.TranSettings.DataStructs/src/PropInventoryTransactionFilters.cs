namespace Focus.TranSettings.DataStructs
{
    /// <summary>
    /// The fields of the inventory transaction preferences: the first day of the week, as 010's
    /// budget planning import passes it to the weekly split. No source gives its id.
    /// </summary>
    public enum PropInventoryTransactionFilters
    {
        WeekStartsFrom
    }
}
