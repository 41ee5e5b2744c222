namespace Focus.Common.DataStructs
{
    /// <summary>
    /// Marks a tab screen that the main window may close with its tab.
    /// </summary>
    public interface ITabClose
    {
    }
}
