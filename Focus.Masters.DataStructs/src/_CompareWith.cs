namespace Focus.Masters.DataStructs
{
    /// <summary>
    /// What a master field's filter compares with (FilterCriteria.CompareWith): a field of the
    /// record being edited, 1, as the transaction screens read it.
    /// </summary>
    public enum _CompareWith : byte
    {
        ParentMasterField = 1
    }
}
