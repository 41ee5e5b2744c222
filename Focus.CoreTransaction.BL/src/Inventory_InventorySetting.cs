namespace Focus.CoreTransaction.BL
{
    /// <summary>
    /// The posting accounts' preference fields (category Finance_PostingAccounts) 008's PDC
    /// discounting reads: the FA account. No source gives the id: after the inventory and
    /// post-dated cheque fields (PreferenceTypes).
    /// </summary>
    public enum Inventory_InventorySetting
    {
        FAAccountId = Focus.Common.DataStructs.PreferenceTypes.PostDatedChequeField + 1
    }
}
