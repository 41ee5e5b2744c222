/*
 * Builds a WPF grouping control where each dropped field becomes a tree node nested under the
 * previous one, so the tree is a single chain of grouping levels. Each level has an
 * ascending/descending combo box in a side grid. The shared counter iRow holds the level count and
 * is the row index for the next level. A drop raises RowDrop, adds a level unless the current
 * field's FieldId is -1, then raises RowDropCompleted. InputModel reads the chain back with each
 * sort direction or rebuilds it from an array, and the Delete key trims a level and everything
 * below it.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Focus.Common.DataStructs;

namespace FControls
{
    /// <summary>
    /// Interaction logic for FRowGroup.xaml
    /// </summary>
    public partial class FRowGroup : UserControl
    {
        /// <summary>
        /// Number of levels shown and the row index for the next level; every row-definition
        /// removal assumes it equals the rows added to grdMain and grdCombo.
        /// </summary>
        private int iRow;
        /// <summary>
        /// Deepest node in the chain; new levels are added as its child, and then it moves down to
        /// them.
        /// </summary>
        private TreeViewItem m_tviItem = new TreeViewItem();
        private TreeView m_treeRowGroup = new TreeView();
        /// <summary>
        /// Holds one combo per level, child i in row i, so combos can be indexed by level.
        /// </summary>
        private Grid grdCombo = new Grid();
        /// <summary>
        /// Field used by the next drop; a RowDrop handler can replace it through RowGroupField
        /// before AddRowInGrid reads it.
        /// </summary>
        private RowGroupingData m_objCurrentField = new RowGroupingData();

        #region Constructor

        public FRowGroup()
        {
            InitializeComponent();

            m_treeRowGroup.AllowDrop = true;
            m_treeRowGroup.BorderThickness = new Thickness(0);

            //adding column in grid
            grdMain.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(200, GridUnitType.Star) });
            // Column 0 holds the tree and takes the spare width; column 1 sizes to the combo grid
            // placed there.
            grdMain.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(100, GridUnitType.Auto) });
            grdCombo.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(100, GridUnitType.Auto) });

            //grid setting
            Grid.SetColumn(m_treeRowGroup, 0);
            Grid.SetRow(m_treeRowGroup, 0);
            m_treeRowGroup.PreviewKeyDown += new KeyEventHandler(m_treeRowGroup_PreviewKeyDown);
        }

        //for node delete by here
        private void m_treeRowGroup_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            int id = 0; int start = 0; int end = iRow - 1;
            if (e.Key == Key.Delete && m_treeRowGroup.SelectedItem != null)
            {
                // For a nested node, Parent is a TreeViewItem; for the root it is the TreeView, so
                // the cast gives null and the root branch runs.
                TreeViewItem tviNode1 = (m_treeRowGroup.SelectedItem as TreeViewItem).Parent as TreeViewItem;
                TreeViewItem tviNode2 = (m_treeRowGroup.SelectedItem as TreeViewItem).Parent as TreeViewItem;
                RowGroupingData objData = null;

                //delete sub node
                if (tviNode1 != null)
                {
                    objData = (RowGroupingData)((tviNode1.Header as StackPanel).Tag);
                    // The parent's TextBlock Tag is the iRow value when that parent was drawn,
                    // that is, its zero-based level.
                    id = Convert.ToInt32((((tviNode1.Header as StackPanel).Children[1] as TextBlock)).Tag);
                    tviNode1.Items.Remove(m_treeRowGroup.SelectedItem);
                    start = id;
                    //delete extra combo from grid when remove sub node
                    for (; (end > start); end--)
                    {
                        // Removes the last row from each grid until only levels 0 to id remain.
                        // Example: with four levels (iRow 4), deleting the level-2 node gives id 1
                        // and end 3, so rows 3 and 2 go.
                        grdCombo.Children.RemoveAt(end);
                        grdCombo.RowDefinitions.RemoveAt(end);
                        grdMain.RowDefinitions.RemoveAt(end);                  
                    }
                    // iRow becomes id and then id+1, the number of kept levels (2 in that
                    // example).
                    iRow = id;
                    //sorting is not setting right after removing node so i used this method to skiping error
                    m_tviItem.Items.Clear();
                    m_tviItem = new TreeViewItem();
                    // The parent becomes the deepest node, so the next drop nests under it.
                    m_tviItem = tviNode2;
                    iRow++;
                }
                //delete main node
                else
                {
                    // Deleting the root drops the whole chain, so the combos, the tree and all
                    // iRow row definitions are removed.
                    objData = (RowGroupingData)((m_treeRowGroup.SelectedItem as TreeViewItem).Header as StackPanel).Tag;
                    m_treeRowGroup.Items.Remove(m_treeRowGroup.SelectedItem);
                    grdCombo.Children.Clear();
                    grdMain.Children.Clear();
                    m_treeRowGroup.Items.Clear();
                    m_tviItem.Items.Clear();
                    grdCombo.RowDefinitions.RemoveRange(0, iRow);
                    grdMain.RowDefinitions.RemoveRange(0, iRow);
                    iRow = 0;
                }
                // Raised from both branches after the grids are trimmed.
                ColumnDeleteData(objData); 
            }
        }
        #endregion

        #region Event Handlers

        //drop grid column in node
        private void AddRowInGrid()
        {

            // Providing Row in the Grid             
            grdMain.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(25, GridUnitType.Auto) });

            // An empty tree means this is the first level, so the tree and combo grid are put back
            // into grdMain, because Clear and root deletion remove them from it.
            if (m_treeRowGroup.Items.Count == 0)
            {
                m_tviItem = new TreeViewItem();
                m_tviItem.Header = DrawNode(m_objCurrentField.DisplayValue);
                m_tviItem.Tag = m_objCurrentField;
                
                m_treeRowGroup.Items.Add(m_tviItem);
                grdMain.Children.Add(m_treeRowGroup);

                this.AddCombo();                
                Grid.SetColumn(grdCombo, 1);
                Grid.SetRow(grdCombo, iRow);
                grdMain.Children.Add(grdCombo);
            }
            else
            {
                TreeViewItem tviNode = new TreeViewItem();
                tviNode.Header = DrawNode(m_objCurrentField.DisplayValue);
                tviNode.Tag = m_objCurrentField;
                // Later levels nest under the deepest node, which keeps the tree a single chain.
                m_tviItem.Items.Add(tviNode);
                m_tviItem = tviNode;
                this.AddCombo();               
            }
            m_tviItem.IsExpanded = true;
            // Incremented last because DrawNode and AddCombo need the index of the level being
            // added.
            iRow++;
        }

        //getting values from node
        private RowGroupingData[] GetValues()
        {
            List<RowGroupingData> lstRowGroup = new List<RowGroupingData>();

            if (m_treeRowGroup.Items.Count > 0)
            {
                TreeViewItem tviNode = m_treeRowGroup.Items[0] as TreeViewItem;

                // Pairs level i with combo i while following only the first child of each node
                // down the chain.
                for (int i = 0; i < iRow; i++)
                {
                    RowGroupingData objDataSource = ((RowGroupingData)((tviNode.Header as StackPanel).Tag));                    
                    // Index 0 is "Asce", so IsAscending is true only when "Asce" is picked;
                    // AddCombo uses the same mapping back.
                    objDataSource.IsAscending = (grdCombo.Children[i] as ComboBox).SelectedIndex == 0;
                    // The node's own stored object is added, so setting IsAscending above also
                    // changes the node's data.
                    lstRowGroup.Add(objDataSource);

                    if (tviNode.HasItems)
                    {
                        tviNode = tviNode.Items[0] as TreeViewItem;
                    }
                }
            }
            return (lstRowGroup.ToArray());
        }

        //setting values in node
        private void SetValues(RowGroupingData[] arrValues)
        {
            // An empty array leaves the current levels unchanged; a non-empty array replaces them.
            if (arrValues.Length > 0)
            {
                this.Clear();
                // Clear does nothing when iRow is 0, so the combo grid is also emptied directly.
                grdCombo.RowDefinitions.Clear();
                grdCombo.Children.Clear();

                for (int i = 0; i < arrValues.Length; i++)
                {
                    // A fresh object for each entry gives each node its own data, built by copying
                    // five fields.
                    m_objCurrentField = new RowGroupingData();
                    m_objCurrentField.DisplayValue = arrValues[i].DisplayValue;
                    m_objCurrentField.FieldId = arrValues[i].FieldId;
                    m_objCurrentField.ParentId = arrValues[i].ParentId;
                    m_objCurrentField.SubParentId = arrValues[i].SubParentId;
                    m_objCurrentField.IsAscending = arrValues[i].IsAscending;
                    this.AddRowInGrid();
                }
            }
        }

        //add new combo 
        private void AddCombo()
        {
            grdCombo.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(25, GridUnitType.Auto) });
            ComboBox cboOrder = new ComboBox();
            cboOrder.Background = Brushes.White;
            cboOrder.Width = 60;
            ComboBoxItem cboItem = new ComboBoxItem();
            cboItem.Content = "Asce";
            cboOrder.Items.Add(cboItem);
            cboItem = new ComboBoxItem();
            cboItem.Content = "Desc";
            cboOrder.Items.Add(cboItem);
            cboOrder.SelectedIndex = 0;
            Grid.SetColumn(cboOrder, 0);
            // Row iRow is the level being added, which matches this combo's index among grdCombo's
            // children.
            Grid.SetRow(cboOrder, iRow);
            grdCombo.Children.Add(cboOrder);                        
            // Selects index 0 for ascending and index 1 for descending, the same mapping GetValues
            // reads back.
            cboOrder.SelectedIndex = m_objCurrentField.IsAscending ? 0 : 1;
        }
        
        #endregion

        #region Public Methods

        //clear all data from grid
        public void Clear()
        {            
            // The guard avoids removing rows when none were added; m_tviItem is left alone and is
            // replaced when the next root node is created.
            if (iRow > 0)
            {
                grdCombo.Children.Clear();
                grdMain.Children.Clear();
                m_treeRowGroup.Items.Clear();
                grdCombo.RowDefinitions.RemoveRange(0, iRow);
                grdMain.RowDefinitions.RemoveRange(0, iRow);
                iRow = 0;
            }
        }

        #endregion

        #region Private Methods

        //setting node look
        private StackPanel DrawNode(string str)
        {
            StackPanel stk = new StackPanel();
            stk.Margin = new Thickness(-20, 0, 0, 0);
            stk.Orientation = Orientation.Horizontal;
            stk.AllowDrop = true;
            stk.Height = 22;
            // The header holds the same field object as the node's Tag; GetValues and the Delete
            // handler read it from here.
            stk.Tag = m_objCurrentField;
            Image image = new Image();
            System.Windows.Media.Imaging.BitmapImage bmi = new System.Windows.Media.Imaging.BitmapImage();
            image.Width = 16;
            image.Height = 16;
            bmi.BeginInit();
            bmi.UriSource = new Uri(@"pack://application:,,,/FControls;component/Resources/Folder.png");
            bmi.EndInit();
            image.Source = bmi;
            stk.Children.Add(image);

            TextBlock txt = new TextBlock();
            txt.Text = str;
            // The level index at draw time, which the Delete handler uses to work out how many
            // rows to keep.
            txt.Tag = Convert.ToInt32(iRow);
            stk.Children.Add(txt);
            return (stk);
        }
        
        #endregion

        #region Event Procedures

        //use to dropping columns, set in grid by this event
        //here it add new drop value as node and its dragdropevent etc
        private void UserControl_Drop(object sender, DragEventArgs e)
        {
            // RowDrop receives copies of the field's values, so a handler that wants to change
            // what is added must set RowGroupField. RowDropCompleted is raised even when FieldId
            // -1 skips the add.
            OnRowDrop(new RowDropEventArgs(m_objCurrentField));
            if (m_objCurrentField.FieldId != -1)
            {
                this.AddRowInGrid();
            }
            OnRowDropCompleted();

        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Reading writes each combo's direction into the stored field objects; writing a non-empty
        /// array rebuilds every level.
        /// </summary>
        public RowGroupingData[] InputModel
        {
            get
            {
                return (this.GetValues());
            }

            set
            {
                SetValues(value);
            }
        }

        public RowGroupingData RowGroupField
        {
            get
            {
                return (m_objCurrentField);
            }

            set
            {
                // Null is ignored, so the drop and drawing code always has a field object.
                if (value != null)
                {
                    m_objCurrentField = value;
                }
            }
        }

        #endregion

        #region Delegate Events

        public delegate void RowDropCompletedEventHandler(object sender);
        public delegate void RowDropEventHandler(object sender, RowDropEventArgs e);
        public delegate void ColumnDeleteEventHandler(object sender, RowGroupingData objData);

        #endregion

        #region WPF Events

        public event RowDropCompletedEventHandler RowDropCompleted;
        public event RowDropEventHandler RowDrop;
        public event ColumnDeleteEventHandler ColumnDelete;

        #endregion

        #region Custom class

        //use for adding column in node
        public class RowDropEventArgs : EventArgs
        {
            private int iFieldId;
            private string strFieldName;
            private int iOrderBy;

            /// <summary>
            /// Leaves Id 0, Name null and OrderBy 0.
            /// </summary>
            public RowDropEventArgs() : base() { }

            public RowDropEventArgs(int iId, string strName, int iOrderBy)
                : base()
            {
                this.iFieldId = iId;
                this.strFieldName = strName;
                this.iOrderBy = iOrderBy;
            }

            public RowDropEventArgs(RowGroupingData objField)
                : base()
            {
                this.iFieldId = objField.FieldId;
                this.strFieldName = objField.DisplayValue;
                // Convert.ToInt32 gives 1 for ascending and 0 for descending, the reverse of the
                // combo, where index 0 means ascending.
                this.iOrderBy = Convert.ToInt32(objField.IsAscending);
            }

            public int Id
            {
                get
                {
                    return (iFieldId);
                }
                set
                {
                    iFieldId = value;
                }
            }

            public string Name
            {
                get
                {
                    return (strFieldName);
                }
                set
                {
                    strFieldName = value;
                }
            }

            public int OrderBy
            {
                get
                {
                    return (iOrderBy);
                }
                set
                {
                    iOrderBy = value;
                }
            }
        }
        
        #endregion

        #region WPF Event Calls

        //use to call drop completed event
        public void OnRowDropCompleted()
        {
            // Each raiser checks for subscribers first, because invoking a null delegate throws.
            if (RowDropCompleted != null)
            {
                RowDropCompleted(this);
            }
        }

        //use to call drop  event
        public void OnRowDrop(RowDropEventArgs e)
        {
            if (RowDrop != null)
            {
                RowDrop(this, e);
            }
        }

        /// <summary>
        /// Called by the Delete key handler with the data of the node it reads after trimming the
        /// levels.
        /// </summary>
        public void ColumnDeleteData(RowGroupingData objData)
        {
            if (ColumnDelete != null)
            {
                ColumnDelete(this, objData);
            }
        }

        #endregion
    }
}
