using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using FControls;
using Focus.Common.DataStructs;
using Focus.Transactions.DataStructs;
using Focus.TranSettings.DataStructs;
using Focus.TranSettings.UI;

namespace Focus.Transactions.UI
{
    /// <summary>
    /// Interaction logic for grdTabItem.xaml
    /// </summary>
    public partial class grdTabItem : Grid
    {
        #region Private Fields 
        /// <summary>
        /// Transform entries, one per configured row. The outer pair's ID is the row index in its
        /// FGrid and its Name the DivisionType name; its Tag is an inner pair whose ID is the
        /// FGrid's Tag (the base grid's position in its division grid) and whose Tag holds the
        /// TransformData. btnTransformClick, btnRemoveClick, ResetFgridTags, GetTransformData and
        /// SetGrid all match entries on these three keys.
        /// </summary>
        List<IdNamePair> m_lstTransformData = new List<IdNamePair>();
        /// <summary>
        /// Holds all the Selectable Options [FieldTypeSource]
        /// </summary>
        private List<IdNamePair> m_lstFieldTypeItemsSource = new List<IdNamePair>();
        /// <summary>
        /// Holds FieldValues in Fgrid for Custom Fields
        /// </summary>
        private IdNamePair[][] m_arrFieldVals;
        /// <summary>
        /// These numbers match the slots of m_arrFieldVals filled in the constructor (date 0, time
        /// 1, master 3); the methods below index the array with the literal numbers.
        /// </summary>
        private const int DATE = 0;
        private const int TIME = 1;
        private const int MASTER = 3;
        #endregion

        #region Constructor
        public grdTabItem()
        {
            InitializeComponent();
            // Of the four slots only 0 (date parts), 1 (time parts) and 3 (master parts) are
            // filled and read. A part's ID is what gets saved as the field value: GetFGridDetais
            // maps a chosen name to its ID and SetFgridFieldValue maps it back.
            m_arrFieldVals = new IdNamePair[4][];

            // Example: choosing "Month Name" for a Date field saves "1", and a saved "3" shows
            // again as "Month".
            m_arrFieldVals[0] = new IdNamePair[] { new IdNamePair { ID = 0, Name = "Day" }, new IdNamePair { ID = 1, Name = "Month Name" }, new IdNamePair { ID = 2, Name = "Year" }, new IdNamePair { ID = 3, Name = "Month" } };

            m_arrFieldVals[1] = new IdNamePair[] { new IdNamePair { ID = 0, Name = "Minutes" }, new IdNamePair { ID = 1, Name = "Hours" }, new IdNamePair { ID = 2, Name = "Sec" } };

            // For a Master field "Name" saves as 1 and "Code" as 0; IDs do not follow array order,
            // so every lookup matches on Name or ID rather than position.
            m_arrFieldVals[3] = new IdNamePair[] { new IdNamePair { ID = 1, Name = "Name" }, new IdNamePair { ID = 0, Name = "Code" } };
            // Only the voucher list is loaded here; m_lstFieldTypeItemsSource stays empty until a
            // voucher is selected, so grids added before that offer only the Text field type.
            LoadTransactionSetSource();
        }
        #endregion

        #region Load All ComboBox Sources

        /// <summary>
        /// Load TransactionSetSource
        /// </summary>
        private void LoadTransactionSetSource()
        {
            VWVoucherTree[] arrSource = null;
            // Fetches the exportable vouchers with a server request and casts the returned data to
            // VWVoucherTree[].
            arrSource = (GlobalPref.CallServeRequest(TransMethods.GetExportVoucherSettings).ReturnData) as VWVoucherTree[];
            cmbTranSet.ItemsSource = arrSource.ToArray();
            cmbTranSet.DisplayMemberPath = "VoucherName";
            // VoucherType is the combo's SelectedValue: GetData saves it as TransactionSet and
            // SetData selects a voucher by setting it back.
            cmbTranSet.SelectedValuePath = "VoucherType";
        }

        #endregion

        #region Private Functions
        /// <summary>
        /// function to b invodked when "Add Grid Button" is clicked
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnAddGrid_Click(object sender, RoutedEventArgs e)
        {
            // The add button sits in a Grid whose second child is the division grid; that grid's
            // Name marks the no-data division, which gets a hidden Conditional box and no
            // Transform column, and its Tag holds the DivisionType number.
            Grid objMainGrid = ((((sender as Button).Parent as Grid).Children[1] as Grid));
            if (objMainGrid.Name.ToString() == "grdNoData")
            {
                AddGrid(objMainGrid, true, (DivisionType)Convert.ToInt32(objMainGrid.Tag));
            }
            else
            {
                AddGrid(objMainGrid, false, (DivisionType)Convert.ToInt32(objMainGrid.Tag));
            }
        }

        /// <summary>
        /// adds a base grid to the under appropriate section
        /// </summary>
        /// <param name="objMainGrid"></param>
        private void AddGrid(Grid objMainGrid, bool IsNoData, DivisionType objDivType)
        {
            #region Initialization
            // Each added base grid gets its own auto-height row in the division grid and is placed
            // in that new last row further down.
            RowDefinition objRow = new RowDefinition();
            objRow.Height = new GridLength(1, GridUnitType.Auto);
            objMainGrid.RowDefinitions.Add(objRow);
            Grid objGrid = new Grid();
            RowDefinition objRow0 = new RowDefinition();
            objRow0.Height = new GridLength(1, GridUnitType.Auto);
            RowDefinition objRow1 = new RowDefinition();
            objRow1.Height = new GridLength(1, GridUnitType.Auto);
            objGrid.RowDefinitions.Add(objRow0);
            objGrid.RowDefinitions.Add(objRow1);
            // The base grid layout is fixed: Children[0] is this check box and Children[1] the
            // StackPanel whose Children[0] is the FGrid and Children[1] the remove button.
            // fgrid_CellEnter, btnRemoveClick, ResetFgridTags, ChangeFieldTypeForEachFgrid,
            // GetData and SetGrid all navigate by these indexes, so reordering or adding children
            // changes what they read.
            CheckBox chkConditional = new CheckBox()
            {
                Content = "Conditional",
                Visibility = (IsNoData ? Visibility.Hidden : Visibility.Visible),
                Height = 24,
                HorizontalAlignment = HorizontalAlignment.Left,
            };
            StackPanel spGridRemove = new StackPanel();
            spGridRemove.Orientation = Orientation.Horizontal;

            FGrid objFGrid = new FGrid();

            objFGrid = CreateFGrid(IsNoData, objDivType);
            // The Tag is the child count before this base grid is added, which is the index it
            // takes in the division grid: with two base grids present the new FGrid gets Tag 2.
            // Transform entries use this number, and ResetFgridTags keeps it equal to the index
            // after a removal.
            objFGrid.Tag = objMainGrid.Children.Count;
            Button btnRemove = new Button()
            {
                Content = "x",
                Width = 24,
                Height = 24,
                ToolTip = "Remove Grid",
                VerticalAlignment = VerticalAlignment.Top
            };
            // All remove buttons share one handler, which finds its base grid and division grid
            // through the button's parents.
            btnRemove.Click += new RoutedEventHandler(btnRemoveClick);
            #endregion

            #region Child Addition
            spGridRemove.Children.Add(objFGrid);
            spGridRemove.Children.Add(btnRemove);
            objGrid.Children.Add(chkConditional);
            objGrid.Children.Add(spGridRemove);
            Grid.SetRow(chkConditional, 0);
            Grid.SetRow(spGridRemove, 1);
            objMainGrid.Children.Add(objGrid);
            Grid.SetRow(objGrid, objMainGrid.RowDefinitions.Count - 1);
            Grid.SetColumn(objGrid, 0);
            #endregion
        }


