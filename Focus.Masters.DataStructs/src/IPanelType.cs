namespace Focus.Masters.DataStructs
{
    /// <summary>
    /// The kind of an info panel (cCore_MasterInfoPanels.iPanelType): 0 a panel the user builds;
    /// a URL panel is stored with build kind 8. Numbered in order, no source gives them.
    /// </summary>
    public enum IPanelType
    {
        UserPanel = 0,
        Url = 1
    }
}
