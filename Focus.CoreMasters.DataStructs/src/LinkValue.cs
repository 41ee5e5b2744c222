namespace Focus.CoreMasters.DataStructs
{
    /// <summary>
    /// How a link takes over the base document's value (LinkPath.LinkValue, a byte; 0: none).
    /// The old link definitions' values 2, 3 and any other become 1, 2 and 3, as the
    /// masters' link migration converts them.
    /// </summary>
    public enum LinkValue : byte
    {
        None = 0,
        Full = 1,
        Pending = 2,
        Formula = 3
    }
}
