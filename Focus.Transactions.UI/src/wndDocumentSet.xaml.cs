/*
 * Creates or edits a document set for one voucher type: a named list of rows, each pairing an
 * advance filter with a print layout and a printer. On first load it builds the grid columns,
 * reads the voucher's filter fields and the existing set names, and in edit mode loads the set
 * whose id came through the constructor. The header id in m_iHeaderId decides which set a save or
 * delete acts on; loading, browsing, typing a known name and Reset change it. GetData and SetData
 * read and write grid rows by fixed column positions 0 to 4, which must match the order in which
 * CreateGrid adds the columns.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;

using Focus.Common;
using Focus.Common.DataStructs;
using Focus.TranSettings.DataStructs;
using FControls;

namespace Focus.Transactions.UI
{
    /// <summary>
    /// Interaction logic for wndDocumentSet.xaml
    /// </summary>
    public partial class wndDocumentSet : FPopupWindow
    {
        /// <summary>
        /// Guards FPopupWindow_Loaded, because WPF can raise Loaded more than once and a second run
        /// would add the grid columns, the button and the event handlers again.
        /// </summary>
        bool m_bLoadOnce = false;

        /// <summary>
        /// Grid cell last entered, kept by grdBody_CellEnter; m_iRow is the row the shared Filter
        /// Edit button writes back to.
        /// </summary>
        int m_iRow = 0;
        int m_iCol = 0;
        /// <summary>
        /// Id of the set being edited or last loaded; it is 0 while the form holds a new set, as
        /// after Reset.
        /// </summary>
        int m_iHeaderId = 0;

        bool m_bIsEdit = false;

        /// <summary>
        /// One button serves every row: grdBody_CellEnter moves it into column 1 of whichever row
        /// is entered.
        /// </summary>
        Button objButton = new Button();
        IdNamePair[] m_objAllDocSet = null;
        IdNamePair[] m_arrFilterDataSource = null;
        /// <summary>
        /// Filter fields of the voucher type, read once on load and passed to every advance filter
        /// window.
        /// </summary>
        IdNamePair[] m_arrDefualtFields = null;

        TranSettings.UI.CVArrSource objTranSetting = new TranSettings.UI.CVArrSource();

        public wndDocumentSet()
        {
            InitializeComponent();

            m_bIsEdit = false;
        }

        public wndDocumentSet(int iDocumentSetId)
        {
            InitializeComponent();

            m_iHeaderId = iDocumentSetId;
            m_bIsEdit = true;
        }

        //Voucher type
        public int VoucherType { get; set; }
        public IdNamePair[] arrFilterDataSource { get; set; }

        private void FPopupWindow_Loaded(object sender, RoutedEventArgs e)
        {
            int iId = 0;

            // Return if load once
            if (m_bLoadOnce == true)
            {
                return;
            }

            m_bLoadOnce = true;

            // Installed Printers
            IdNamePair[] arrInstalledPrinters =
                new IdNamePair[System.Drawing.Printing.PrinterSettings.InstalledPrinters.Count + 1];

            // The array is one longer than the printer count so that slot 0 can hold a blank entry
            // with id -1, giving the Print combo an empty choice before the printers.
            arrInstalledPrinters[0] = new IdNamePair(-1, string.Empty);

            foreach (String strPrinter
                in System.Drawing.Printing.PrinterSettings.InstalledPrinters)
            {
                // The index is raised before the right side is evaluated, so with printers A and B
                // the entries are (1, A) and (2, B), each id matching its slot.
                arrInstalledPrinters[++iId] = new IdNamePair(iId, strPrinter);
            }

            objButton.Click += new RoutedEventHandler(objButton_Click);

            objButton.Content = "Filter Edit";

            grdBody.AddControl(objButton);

            // The columns must exist before CellEnter is hooked and before SetData writes cells
            // further down.
            CreateGrid(arrInstalledPrinters);

            grdBody.CellEnter += new FGrid.CellEnterEventHandler(grdBody_CellEnter);

            m_arrDefualtFields = objTranSetting.GetDocFields(VoucherType);

            LoadVoucherFields(m_arrDefualtFields);

            // To get document set names
            Output objResult;

            objResult = GlobalPref.CallServeRequest(TransMethods.GetDocSetList, VoucherType);
            m_objAllDocSet = (IdNamePair[])objResult.ReturnData;
            // The stored set is loaded into the form only in edit mode, and only if it has at
            // least one body row; a set with no rows leaves the form empty.
            if (m_bIsEdit == true)
            {
                objResult = GlobalPref.CallServeRequest(TransMethods.GetDocumentSet, m_iHeaderId);
                DocumentSetHeader objResultTmp = (DocumentSetHeader)objResult.ReturnData;

                if (objResultTmp.DocumentBody.Length > 0)
                {
                    SetData(objResultTmp);
                }
            }
        }

        /// <summary>
        /// Returns the form to a new set: header id 0 is the value a new form starts with, so later
        /// saves no longer carry the earlier set's id.
        /// </summary>
        private void Reset()
        {
            m_iHeaderId = 0;
            txtDocSetName.Text = "";
            chkEjectPaper.IsChecked = false;
            grdBody.Reset();
        }

        private void CreateGrid(IdNamePair[] arrDataSource)
        {
            GridColumnDetails grdColTmp = null;

            // The company id from the application properties selects the year-specific layout
            // table name used by the Layout column.
            int iCompId = Convert.ToInt32(Application.Current.Properties["CompId"]);

            // Column 0 is hidden and holds the row's AdvanceFilterQuery array rather than a number
            // shown to the user; GetData and objButton_Click read it back by position.
            grdColTmp = new GridColumnDetails();
            grdColTmp.ColumnType = GridColumnType.Label;
            grdColTmp.DataType = ColumnDataType.Numeric;
            grdColTmp.HeaderText = "FilterQuery";
            grdColTmp.Name = "FilterQuery";
            grdColTmp.Width = 50;
            grdColTmp.Hidden = true;
            grdBody.AddColumnToGrid(grdColTmp);

            // Column 1 hosts the Filter Edit button.
            grdColTmp = new GridColumnDetails();
            grdColTmp.ColumnType = GridColumnType.WPFControl;
            grdColTmp.DataType = ColumnDataType.Integer;
            grdColTmp.HeaderText = "Filter";
            grdColTmp.Name = "sFilter";
            grdColTmp.Width = 100;
            grdBody.AddColumnToGrid(grdColTmp);

            // Column 2 shows the readable filter text and is read-only, so it changes only through
            // the Filter Edit window or SetData.
            grdColTmp = new GridColumnDetails();
            grdColTmp.ColumnType = GridColumnType.TextBox;
            grdColTmp.DataType = ColumnDataType.String;
            grdColTmp.HeaderText = "Filter text";
            grdColTmp.Name = "sFiltertext";
            grdColTmp.Width = 200;
            grdColTmp.ReadOnly = true;
            grdBody.AddColumnToGrid(grdColTmp);

            grdColTmp = new GridColumnDetails();
            grdColTmp.ColumnType = GridColumnType.OptionControl;
            grdColTmp.DataType = ColumnDataType.Integer;
            grdColTmp.OptType = OptionControlType.Select;

            // Layouts come from the year's invoice layout table, limited to those whose iReportId
            // equals the voucher type; the cell value is iLayoutId and the shown text is sLayout.
            grdColTmp.TableView = string.Format("cCore_InvoiceLayout_{0}", FConvert.GetYearId(iCompId));
            grdColTmp.DisplayColumn = "sLayout";
            grdColTmp.PrimaryColumn = "iLayoutId";
            grdColTmp.HeaderText = "Layout";
            grdColTmp.Name = "sLayout";
            grdColTmp.Filter = string.Format(" iReportId = {0}", VoucherType);
            grdColTmp.Width = 170;
            grdBody.AddColumnToGrid(grdColTmp);

            // Column 4 stores the printer name itself, since both the display and value members
            // are Name; the blank first entry gives an empty string.
            grdColTmp = new GridColumnDetails();
            grdColTmp.ColumnType = GridColumnType.Combobox;
            grdColTmp.DataType = ColumnDataType.String;
            grdColTmp.HeaderText = "Print";
            grdColTmp.DataPropertyname = "Printer";
            grdColTmp.ComboDataSource = arrDataSource;
            grdColTmp.DisplayMember = "Name";
            grdColTmp.ValueMember = "Name";
            grdColTmp.Width = 170;
            grdBody.AddColumnToGrid(grdColTmp);

            grdBody.ShowSerialNumber = true;
            grdBody.AllowUserToAddRows = true;
            grdBody.RowHeaderVisible = true;
            grdBody.AllowUserToDeleteRows = true;
            grdBody.GridRows = 12;

            grdBody.DataBind();
        }

        /// <summary>
        /// Builds the set to save from the form, or returns null and shows a message when the name
        /// is empty. Each row in the grid's ArrayDataSource becomes one body row, read from
        /// positions 0, 2, 3 and 4. The header carries m_iHeaderId, so a loaded set is saved under
        /// its own id.
        /// </summary>
        private DocumentSetHeader GetData()
        {
            int iCellCounter = 0;
            int iColAdvFilter = 0;
            int iColQuery = 2;
            int iColLayout = 3;
            int iColPrint = 4;

            DocumentSetHeader objTempHeader = null;
            List<DocumentSetBody> lstBody = new List<DocumentSetBody>();
            DocumentSetBody objTempBody = null;

            if (txtDocSetName.Text.Length > 0)
            {
                objTempHeader = new DocumentSetHeader();
                objTempHeader.HeaderId = m_iHeaderId;
                objTempHeader.DocumentName = txtDocSetName.Text;
                objTempHeader.EjectPaper = chkEjectPaper.IsChecked == true ? true : false;
                objTempHeader.VoucherType = VoucherType;

                for (iCellCounter = 0; iCellCounter < ((object[][])grdBody.ArrayDataSource).Length; iCellCounter++)
                {
                    objTempBody = new DocumentSetBody();

                    // Column 0 holds the filter array written by SetData or objButton_Click, and
                    // the cast expects that type or null.
                    objTempBody.AdvanceFilter = (AdvanceFilterQuery[])grdBody.GetText(iCellCounter, iColAdvFilter);
                    objTempBody.FilterString = Convert.ToString(grdBody.GetText(iCellCounter, iColQuery));
                    objTempBody.LayoutId = grdBody.GetValue(iCellCounter, iColLayout);
                    objTempBody.Printer = Convert.ToString(grdBody.GetText(iCellCounter, iColPrint));

                    lstBody.Add(objTempBody);
                }

                objTempHeader.DocumentBody = lstBody.ToArray();
            }
            else
            {
                lblMessage.Text = "Enter Document set name";
            }

            return objTempHeader;
        }

        /// <summary>
        /// Fills the form from a stored set, clearing the grid first so rows from an earlier set do
        /// not remain. For rows with filters, a wndDocAdvanceFilter that is never shown is given
        /// the filters and the voucher fields, and its FilterString supplies column 2's text. Rows
        /// without filters get null and an empty string.
        /// </summary>
        private void SetData(DocumentSetHeader objDocSet)
        {
            int iCellCounter = 0;
            grdBody.Reset();
            wndDocAdvanceFilter objAdvFilter = new wndDocAdvanceFilter();

            List<AdvanceFilterQuery> lstAdvFilters = null;

            txtDocSetName.Text = objDocSet.DocumentName;
            chkEjectPaper.IsChecked = objDocSet.EjectPaper;

            for (iCellCounter = 0; iCellCounter < objDocSet.DocumentBody.Length; iCellCounter++)
            {
                lstAdvFilters = new List<AdvanceFilterQuery>();

                if (objDocSet.DocumentBody[iCellCounter].AdvanceFilter != null)
                {
                    lstAdvFilters.AddRange(objDocSet.DocumentBody[iCellCounter].AdvanceFilter);

                    objAdvFilter.AdvFilter = lstAdvFilters.ToArray();
                    objAdvFilter.LoadVoucherFields(m_arrDefualtFields);

                    grdBody.SetCellText(iCellCounter, 0, lstAdvFilters.ToArray(), true);

                    grdBody.SetCellText(iCellCounter, 2, objAdvFilter.FilterString, true);
                }

                else
                {
                    grdBody.SetCellText(iCellCounter, 0, null, true);

                    grdBody.SetCellText(iCellCounter, 2, string.Empty, true);
                }

                grdBody.SetCellText(iCellCounter, 3, objDocSet.DocumentBody[iCellCounter].LayoutId, true);
                grdBody.SetCellText(iCellCounter, 4, objDocSet.DocumentBody[iCellCounter].Printer, true);
            }

            // If it is not new document set enable delete button
            btnDelete.IsEnabled = true;
            // Clears any message left by an earlier action.
            lblMessage.Text = "";
        }

        /// <summary>
        /// Stores the voucher fields and rebuilds the filter field list from them; a null array
        /// makes the rebuild return at once.
        /// </summary>
        public void LoadVoucherFields(IdNamePair[] arrFields)
        {
            m_arrFilterDataSource = arrFields;

            LoadVoucherFields();
        }

        /// <summary>
        /// Turns each voucher field into a DynamicFilterFields entry. The field's Tag is read as a
        /// TranMasterInfo, whose DataType picks the control kind and its settings.
        /// </summary>
        private void LoadVoucherFields()
        {
            TranSettings.DataStructs.TranMasterInfo objMasterInfo = null;

            FilterClass.DynamicFilterFields objDataFields = null;

            List<FilterClass.DynamicFilterFields> lstFields = null;

            int iRow = 0;
            int iCol = 0;

            if (m_arrFilterDataSource == null)
            {
                return;
            }

            lstFields = new List<FilterClass.DynamicFilterFields>();

            if (m_arrFilterDataSource != null)
            {
                for (iRow = 0; iRow < m_arrFilterDataSource.Length; iRow++)
                {
                    // Skips any field whose ID is already in the list, so of two fields with the
                    // same ID only the first is kept.
                    if (lstFields.Where(p => p.Id == m_arrFilterDataSource[iRow].ID).Count() <= 0)
                    {
                        objDataFields = new FilterClass.DynamicFilterFields();
                        objDataFields.Id = m_arrFilterDataSource[iRow].ID;
                        objDataFields.FieldHeader = m_arrFilterDataSource[iRow].Name;
                        objDataFields.FieldName =
                            FConvert.GetValidName(m_arrFilterDataSource[iRow].Name, '_');

                        objMasterInfo =
                         m_arrFilterDataSource[iRow].Tag as TranSettings.DataStructs.TranMasterInfo;

                        objDataFields.MasterDataType =
                            (Common.DataStructs.MasterDataType)objMasterInfo.MasterType;


                        // Master references get an option control bound to their master type.
                        // Money, Decimal and Numeric share the same number textbox. Date, DateTime
                        // or Time, and Select each get their own control. Image and ImageCombo
                        // only get combobox settings, and any other type keeps the defaults.
                        switch ((Common.DataStructs.MasterDataType)
                            Convert.ToInt32(objMasterInfo.DataType))
                        {
                            case MasterDataType.MasterType:
                                objDataFields.ControlType = FilterClass.FilterControlType.Option;
                                objDataFields.OptionControlSettings = new FilterClass.OptionControlDet();
                                objDataFields.OptionControlSettings.OptionType =
                                 global::Focus.Common.DataStructs.OptionControlType.ByMasterType;
                                objDataFields.OptionControlSettings.MasterTypeId = objMasterInfo.MasterType;
                                objDataFields.MasterDataType = Common.DataStructs.MasterDataType.MasterType;
                                break;
                            case MasterDataType.Money:
                            case MasterDataType.Decimal:
                            case MasterDataType.Numeric:
                                objDataFields.TextboxSettings = new FilterClass.TextBoxDet();
                                objDataFields.ControlType = FilterClass.FilterControlType.Textbox;
                                objDataFields.TextboxSettings.TextBoxType = FControls.FTextBox.FTextBoxType.Integer;
                                objDataFields.TextboxSettings.WaterMark = "Enter Number Only";

                                break;
                            case MasterDataType.Date:
                                objDataFields.ControlType = FilterClass.FilterControlType.Date;

                                break;
                            case MasterDataType.DateTime:
                            case MasterDataType.Time:
                                objDataFields.ControlType = FilterClass.FilterControlType.DateTime;
                                break;
                            case MasterDataType.Select:
                                objDataFields.ControlType = FilterClass.FilterControlType.Combobox;
                                break;
                            case MasterDataType.Image:
                                objDataFields.ComboBoxSettings = new FilterClass.ComboboxDet();
                                break;
                            case MasterDataType.ImageCombo:
                                objDataFields.ComboBoxSettings = new FilterClass.ComboboxDet();
                                break;
                            case MasterDataType.String:
                                objDataFields.ControlType = FilterClass.FilterControlType.Textbox;
                                objDataFields.TextboxSettings = new FilterClass.TextBoxDet();
                                objDataFields.TextboxSettings.TextBoxType = FControls.FTextBox.FTextBoxType.String;
                                objDataFields.TextboxSettings.WaterMark = "Enter Text Only";

                                break;

                        }

                        lstFields.Add(objDataFields);
                    }
                }
            }

            // Assign valid field name.
            if (lstFields.Count > 0)
            {
                // Makes field names distinct by appending the later entry's index. For names Item
                // and Item at positions 0 and 1, the pass with iRow 0 renames position 1 to Item1,
                // and later comparisons no longer match.
                for (iRow = 0; iRow < lstFields.Count; iRow++)
                {
                    for (iCol = 0; iCol < lstFields.Count; iCol++)
                    {
                        if (iRow != iCol && lstFields[iRow].FieldName == lstFields[iCol].FieldName)
                        {
                            lstFields[iCol].FieldName = lstFields[iCol].FieldName + iCol.ToString();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Opens the advance filter window for the row last entered, starting from that row's
        /// stored filters. Columns 0 and 2 are updated together, and only when the window returns
        /// true, so the filter array and its text stay in step.
        /// </summary>
        void objButton_Click(object sender, RoutedEventArgs e)
        {
            wndDocAdvanceFilter wndDocSetAdvObj = new wndDocAdvanceFilter();

            wndDocSetAdvObj.arrDefualtFields = m_arrDefualtFields;
            wndDocSetAdvObj.AdvFilter = (AdvanceFilterQuery[])grdBody.GetText(m_iRow, 0);
            if (wndDocSetAdvObj.ShowDialog() == true)
            {
                grdBody.SetCellText(m_iRow, 0, wndDocSetAdvObj.AdvFilter, true);
                grdBody.SetCellText(m_iRow, 2, wndDocSetAdvObj.FilterString, true);
            }
        }

        /// <summary>
        /// Remembers the entered cell so the button acts on this row, and moves the button into
        /// column 1 when that column is entered.
        /// </summary>
        private void grdBody_CellEnter(object sender, FGrid.CellEnterEventArgs e)
        {
            m_iRow = e.RowIndex;
            m_iCol = e.ColumnIndex;

            if (m_iCol == 1)
            {
                grdBody.SetControl(m_iRow, m_iCol, objButton);
            }
        }

        /// <summary>
        /// Matches the typed name against the known set names, ignoring case. A match loads that
        /// set; if the set has no body rows, its id is still adopted with an empty grid, so a save
        /// goes to that existing set. A new name typed after a loaded set drops the id and disables
        /// delete, and an empty name clears the grid and disables delete.
        /// </summary>
        private void txtDocSetName_LostFocus(object sender, RoutedEventArgs e)
        {
            if (txtDocSetName.Text.Length > 0)
            {
                IdNamePair[] arrTemp = m_objAllDocSet;
                arrTemp = arrTemp.Where(p => p.Name.ToLower() == txtDocSetName.Text.ToLower()).ToArray();
                lblMessage.Text = "";
                /* Document set exist in list */
                if (arrTemp.Length > 0)
                {
                    Output objResult = GlobalPref.CallServeRequest(TransMethods.GetDocumentSet, arrTemp[0].ID);

                    DocumentSetHeader objResultTmp = (DocumentSetHeader)objResult.ReturnData;
                    if (objResultTmp.DocumentBody.Length > 0)
                    {
                        SetData(objResultTmp);
                        // The id of the matched set is kept so a save updates that set.
                        m_iHeaderId = objResultTmp.HeaderId;
                    }
                    else
                    {
                        m_iHeaderId = objResultTmp.HeaderId;
                        chkEjectPaper.IsChecked = false;
                        grdBody.Reset();
                    }
                }
                else if (m_iHeaderId > 0)
                {
                    m_iHeaderId = 0;
                    chkEjectPaper.IsChecked = false;
                    btnDelete.IsEnabled = false;
                    grdBody.Reset();
                }
            }

            else
            {
                btnDelete.IsEnabled = false;
                chkEjectPaper.IsChecked = false;
                grdBody.Reset();
            }
        }

        /// <summary>
        /// Refreshes the list of set names before showing the browse window, so names saved since
        /// load appear. The refreshed list is also kept for the name check in
        /// txtDocSetName_LostFocus. A chosen set is loaded and its id kept for saving or deleting.
        /// </summary>
        private void btnBrowse_Click(object sender, RoutedEventArgs e)
        {
            wndDocSetBrowse objWndVoucherLists = new wndDocSetBrowse();

            // To get Document set Name
            Output objResult = GlobalPref.CallServeRequest(TransMethods.GetDocSetList, VoucherType);

            m_objAllDocSet = (IdNamePair[])objResult.ReturnData;

            objWndVoucherLists.AllDocSet = m_objAllDocSet;

            if (objWndVoucherLists.ShowDialog() == true)
            {
                objResult = GlobalPref.CallServeRequest(TransMethods.GetDocumentSet, objWndVoucherLists.HeaderId);

                DocumentSetHeader objDocSet = (DocumentSetHeader)objResult.ReturnData;

                if (objDocSet != null)
                {
                    SetData(objDocSet);
                    m_iHeaderId = objDocSet.HeaderId;
                }
            }
        }

        /// <summary>
        /// Saves only when GetData returned a header with at least one body row and the first row
        /// has a layout id above 0; later rows are not checked here. The save call returns null on
        /// success and a message string otherwise.
        /// </summary>
        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            Output objResult;

            DocumentSetHeader objTempHeader = GetData();
            if (objTempHeader != null)
            {
                if (objTempHeader.DocumentBody.Length > 0)
                {
                    if (objTempHeader.DocumentBody[0].LayoutId > 0)
                    {
                        objResult = GlobalPref.CallServeRequest(TransMethods.SaveDocSetData, objTempHeader);

                        string strResult = (string)objResult.ReturnData;

                        if (strResult == null)
                        {
                            lblMessage.Text = "Data save successfully";

                            // After a save the form is cleared for a new set and the name list is
                            // reloaded, so typing the just-saved name finds it.
                            Reset();

                            // To get Document set names
                            objResult = GlobalPref.CallServeRequest(TransMethods.GetDocSetList, VoucherType);

                            m_objAllDocSet = (IdNamePair[])objResult.ReturnData;
                        }
                        else
                        {
                            lblMessage.Text = strResult;
                            lblMessage.Foreground = Brushes.Red;
                            // The form is kept on failure, so the entered rows can be saved again.
                        }
                    }
                    else
                    {
                        lblMessage.Text = "Layout should be selected";
                        lblMessage.Foreground = Brushes.Red;
                    }
                }
                else
                {
                    lblMessage.Text = "Body should not be empty";
                    lblMessage.Foreground = Brushes.Red;
                }
            }
        }

        /// <summary>
        /// Deletes only a set with a known id above 0, so nothing happens on a new form. Success is
        /// a null or empty result, after which the form is reset.
        /// </summary>
        private void btnDelete_Click(object sender, RoutedEventArgs e)
        {
            string strResult = string.Empty;

            if (m_iHeaderId > 0)
            {
                Output objResult = GlobalPref.CallServeRequest(TransMethods.DeleteDocSet, m_iHeaderId);

                strResult = (string)objResult.ReturnData;

                if (string.IsNullOrEmpty(strResult))
                {
                    lblMessage.Text = "Document set deleted";
                    lblMessage.Foreground = Brushes.Red;
                    Reset();
                }
                else
                {
                    lblMessage.Text = strResult;
                }
            }
        }

        private void btnReset_Click(object sender, RoutedEventArgs e)
        {
            Reset();
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void grdBody_RowDeleting(object sender, FGrid.RowDeletingEventArgs e)
        {
        }

    }
}
