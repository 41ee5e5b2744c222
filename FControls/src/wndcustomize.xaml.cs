/*
 * Lets the user choose which fields appear as columns of the dgvHead grid and set their captions,
 * alignment and order, then saves the result. Each column packs its field name, table type and
 * alignment into HeaderStringFormat, joined by FConvert.SEPARATOR. Loading, adding, editing,
 * highlighting and saving all split that string and read parts 0, 1 and 2. Window_Loaded builds
 * columns from the saved field list, and the add buttons and header double-clicks go through
 * wndColumnAttributs. Clicks keep iSelColumn on the highlighted header for deletion, and
 * btnOk_Click writes the columns back in display order for the caller to follow up on Ok.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Focus.Common.DataStructs;
using System.Windows.Controls.Primitives;

namespace FControls
{
    public partial class wndCustomize : FPopupWindow
    {
        private string strMsg;
        /// <summary>
        /// Index into dgvHead.Columns of the highlighted header, or -1 when none; set by a header
        /// click, reset by a click elsewhere or by deletion.
        /// </summary>
        int iSelColumn = -1;

        /// <summary>
        /// True after a successful save on OK, or when the control type has no save branch; false
        /// after Cancel or a failed save.
        /// </summary>
        public bool Ok;
        public OptionValues optVals;
        public OptionControlType iControlType;
        /// <summary>
        /// Source list for the master control types. MasterStandardFileds lists it in order, so a
        /// combo index is an index into this array, and table types are numbered by runs of equal
        /// TableName.
        /// </summary>
        public MasterStruct[] arrMasterlst;
        /// <summary>
        /// Extra fields fetched in Window_Loaded for BomMaster and Process; only entries with
        /// IsHeader set are offered as columns.
        /// </summary>
        public BomExtra[] ExtraFlds;

        public wndCustomize()
        {
            InitializeComponent();
            // Starts the grid empty; Window_Loaded then adds one column per saved field.
            dgvHead.Columns.Clear();
        }


        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // These master types get no extra fields, so the button is disabled up front;
            // btnOtherFields_Click also returns early for them.
            if ((this.iControlType == OptionControlType.PkgMaster || this.iControlType == OptionControlType.ProcessMaster || this.iControlType == OptionControlType.VendorMaster))
            {
                btnOtherFields.IsEnabled = false;
            }

            CXmlFile xmlFile = new CXmlFile();
            OptionFlds[] flds;
            // Each saved field becomes one column appended at the end of the grid, in the order
            // returned.
            flds = xmlFile.LoadFlds(this.optVals);
            foreach (OptionFlds fld in flds)
            {
                dgvHead.Columns.Insert(dgvHead.Columns.Count, InitializeColumn(fld));
            }

            if ((this.iControlType == OptionControlType.BomMaster || this.iControlType == OptionControlType.Process))
            {
                // A failed fetch only records the message; ExtraFlds keeps its value, and the
                // check below disables the button when it is null or empty.
                try
                {
                    this.ExtraFlds = (BomExtra[])GlobalPref.CallServeRequest(CommonMethods.BomExtraGetAll);
                }
                catch (Exception ex)
                {
                    strMsg = ex.Message;
                }
                if ((this.ExtraFlds == null || this.ExtraFlds.Length == 0))
                {
                    btnOtherFields.IsEnabled = false;
                }
            }
        }

        private void btnStandardFields_Click(object sender, RoutedEventArgs e)
        {
            // BomMaster and Process add from the standard field list, and the master types add
            // from arrMasterlst; VendorMaster and any other type do nothing.
            switch (iControlType)
            {
                case OptionControlType.BomMaster:
                case OptionControlType.Process:
                    BomStanadardFields();
                    break;
                case OptionControlType.ProcessMaster:
                case OptionControlType.PkgMaster:
                    MasterStandardFileds();
                    break;
                case OptionControlType.OtherMaster:
                    MasterStandardFileds();
                    break;
            }
        }

        private void btnOtherFields_Click(object sender, RoutedEventArgs e)
        {
            if ((this.iControlType == OptionControlType.PkgMaster || this.iControlType == OptionControlType.ProcessMaster || this.iControlType == OptionControlType.VendorMaster))
            {
                return;
            }

            // no fields found so return
            if ((this.ExtraFlds == null || this.ExtraFlds.Length == 0))
            {
                return;
            }

            wndColumnAttributs wnd = new wndColumnAttributs();
            // Only header extras are offered; if none qualify, the combo is empty and the dialog
            // can add nothing.
            foreach (BomExtra extra in this.ExtraFlds)
            {
                if (extra.IsHeader == true)
                {
                    wnd.cmbFields.Items.Add(extra.FieldName);
                }
            }
            wnd.ShowDialog();

            if (wnd.Ok == true)
            {
                string caption = wnd.txtName.Text;
                // An empty caption falls back to the raw field name. Picking a field normally
                // fills txtName with its display form, so this applies only if the user cleared
                // the box.
                if (caption == string.Empty)
                {
                    if (wnd.cmbFields.SelectedIndex == -1)
                        return;
                    caption = wnd.cmbFields.SelectedItem.ToString();
                }
                // A caption typed without choosing a field adds nothing, since the column needs a
                // field name.
                if (wnd.cmbFields.SelectedIndex == -1)
                    return;

                DataGridTextColumn column = new DataGridTextColumn();
                column.SetValue(DataGridColumn.HeaderStringFormatProperty, string.Empty);
                column.Header = caption;
                // Table type 1 marks extra fields; the three parts match what btnOk_Click splits.
                column.SetValue(DataGridColumn.HeaderStringFormatProperty, wnd.cmbFields.SelectedItem.ToString() + FConvert.SEPARATOR + "1" + FConvert.SEPARATOR + wnd.iAlign.ToString());
                column.Width = 100;
                DataGridTextColumn[] colArr = new DataGridTextColumn[1];
                colArr[0] = column;
                // No HeaderStyle is set here; the next click outside the headers applies the
                // column's alignment style.
                dgvHead.Columns.Insert(dgvHead.Columns.Count, colArr[0]);
            }
        }

        private void btnDeleteColumn_Click(object sender, RoutedEventArgs e)
        {
            // The index is cleared because later columns shift down after removal and would
            // otherwise point at the wrong one.
            if (iSelColumn >= 0)
            {
                dgvHead.Columns.RemoveAt(iSelColumn);
                iSelColumn = -1;
            }
        }

        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            // Ok is set before saving and cleared again if SaveFlds throws.
            this.Ok = true;

            switch (iControlType)
            {
                case OptionControlType.BomMaster:
                case OptionControlType.Process:
                    // Each column is stored at its DisplayIndex rather than its collection index,
                    // so the order dragged on screen is the order saved. For example, Columns[0]
                    // moved to third place lands in optFlds[2]. Display indexes run from 0 to
                    // Count-1, so every slot is filled.
                    int _Count = dgvHead.Columns.Count;
                    OptionFlds[] optFlds = new OptionFlds[_Count];
                    for (UInt16 i = 0; i < _Count; i++)
                    {
                        // The cast holds for every column this class creates, since all are
                        // DataGridTextColumn.
                        DataGridTextColumn col = (DataGridTextColumn)dgvHead.Columns[i];
                        int index = col.DisplayIndex;
                        string[] strColFormat = col.HeaderStringFormat.Split(FConvert.SPLIT_CHAR);
                        optFlds[index] = new OptionFlds();
                        optFlds[index].Name = strColFormat[0];
                        optFlds[index].Display = col.Header.ToString();
                        // Parts 1 and 2 must parse as bytes: table type and alignment.
                        optFlds[index].TableType = Convert.ToByte(strColFormat[1]);
                        optFlds[index].Alignment = Convert.ToByte(strColFormat[2]);
                        optFlds[index].Width = (int)col.Width.Value;
                    }
                    CXmlFile xmlFile1 = new CXmlFile();
                    try
                    {
                        // On failure the message is shown and the window stays open with Ok false,
                        // so the user can retry or cancel.
                        xmlFile1.SaveFlds(optFlds, this.optVals);
                    }
                    catch (Exception ex)
                    {
                        strMsg = ex.Message;
                        this.Ok = false;
                        MessageBox.Show(ex.Message);
                        return;
                    }
                    break;
                // Same conversion as the branch above, for the master types. VendorMaster matches
                // neither branch, so nothing is saved, yet the window still closes with Ok true.
                case OptionControlType.PkgMaster:
                case OptionControlType.ProcessMaster:
                case OptionControlType.OtherMaster:
                    int icount = dgvHead.Columns.Count;
                    OptionFlds[] _options = new OptionFlds[icount];
                    for (UInt16 i = 0; i < icount; i++)
                    {
                        DataGridTextColumn col = (DataGridTextColumn)dgvHead.Columns[i];
                        int index = col.DisplayIndex;
                        string[] strColFormat = col.HeaderStringFormat.Split(FConvert.SPLIT_CHAR);
                        _options[index] = new OptionFlds();
                        _options[index].Name = strColFormat[0];
                        _options[index].Display = col.Header.ToString();
                        _options[index].TableType = Convert.ToByte(strColFormat[1]);
                        _options[index].Alignment = Convert.ToByte(strColFormat[2]);
                        _options[index].Width = (int)col.Width.Value;
                    }
                    CXmlFile xmlPkgFile = new CXmlFile();
                    try
                    {
                        xmlPkgFile.SaveFlds(_options, this.optVals);
                    }
                    catch (Exception ex)
                    {
                        strMsg = ex.Message;
                        this.Ok = false;
                        MessageBox.Show(ex.Message);
                        return;
                    }
                    break;
            }

            this.Close();
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            this.Ok = false;
            this.Close();
        }

        protected override void OnPreviewMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnPreviewMouseLeftButtonDown(e);
            // Previewing at window level sees clicks anywhere, before the grid handles them.
            DependencyObject obj = (DependencyObject)e.OriginalSource;

            if (e.LeftButton == MouseButtonState.Pressed)
            {
                // Walks up the visual tree from the clicked element until it reaches a column
                // header or runs out of parents. The exact type test does not match subclasses of
                // DataGridColumnHeader.
                while (obj != null && obj.GetType() != typeof(DataGridColumnHeader))
                {
                    try
                    {
                        // GetParent throws for elements that are not visuals, such as text content
                        // elements, and the click is then ignored.
                        obj = VisualTreeHelper.GetParent(obj);
                    }
                    catch (Exception ex)
                    {
                        strMsg = ex.Message;
                        return;
                    }
                }

                int index = 0;
                if (obj == null)
                {
                    // click either outside the grid
                    // or outside the header
                    // so remove all highlighting
                    for (index = 0; index < dgvHead.Columns.Count; index++)
                    {
                        DataGridColumn column = dgvHead.Columns[index];
                        string[] strColFormat = column.HeaderStringFormat.Split(FConvert.SPLIT_CHAR);
                        // Restyling from the stored alignment in part 2 removes the "Clicked"
                        // highlight from whichever column had it.
                        column.HeaderStyle = this.AlignmentStyle(Convert.ToInt32(strColFormat[2]));
                    }
                    iSelColumn = -1;
                    return;
                }

                // A double-click arrives as a second press with ClickCount 2. The first press
                // already ran the highlight code below and set iSelColumn to this header, so the
                // dialog edits that column.
                if (e.ClickCount == 2 && obj.GetType() == typeof(DataGridColumnHeader))
                {
                    // display the dialog which lets user change the heading name and the header style
                    if (iSelColumn >= 0 && iSelColumn < dgvHead.Columns.Count)
                    {
                        // Only caption and alignment can change: the field combo and its label are
                        // hidden, and parts 0 and 1 are written back unchanged. OtherMaster and
                        // VendorMaster open no dialog.
                        switch (this.iControlType)
                        {
                            case OptionControlType.BomMaster:
                            case OptionControlType.Process:
                                {
                                    DataGridColumn col = dgvHead.Columns[iSelColumn];
                                    string[] strColFormat = col.HeaderStringFormat.Split(FConvert.SPLIT_CHAR);
                                    FControls.wndColumnAttributs wnd = new FControls.wndColumnAttributs();
                                    wnd.cmbFields.Visibility = Visibility.Hidden;
                                    wnd.label1.Visibility = Visibility.Hidden;
                                    wnd.txtName.Text = col.Header.ToString();
                                    wnd.iAlign = Convert.ToUInt16(strColFormat[2]);
                                    wnd.ShowDialog();
                                    if (wnd.Ok == false)
                                    {
                                        return;
                                    }
                                    strColFormat[2] = wnd.iAlign.ToString();
                                    dgvHead.Columns[iSelColumn].Header = wnd.txtName.Text;
                                    dgvHead.Columns[iSelColumn].HeaderStringFormat = strColFormat[0] + FConvert.SEPARATOR + strColFormat[1] + FConvert.SEPARATOR + strColFormat[2];
                                    // The alignment style replaces the highlight, but iSelColumn
                                    // still points at this column, so Delete still removes it.
                                    dgvHead.Columns[iSelColumn].HeaderStyle = this.AlignmentStyle(wnd.iAlign);
                                }
                                break;
                            case OptionControlType.PkgMaster:
                            case OptionControlType.ProcessMaster:
                                {
                                    DataGridColumn col = dgvHead.Columns[iSelColumn];
                                    string[] strColFormat = col.HeaderStringFormat.Split(FConvert.SPLIT_CHAR);
                                    FControls.wndColumnAttributs wnd = new FControls.wndColumnAttributs();
                                    wnd.cmbFields.Visibility = Visibility.Hidden;
                                    wnd.label1.Visibility = Visibility.Hidden;
                                    wnd.txtName.Text = col.Header.ToString();
                                    wnd.iAlign = Convert.ToUInt16(strColFormat[2]);
                                    wnd.ShowDialog();
                                    if (wnd.Ok == false)
                                    {
                                        return;
                                    }
                                    strColFormat[2] = wnd.iAlign.ToString();
                                    dgvHead.Columns[iSelColumn].Header = wnd.txtName.Text;
                                    dgvHead.Columns[iSelColumn].HeaderStringFormat = strColFormat[0] + FConvert.SEPARATOR + strColFormat[1] + FConvert.SEPARATOR + strColFormat[2];
                                    dgvHead.Columns[iSelColumn].HeaderStyle = this.AlignmentStyle(wnd.iAlign);
                                }
                                break;
                        }
                    }
                    // Returning here skips the highlight step for the second press.
                    return;
                }

                // highlight the column 
                if (obj.GetType() == typeof(DataGridColumnHeader))
                {
                    DataGridColumnHeader header = obj as DataGridColumnHeader;

                    for (index = 0; index < dgvHead.Columns.Count; index++)
                    {
                        DataGridColumn column = dgvHead.Columns[index];
                        string[] strColFormat = column.HeaderStringFormat.Split(FConvert.SPLIT_CHAR);

                        // Matches the clicked header's column by reference. That column gets the
                        // "Clicked" style through code 10 and becomes iSelColumn; all others get
                        // their alignment style back.
                        if (header.Column != column)
                        {
                            column.HeaderStyle = this.AlignmentStyle(Convert.ToInt32(strColFormat[2]));
                        }
                        else
                        {
                            column.HeaderStyle = this.AlignmentStyle(10);
                            iSelColumn = index;
                        }
                    }

                }
            }
        }

        protected override void OnPreviewKeyUp(KeyEventArgs e)
        {
            if (e.Key == Key.Delete)
            {
                // Delete, on key release anywhere in the window, removes the highlighted column;
                // the handler ignores its arguments, so null is passed.
                this.btnDeleteColumn_Click(null, null);
            }
            base.OnPreviewKeyUp(e);
        }

        private void BomStanadardFields()
        {
            FControls.wndColumnAttributs wnd = new FControls.wndColumnAttributs();
            CXmlFile xmlFile = new CXmlFile();
            // The combo lists each field Name returned here, in the same order.
            OptionFlds[] opts = xmlFile.LoadFlds(0, null, GlobalPref.iCompId);

            string[] headers = new string[opts.Length];
            for (short index = 0; index < opts.Length; index++)
            {
                headers[index] = opts[index].Name;
                wnd.cmbFields.Items.Add(headers[index]);
            }

            if (this.iControlType == OptionControlType.BomMaster)
            {
                // Only BomMaster also offers VariantName, which is added beside the loaded list
                // and saved with table type 2.
                wnd.cmbFields.Items.Add("VariantName");
            }
            wnd.ShowDialog();

            if (wnd.Ok == true)
            {
                string caption = wnd.txtName.Text;
                if (caption == "")
                {
                    if (wnd.cmbFields.SelectedIndex == -1)
                        return;
                    caption = wnd.cmbFields.SelectedItem.ToString();
                }
                if (wnd.cmbFields.SelectedIndex == -1)
                    return;

                DataGridTextColumn column = new DataGridTextColumn();
                column.SetValue(DataGridColumn.HeaderStringFormatProperty, "");
                column.Header = caption;
                string fieldname = wnd.cmbFields.SelectedItem.ToString();
                // Table type 2 marks VariantName and 0 marks every other standard field. Unlike
                // MasterStandardFileds, this path does not reject a field already in the grid.
                if (fieldname == "VariantName")
                    column.SetValue(DataGridColumn.HeaderStringFormatProperty, fieldname + FConvert.SEPARATOR + "2" + FConvert.SEPARATOR + wnd.iAlign.ToString());
                else
                    column.SetValue(DataGridColumn.HeaderStringFormatProperty, fieldname + FConvert.SEPARATOR + "0" + FConvert.SEPARATOR + wnd.iAlign.ToString());
                column.CanUserReorder = true;
                column.CanUserResize = true;
                column.Width = 100;
                DataGridTextColumn[] colArr = new DataGridTextColumn[1];
                colArr[0] = column;
                dgvHead.Columns.Insert(dgvHead.Columns.Count, colArr[0]);
            }
        }

        private void MasterStandardFileds()
        {
            FControls.wndColumnAttributs wnd = new FControls.wndColumnAttributs();

            short index = 0;
            MasterStruct tempMasterlst = null;
            // Combo entries follow arrMasterlst order, so SelectedIndex below indexes that array.
            for (index = 0; index < arrMasterlst.Length; index++)
            {
                tempMasterlst = arrMasterlst[index];
                wnd.cmbFields.Items.Add(tempMasterlst.FieldCaption);
            }
            wnd.ShowDialog();

            if (wnd.Ok == true)
            {
                string caption = wnd.txtName.Text;
                if (caption == "")
                {
                    if (wnd.cmbFields.SelectedIndex == -1)
                        return;
                    caption = wnd.cmbFields.SelectedItem.ToString();
                }
                if (wnd.cmbFields.SelectedIndex == -1)
                    return;

                // Numbers tables from 0 by counting changes of TableName from the top, and stops
                // at the first entry of the chosen field's table. For tables A, A, B, B, C and
                // field 3 (table B), entry 0 gives 0, then entry 2 switches to B, giving 1, and
                // matches, so iTableType is 1.
                short iTableType = -1;
                String strTableType = "";
                for (index = 0; index < arrMasterlst.Length; index++)
                {
                    tempMasterlst = arrMasterlst[index];
                    if (strTableType != tempMasterlst.TableName)
                    {
                        strTableType = tempMasterlst.TableName;
                        iTableType++;
                    }
                    if (strTableType == arrMasterlst[wnd.cmbFields.SelectedIndex].TableName)
                    {
                        break;
                    }
                }

                DataGridTextColumn column = null;
                for (index = 0; index < dgvHead.Columns.Count; index++)
                {
                    column = (DataGridTextColumn)dgvHead.Columns[index];
                    int colindex = column.DisplayIndex;
                    // Compares field names case-insensitively against part 0 of each column's
                    // format; a match shows a message and adds nothing.
                    if (String.Compare(column.HeaderStringFormat.Split(FConvert.SPLIT_CHAR)[0], arrMasterlst[wnd.cmbFields.SelectedIndex].FieldName, true) == 0)
                    {
                        MessageBox.Show("This field already exists in the customized list");
                        return;
                    }
                }
                column = new DataGridTextColumn();
                column.SetValue(DataGridColumn.HeaderStringFormatProperty, "");
                column.Header = caption;
                column.SetValue(DataGridColumn.HeaderStringFormatProperty, arrMasterlst[wnd.cmbFields.SelectedIndex].FieldName + FConvert.SEPARATOR + iTableType.ToString() + FConvert.SEPARATOR + wnd.iAlign.ToString());
                column.Width = 100;
                DataGridTextColumn[] colArr = new DataGridTextColumn[1];
                colArr[0] = column;
                dgvHead.Columns.Insert(dgvHead.Columns.Count, colArr[0]);
            }
        }

        /// <summary>
        /// Maps an alignment code to a header style resource key: 0, 1 and 2 for left, center and
        /// right, and 10 for the highlighted header. Any other code yields plain
        /// "ColumnHeaderStyle", and FindResource throws if no resource has the key.
        /// </summary>
        private System.Windows.Style AlignmentStyle(int iAlign)
        {
            string strAlignment = string.Empty;
            switch (iAlign)
            {
                case 0:
                    strAlignment = "LeftAligned";
                    break;
                case 1:
                    strAlignment = "CenterAligned";
                    break;
                case 2:
                    strAlignment = "RightAligned";
                    break;
                case 10:
                    strAlignment = "Clicked";
                    break;
            }
            strAlignment = strAlignment + "ColumnHeaderStyle";

            Style style = this.FindResource(strAlignment) as Style;
            return style;
        }

        private DataGridTextColumn InitializeColumn(OptionFlds fld)
        {
            DataGridTextColumn column = new DataGridTextColumn();
            column.Header = fld.Display;
            // Packs the same name, table type and alignment parts that the save, edit and
            // highlight code split back out.
            column.HeaderStringFormat = fld.Name + FConvert.SEPARATOR + fld.TableType + FConvert.SEPARATOR + fld.Alignment;
            column.Width = (double)fld.Width;
            column.HeaderStyle = this.AlignmentStyle(fld.Alignment);

            return column;
        }

    }
}
