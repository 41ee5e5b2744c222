/*
 * Turns a tree of fields, supplied through ItemSource as a TreeView, into a searchable flat list
 * and publishes filtered result trees through TextChangedEvent. CallRecursive and getTreeNode
 * flatten every leaf TreeViewItem into an IdNamePair whose Tag holds another IdNamePair describing
 * the leaf's data type and its parent group. SearchText, SearchItemsType and the numeric/string
 * buttons build a new TreeViewItem into m_SearchTree from that list, and OnTextChangedEvent hands
 * it to subscribers. ItemSource must be set before the first flatten, because the
 * m_lstTreeItemsPrev snapshot is only filled on that first pass.
 */
using FControls;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Media.Animation;
using Focus.Common.DataStructs;
using Focus.Common;
using Microsoft.Win32;

namespace Focus.Common.UI
{
    /// <summary>
    /// Interaction logic for FSearchField.xaml
    /// </summary>
    public partial class FSearchTreeItem : UserControl
    {
        public FSearchTreeItem()
        {
            InitializeComponent();
        }

        //List of tree items
        private List<IdNamePair> m_lstTreeItems = new List<IdNamePair>();
        /// <summary>
        /// Holds the leaves from the first flatten only. It keeps the same IdNamePair objects that
        /// pass created, so Name changes made later by the search methods stay on them.
        /// </summary>
        private List<IdNamePair> m_lstTreeItemsPrev = new List<IdNamePair>();
        /// <summary>
        /// Root of the latest result tree, which is handed to subscribers. Some paths replace it
        /// with a new instance and others only clear it, so a subscriber may see an object it
        /// already holds, now emptied.
        /// </summary>
        private TreeViewItem m_SearchTree = new TreeViewItem();

        /// <summary>
        /// Subscribers receive this control and the current m_SearchTree root, not the typed text.
        /// </summary>
        public delegate void TextChanged(object sender, TreeViewItem tvItems);
        public event TextChanged TextChangedEvent;

        /// <summary>
        /// Cast to TreeView whenever it is flattened; any other non-null type throws
        /// InvalidCastException there.
        /// </summary>
        public Object m_TreeItems;

        /// <summary>
        /// Length of the last query run through LengthBasedSearch, reset to 0 when the box is
        /// emptied.
        /// </summary>
        public int m_itxtSearchLen;
        /// <summary>
        /// Becomes true after the first CallRecursive, even when m_TreeItems was still null then;
        /// from that point getTreeNode stops adding to m_lstTreeItemsPrev.
        /// </summary>
        public bool m_isStoreOnce;

        /// <summary>
        /// Write-only in effect: the setter stores the value for later flattening and the getter
        /// always returns null.
        /// </summary>
        public Object ItemSource
        {
            get
            {
                return null;
            }
            set
            {
                SetValue(value);
            }
        }

        private void SetValue(Object oValue)
        {
            m_TreeItems = oValue;
        }

        /// <summary>
        /// Rebuilds m_lstTreeItems from scratch on each call and walks only the TreeView's
        /// top-level items. Leaves sitting directly at the top level are never collected, because
        /// getTreeNode looks only at children.
        /// </summary>
        private void CallRecursive()
        {
            int i = 0;

            String strHasItems = String.Empty;
            m_lstTreeItems.Clear();
            if (m_TreeItems != null)
            {
                for (i = 0; i < ((TreeView)m_TreeItems).Items.Count; i++)
                {
                    // Exact type comparison, so plain data items and subclasses of TreeViewItem
                    // are skipped.
                    if (((TreeView)m_TreeItems).Items[i].GetType() == typeof(TreeViewItem))
                    {
                        TreeViewItem objTreeViewItem = (TreeViewItem)((TreeView)m_TreeItems).Items[i];
                        getTreeNode(objTreeViewItem);
                    }
                }
            }
            m_isStoreOnce = true;
        }

