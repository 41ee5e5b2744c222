/*
 * Wraps each generated tree item so that item-level mouse-up notifications reach a single event on
 * the tree itself, with the tree as sender.
 */
using System.Windows.Controls;
using System.Windows.Input;

namespace FControls
{
    public class ExtendedTreeView : TreeView 
    {
        public event MouseEventHandler OnHierarchyMouseUp;

        protected override System.Windows.DependencyObject GetContainerForItemOverride()
        {
            var eitem = (ExtendedTreeViewItem) ExtendedTreeViewItem.CreateItemWithBinding();

            // Each container gets this handler as it is created, so every item's notification
            // funnels into the tree's event.
            eitem.OnHierarchyMouseUp += OnChildItemMouseLeftButtonUp;

            return eitem;
        }

        /// <summary>
        /// Swaps the item for the tree as sender but passes the mouse arguments through unchanged.
        /// </summary>
        void OnChildItemMouseLeftButtonUp(object sender, MouseEventArgs e)
        {
            if (OnHierarchyMouseUp != null)
                OnHierarchyMouseUp(this, e);
        }
    }

}
