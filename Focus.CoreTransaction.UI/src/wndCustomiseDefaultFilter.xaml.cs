/*
 * A popup that lists three top-level default-filter categories as tree items, each with a checkbox
 * next to its label. Every item is built by CreateTreeViewItemWithCheckbox, and each checkbox's
 * Checked and Unchecked events go to one handler. That handler finds the owning tree item and
 * pushes the new checked state down to all of its descendants.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using FControls;
using Focus.Common.DataStructs;
using Focus.Transactions.DataStructs;
using Focus.Common;
using Focus.Transactions.UI;
using Focus.Masters.UI;

namespace Focus.CoreTransaction.UI
{
    /// <summary>
    /// CustomiseDefaultFilter
    /// </summary>
    public partial class wndCustomiseDefaultFilter : FPopupWindow
    {
        #region Variables
        #endregion
        #region Constructor
        public wndCustomiseDefaultFilter()
        {
            InitializeComponent();
        }
        #endregion
        #region Events
        private void FPopupWindow_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {               
                TreeViewItem objTreeItem = null;
                // The roots get ids 0, 1 and 2, kept on their labels, and an empty string as the
                // checkbox tag.
                objTreeItem =CreateTreeViewItemWithCheckbox("Company",0,"");               
                tvDefauitFilter.Items.Add(objTreeItem);
                objTreeItem = CreateTreeViewItemWithCheckbox("Transactions", 1, "");
                tvDefauitFilter.Items.Add(objTreeItem);
                objTreeItem = CreateTreeViewItemWithCheckbox("FinancialAccounting", 2, "");
                tvDefauitFilter.Items.Add(objTreeItem);
            }
            catch (Exception ex)
            {
                // Load errors are shown in a message box with the localized error title.
                FMessageBox.Show(ex.Message, GlobalPref.GetResourceValueResx("msgErrorHead").ToString(), MessageBoxButton.OK, MessageBoxImage.Information);
            }
        }
        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
        }
        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
        }
        #endregion
        #region Methods
        private TreeViewItem CreateTreeViewItemWithCheckbox( string strHeader, int iID,object Tag)
        {
            TreeViewItem tvItem = new TreeViewItem();            
            // The header layout is a fixed contract: a StackPanel with the CheckBox at index 0 and
            // the label after it. checkChildTreeItems reads Children[0] as the CheckBox, so
            // changing this order breaks propagation.
            StackPanel stackPanel = new StackPanel();
            stackPanel.Orientation = Orientation.Horizontal;

            CheckBox myCheckBox = new CheckBox();
            // Checking and unchecking share one handler, which reads IsChecked to tell them apart.
            myCheckBox.Checked +=new RoutedEventHandler(myCheckBox_Checked);
            myCheckBox.Unchecked += new RoutedEventHandler(myCheckBox_Checked);    
            myCheckBox.Tag = Tag;

            TextBlock headerTextBlock = new TextBlock();
            headerTextBlock.Margin = new Thickness(5, 0, 0, 0);
            headerTextBlock.Text = strHeader;            
            // The numeric id is stored on the label's Tag, while the caller's Tag argument goes on
            // the CheckBox.
            headerTextBlock.Tag = iID;            
            stackPanel.Children.Add(myCheckBox);
            stackPanel.Children.Add(headerTextBlock);
            tvItem.Header = stackPanel;
            return tvItem;
         }      
        private void myCheckBox_Checked(object sender, RoutedEventArgs e)
        {
            // Climbs from the CheckBox to its StackPanel and then to the TreeViewItem whose header
            // that panel is. A null IsChecked converts to false.
            TreeViewItem tvItem = ((((sender as CheckBox).Parent as StackPanel).Parent)) as TreeViewItem;
            checkChildTreeItems(tvItem, Convert.ToBoolean((sender as CheckBox).IsChecked));
        }
        private void checkChildTreeItems(TreeViewItem obj, bool Ischecked)
        {
            // Every child item must be a TreeViewItem with a StackPanel header, or the casts in
            // this loop fail.
            foreach (TreeViewItem subTreeItem in obj.Items)
            {
                ((((subTreeItem.Header as StackPanel).Children[0]) as CheckBox).IsChecked) = Ischecked;
                // Recursion carries the state through every level below the clicked item, not only
                // its direct children.
                checkChildTreeItems(subTreeItem, Ischecked);
            }
        }
        #endregion
    }
}
