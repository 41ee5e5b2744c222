namespace Focus.CoreTransaction.DataStructs
{
    /// <summary>
    /// Which inward stock 010's stock allocation lists: all of it, the allocated or the
    /// unallocated. No source gives the numbers: numbered in order.
    /// </summary>
    public enum Allocationtype
    {
        ALL,
        Allocated,
        UnAllocated
    }
}
