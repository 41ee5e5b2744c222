namespace Focus.Masters.DataStructs
{
    /// <summary>
    /// The kind of a master's tab (cCore_MasterTabs.iTabType). 2 is the tree tab whose table links
    /// to another master, as the tab queries read it.
    /// </summary>
    public enum TabType
    {
        TreeType = 2
    }
}
