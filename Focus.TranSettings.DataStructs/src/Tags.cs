namespace Focus.TranSettings.DataStructs
{
    /// <summary>
    /// Preference field ids of the tags category; no source gives the numbers, numbered in order.
    /// </summary>
    public enum Tags
    {
        LabelTagging,
        FaTag,
        InvTag,
        ModuleSettings,
        WhatisTag,
        What,
        InvTagForGS,
        FATag,
        SalesRateTag,
        PurchaseRateTag,
        /// <summary>Fields of PreferenceCategories.TAGS (category 0): 0 the accounting tag, 1 the inventory tag, as 006's SQL reads them.</summary>
        ACCOUNTING = 0,
        INVENTORY = 1,
        IVTag = INVENTORY,
        /// <summary>008's day-end: the product and currency tags, the payment module and how sales returns are
        /// counted at day-end; numbered on from PurchaseRateTag.</summary>
        Product = PurchaseRateTag + 1,
        Currency,
        PaymentModule,
        EOD_Calculate_SalesReturn_based_on,
        // The price books' preference fields (006's PriceBook): the inventory tag as InvTag; the rest numbered on.
        Tag = InvTag,
        InventoryTag = InvTag,
        AG = EOD_Calculate_SalesReturn_based_on + 1,
        UsePriceBookandDis,
        // 008's StockReconciliation: how batches and bins are kept (the rounding category's field); numbered
        // on past 006's price-book fields.
        BatchBin = EOD_Calculate_SalesReturn_based_on + 3,
        // 008's cheque discounting: the customer account and sales person tags; numbered on.
        CustomerAccount,
        SalesPerson,
        // 008's mobile allocation counts: the default inventory tag of the mobile operations' vouchers
        // (a field of PreferenceCategories.Inventory_DefaultTags); numbered on.
        DefaultTagForInventoryVouchers_For_Mobile_Operations,
        // 006's outbox: whether a user's actions and the vouchers listed are restricted to the
        // user's tag; numbered on.
        RestrictUserAction,
        RestrictTags
    }
}
