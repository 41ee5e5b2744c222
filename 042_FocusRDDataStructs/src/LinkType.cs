namespace Focus.RD.DataStructs
{
    /// <summary>
    /// The list a transaction screen asks default columns for: the voucher browse (block), the
    /// pending documents to link, and the pending-link status.
    /// </summary>
    public enum LinkType
    {
        Block,
        Link,
        PendingLinkStatus
    }
}
