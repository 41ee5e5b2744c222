namespace Focus.CoreMasters.DataStructs
{
    /// <summary>
    /// What a master field's filter compares with (FilterCriteria.CompareWith): a field of the
    /// record being edited, 1, as the transaction screens read it.
    /// </summary>
    public enum FilterAttributes
    {
        CURRENT_TABLE = 1
    }
}