        private FGrid CreateFGrid(bool IsNoData, DivisionType objDivType)
        {
            FGrid objFGrid = new FGrid();
            CreateCols(objFGrid, IsNoData, objDivType);
            return objFGrid;
        }

        /// <summary>
        /// Builds the columns in the order the rest of the class reads them by index: 0 field type,
        /// 1 field value, 2 length and, unless IsNoData, 3 transform.
        /// </summary>
        private void CreateCols(FGrid fgrd, bool IsNoData,DivisionType objDivType)
        {
            GridColumnDetails objGColDetType = new GridColumnDetails();

            objGColDetType.HeaderText = "Field Type";
            objGColDetType.Width = 100;
            objGColDetType.Frozen = false;
            objGColDetType.ColumnType = GridColumnType.ComboBox;
            objGColDetType.DataType = ColumnDataType.Integer;

            // ID 0 "Text" is always offered first; fgrid_CellEnter treats field type 0 as Text and
            // installs no special editor for its value.
            List<IdNamePair> lstFieldtype = new List<IdNamePair>() { new IdNamePair(0, "Text", new TranMasterInfo() { DataType = (int)MasterDataType.Text, MasterType = 0 }) };
            // Which voucher fields a division may use: Body takes those with IsBodyField false,
            // BodyFooter those with IsBodyField true, BodyAmounts those whose ID has bit
            // 0x08000000 set, and every other division only Text. ChangeFieldTypeForEachFgrid
            // repeats this filtering, so the two must be kept in step.
            if ((DivisionType)objDivType == DivisionType.Body)
            {
                lstFieldtype.AddRange(m_lstFieldTypeItemsSource.Where(p => (p.Tag as TranMasterInfo).IsBodyField == false).ToArray());
                objGColDetType.ComboDataSource = lstFieldtype.ToArray();
            }
            else if ((DivisionType)objDivType == DivisionType.BodyFooter)
            {
                lstFieldtype.AddRange(m_lstFieldTypeItemsSource.Where(p => (p.Tag as TranMasterInfo).IsBodyField == true).ToArray());
                objGColDetType.ComboDataSource = lstFieldtype.ToArray();
            }
            else if ((DivisionType)objDivType == DivisionType.BodyAmounts)
            {
                
                lstFieldtype.AddRange(m_lstFieldTypeItemsSource.Where(p => ((p.ID & 0x08000000) > 0)).ToArray());
                objGColDetType.ComboDataSource = lstFieldtype.ToArray();
            }
            else
            {
                objGColDetType.ComboDataSource = lstFieldtype.ToArray();
            }

            objGColDetType.DisplayMember = "Name";
            objGColDetType.ValueMember = "ID";
            objGColDetType.DataPropertyname = "ID";
            // The combo stores the chosen item's ID, and the rest of the class reads this column's
            // value as that ID.
            fgrd.AddColumnToGrid(objGColDetType);

            // Field Value and Length are default columns; fgrid_CellEnter puts a combo box or text
            // box into a cell when it is entered.
            objGColDetType = new GridColumnDetails();
            objGColDetType.HeaderText = "Field Value";
            objGColDetType.Width = 200;
            objGColDetType.Frozen = false;
            fgrd.AddColumnToGrid(objGColDetType);

            objGColDetType = new GridColumnDetails();
            objGColDetType.HeaderText = "Length";
            objGColDetType.Width = 130;
            objGColDetType.Frozen = false;
            fgrd.AddColumnToGrid(objGColDetType);

            if (!IsNoData)
            {
                objGColDetType = new GridColumnDetails();
                objGColDetType.HeaderText = "Transform";
                objGColDetType.Width = 130;
                objGColDetType.Frozen = false;
                fgrd.AddColumnToGrid(objGColDetType);
            }

            // GridRows starts at 1 with user-added rows allowed; GetData and ValidateGrid stop at
            // GridRows - 1, so the last row is treated as the empty entry row and a grid with
            // GridRows 1 counts as having no data.
            fgrd.Height = 120;
            fgrd.GridRows = 1;
            fgrd.AllowUserToAddRows = true;
            fgrd.DataBind();
            // Editors are chosen per cell on entry rather than per column, because the field value
            // editor depends on the field type picked in that row.
            fgrd.CellEnter += new FGrid.CellEnterEventHandler(fgrid_CellEnter);
        }
        /// <summary>
        /// Fills FieldTypeSource
        /// </summary>
        private void GetFieldTypeItemsSource()
        {
            // Cleared first, so with no voucher selected the list stays empty and the grids offer
            // only Text.
            m_lstFieldTypeItemsSource.Clear();
            if (cmbTranSet.SelectedItem != null)
            {
                IdNamePair[] arrIdNamePair = null;
                // Each returned entry's Tag is a TranMasterInfo, which the division filters and
                // the type lookups in this class read.
                int voucherType = Convert.ToInt32((cmbTranSet.SelectedItem as VWVoucherTree).VoucherType);
                arrIdNamePair = new CVArrSource().GetDocFieldsForHome(voucherType);
                m_lstFieldTypeItemsSource.AddRange(arrIdNamePair);
            }
        }
        /// <summary>
        /// Installs the editor control for the entered cell. The division comes from the division
        /// grid reached through FGrid, StackPanel and base grid parents, so this works only for
        /// FGrids placed by AddGrid.
        /// </summary>
        private void fgrid_CellEnter(object sender, FGrid.CellEnterEventArgs e)
        {
            DivisionType objDivType = (DivisionType)Convert.ToInt32(((((sender as FGrid).Parent as StackPanel).Parent as Grid).Parent as Grid).Tag);
            List<IdNamePair> lstFieldtype = new List<IdNamePair>() { new IdNamePair(0, "Text", new TranMasterInfo() { DataType = (int)MasterDataType.Text, MasterType = 0 }) };
            switch (e.ColumnIndex)
            {
                case 0: //is the fieldtype index
                    break;

                case 1: //is the fieldValue index
                    // Field type 0 is Text, so its value cell keeps the grid's default editor; for
                    // any other type the value editor depends on the type's DataType.
                    if ((sender as FGrid).GetValue(e.RowIndex, 0) > 0) //if not text
                    {
                        lstFieldtype.AddRange(m_lstFieldTypeItemsSource.ToArray());
                        // This combo is never shown: it is given the full field list and the row's
                        // field type ID so that its SelectedItem yields the matching IdNamePair
                        // and its TranMasterInfo.
                        ComboBox objcmbType = new ComboBox() { ItemsSource = lstFieldtype.ToArray(), DisplayMemberPath = "Name", SelectedValuePath = "ID", SelectedValue = (sender as FGrid).GetValue(e.RowIndex, 0) };

                        // A combo box is put in the cell first and is replaced by an FTextBox in
                        // the last branch when the type is not Date, Time or Master.
                        ComboBox objcmb = new ComboBox() { DisplayMemberPath = "Name", SelectedValuePath = "ID" };
                        (sender as FGrid).AddControl(objcmb);
                        (sender as FGrid).SetControl(e.RowIndex, e.ColumnIndex, objcmb);
                        // Date rows offer the date parts, Time rows the time parts and Master rows
                        // Name or Code; GetFGridDetais later turns the chosen name into its ID.
                        if (((objcmbType.SelectedItem as IdNamePair).Tag as TranMasterInfo).DataType == (int)MasterDataType.Date)
                        {
                            objcmb.ItemsSource = m_arrFieldVals[0].ToArray();
                        }
                        else if (((objcmbType.SelectedItem as IdNamePair).Tag as TranMasterInfo).DataType == (int)MasterDataType.Time)
                        {
                            objcmb.ItemsSource = m_arrFieldVals[1].ToArray();
                        }
                        else if (((objcmbType.SelectedItem as IdNamePair).Tag as TranMasterInfo).DataType == (int)MasterDataType.Master)
                        {
                            objcmb.ItemsSource = m_arrFieldVals[3].ToArray();
                        }
                        else
                        {
                            FTextBox objTxt = new FTextBox();
                            (sender as FGrid).AddControl(objTxt);
                            (sender as FGrid).SetControl(e.RowIndex, e.ColumnIndex, objTxt);
                        }
                    }
                    break;
                // Length takes numbers only; GetData converts its text with Convert.ToInt32.
                case 2: // is the length index
                    FTextBox objtxt1 = new FTextBox();
                    objtxt1.TextBoxType = FTextBox.FTextBoxType.Numeric;
                    (sender as FGrid).AddControl(objtxt1);
                    (sender as FGrid).SetControl(e.RowIndex, e.ColumnIndex, objtxt1);
                    break;
                // The Transform column exists only outside the no-data division, so this case
                // never runs for grids built with IsNoData.
                case 3: // is the Transform ColumnIndex
                    Button objbtn = new Button();
                    objbtn.Click += new RoutedEventHandler(btnTransformClick);
                    objbtn.Content = "...";
                    (sender as FGrid).AddControl(objbtn);
                    (sender as FGrid).SetControl(e.RowIndex, e.ColumnIndex, objbtn);
                    // The button carries the lookup key: ID is the FGrid's Tag (its base grid's
                    // index), Name the row index as text and Tag the division. btnTransformClick
                    // unpacks it in this arrangement, which differs from the layout of entries
                    // stored in m_lstTransformData.
                    objbtn.Tag = new IdNamePair(Convert.ToInt32(((sender as FGrid).Tag).ToString()), (e.RowIndex).ToString(), objDivType); //tag = Grid Index in gridlist
                    break;
            }
        }
        /// <summary>
        /// Opens the transform dialog for one row and stores its result. A saved transform for the
        /// same row, division and grid is loaded into the dialog first; if the dialog is accepted
        /// the first matching entry is overwritten, otherwise a new entry is appended. Cancelling
        /// leaves the list unchanged.
        /// </summary>
        private void btnTransformClick(object sender, RoutedEventArgs e)
        {
            bool bl_Exists = false;
            IdNamePair[] delItems;
            DivisionType objDivtype = (DivisionType)(((sender as Button).Tag as IdNamePair).Tag);
            int iRowIndex = Convert.ToInt32(((sender as Button).Tag as IdNamePair).Name);
            int iFGrid_Tag = ((sender as Button).Tag as IdNamePair).ID;

            TransformData objTransformData;
            wndTransform objwndTransform = new wndTransform();
            foreach (IdNamePair objtransform in m_lstTransformData)
            {
                if (objtransform.ID == iRowIndex && objtransform.Name == objDivtype.ToString() && (objtransform.Tag as IdNamePair).ID == iFGrid_Tag && objtransform.Tag != null)
                {
                    objwndTransform.SetData((objtransform.Tag as IdNamePair).Tag as TransformData);
                }
            }
            if (objwndTransform.ShowDialog() == true)
            {
                objTransformData = objwndTransform.GetData();
                if (m_lstTransformData.Count > 0)
                {
                    // The list is copied to an array, the matching entry updated, and the list
                    // refilled from the array in the same order.
                    delItems = m_lstTransformData.ToArray();
                    for (int i = 0; i < delItems.Length; i++)
                    {
                        if (delItems[i].ID == iRowIndex && delItems[i].Name == objDivtype.ToString() && (delItems[i].Tag as IdNamePair).ID == iFGrid_Tag) //same fgrid
                        {
                            delItems[i].ID = iRowIndex;
                            delItems[i].Name = objDivtype.ToString();
                            delItems[i].Tag = new IdNamePair(iFGrid_Tag, objTransformData);
                            m_lstTransformData.Clear();
                            m_lstTransformData.AddRange(delItems);
                            bl_Exists = true;
                            break;
                        }
                    }
                    // No entry for this key yet, so one is appended in the layout GetTransformData
                    // reads.
                    if (!bl_Exists)
                    {
                        m_lstTransformData.Add(new IdNamePair(iRowIndex, objDivtype.ToString(), new IdNamePair(iFGrid_Tag, objTransformData)));
                    }
                }
                else
                {
                    m_lstTransformData.Add(new IdNamePair(iRowIndex, objDivtype.ToString(), new IdNamePair(iFGrid_Tag, objTransformData)));
                }
            }
        }
        /// <summary>
        /// Removes one base grid from its division. Transform entries for that grid, across all its
        /// rows, are dropped first, then the base grid is taken out and ResetFgridTags renumbers
        /// the grids that remain.
        /// </summary>
        private void btnRemoveClick(object sender, RoutedEventArgs e)
        {
            IdNamePair[] delItems;
            // The division grid is three parents up from the button: StackPanel, base grid,
            // division grid.
            Grid objMainBaseGrid = (((sender as Button).Parent as StackPanel).Parent as Grid).Parent as Grid;
            DivisionType objDivtype = (DivisionType)Convert.ToInt32(objMainBaseGrid.Tag);
            int iCurrentFgrid_tag = Convert.ToInt32(((((sender as Button).Parent as StackPanel).Children[0] as FGrid).Tag));
            delItems = m_lstTransformData.ToArray();
            m_lstTransformData.Clear();
            //remove tranformations for the current grid only
            for (int i = 0; i < delItems.Length; i++)
            {
                // Keeps an entry if it belongs to another division or to another grid in this
                // division.
                if ((delItems[i].Name != objDivtype.ToString()) || (delItems[i].Tag as IdNamePair).ID != iCurrentFgrid_tag)
                {
                    m_lstTransformData.Add(delItems[i]);
                }
            }
            ((((sender as Button).Parent as StackPanel).Parent as Grid).Parent as Grid).Children.Remove(((sender as Button).Parent as StackPanel).Parent as Grid);
            // Renumbering must follow the removal, since it assigns tags from the remaining
            // children's positions.
            ResetFgridTags(objMainBaseGrid, objDivtype);
        }

