using System.ComponentModel;
using System.Windows.Controls;

namespace FocusWpfControls
{
    /// <summary>
    /// An MDITab's tab about to close; setting Cancel keeps it.
    /// </summary>
    public class TabItemCancelEventArgs : CancelEventArgs
    {
        public TabItemCancelEventArgs(TabItem objTabItem)
        {
            TabItem = objTabItem;
        }

        public TabItem TabItem { get; private set; }
    }
}
