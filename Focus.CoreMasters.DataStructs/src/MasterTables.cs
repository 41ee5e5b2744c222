namespace Focus.CoreMasters.DataStructs
{
    /// <summary>
    /// The price book header tables as the rate updates log them (SecurityLog.ScreenId): the
    /// screen ids of ScreenId.
    /// </summary>
    public enum MasterTables
    {
        mCore_BuyingPriceBookHeader = ScreenId.BuyingPriceBook,
        mCore_SellingPriceBookHeader = ScreenId.SellingPriceBook
    }
}