        /// <summary>
        /// Gives every remaining base grid's FGrid a Tag equal to its index and moves this
        /// division's transform entries from the old tag to the new one. Example: tags 0, 1 and 2
        /// with grid 1 removed leave tags 0 and 2 at positions 0 and 1; the second becomes 1 and
        /// its transforms move from grid 2 to grid 1. Tags rise with position and each new index is
        /// no larger than the old tag, so a moved entry is never matched again by a later grid.
        /// </summary>
        private void ResetFgridTags(Grid grdMain, DivisionType objDivisionType)
        {
            int tag;
            IdNamePair[] delItems = m_lstTransformData.ToArray();
            m_lstTransformData.Clear();

            for (int i = 0; i < grdMain.Children.Count; i++)
            {
                // The old tag is read before being overwritten, because the transform entries
                // still carry the old number.
                tag = Convert.ToInt32((((((grdMain.Children[i] as Grid).Children[1] as StackPanel).Children[0] as FGrid).Tag)));
                (((((grdMain.Children[i] as Grid).Children[1] as StackPanel).Children[0] as FGrid).Tag)) = i;
                for (int fldgrid = 0; fldgrid < delItems.Length; fldgrid++)
                {
                    // Entries are changed in place through their inner pair, so only the grid
                    // index moves while row and division stay.
                    if (delItems[fldgrid].Name == objDivisionType.ToString() && (delItems[fldgrid].Tag as IdNamePair).ID == tag)
                    {
                        (delItems[fldgrid].Tag as IdNamePair).ID = i;
                    }
                }
            }
            // The list was cleared above and is refilled here with the same entries, now
            // renumbered.
            m_lstTransformData.AddRange(delItems);
        }
        /// <summary>
        /// On a voucher change the tab header shows its name, the advanced filter gets the new
        /// voucher's fields and every FGrid's field type list is rebuilt. A voucher type of 0 or
        /// less fetches no fields, so the filter gets an empty list.
        /// </summary>
        private void cmbTranSet_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            (this.Parent as FocusWpfControls.MDITabItem).Header = (cmbTranSet.SelectedItem as VWVoucherTree).VoucherName;
            IdNamePair[] arrFields = null;
            int voucherType = Convert.ToInt32((cmbTranSet.SelectedItem as VWVoucherTree).VoucherType);
            if (voucherType > 0)
            {
                arrFields = new CVArrSource().GetDocFieldsForHome(voucherType);
            }
            advfilter.FilterDataSource = LoadVoucherFields(arrFields);

