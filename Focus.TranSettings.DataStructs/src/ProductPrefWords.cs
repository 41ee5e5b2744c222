namespace Focus.TranSettings.DataStructs
{
    /// <summary>
    /// The product masters' preferences (PreferenceCategories.ProductMaster) 010's stock
    /// reconciliation reads: the master types of the inventory tag and the fixed-asset tag. No
    /// source gives their numbers: numbered from 0.
    /// </summary>
    public enum ProductPrefWords
    {
        InvTag,
        FaTag
    }
}
