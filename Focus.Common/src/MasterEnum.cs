namespace Focus.Common
{
    /// <summary>
    /// Numbers the masters' authorization stores.
    /// </summary>
    public static class MasterEnum
    {
        /// <summary>
        /// The authorization type of price books (mCore_Authorization_0.iAuthorizationType): 3,
        /// as AuthorizationTypes.PriceBookAuth.
        /// </summary>
        public enum Authorization
        {
            PricingAuthorization = 3
        }

        /// <summary>
        /// The price book an authorization flow is for (its iDocumentId): 0 buying, 1 selling,
        /// as PriceBookType numbers them.
        /// </summary>
        public enum PriceBookType
        {
            BuyingPricebook = 0,
            SellingPricebook = 1
        }
    }
}
