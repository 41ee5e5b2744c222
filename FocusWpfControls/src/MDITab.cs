using System;
using System.Windows;
using System.Windows.Controls;

namespace FocusWpfControls
{
    /// <summary>
    /// A tab control whose user opens and closes tabs (its context menu): a new tab is asked of the
    /// screen (TabItemAdded, which adds it), a tab closes unless TabItemClosing cancels it (the tab
    /// is the sender).
    /// </summary>
    public class MDITab : TabControl
    {
        public event EventHandler<TabItemEventArgs> TabItemAdded;
        public event EventHandler<TabItemCancelEventArgs> TabItemClosing;

        public MDITab()
        {
            MenuItem mnuNew = new MenuItem { Header = "New Tab" };
            mnuNew.Click += (s, e) => AddTabItem();
            MenuItem mnuClose = new MenuItem { Header = "Close Tab" };
            mnuClose.Click += (s, e) => CloseTabItem(SelectedItem as TabItem);
            ContextMenu = new ContextMenu();
            ContextMenu.Items.Add(mnuNew);
            ContextMenu.Items.Add(mnuClose);
        }

        public void AddTabItem()
        {
            int iCount = Items.Count;
            if (TabItemAdded != null)
                TabItemAdded(this, new TabItemEventArgs(null));
            if (Items.Count > iCount)
                SelectedIndex = Items.Count - 1;
        }

        public void CloseTabItem(TabItem objTabItem)
        {
            if (objTabItem == null)
                return;
            TabItemCancelEventArgs e = new TabItemCancelEventArgs(objTabItem);
            if (TabItemClosing != null)
                TabItemClosing(objTabItem, e);
            if (!e.Cancel)
                Items.Remove(objTabItem);
        }
    }
}