        /// <summary>
        /// Recurses through branch nodes and records each leaf. For a leaf "Amount" under a group
        /// whose header image Tag is 5 and whose text is "Sales", the pair gets Name "Amount", ID
        /// from the leaf's int Tag, and an inner pair { Tag = leaf image Tag as MasterDataType, ID
        /// = 5, Name = "Sales" }.
        /// </summary>
        private void getTreeNode(System.Windows.Controls.TreeViewItem objTreeViewItem)
        {
            int i = 0;
            String strReturnVal = String.Empty;

            IdNamePair objIdNamePair = null;
            for (i = 0; i < objTreeViewItem.Items.Count; i++)
            {
                if (objTreeViewItem.Items[i].GetType() == typeof(TreeViewItem))
                {
                    TreeViewItem objChildNode = (TreeViewItem)objTreeViewItem.Items[i];

                    if (objChildNode.HasItems)
                    {
                        getTreeNode(objChildNode);
                    }
                    else
                    {
                        objIdNamePair = new IdNamePair();
                        StackPanel objSP = (StackPanel)objChildNode.Header;

                        // Both the leaf and its parent headers must be StackPanels with an Image
                        // at index 0 and a TextBlock at index 1; otherwise a cast or null
                        // reference throws here.
                        objIdNamePair.Tag = new IdNamePair()
                        {
                            Tag = (MasterDataType)(objSP.Children[0] as Image).Tag,
                            ID = (int)(((objChildNode.Parent as TreeViewItem).Header as StackPanel).Children[0] as Image).Tag,
                            Name = (((objChildNode.Parent as TreeViewItem).Header as StackPanel).Children[1] as TextBlock).Text,
                        };
                        objIdNamePair.Name = (objSP.Children[1] as TextBlock).Text;
                        objIdNamePair.ID = (int)objChildNode.Tag;
                        m_lstTreeItems.Add(objIdNamePair);
                        // Fills the snapshot only during the very first flatten.
                        if(!m_isStoreOnce)
                            m_lstTreeItemsPrev.Add(objIdNamePair);
                    }
                }
            }
            m_lstTreeItems.ToArray();
            m_lstTreeItemsPrev.ToArray();
        }
        //Drawing Tree List
        private void SearchText_Old(string strText, List<IdNamePair> lstTreeItems)
        {
            // Builds a flat "Fields" root from leaves whose own name contains the query, ignoring
            // case. Leaves whose group ID is 12 have their Name permanently prefixed as
            // "Group.Name".
            int i = 0;

            TreeViewItem tviChildTree = null;

            strText = strText.ToLower();

            List<IdNamePair> lstNestedItems = new List<IdNamePair>();
            // Empties the current root before a new one may be created, so an empty query leaves
            // subscribers with an empty tree.
            m_SearchTree.Items.Clear();

            if (strText.Length != 0 && lstTreeItems.Count > 0)
            {
                m_SearchTree = new TreeViewItem();
                m_SearchTree.Header = GeneralCommon.DrawNode("Fields", TreeItemType.Main);
                m_SearchTree.Tag = 0;
                m_SearchTree.IsExpanded = true;

                for (i = 0; i < lstTreeItems.Count; i++)
                {
                    if (lstTreeItems[i].Name.ToLower().Contains(strText))
                    {
                        tviChildTree = new TreeViewItem();
                        // The Contains check keeps an already prefixed name from gaining the group
                        // name twice when the same object is searched again.
                        if (((lstTreeItems[i].Tag as IdNamePair).ID == 12 && !(lstTreeItems[i].Name.Contains((lstTreeItems[i].Tag as IdNamePair).Name))))
                        {
                            string strName = lstTreeItems[i].Name;
                            lstTreeItems[i].Name = (lstTreeItems[i].Tag as IdNamePair).Name + "." + strName;
                        }
                        tviChildTree.Header = GeneralCommon.DrawNode(lstTreeItems[i].Name, (MasterDataType)(lstTreeItems[i].Tag as IdNamePair).Tag, TreeItemType.Child);

                        tviChildTree.Tag = lstTreeItems[i].ID;
                        m_SearchTree.Items.Add(tviChildTree);
                    }
                }

            }
        }

