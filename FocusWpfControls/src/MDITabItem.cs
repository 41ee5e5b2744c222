using System.Windows.Controls;

namespace FocusWpfControls
{
    /// <summary>
    /// A tab of an MDITab.
    /// </summary>
    public class MDITabItem : TabItem
    {
    }
}
