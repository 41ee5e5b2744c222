using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;

namespace FControls
{
    /// <summary>
    /// The item container of ExtendedTreeView: its children are ExtendedTreeViewItems too, its
    /// expanded state follows the item's IsExpanded, and a left-button release on it or on any
    /// item below it is reported through OnHierarchyMouseUp.
    /// </summary>
    public class ExtendedTreeViewItem : TreeViewItem
    {
        public event MouseEventHandler OnHierarchyMouseUp;

        /// <summary>
        /// A new container whose IsExpanded is bound (both ways) to the IsExpanded of the item it shows.
        /// </summary>
        public static TreeViewItem CreateItemWithBinding()
        {
            ExtendedTreeViewItem item = new ExtendedTreeViewItem();
            item.SetBinding(IsExpandedProperty, new Binding("IsExpanded") { Mode = BindingMode.TwoWay });
            return item;
        }

        protected override DependencyObject GetContainerForItemOverride()
        {
            ExtendedTreeViewItem item = (ExtendedTreeViewItem)CreateItemWithBinding();
            item.OnHierarchyMouseUp += (sender, e) => RaiseHierarchyMouseUp(e);
            return item;
        }

        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonUp(e);
            if (!e.Handled)
            {
                e.Handled = true;
                RaiseHierarchyMouseUp(e);
            }
        }

        private void RaiseHierarchyMouseUp(MouseEventArgs e)
        {
            if (OnHierarchyMouseUp != null)
                OnHierarchyMouseUp(this, e);
        }
    }
}
