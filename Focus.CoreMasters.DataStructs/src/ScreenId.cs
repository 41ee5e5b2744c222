namespace Focus.CoreMasters.DataStructs
{
    /// <summary>
    /// The price book screens' ids in the audit log (SecurityLog.ScreenId): 13 the buying and
    /// 7 the selling price book, as SavePriceBook logs them.
    /// </summary>
    public static class ScreenId
    {
        public const int BuyingPriceBook = 13;
        public const int SellingPriceBook = 7;
        public const int BUYER_PB = BuyingPriceBook;
        public const int SELLER_PB = SellingPriceBook;
    }
}
