namespace Focus.CoreMasters.DataStructs
{
    /// <summary>
    /// The screens a price book authorization's alerts name (mCore_Alert.iScreenId): the price
    /// book screens' ids of ScreenId.
    /// </summary>
    public enum TransactionPages
    {
        PricebookAuthorizationBuying = ScreenId.BuyingPriceBook,
        PricebookAuthorizationSelling = ScreenId.SellingPriceBook
    }
}
