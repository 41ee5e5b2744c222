namespace Focus.TranSettings.DataStructs
{
    /// <summary>
    /// Preference ids by category, as 010's stock reconciliation names them.
    /// </summary>
    public static class PreferenceItems
    {
        /// <summary>
        /// The inventory preferences (PreferenceCategories.Inventory): the master type of the
        /// inventory tag. No source gives the number: 0.
        /// </summary>
        public enum Inventory
        {
            InventoryType
        }
    }
}