            // ChangeFieldTypeForEachFgrid refills m_lstFieldTypeItemsSource from the selected
            // voucher before rebinding the grids.
            ChangeFieldTypeForEachFgrid();
        }

        /// <summary>
        /// Changes FieldTypes to the New Voucher selected
        /// </summary>
        private void ChangeFieldTypeForEachFgrid()
        {
            GetFieldTypeItemsSource();
            DivisionType objDivType;
            List<IdNamePair> lstFieldtype;
            object[] comboSource = new object[0];
            // Walks each Expander, its content Grid, that grid's Children[1] (the division grid,
            // whose Tag is the DivisionType) and then each base grid inside it.
            for (int i = 0; i < grdExpanders.Children.Count; i++)//for each expander
            {
                for (int j = 0; j < (((grdExpanders.Children[i] as Expander).Content as Grid).Children[1] as Grid).Children.Count; j++)//for each grid
                {
                    objDivType = (DivisionType)Convert.ToInt32((((grdExpanders.Children[i] as Expander).Content as Grid).Children[1] as Grid).Tag);
                    FGrid fgrid = ((((((grdExpanders.Children[i] as Expander).Content as Grid).Children[1] as Grid).Children[j] as Grid).Children[1] as StackPanel).Children[0] as FGrid);
                    // Column 0's source is first emptied and then set to the new list, so each
                    // grid rebinds with only the new voucher's fields.
                    fgrid.Columns[0].ComboboxSource = comboSource; //empty on change

                    // Built exactly as in CreateCols, so a grid has the same choices whether it
                    // was added before or after the voucher change.
                    lstFieldtype = new List<IdNamePair>() { new IdNamePair(0, "Text", new TranMasterInfo() { DataType = (int)MasterDataType.Text, MasterType = 0 }) };
                    if (objDivType == DivisionType.Body)
                    {
                        lstFieldtype.AddRange(m_lstFieldTypeItemsSource.Where(p=>(p.Tag as TranMasterInfo).IsBodyField == false).ToArray());
                        fgrid.Columns[0].ComboboxSource = lstFieldtype.ToArray();
                    }
                    else if (objDivType == DivisionType.BodyFooter)
                    {
                        lstFieldtype.AddRange(m_lstFieldTypeItemsSource.Where(p=>(p.Tag as TranMasterInfo).IsBodyField == true).ToArray());
                        fgrid.Columns[0].ComboboxSource = lstFieldtype.ToArray();
                    }
                    else if (objDivType == DivisionType.BodyAmounts)
                    {
                        
                        lstFieldtype.AddRange(m_lstFieldTypeItemsSource.Where(p => ((p.ID & 0x08000000) > 0)).ToArray());
                        fgrid.Columns[0].ComboboxSource = lstFieldtype.ToArray();
                    }
                    else
                    {
                        fgrid.Columns[0].ComboboxSource = lstFieldtype.ToArray();
                    }
                    // ValidateGrid later rejects any row whose field type ID is not in the new
                    // list.
                    fgrid.DataBind();
                }
            }
        }
        /// <summary>
        /// Turns the voucher's fields into filter field definitions for the advanced filter. Fields
        /// are taken in order and a repeated ID is skipped, so the first entry with an ID wins; a
        /// null array gives an empty result.
        /// </summary>
        private FilterClass.DynamicFilterFields[] LoadVoucherFields(IdNamePair[] arrFields)
        {
            int i;
            TranMasterInfo objTm = null;
            List<FilterClass.DynamicFilterFields> objCollection = null;
            FilterClass.DynamicFilterFields objFilterFields = null;
            objCollection = new List<FilterClass.DynamicFilterFields>();
            for (i = 0; arrFields != null && i < arrFields.Length; i++)
            {
                if ((objCollection.Where(p => p.Id == arrFields[i].ID).Count()) <= 0)
                {
                    objFilterFields = new FilterClass.DynamicFilterFields();
                    objFilterFields.Id = arrFields[i].ID;
                    // FConvert.GetValidName supplies the field name, which also serves as the
                    // header.
                    objFilterFields.FieldName = FConvert.GetValidName(arrFields[i].Name);
                    objFilterFields.FieldHeader = objFilterFields.FieldName;
                    objTm = arrFields[i].Tag as TranMasterInfo;

                    // The numeric MasterType is parsed as the MasterDataType with that number; for
                    // Master fields the case below overwrites it with MasterDataType.Master.
                    objFilterFields.MasterDataType = (MasterDataType)Enum.Parse(typeof(MasterDataType), objTm.MasterType.ToString());
                    // DataType picks the filter control: Master a lookup for its master type,
                    // Number, Amount and TotalQty a decimal text box, Bool a check box, Date and
                    // DateTime a date-time picker, Time a time picker and Text a text box.
                    // OtherMaster and List get only combo box settings, and other data types keep
                    // the defaults.
                    switch ((MasterDataType)Convert.ToInt32(objTm.DataType))
                    {
                        case MasterDataType.Master:
                            objFilterFields.ControlType = FilterClass.FilterControlType.CTlLookUpAddEdit;
                            objFilterFields.OptionControlSettings = new FilterClass.OptionControlDet();
                            objFilterFields.OptionControlSettings.OptionType = OptionControlType.Simple;
                            objFilterFields.OptionControlSettings.MasterTypeId = objTm.MasterType;
                            objFilterFields.MasterDataType = MasterDataType.Master;
                            break;

                        case MasterDataType.Number:
                        case MasterDataType.Amount:
                        case MasterDataType.TotalQty:
                            objFilterFields.TextboxSettings = new FilterClass.TextBoxDet();
                            objFilterFields.ControlType = FilterClass.FilterControlType.CTLTextBox;
                            objFilterFields.TextboxSettings.TextBoxType = FTextBox.FTextBoxType.Decimal;
                            objFilterFields.TextboxSettings.WaterMark = "Enter Number Only";
                            break;

                        case MasterDataType.Bool:
                            objFilterFields.ControlType = FilterClass.FilterControlType.CTLCheckBox;
                            break;

                        case MasterDataType.DateTime:
                        case MasterDataType.Date:
                            objFilterFields.ControlType = FilterClass.FilterControlType.CTLDateTimePicker;
                            break;

                        case MasterDataType.Time:
                            objFilterFields.ControlType = FilterClass.FilterControlType.CTLTimePicker;
                            break;

                        case MasterDataType.OtherMaster:
                            objFilterFields.ComboBoxSettings = new FilterClass.ComboboxDet();
                            break;

                        case MasterDataType.List:
                            objFilterFields.ComboBoxSettings = new FilterClass.ComboboxDet();
                            break;

                        case MasterDataType.Text:
                            objFilterFields.ControlType = FilterClass.FilterControlType.CTLTextBox;
                            objFilterFields.TextboxSettings = new FilterClass.TextBoxDet();
                            objFilterFields.TextboxSettings.TextBoxType = FTextBox.FTextBoxType.Text;
                            objFilterFields.TextboxSettings.WaterMark = "Enter Text Only";
                            break;
                    }
                    objCollection.Add(objFilterFields);
                }
            }
            return objCollection.ToArray();
        }
        #endregion
        #region Public Methods

