namespace Focus.TranSettings.DataStructs
{
    /// <summary>
    /// Preference field ids of the quotation-analysis category; no source gives the numbers, numbered in order.
    /// </summary>
    public enum QuotationAnalysis
    {
        PurchaseQuotationAnalysis,
        PurchaseRequisition,
        PurchaseIndent,
        PurchaseSelectedIndents
    }
}
