namespace Focus.Common.DataStructs.Controls
{
    /// <summary>
    /// The transaction category's tag preferences (PreferenceCategories.Transactions): the tag
    /// that stands for the inventory (InvTag) and the one for the financial accounts (FATag) of
    /// a posting; each holds the field it names (010's day end compares them with each other and
    /// with SaleFields.Outlet). Numbered on past the receipt preferences of the same category
    /// (Focus.Common.Preferences.TransactionPreferences); no source gives them.
    /// </summary>
    public enum TransactionPreferences
    {
        InventoryTags = 8,
        FATags = 9
    }
}