        /// <summary>
        /// Packs the tab into a TransactionSetData numbered iTransactionNumber. TransactionSet -1
        /// marks failure: with no voucher selected the result has no division data, and when a grid
        /// fails ValidateGrid the result holds a single ReportData naming that grid's division.
        /// Collection stops at the first failing grid.
        /// </summary>
        public TransactionSetData GetData(int iTransactionNumber)
        {
            if (ValidateFields())
            {
                TransactionSetData objTransetData = new TransactionSetData();
                objTransetData.TransactionSetNumber = iTransactionNumber;

                objTransetData.TransactionSet = Convert.ToInt32(cmbTranSet.SelectedValue);
                // A null filter query is left unset on the result.
                if (advfilter.AdvanceFilterQuery != null)
                {
                    objTransetData.Filter = advfilter.AdvanceFilterQuery.ToArray();
                }
                List<ReportData> lstFgrid = new List<ReportData>();
                Grid grdMain;
                for (int i = 0; i < grdExpanders.Children.Count; i++)//for each expander
                {
                    // Each Expander's content Grid holds the division grid as Children[1]; its Tag
                    // is the DivisionType of every base grid in it.
                    grdMain = ((grdExpanders.Children[i] as Expander).Content as Grid).Children[1] as Grid;
                    for (int j = 0; j < grdMain.Children.Count; j++)//for each grid
                    {
                        if (grdMain.Children[j] != null)
                        {
                            ReportData objfgrd = new ReportData();
                            objfgrd.DivisionType = (DivisionType)Convert.ToInt32(grdMain.Tag);
                            objfgrd.TransactionSetNumber = iTransactionNumber;
                            Grid grdBase = (grdMain.Children[j] as Grid);
                            objfgrd.Conditional = (grdBase.Children[0] as CheckBox).IsChecked.Value;
                            FGrid fgrid = ((grdBase.Children[1] as StackPanel).Children[0] as FGrid);
                            List<TranGridInfo> lstfgrd = new List<TranGridInfo>();
                            // Each grid is validated before its rows are read; GetFGridDetais
                            // below relies on this, since it assumes every row's field type ID is
                            // in the current field list.
                            if (!ValidateGrid(fgrid))
                            {
                                TransactionSetData objTransactionSetData = new TransactionSetData();
                                objTransactionSetData.TransactionSet = -1;
                                objTransactionSetData.TransactionSetNumber = iTransactionNumber;
                                objTransactionSetData.DivisionWiseData = new ReportData[1] { new ReportData() { DivisionType = (DivisionType)Convert.ToInt32(grdMain.Tag) } };
                                return objTransactionSetData;
                            }
                            // The last row is skipped as the empty entry row. Example: GridRows 3
                            // gives data rows 0 and 1.
                            for (int fieldRow = 0; fieldRow < fgrid.GridRows - 1; fieldRow++)// FGridRows 
                            {
                                TranGridInfo objfgrdinfo = new TranGridInfo();
                                // GetFGridDetais returns the field's DataType in Tag, its
                                // MasterType in ID and the field value in Name, with a date, time
                                // or master part name already turned into its ID text.
                                IdNamePair objnmPair = GetFGridDetais(fgrid.GetValue(fieldRow, 0), ((fgrid.GetText(fieldRow, 1) == null) ? (string)null : (fgrid.GetText(fieldRow, 1)).ToString()));
                                objfgrdinfo.FieldType = fgrid.GetValue(fieldRow, 0);
                                objfgrdinfo.DataType = (MasterDataType)((objnmPair.Tag));
                                objfgrdinfo.MasterTypeId = objnmPair.ID;
                                objfgrdinfo.FieldValue = objnmPair.Name;
                                objfgrdinfo.Length = Convert.ToInt32(fgrid.GetText(fieldRow, 2));
                                // The transform key uses j, the base grid's position, which equals
                                // the FGrid's Tag because AddGrid and ResetFgridTags keep them
                                // equal.
                                objfgrdinfo.Transform = GetTransformData(fieldRow, (DivisionType)Convert.ToInt32(grdMain.Tag), j);
                                lstfgrd.Add(objfgrdinfo);
                            }
                            objfgrd.TranGridInfo = lstfgrd.ToArray();
                            lstFgrid.Add(objfgrd);
                        }
                    }
                }
                objTransetData.DivisionWiseData = lstFgrid.ToArray();
                return objTransetData;
            }
            else
            {
                return new TransactionSetData() { TransactionSet = -1, TransactionSetNumber = iTransactionNumber };
            }
        }

