namespace Focus.TranSettings.DataStructs
{
    /// <summary>
    /// Preference ids of the hire-purchase category (PreferenceCategories.HirePurchase): the
    /// receipt documents of each down-payment mode, the external finance, exchange and interest
    /// documents, the gift card and gift coupon accounts (028's wndHirePurchaseSale; a zero id
    /// turns its section off). No source gives the ids: numbered in order from 1.
    /// </summary>
    public enum HirePurchasePref
    {
        dwHpPrcashReceiptId = 1,
        dwHpPrCardReceiptId,
        dwHpPrChequeReceiptId,
        dwHpPrGiftCardReceiptId,
        dwHpPrGifCouponReceiptId,
        dwHpPrExternalFinance,
        dwHpPrExchangeDetails,
        dwHpPrIntrestDetails,
        dwHpPrGiftCardGAccount,
        dwHpPrGiftCouponGAccount
    }
}
