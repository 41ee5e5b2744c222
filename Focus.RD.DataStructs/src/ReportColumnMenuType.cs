namespace Focus.RD.DataStructs
{
    /// <summary>
    /// The items of a report grid's column menu (the menu item's Tag id).
    /// No source gives the numbers: numbered in order.
    /// </summary>
    public enum ReportColumnMenuType
    {
        SortAscending,
        SortDecending,
        CustomSort,
    }
}