        /// <summary>
        /// gets the correct id namepair based on fgrid values for a particlular row
        /// </summary>
        /// <param name="FieldType"></param>
        /// <param name="FieldValue"></param>
        /// <returns></returns>
        private IdNamePair GetFGridDetais(int FieldType, string FieldValue)
        {
            // The field type item is found by ID through a combo box that is never shown, as in
            // fgrid_CellEnter and ValidateGrid; the ID must be the Text entry or in the current
            // field list, or SelectedItem is null and the casts below throw.
            IdNamePair objIdNamepair = new IdNamePair();
            List<IdNamePair> lstFieldtype = new List<IdNamePair>() { new IdNamePair(0, "Text", new TranMasterInfo() { DataType = (int)MasterDataType.Text, MasterType = 0 }) };
            ComboBox objcmbType = new ComboBox();
            lstFieldtype.AddRange(m_lstFieldTypeItemsSource.ToArray());
            objcmbType.ItemsSource = lstFieldtype.ToArray();
            objcmbType.DisplayMemberPath = "Name";
            objcmbType.SelectedValuePath = "ID";
            objcmbType.SelectedValue = FieldType;
            //set the correct mastertypeId
            objIdNamepair.Tag = (MasterDataType)((objcmbType.SelectedItem as IdNamePair).Tag as TranMasterInfo).DataType;
            objIdNamepair.ID = ((objcmbType.SelectedItem as IdNamePair).Tag as TranMasterInfo).MasterType;
            objIdNamepair.Name = FieldValue;
            // Only Date, Time and Master values are mapped, and only on an exact part-name match:
            // Date "Year" becomes "2", Time "Sec" becomes "2", Master "Code" becomes "0". Any
            // other value, including free text, is kept as entered.
            if (FieldValue != null)
            {
                if (((objcmbType.SelectedItem as IdNamePair).Tag as TranMasterInfo).DataType == (int)MasterDataType.Date)
                {
                    for (int i = 0; i < m_arrFieldVals[0].Length; i++)
                    {
                        if (m_arrFieldVals[0][i].Name == FieldValue)
                        {
                            objIdNamepair.Name = m_arrFieldVals[0][i].ID.ToString();
                            break;
                        }
                    }
                }
                else if (((objcmbType.SelectedItem as IdNamePair).Tag as TranMasterInfo).DataType == (int)MasterDataType.Time)
                {
                    for (int i = 0; i < m_arrFieldVals[1].Length; i++)
                    {
                        if (m_arrFieldVals[1][i].Name == FieldValue)
                        {
                            objIdNamepair.Name = m_arrFieldVals[1][i].ID.ToString();
                            break;
                        }
                    }
                }
                else if (((objcmbType.SelectedItem as IdNamePair).Tag as TranMasterInfo).DataType == (int)MasterDataType.Master)
                {
                    for (int i = 0; i < m_arrFieldVals[3].Length; i++)
                    {
                        if (m_arrFieldVals[3][i].Name == FieldValue)
                        {
                            objIdNamepair.Name = m_arrFieldVals[3][i].ID.ToString();
                            break;
                        }
                    }
                }
            }
            return objIdNamepair;
        }
        /// <summary>
        /// Validates that a Transaction Set is selected
        /// </summary>
        /// <returns></returns>
        private bool ValidateFields()
        {
            if (cmbTranSet.SelectedItem == null)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Each grid in all Divisions are validated for empty
        /// </summary>
        /// <param name="fgrd"></param>
        /// <returns></returns>
        private bool ValidateGrid(FGrid fgrd)
        {
            List<IdNamePair> lstFieldtype;
            int iIndex;
            bool bIsExists = false;
            // GridRows 1 means only the empty entry row exists, so a grid with no data rows fails.
            if (fgrd.GridRows == 1)
            {
                return false;
            }
            for (int fieldRow = 0; fieldRow < fgrd.GridRows - 1; fieldRow++)// FGridRows 
            {
                // A row with no type chosen makes the grid invalid.
                if (fgrd.GetValue(fieldRow, 0) < 0 || fgrd.GetText(fieldRow, 0) == null)
                {
                    return false;
                }
                // The field type ID must be Text or one of the current voucher's fields; a type
                // left over from an earlier voucher fails here.
                lstFieldtype = new List<IdNamePair>() { new IdNamePair(0, "Text", new TranMasterInfo() { DataType = (int)MasterDataType.Text, MasterType = 0 }) };
                lstFieldtype.AddRange(m_lstFieldTypeItemsSource.ToArray());
                ComboBox objcmbType = new ComboBox();
                objcmbType.ItemsSource = lstFieldtype.ToArray();
                objcmbType.DisplayMemberPath = "Name";
                objcmbType.SelectedValuePath = "ID";
                objcmbType.SelectedValue = fgrd.GetValue(fieldRow, 0);
                if (objcmbType.SelectedItem == null)
                {
                    return false;
                }
                // A Date, Time or Master field with no part chosen passes, and the check goes on
                // with the next row.
                if ((((objcmbType.SelectedItem as IdNamePair).Tag as TranMasterInfo).DataType == (int)MasterDataType.Date || ((objcmbType.SelectedItem as IdNamePair).Tag as TranMasterInfo).DataType == (int)MasterDataType.Time || ((objcmbType.SelectedItem as IdNamePair).Tag as TranMasterInfo).DataType == (int)MasterDataType.Master) && (fgrd.GetText(fieldRow, 1) == null)) //fieldValue is empty
                {
                    continue;
                }
                // A value that is a part name from a list other than the row's own type is cleared
                // and fails the grid. Example: a Time row holding "Year" matches the date list, so
                // the cell is emptied and false returned; a Text row holding "Hours" fails the
                // same way, while a Date row holding "Year" passes.
                if (fgrd.GetText(fieldRow, 1) != null) // FieldValue is Not Empty
                {
                    if (((objcmbType.SelectedItem as IdNamePair).Tag as TranMasterInfo).DataType != (int)MasterDataType.Date)
                    {
                        for (iIndex = 0; iIndex < m_arrFieldVals[0].Length; iIndex++)
                        {
                            if (m_arrFieldVals[0][iIndex].Name == (fgrd.GetText(fieldRow, 1)).ToString())
                            {
                                bIsExists = true;
                                fgrd.SetCellText(fieldRow, 1, "", true);
                                break;
                            }
                        }
                    }
                    if (!bIsExists && ((objcmbType.SelectedItem as IdNamePair).Tag as TranMasterInfo).DataType != (int)MasterDataType.Time)
                    {
                        for (iIndex = 0; iIndex < m_arrFieldVals[1].Length; iIndex++)
                        {
                            if (m_arrFieldVals[1][iIndex].Name == (fgrd.GetText(fieldRow, 1)).ToString())
                            {
                                bIsExists = true;
                                fgrd.SetCellText(fieldRow, 1, "", true);
                                break;
                            }
                        }
                    }
                    if (!bIsExists && ((objcmbType.SelectedItem as IdNamePair).Tag as TranMasterInfo).DataType != (int)MasterDataType.Master)
                    {
                        for (iIndex = 0; iIndex < m_arrFieldVals[3].Length; iIndex++)
                        {
                            if (m_arrFieldVals[3][iIndex].Name == (fgrd.GetText(fieldRow, 1)).ToString())
                            {
                                bIsExists = true;
                                fgrd.SetCellText(fieldRow, 1, "", true);
                                break;
                            }
                        }
                    }
                }
                // A match in any other type's list ends the check with the grid invalid; the cell
                // has already been cleared above.
                if (bIsExists)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// gets the transformation data for a particular fgrid
        /// </summary>
        /// <param name="iRowIndex"></param>
        /// <param name="objDivisionType"></param>
        /// <param name="iGridNumber"></param>
        /// <returns></returns>
        private TransformData GetTransformData(int iRowIndex, DivisionType objDivisionType, int iGridNumber)
        {
            // Returns the first entry matching row, division name and grid index, or null when the
            // row has no transform.
            foreach (IdNamePair objPair in m_lstTransformData)
            {
                if (objPair.ID == iRowIndex && objPair.Name == objDivisionType.ToString() && (objPair.Tag as IdNamePair).ID == iGridNumber)
                {
                    return ((objPair.Tag as IdNamePair).Tag as TransformData);
                }
            }
            return null;
        }
        /// <summary>
        /// Rebuilds the tab from saved data. m_lstTransformData is cleared first because SetGrid
        /// re-adds each saved transform as its grid is built, and the voucher is selected before
        /// the header reads its name.
        /// </summary>
        public void SetData(TransactionSetData objTransetData)
        {
            List<ReportData> objReplist = new List<ReportData>();
            m_lstTransformData.Clear();
            cmbTranSet.SelectedValue = objTransetData.TransactionSet;
            // A null filter loads as an empty query.
            advfilter.AdvanceFilterQuery = objTransetData.Filter == null ? new AdvanceFilterQuery[0] : objTransetData.Filter.ToArray();
            (this.Parent as FocusWpfControls.MDITabItem).Header = (cmbTranSet.SelectedItem as VWVoucherTree).VoucherName;
            objReplist = objTransetData.DivisionWiseData.ToList();
            // Division numbers 2 to 7 map to the section header, transaction header, body, footer,
            // section footer and no-data grids; ReportData with any other DivisionType is not
            // loaded.
            for (int i = 2; i <= 7; i++)
            {
                var arrRptData = objReplist.Where(p => p.DivisionType == (DivisionType)i).ToArray();
                switch (i)
                {
                    case 2:
                        SetDivision(grdSectionHdr, arrRptData);
                        break;

                    case 3:
                        SetDivision(grdTranHdr, arrRptData);
                        break;

                    case 4:
                        SetDivision(grdTranBody, arrRptData);
                        break;

                    case 5:
                        SetDivision(grdTranFtr, arrRptData);
                        break;

                    case 6:
                        SetDivision(grdSectionFtr, arrRptData);
                        break;

                    case 7:
                        SetDivision(grdNoData, arrRptData);
                        break;
                }
            }
        }

        /// <summary>
        /// sets fgrid base grid for each Grid in a division Grid
        /// </summary>
        /// <param name="grdMain"></param>
        /// <param name="arrRptData"></param>
        private void SetDivision(Grid grdMain, ReportData[] arrRptData)
        {
            // Adds one base grid per saved ReportData, in saved order, and fills it straight away;
            // the no-data grid gets the reduced layout, and the field type filter uses the saved
            // DivisionType rather than the grid's Tag.
            for (int i = 0; i < arrRptData.Length; i++)
            {
                if (grdMain.Name.ToString() == "grdNoData")
                {
                    AddGrid(grdMain, true, arrRptData[i].DivisionType);
                }
                else
                {
                    AddGrid(grdMain, false, arrRptData[i].DivisionType);
                }
                SetGrid(grdMain, arrRptData[i]);
            }
        }

        /// <summary>
        /// sets fgrid for a particular base grid
        /// </summary>
        /// <param name="GridMain"></param>
        /// <param name="objRepData"></param>
        private void SetGrid(Grid GridMain, ReportData objRepData)
        {
            // The base grid just added by AddGrid is the division grid's last child, so its index
            // Children.Count - 1 is also its FGrid's Tag and the grid index stored with its
            // transforms.
            Grid grdBase = (GridMain.Children[GridMain.Children.Count - 1] as Grid);
            FGrid objFgrd = ((grdBase.Children[1] as StackPanel).Children[0] as FGrid);
            (grdBase.Children[0] as CheckBox).IsChecked = objRepData.Conditional;
            // All rows are added before any is filled; TranGridInfo entries then go to rows 0
            // onward in saved order.
            for (int i = 0; i < objRepData.TranGridInfo.Length; i++) // adds fgrid rows
            {
                objFgrd.AddRowToGrid();
            }
            for (int i = 0; i < objRepData.TranGridInfo.Length; i++)
            {
                objFgrd.SetCellText(i, 0, objRepData.TranGridInfo[i].FieldType, true); // setting fieldType
                // Date, Time and Master values were saved as part IDs and are shown as part names
                // again; other values are written as saved.
                if (objRepData.TranGridInfo[i].DataType == MasterDataType.Date || objRepData.TranGridInfo[i].DataType == MasterDataType.Time || objRepData.TranGridInfo[i].DataType == MasterDataType.Master)
                {
                    objFgrd.SetCellText(i, 1, SetFgridFieldValue(objRepData.TranGridInfo[i].DataType, objRepData.TranGridInfo[i].FieldValue), true); // setting fieldvalue
                }
                else
                {
                    objFgrd.SetCellText(i, 1, objRepData.TranGridInfo[i].FieldValue, true); // setting fieldvalue
                }
                objFgrd.SetCellText(i, 2, objRepData.TranGridInfo[i].Length, true); // setting length
                if (objRepData.TranGridInfo[i].Transform != null)
                {
                    // Stored in the key layout btnTransformClick uses: row i and division name
                    // outside, then grid index with the TransformData inside.
                    m_lstTransformData.Add(new IdNamePair(i, objRepData.DivisionType.ToString(), new IdNamePair(GridMain.Children.Count - 1, objRepData.TranGridInfo[i].Transform))); //Store Data For Transformation AlongWith the fgrid number in this division
                }
            }
        }

        /// <summary>
        /// This reverses the ID mapping used when saving. For example, Time "1" shows as "Hours".
        /// A null or empty string is returned unchanged, and text that is not a number throws in
        /// Convert.ToInt32.
        /// </summary>
        private string SetFgridFieldValue(MasterDataType objDataType, string strFieldValue)
        {
            // An ID with no match in its list comes back unchanged as digits, and for any other
            // data type the text is returned as it is.
            if (!string.IsNullOrEmpty(strFieldValue))
            {
                if (objDataType == MasterDataType.Date)
                {
                    for (int i = 0; i < m_arrFieldVals[0].Length; i++)
                    {
                        if (m_arrFieldVals[0][i].ID == Convert.ToInt32(strFieldValue))
                        {
                            strFieldValue = m_arrFieldVals[0][i].Name;
                            break;
                        }
                    }
                }
                else if (objDataType == MasterDataType.Time)
                {
                    for (int i = 0; i < m_arrFieldVals[1].Length; i++)
                    {
                        if (m_arrFieldVals[1][i].ID == Convert.ToInt32(strFieldValue))
                        {
                            strFieldValue = m_arrFieldVals[1][i].Name;
                            break;
                        }
                    }
                }
                else if (objDataType == MasterDataType.Master)
                {
                    for (int i = 0; i < m_arrFieldVals[3].Length; i++)
                    {
                        if (m_arrFieldVals[3][i].ID == Convert.ToInt32(strFieldValue))
                        {
                            strFieldValue = m_arrFieldVals[3][i].Name;
                            break;
                        }
                    }
                }
            }
            return strFieldValue;
        }
        #endregion

    }
}
