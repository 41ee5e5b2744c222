namespace Focus.TranSettings.DataStructs
{
    /// <summary>
    /// Prefs: the names 028's voucher entry screen uses; no source gives their numbers: numbered in name order.
    /// </summary>
    public enum Prefs
    {
        AccountLedger = 1,
        AutoFillBatchNo = 2,
        BillingItem = 3,
        BillwiseReference = 4,
        CalculateExpdateImmediately = 5,
        DefaultProdQty = 6,
        DefaultStatus = 7,
        FALedger = 8,
        MaintainItemsByBatches = 9,
        PlaceSameBatchNoInSkid = 10,
        RestrictDifferentItemsLikeProductInSkid = 11,
        ShowWarningAboutNegativeBalanceDeliveryPlanning = 12,
        ShowWarningAboutNegativeBalanceDuringSales = 13,
    }
}
