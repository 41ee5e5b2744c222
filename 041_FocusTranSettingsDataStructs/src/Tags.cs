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
        IVTag = INVENTORY
    }
}
