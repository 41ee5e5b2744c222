namespace FControls
{
    /// <summary>
    /// What a grid header context-menu entry does (kept in the menu item's Tag).
    /// </summary>
    public enum FreezeTYpe
    {
        Row,
        Column,
        Hidden,
        MoreMenu
    }
}
