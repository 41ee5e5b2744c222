using Focus.Common.DataStructs;

namespace Focus.TranSettings.DataStructs
{
    /// <summary>
    /// The master types 010's stock reconciliation compares the inventory tag's master type with:
    /// the bins (the bin-wise reconciliation keeps the bins as its tag).
    /// </summary>
    public enum ProductPrefIds
    {
        Bin = MasterTypes.Bins
    }
}
