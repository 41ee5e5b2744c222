namespace Focus.Common.DataStructs
{
    /// <summary>
    /// A screen that the main window hosts as a tab: its tab's title, the name that keeps one tab
    /// per screen, and the events by which it asks to be closed or stretched.
    /// </summary>
    public interface ITabMdi
    {
        event Closing CloseInitiated;

        event Stretching StretchInitiated;

        string UniqueTabName { get; }

        string Title { get; set; }
    }
}
