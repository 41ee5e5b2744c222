using System.Windows.Controls;

namespace FControls
{
    /// <summary>
    /// A tab of the main window's screen area: a screen hosted in one closes itself by removing
    /// its tab from the tab control.
    /// </summary>
    public class FMDITabItem : TabItem
    {
    }
}
