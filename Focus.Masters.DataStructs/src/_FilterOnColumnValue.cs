namespace Focus.Masters.DataStructs
{
    /// <summary>
    /// What a master field's filter reads (FilterCriteria.FilterOnColumnValue): a column of the
    /// linked table, 3, as the WMS set-up's warehouse filter sets it.
    /// </summary>
    public enum _FilterOnColumnValue
    {
        TableColumn = 3
    }
}
