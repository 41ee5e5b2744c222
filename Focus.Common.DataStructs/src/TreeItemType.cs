namespace Focus.Common.DataStructs
{
    /// <summary>
    /// Kind of node a field tree draws (its icon): the root and child nodes of the search tree,
    /// folders, items and functions of the transaction/print field trees. Used only in memory.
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
