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
        PurchaseRateTag
    }
}
