namespace Focus.Transactions.DataStructs
{
    /// <summary>
    /// Whether a product (and batch) may be put on a skid: allowed, the skid holds another
    /// product, another batch, or there is no such skid. No source gives the numbers: in that
    /// order from 0.
    /// </summary>
    public enum SkidAllocationRestriction
    {
        Allowed,
        OtherProduct,
        OtherBatch,
        SkidNotFound
    }
}
