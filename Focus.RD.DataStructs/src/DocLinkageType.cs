namespace Focus.RD.DataStructs
{
    /// <summary>
    /// Where a layout column's field stands (its _Column.SubParentId): the document's header or
    /// its body rows. The links window reads the total on SubParentId 0 and a row amount on -1:
    /// these numbers.
    /// </summary>
    public enum DocLinkageType
    {
        Main = 0,
        Body = -1,
    }
}