        /// <summary>
        /// First tries group-name matches. Leaves whose parent group name contains the query are
        /// grouped under a "Groups" root (Tag -1), one node per group. If no group name matches, it
        /// falls back to a "Fields" root listing leaves whose own name matches.
        /// </summary>
        private void SearchText(string strText, List<IdNamePair> lstTreeItems)
        {
            int i = 0;
            string strPrevName = "";

            strText = strText.ToLower();

            // With an empty query or an empty list nothing else runs, so this cleared old root is
            // what subscribers get.
            m_SearchTree.Items.Clear();

            TreeViewItem tviChildTree = null;
            TreeViewItem tviChildTreeNested = null;

            if (strText.Length != 0 && lstTreeItems != null && lstTreeItems.Count > 0)
            {
                m_SearchTree = new TreeViewItem();
                m_SearchTree.Header = GeneralCommon.DrawNode("Groups", TreeItemType.Main);
                m_SearchTree.Tag = -1;
                m_SearchTree.IsExpanded = true;

                for (i = 0; i < lstTreeItems.Count; i++)
                {
                    IdNamePair objIdNamePair = (lstTreeItems[i].Tag as IdNamePair);
                    IdNamePair tviChild1 = lstTreeItems[i];

                    if (objIdNamePair.Name.ToLower().Contains(strText))
                    {
                        // Grouping relies on leaves of one group being consecutive, which the
                        // depth-first flatten provides. A group name recurring later in the list
                        // would open a second node.
                        if (strPrevName != objIdNamePair.Name)
                        {
                            if (tviChildTreeNested != null)
                                if (tviChildTreeNested.Items != null)
                                    if (tviChildTreeNested.Items.Count > 0)
                                    {
                                        m_SearchTree.Items.Add(tviChildTreeNested);
                                    }

                            tviChildTreeNested = new TreeViewItem();

                            tviChildTreeNested.Header = GeneralCommon.DrawNode(objIdNamePair.Name, TreeItemType.Main);
                            // The group node's Tag is the parent's header ID minus one; for a
                            // parent ID of 5 the node gets Tag 4.
                            tviChildTreeNested.Tag = objIdNamePair.ID - 1;
                            tviChildTreeNested.IsExpanded = true;

                            strPrevName = objIdNamePair.Name;
                        }

                        tviChildTree = new TreeViewItem();
                        tviChildTree.Header = GeneralCommon.DrawNode(tviChild1.Name, (MasterDataType)(tviChild1.Tag as IdNamePair).Tag, TreeItemType.Child);

                        tviChildTree.Tag = tviChild1.ID;
                        tviChildTreeNested.Items.Add(tviChildTree);
                    }
                }

                // The nested node is only created together with its first child, so when it is
                // non-null it always has items and the group result is final.
                if (tviChildTreeNested != null)
                {
                    if (tviChildTreeNested.Items != null && tviChildTreeNested.Items.Count > 0)
                    {
                        m_SearchTree.Items.Add(tviChildTreeNested);
                        return;
                    }
                }
                else
                {
                    // Reached only when no leaf's group name matched the query.
                    m_SearchTree = new TreeViewItem();
                    m_SearchTree.Header = GeneralCommon.DrawNode("Fields", TreeItemType.Main);
                    m_SearchTree.Tag = 0;
                    m_SearchTree.IsExpanded = true;

                    for (i = 0; i < lstTreeItems.Count; i++)
                    {
                        if (lstTreeItems[i].Name.ToLower().Contains(strText))
                        {
                            tviChildTree = new TreeViewItem();
                            // Mutates the list entry itself, so the prefix persists on snapshot
                            // objects for later searches.
                            if (((lstTreeItems[i].Tag as IdNamePair).ID == 12 && !(lstTreeItems[i].Name.Contains((lstTreeItems[i].Tag as IdNamePair).Name))))
                            {
                                string strName = lstTreeItems[i].Name;
                                lstTreeItems[i].Name = (lstTreeItems[i].Tag as IdNamePair).Name + "." + strName;
                            }
                            tviChildTree.Header = GeneralCommon.DrawNode(lstTreeItems[i].Name, (MasterDataType)(lstTreeItems[i].Tag as IdNamePair).Tag, TreeItemType.Child);

                            tviChildTree.Tag = lstTreeItems[i].ID;
                            m_SearchTree.Items.Add(tviChildTree);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Flattens once when the control appears, which is what fills the m_lstTreeItemsPrev
        /// snapshot.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            CallRecursive();
        }

        /// <summary>
        /// Restricts results to Numeric, List and Date fields. With an empty box it lists all such
        /// fields; otherwise it also filters by the typed text.
        /// </summary>
        private void btnNumeric_Click(object sender, RoutedEventArgs e)
        {
            int i = 0;
            List<IdNamePair> objNumericIdNamePair = new List<IdNamePair>();

            CallRecursive();

            if (txtSearch.Text.Length == 0)
            {
                if (m_lstTreeItems.Count > 0)
                {
                    for (i = 0; i < m_lstTreeItems.Count; i++)
                    {
                        if (MasterDataType.Numeric == (MasterDataType)(m_lstTreeItems[i].Tag as IdNamePair).Tag || MasterDataType.List == (MasterDataType)(m_lstTreeItems[i].Tag as IdNamePair).Tag ||
                            MasterDataType.Date == (MasterDataType)(m_lstTreeItems[i].Tag as IdNamePair).Tag)
                        {
                            objNumericIdNamePair.Add(m_lstTreeItems[i]);
                        }
                    }
                }
                // Replaces the working list with the filtered one; the next CallRecursive clears
                // and refills this new list with all leaves again.
                m_lstTreeItems = objNumericIdNamePair;

                SearchItemsType(false, "");
                OnTextChangedEvent();
                return;
            }

            // SearchItemsType compares this value literally; any other string yields an empty
            // result under the "Fields" root.
            String strType = "numeric";
            SearchItemsType(true,strType);

            OnTextChangedEvent();
        }

        /// <summary>
        /// Always builds a fresh "Fields" root (Tag 0) from m_lstTreeItems. With bIsTextnotNull
        /// false it adds every entry unfiltered, relying on the caller having type-filtered the
        /// list already.
        /// </summary>
        private void SearchItemsType(Boolean bIsTextnotNull, String strType)
        {
            int i = 0;
            string strText = txtSearch.Text.ToLower();
            string strPrevName = String.Empty;

            m_SearchTree = new TreeViewItem();

            TreeViewItem tviChildTree = null;

            m_SearchTree.Header = GeneralCommon.DrawNode("Fields", TreeItemType.Main);
            m_SearchTree.Tag = 0;
            m_SearchTree.IsExpanded = true;
            for (i = 0; i < m_lstTreeItems.Count; i++)
            {
                if (bIsTextnotNull)
                {
                    if (m_lstTreeItems[i].Name.ToLower().Contains(strText))
                    {
                        // "numeric" keeps the Numeric, List and Date types, and "string" keeps
                        // every other type; the two sets never overlap.
                        if (strType == "numeric")
                        {
                            if (MasterDataType.Numeric == (MasterDataType)(m_lstTreeItems[i].Tag as IdNamePair).Tag ||
                                MasterDataType.List == (MasterDataType)(m_lstTreeItems[i].Tag as IdNamePair).Tag ||
                                MasterDataType.Date == (MasterDataType)(m_lstTreeItems[i].Tag as IdNamePair).Tag)
                            {
                                tviChildTree = new TreeViewItem();
                                tviChildTree.Header = GeneralCommon.DrawNode(m_lstTreeItems[i].Name, (MasterDataType)(m_lstTreeItems[i].Tag as IdNamePair).Tag, TreeItemType.Child);

                                tviChildTree.Tag = m_lstTreeItems[i].ID;
                                m_SearchTree.Items.Add(tviChildTree);
                            }
                        }
                        else if (strType == "string")
                        {
                            if (MasterDataType.Numeric != (MasterDataType)(m_lstTreeItems[i].Tag as IdNamePair).Tag && MasterDataType.List != (MasterDataType)(m_lstTreeItems[i].Tag as IdNamePair).Tag &&
                                MasterDataType.Date != (MasterDataType)(m_lstTreeItems[i].Tag as IdNamePair).Tag)
                            {
                                tviChildTree = new TreeViewItem();
                                tviChildTree.Header = GeneralCommon.DrawNode(m_lstTreeItems[i].Name, (MasterDataType)(m_lstTreeItems[i].Tag as IdNamePair).Tag, TreeItemType.Child);

                                tviChildTree.Tag = m_lstTreeItems[i].ID;
                                m_SearchTree.Items.Add(tviChildTree);
                            }
                        }
                    }
                }
                else
                {
                    // No text filter here: every entry of the current working list becomes a
                    // child.
                    tviChildTree = new TreeViewItem();
                    tviChildTree.Header = GeneralCommon.DrawNode(m_lstTreeItems[i].Name, (MasterDataType)(m_lstTreeItems[i].Tag as IdNamePair).Tag, TreeItemType.Child);

                    tviChildTree.Tag = m_lstTreeItems[i].ID;
                    m_SearchTree.Items.Add(tviChildTree);
                }
            }
        }

        /// <summary>
        /// Complement of btnNumeric_Click: keeps every field whose type is not Numeric, List or
        /// Date.
        /// </summary>
        private void btnString_Click(object sender, RoutedEventArgs e)
        {
            int i = 0;
            List<IdNamePair> objStringIdNamePair = new List<IdNamePair>();

            CallRecursive();

            if (txtSearch.Text.Length == 0)
            {
                if (m_lstTreeItems.Count > 0)
                {
                    for (i = 0; i < m_lstTreeItems.Count; i++)
                    {
                        if (MasterDataType.Numeric != (MasterDataType)(m_lstTreeItems[i].Tag as IdNamePair).Tag && MasterDataType.List != (MasterDataType)(m_lstTreeItems[i].Tag as IdNamePair).Tag &&
                            MasterDataType.Date != (MasterDataType)(m_lstTreeItems[i].Tag as IdNamePair).Tag)
                        {
                            objStringIdNamePair.Add(m_lstTreeItems[i]);
                        }
                    }
                }
                m_lstTreeItems = objStringIdNamePair;

                SearchItemsType(false, "");
                OnTextChangedEvent();
                return;
            }

            String strType = "string";
            SearchItemsType(true, strType);

            OnTextChangedEvent();
        }

        /// <summary>
        /// Runs a search only for three or more characters or an empty box. Typing "a" and then
        /// "ab" does nothing, and "abc" triggers the first search.
        /// </summary>
        private void txtSearch_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Cast to FSearchTextBox, so the handler assumes the sender is that control type.
            if (((FSearchTextBox)sender).Text.Length >= 3 || ((FSearchTextBox)sender).Text.Length == 0)
            {
                if (((FSearchTextBox)sender).Text.Length != 0)
                {
                    LengthBasedSearch();
                }
                else
                {
                    m_itxtSearchLen = 0;
                    // An empty box gives subscribers a new, empty root and resets the length so
                    // the next query flattens anew.
                    m_SearchTree = new TreeViewItem();
                }

                OnTextChangedEvent();
            }
        }

        /// <summary>
        /// Raises the event only when a subscriber is attached.
        /// </summary>
        public void OnTextChangedEvent()
        {
            if (TextChangedEvent != null)
            {
                TextChangedEvent(this, m_SearchTree);
            }
        }

        /// <summary>
        /// Explicit search action covering queries shorter than three characters, which the
        /// text-changed handler ignores. An empty query ends in SearchText clearing the tree.
        /// </summary>
        private void txtSearch_Search(object sender, RoutedEventArgs e)
        {
            if (  txtSearch.Text.Length < 3 )
            {
                LengthBasedSearch();
                OnTextChangedEvent();
            }
        }
        /// <summary>
        /// Picks the source list by comparing lengths. A longer query than last time, such as
        /// "abcd" after "abc", re-flattens and searches fresh leaves. An equal or shorter one, such
        /// as "ab" after "abc", searches the first-pass snapshot instead.
        /// </summary>
        private void LengthBasedSearch()
        {
            if (m_itxtSearchLen < txtSearch.Text.Length)
            {
                CallRecursive();
                SearchText(txtSearch.Text, m_lstTreeItems);
            }
            else
            {
                // The snapshot is not touched by the type buttons, which only replace
                // m_lstTreeItems, so shorter queries search every first-pass leaf.
                SearchText(txtSearch.Text, m_lstTreeItemsPrev);
            }

            // Stored after the search so the next call compares against this query's length.
            m_itxtSearchLen = txtSearch.Text.Length;
        }
    }
}
