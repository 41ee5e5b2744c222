namespace DravaTra.DataStructs
{
    /// <summary>
    /// The replenishment the MRP run filters products by: Both takes the default replenishments 0
    /// and 1 together; its own number is not in the source: the one after them, 2.
    /// </summary>
    public enum MRPReplenishmentType
    {
        Both = 2
    }
}
