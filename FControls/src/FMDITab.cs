using System.Windows.Controls;

namespace FControls
{
    /// <summary>
    /// The tab control of the main window's screen area (FMDITabItem tabs): a screen closes
    /// itself by removing its tab.
    /// </summary>
    public class FMDITab : TabControl
    {
        public void RemoveTabItem(TabItem objTab)
        {
            Items.Remove(objTab);
        }
    }
}
