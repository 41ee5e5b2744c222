namespace Focus.Common.DataStructs
{
    /// <summary>
    /// The kind of a node of the field trees (report designer, search): a root or group, a
    /// field under it, a folder, an item, a function. It picks the node's icon.
    /// </summary>
    public enum TreeItemType
    {
        Main,
        Child,
        Folder,
        Item,
        Function
    }
}
