namespace Focus.CoreMasters.DataStructs
{
    /// <summary>
    /// The price book screens as the data sync logs them: the screen ids of ScreenId.
    /// </summary>
    public enum GenericScreens
    {
        PRICEBOOKBUYING = ScreenId.BuyingPriceBook,
        PRICEBOOKSELLING = ScreenId.SellingPriceBook
    }
}
