namespace Focus.CoreMasters.DataStructs
{
    /// <summary>
    /// The columns a price book authorization's conditions filter on (IdNamePair.ID of the
    /// filter list PriceBook builds, the column in Tag); numbered from 1 in the list's order, no
    /// source gives them.
    /// </summary>
    public enum e_PBAuthorizationFilter
    {
        PriceBookName = 1,
        ProductCode,
        ProductName,
        AccountCode,
        AccountName,
        Unit,
        Currency,
        Tag,
        StartDate,
        EndDate,
        MinQty,
        MaxQty,
        Rate,
        Val1,
        Val2,
        Val3,
        Val4,
        Val5,
        Val6,
        Val7,
        Val8,
        Val9,
        Val10,
        Val11,
        Val12,
        Val13
    }
}
