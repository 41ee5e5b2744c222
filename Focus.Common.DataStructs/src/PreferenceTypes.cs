namespace Focus.Common.DataStructs
{
    /// <summary>
    /// Preference fields the company closing reads: the tags the balance sheet and the profit and
    /// loss are drawn up by (General), how stock is accounted (Stock). No source gives the stored
    /// numbers; they are numbered in order.
    /// </summary>
    public enum PreferenceTypes
    {
        BalanceSheetBasedOn,
        ProfitAndLossBasedOn,
        StockAccounting,
        // 008's PDC conversion: the account settings' category and the posting accounts' inventory
        // and post-dated cheque fields; no source gives them: numbered on.
        Accounts_Settings,
        InventoryAccountField,
        PostDatedChequeField
    }
}
