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
        PendingLinkStatus,
        /// <summary>
        /// A voucher's own external modules (cCore_ExternalModule.iLinkType 5, as the voucher wizard
        /// deletes them before writing them again).
        /// </summary>
        TRANSACTION = 5
    }
}
