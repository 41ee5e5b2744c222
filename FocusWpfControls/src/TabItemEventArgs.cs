using System;
using System.Windows.Controls;

namespace FocusWpfControls
{
    /// <summary>
    /// An MDITab's tab event: the tab concerned (none when the user asks for a new one).
    /// </summary>
    public class TabItemEventArgs : EventArgs
    {
        public TabItemEventArgs(TabItem objTabItem)
        {
            TabItem = objTabItem;
        }

        public TabItem TabItem { get; private set; }
    }
}
