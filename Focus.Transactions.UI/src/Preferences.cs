namespace Focus.Transactions.UI
{
    /// <summary>
    /// Preferences: the names 028's voucher entry screen uses; no source gives their numbers: numbered in name order.
    /// </summary>
    public enum Preferences
    {
        ComponentsMergeItem = 1,
        CostOfSaleComputationConsiderLandingCost = 2,
        MaterialsConsumptionMergeItem = 3,
        OpenVchrForEditing = 4,
        PostCogsForDocsWithDontAffectStock = 5,
        ViewTransferPostings = 6,
        // the report preferences 028's info-panel report reads (PreferenceCategories.Retail and Common); numbered on
        FontSize = 7,
        Ledgernotinvaluationreport = 8,
        RunTotal = 9,
    }
}
