namespace Focus.CoreTransaction.DataStructs
{
    /// <summary>
    /// Which page of the PDC list 008's conversion asks for: All, every row (no paging). No source
    /// gives the value.
    /// </summary>
    public enum PageCriteria
    {
        All
    }
}
