namespace Focus.Common.DataStructs
{
    /// <summary>
    /// The authorization-flow screens an add/edit audit entry names (SecurityLog.ScreenId) by
    /// the flow's type: 1 masters, 2 purchase (transactions), 3 price book, 4 budget, 5 fixed
    /// assets. No source gives the screen ids: numbered in order from 1.
    /// </summary>
    public enum enmMenuScreensForAddEditAudit
    {
        MasterAuthorisationFlow = 1,
        PurchaseAuthorisationFlow,
        PriceBookAuthorizationFlow,
        BudgetAuthorizationFlow,
        FixedAssetAuthorizationFlow
    }
}
