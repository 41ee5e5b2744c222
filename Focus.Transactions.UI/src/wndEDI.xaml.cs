using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using FControls;
using FocusWpfControls;
using Focus.TranSettings.DataStructs;
using Focus.Common.DataStructs;
using Focus.Common;
using System.Windows.Input;
using System.Windows.Media;
using Focus.Transactions.DataStructs;

namespace Focus.Transactions.UI
{
    /// <summary>
    /// Interaction logic for wndEDI.xaml
    /// </summary>
    public partial class wndEDI : Grid
    {
        EDISchedule m_objEDISchedule = null;
        Int32 m_iTemplateId = 0;
        Button btnRepHdr = new Button();
        Button btnRepFtr = new Button();
        ComboBox cmbReportHeader = new ComboBox();
        ComboBox cmbReportFooter = new ComboBox();
        List<VWVoucherSeries> m_FileNameFormat = new List<VWVoucherSeries>();
        List<IdNamePair> m_lstTransformData = new List<IdNamePair>();
        List<IdNamePair> m_objFieldSource = new List<IdNamePair>(); 

        public wndEDI()
        {
            InitializeComponent();

            btnDelete.IsEnabled = false;
            rbFile.IsChecked = true;

            // Entry 0, "Text", is the only field type offered. It carries a TranMasterInfo with
            // DataType and MasterType 0.
            m_objFieldSource.Add(new IdNamePair(0, "Text", new TranMasterInfo() { DataType = 0, MasterType = 0 }));

            InitialiseGrid();
            // The first Transaction Set tab is created alongside the Template tab.
            AddTab();
        }
        /// <summary>
        /// Initialises Report Header and Footer Grids
        /// </summary>
        private void InitialiseGrid()
        {
            #region Report Header Grid
            //Transform Button Click event & content assignment
            btnRepHdr.Click += btnTransformClick;
            btnRepHdr.Content = "...";
            grdRepHdr.AddControl(btnRepHdr);
            
            //Fields combo box to load available custom tran fields (on row click)
            cmbReportHeader.DisplayMemberPath = "Name";
            cmbReportHeader.SelectedValuePath = "ID";
            // ItemsSource gets an array snapshot, so items added to m_objFieldSource afterwards do
            // not reach this combo box.
            cmbReportHeader.ItemsSource = m_objFieldSource.ToArray();
            grdRepHdr.AddControl(cmbReportHeader);

            //Create grid columns
            CreateCols(grdRepHdr);
            #endregion

            #region Report Footer Grid
            //Transform Button Click event & content assignment
            btnRepFtr.Click += btnTransformClick;
            btnRepFtr.Content = "...";
            grdRepFtr.AddControl(btnRepFtr);

            //Fields combo box to load available custom tran fields (on row click)
            cmbReportFooter = new ComboBox();
            cmbReportFooter.DisplayMemberPath = "Name";
            cmbReportFooter.SelectedValuePath = "ID";
            // Also a snapshot of the field source at this point.
            cmbReportFooter.ItemsSource = m_objFieldSource.ToArray();
            grdRepFtr.AddControl(cmbReportFooter);

            //Create grid columns
            CreateCols(grdRepFtr);
            #endregion
        }

        /// <summary>
        /// Initialises Grids (Header & Footer) and Assiend Event handlers
        /// </summary>
        /// <param name="fgrd">Instance of Report Header/Report Footer Grids</param>
        private void CreateCols(FGrid fgrd)
        {
            GridColumnDetails gclDetails = new GridColumnDetails();
            gclDetails.HeaderText = "Field Type";
            gclDetails.Width = 100;
            gclDetails.Frozen = false;
            fgrd.AddColumnToGrid(gclDetails);

            gclDetails = new GridColumnDetails();
            gclDetails.HeaderText = "Field Value";
            gclDetails.Width = 200;
            gclDetails.Frozen = false;
            fgrd.AddColumnToGrid(gclDetails);

            gclDetails = new GridColumnDetails();
            gclDetails.HeaderText = "Length";
            gclDetails.Width = 130;
            gclDetails.Frozen = false;
            fgrd.AddColumnToGrid(gclDetails);

            gclDetails = new GridColumnDetails();
            gclDetails.HeaderText = "Transform";
            gclDetails.Width = 130;
            gclDetails.Frozen = false;
            fgrd.AddColumnToGrid(gclDetails);

            fgrd.Height = 120;
            fgrd.GridRows = 1;
            fgrd.AllowUserToAddRows = true;

            fgrd.DataBind();
            fgrd.CellEnter += fgrid_CellEnter;
        }

        /// <summary>
        /// generic method to assign control to the FGrid 
        /// </summary>
        /// <param name="sender">it is FGrid control</param>
        /// <param name="e"> used to gt rowIndex & cellIndex etc.</param>
        private void fgrid_CellEnter(object sender, FGrid.CellEnterEventArgs e)
        {
            // The grid's Tag comes from XAML as the strings "0" and "1" and is converted to
            // DivisionType here, so those Tag values must stay in step with the enum.
            DivisionType eDivType = (DivisionType)Convert.ToInt32((sender as FGrid).Tag);
            switch (e.ColumnIndex)
            {
                // One combo box instance per grid is moved into whichever row is entered, so its
                // SelectedValue reflects the last row it was placed in.
                case 0:
                    //Assigns Header fields ComboBox
                    if ((sender as FGrid).Name.ToString() == "grdRepHdr")
                    {
                        (sender as FGrid).SetControl(e.RowIndex, e.ColumnIndex, cmbReportHeader);                        
                    }
                    else//Assigns Footer fields ComboBox
                    {
                        (sender as FGrid).SetControl(e.RowIndex, e.ColumnIndex, cmbReportFooter);
                    }
                    break;
                case 1:
                    //Assigns Field Value
                    FTextBox txt = new FTextBox();
                    (sender as FGrid).AddControl(txt);
                    (sender as FGrid).SetControl(e.RowIndex, e.ColumnIndex, txt);
                    break;
                case 2:
                    //Assigns Numeric value on Length
                    FTextBox NumTxt = new FTextBox();
                    NumTxt.TextBoxType = FTextBox.FTextBoxType.Numeric;
                    (sender as FGrid).AddControl(NumTxt);
                    (sender as FGrid).SetControl(e.RowIndex, e.ColumnIndex, NumTxt);
                    break;
                case 3:
                    //Assigns Header Transform Button
                    if ((sender as FGrid).Name.ToString() == "grdRepHdr")
                    {
                        // The button is shared by every row of the header grid, so its Tag must be
                        // refreshed on each cell entry to say which row the next Transform click
                        // belongs to.
                        btnRepHdr.Tag = new IdNamePair(e.RowIndex, eDivType);
                        (sender as FGrid).SetControl(e.RowIndex, e.ColumnIndex, btnRepHdr);
                    }
                    else//Assigns Footer Transform Button
                    {
                        // Same per-row refresh as the header button, tagged with the footer
                        // division.
                        btnRepFtr.Tag =new IdNamePair(e.RowIndex, eDivType);
                        (sender as FGrid).SetControl(e.RowIndex, e.ColumnIndex, btnRepFtr);
                    }
                    break;
            }
        }
       
        /// <summary>
        /// Adds a new tab to MTI Tab
        /// </summary>
        private void tabEDI_TabItemAdded(object sender, TabItemEventArgs e)
        {
            AddTab();
        }

        /// <summary>
        /// Closes the selected tab on MTI Tab
        /// </summary>
        private void tabEDI_TabItemClosing(object sender, TabItemCancelEventArgs e)
        {
            // Count 2 means the Template tab plus a single Transaction Set tab, so the last
            // transaction set and the Template tab itself can never be closed.
            if (tabEDI.Items.Count == 2 || (sender as TabItem).Header.ToString() == "Template")
            {
                e.Cancel = true;
                return;
            }
            if (FMessageBox.Show("Do you want to close the tab?", "", MessageBoxButton.OKCancel, MessageBoxImage.Warning) == MessageBoxResult.Cancel)
            {
                e.Cancel = true;
                return;
            }
        }

        /// <summary>
        /// Creates New MDITabItem includes new instance of GridTabItem as an Content
        /// </summary>
        private void AddTab()
        {
            MDITabItem item = new MDITabItem();
            item.Header = string.Format("Transaction Set",new string[]{});
            grdTabItem s = new grdTabItem();
            item.Content = s;
            tabEDI.Items.Add(item);
        }

        /// <summary>
        /// On Transform Button Event Handler.
        /// </summary>
        /// <param name="sender">Transform Button</param>
        private void btnTransformClick(Object sender, RoutedEventArgs e)
        {
            bool bIsSet = false;
            IdNamePair[] ArrObjCmbData;
            
            // The Tag was set in fgrid_CellEnter when the Transform cell was entered: ID is the
            // row index and Tag is the DivisionType of the grid.
            DivisionType eDiv = (DivisionType)((sender as Button).Tag as IdNamePair).Tag;
            Int32 iRowIndex =((sender as Button).Tag as IdNamePair).ID;

            //Opens Transform window
            wndTransform objTransformData = new wndTransform();
            foreach(IdNamePair objIpn in m_lstTransformData)
            {
                // Transform entries are keyed by row index plus the division name string, so row 2
                // of the header and row 2 of the footer are kept apart as (2, "ReportHeader") and
                // (2, "ReportFooter").
                if (objIpn.ID == iRowIndex && objIpn.Name == eDiv.ToString() && objIpn.Tag !=null)
                {
                    objTransformData.SetData((TransformData)objIpn.Tag);
                }
            }
            if (objTransformData.ShowDialog() == true)
            {
                TransformData objData = objTransformData.GetData();
                if (m_lstTransformData.Count > 0)
                {
                    ArrObjCmbData = m_lstTransformData.ToArray();
                    for (int i = 0; i < ArrObjCmbData.Length; i++)
                    {
                        if (ArrObjCmbData[i].ID == iRowIndex && ArrObjCmbData[i].Name == eDiv.ToString())
                        {
                            // ID and Name already match; only Tag changes. The list is rebuilt
                            // from the array so the updated entry replaces the old one in place.
                            ArrObjCmbData[i].ID = iRowIndex;
                            ArrObjCmbData[i].Name = eDiv.ToString();
                            ArrObjCmbData[i].Tag = objData;
                            m_lstTransformData.Clear();
                            m_lstTransformData.AddRange(ArrObjCmbData);
                            bIsSet = true;
                            break;
                        }
                    }
                    // No entry exists for this row and division yet, so a new one is appended.
                    if (bIsSet == false)
                    {
                        m_lstTransformData.Add(new IdNamePair(iRowIndex, eDiv.ToString(), objData));
                    }
                }
                else
                {
                    m_lstTransformData.Add(new IdNamePair(iRowIndex, eDiv.ToString(), objData));
                }

            }

        }

        /// <summary>
        /// On File Name Button Event Handler.
        /// </summary>
        private void btnFileName_Click(object sender, RoutedEventArgs e)
        {
            //Opens filename format window
            wndFileName wnd = new wndFileName();
            wnd.SetData(m_FileNameFormat.ToArray());

            if (wnd.ShowDialog() == true)
            {
                // Replaced only when the dialog is confirmed; cancelling keeps the previous format
                // list.
                m_FileNameFormat = wnd.FileName.ToList();
            }
        }
        /// <summary>
        /// On File Path Button Event Handler.
        /// </summary>
        private void btnFilePath_Click(object sender, RoutedEventArgs e)
        {
            System.Windows.Forms.FolderBrowserDialog dlg = new System.Windows.Forms.FolderBrowserDialog();
            if (dlg.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                txtFilePath.Text = dlg.SelectedPath;
            }
        }

        /// <summary>
        /// On PreviewKeyDown event handler
        /// allows only One character in TextBox
        /// </summary>
        private void txtFldSeptr_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Backspace and the Shift keys always pass, so text can be deleted and shifted
            // characters typed. Other keys are blocked once the limit is reached.
            if (e.Key != Key.Back && e.Key != Key.RightShift && e.Key != Key.LeftShift)
            {
                if ((sender as TextBox).Name.ToString() == "txtFldSeptr")//for FieldSeperator
                {                   
                    // Field separator is limited to one character, which GetData needs for
                    // Convert.ToChar.
                    if ((sender as TextBox).Text.Length > 0)
                    {
                        e.Handled = true;
                    }
                }
                else//for LineSeperator
                {
                    // Line separator allows up to two characters; a key is blocked only when two
                    // are already present.
                    if ((sender as TextBox).Text.Length > 1)
                    {
                        e.Handled = true;
                    }
                }
            }
        }

        /// <summary>
        /// On Close Button Event Handler
        /// removes the hosting tab and reopens the document entry
        /// </summary>
        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            FMDITabItem objTabItem = (FMDITabItem)this.Parent;
            ((FMDITab)objTabItem.Parent).RemoveTabItem(objTabItem);
            // Underscores in the tab header become spaces so the name matches the document entry
            // being reopened.
            GlobalPref.StatusBar.OpenDocument(objTabItem.Header.ToString().Replace('_', ' ').Trim(), true);
        }

        /// <summary>
        /// On Template Name Browse Button Event Handler
        /// loads the selected template
        /// </summary>
        private void btnTmpltNameBrowse_Click(object sender, RoutedEventArgs e)
        {
            // The server returns the list of templates as IdNamePair items for the browse window.
            IdNamePair[] arrTemplates = (IdNamePair[])GlobalPref.CallServeRequest(TransMethods.GET_EDITEMPLATES).ReturnData;
            EDIData objEDIData;
            wndTemplateBrowse objWndBrowse = new wndTemplateBrowse();
            objWndBrowse.AllDocSet = arrTemplates.ToArray();
            if (objWndBrowse.ShowDialog() == true)
            {
                // The full template is fetched by the id picked in the browser and then loaded
                // into the screen, switching it to update mode.
                objEDIData = (EDIData)GlobalPref.CallServeRequest(TransMethods.GET_EDITEMPLATEDATA, objWndBrowse.TemplateId).ReturnData;
                SetData(objEDIData);
            }
        }

        /// <summary>
        /// On Save Button Event Handler
        /// save the values into the Database
        /// </summary>
        private void btnSave_Click(object sender, RoutedEventArgs e)
        {            
            bool bIsSave = true;//for saving & updating
            bool bValid = true;//for validating checks
            TransactionSetData objETData = new TransactionSetData();

            //validates whether required fields have data or not
            if (ValidateFields())
            {
                //Validates and check for grid whether all reqired checks fullfilled or not
                if (ValidateGrid(grdRepHdr, DivisionType.ReportHeader))
                {
                    //Validates and check for grid whether all reqired checks fullfilled or not
                    if (ValidateGrid(grdRepFtr, DivisionType.ReportFooter))
                    {
                        EDIData objEDIData = GetData();//gets entire template data
                        List<TransactionSetData> lstTrnSetData = new List<TransactionSetData>();

                        //Validates and check from 2nd tab to LastTab whether all reqired checks fullfilled or not
                        for (int i = 1; i < tabEDI.Items.Count; i++)
                        {
                            // The tab index is passed so the transaction set can number itself.
                            // Tab 0 is the Template tab, so the loop starts at 1.
                            objETData = (((tabEDI.Items[i] as MDITabItem).Content as grdTabItem).GetData(i));
                            // A TransactionSet of -1 marks a tab that failed its own checks.
                            // Saving stops at the first such tab, and objETData is left holding it
                            // for the error message.
                            if (objETData.TransactionSet == -1)
                            {
                                bIsSave = false;
                                break;
                            }
                            lstTrnSetData.Add(objETData);
                        }

                        if (bIsSave)//if all the above checks true saves/updates data
                        {                              
                            objEDIData.TransactionSetData = lstTrnSetData.ToArray();
                            //Assign whether Save/Update
                            if (btnSave.Content.ToString() == "Save")
                            {
                                objEDIData.TemplateId = 0;
                            }
                            else
                            {
                                objEDIData.TemplateId = m_iTemplateId;
                                if (FMessageBox.Show("Do you want to upadate this template?", "", MessageBoxButton.OKCancel, MessageBoxImage.Warning) == MessageBoxResult.Cancel)
                                {
                                    bValid = false;
                                }
                            }
                            if (bValid)
                            {
                                IdNamePair objRes = (IdNamePair)GlobalPref.CallServeRequest((TransMethods.SAVE_EDITEMPLATEDATA), objEDIData).ReturnData;
                                // The server reports failure as ID -1, with the error text in
                                // Name.
                                if (objRes.ID == -1)
                                {
                                    General.StatusBar.SetMessage(FStatusControl.ImageType.Failed, "Error while saving data", objRes.Name);
                                    return;
                                }
                                if (objEDIData.TemplateId == 0)
                                {
                                    m_iTemplateId = objRes.ID;
                                    btnSave.Content = "Update";
                                    btnDelete.IsEnabled = true;
                                }
                                General.StatusBar.SetMessage(FStatusControl.ImageType.Information, "Data saved successfully", "");
                            }
                        }
                        else
                        {                            
                            //shows error message whether set of Tran fields not filled from that tab
                            General.StatusBar.SetMessage(FStatusControl.ImageType.Failed, (objETData.DivisionWiseData != null) ? string.Format("fill tab{0} {1} fields properly", objETData.TransactionSetNumber, objETData.DivisionWiseData[0].DivisionType) : string.Format("fill tab{0} fields properly", objETData.TransactionSetNumber), "");
                            return;
                        }
                    }
                    else
                    {                        
                        //shows error message whether Report Footer Grid has no data
                        General.StatusBar.SetMessage(FStatusControl.ImageType.Failed, "Fill all Report Footer Grid Data", "");
                        return;
                    }
                }
                else
                {                    
                    //shows error message whether Report Header Grid has no data
                    General.StatusBar.SetMessage(FStatusControl.ImageType.Failed, "Fill all Report Header Grid Data", "");
                    return;
                }
            }
            else
            {                
                //shows error message whether required fields don't have data
                General.StatusBar.SetMessage(FStatusControl.ImageType.Failed, "Fill all Mandatory Fields", "");
                return;
            }
        }

        /// <summary>
        /// Gets Template data
        /// </summary>
        /// <returns>template data in EDIData object</returns>
        private EDIData GetData()
        {
            List<ReportData> lstReportData = new List<ReportData>();

            EDIData objEDI = new EDIData()
            {
                TemplateName = txtTmpltName.Text,
                TemplateFormat = (TemplateFormat)cmbTmpltFormat.SelectedIndex,
                FileName = txtFileName.Text,
                FieldSeparator = Convert.ToChar(txtFldSeptr.Text),
                IsDontStartNewLine = (bool)chkDontStartNewLine.IsChecked,
                LineSeparator = txtLnSepetr.Text,
                FileNameFormat = m_FileNameFormat.ToArray(),
            };

            //Assigns ExportOption value
            for (int i = 0; i < grpExpOptions.Children.Count; i++)
            {
                if ((grpExpOptions.Children[i] as RadioButton).IsChecked == true)
                {
                    // The enum value is the radio button's position in the WrapPanel (File 0, FTP
                    // 1, Email 2), so reordering the buttons changes the stored export option.
                    objEDI.ExportOptions = (EDIExportOptions)i;
                    break;
                }
            }

            //Assigns FilePath or FTP or Email depend on the option chosen
            if (rbFile.IsChecked == true)
            {
                objEDI.FilePath = txtFilePath.Text;
            }
            else if (rbFTP.IsChecked == true)
            {
                objEDI.Server = txtServer.Text;
                objEDI.LoginId = txtLoginId.Text;
                objEDI.LoginPwd = txtPsw.Text;
                objEDI.SMSUrl = txtSMSURL.Text;
            }
            else
            {
                objEDI.EmailId = txtEmailId.Text;
            }
            
            //Gets Report Data
            lstReportData.Add(GetGriData(grdRepHdr, DivisionType.ReportHeader));
            lstReportData.Add(GetGriData(grdRepFtr, DivisionType.ReportFooter));

            //Binds to EDIData object
            objEDI.ReportSectionData = lstReportData.ToArray();
            
            return objEDI;
        }
        /// <summary>
        /// Gets GridData
        /// </summary>
        /// <param name="fgrd">Header/Footer Grid</param>
        /// <param name="objDivtype">Enum type ReportHeader/ReportFooter</param>
        /// <returns></returns>
        private ReportData GetGriData(FGrid fgrd, DivisionType objDivtype)
        {
            ReportData objReportData = new ReportData();
            objReportData.DivisionType = objDivtype;
            List<TranGridInfo> lstTranGridInfo = new List<TranGridInfo>();
            TranGridInfo objTranGridInfo;

            //Gets data till last row but one because of empty row with DivType attached to the Grid
            for(int iRowIndex = 0;iRowIndex < fgrd.GridRows - 1; iRowIndex++)
            {
                objTranGridInfo = new TranGridInfo();
                //Gets Field Type
                if (objDivtype == DivisionType.ReportHeader)
                {
                    objTranGridInfo.FieldType = Convert.ToInt32(cmbReportHeader.SelectedValue);
                }
                else
                {
                    objTranGridInfo.FieldType = Convert.ToInt32(cmbReportFooter.SelectedValue);
                }
                //Gets Field Value
                if (fgrd.GetText(iRowIndex, 1) != null)
                {
                    objTranGridInfo.FieldValue = fgrd.GetText(iRowIndex, 1).ToString();
                }
                //Get Length
                objTranGridInfo.Length = Convert.ToInt32(fgrd.GetText(iRowIndex, 2));                
                //Gets Transform data
                objTranGridInfo.Transform = GetTransformData(iRowIndex, objDivtype);

                lstTranGridInfo.Add(objTranGridInfo);   
            }
            //Binds to ReportData object
            objReportData.TranGridInfo = lstTranGridInfo.ToArray();
            return objReportData;
        }
        /// <summary>
        /// Gets Tarnsform data
        /// </summary>
        /// <param name="iRowIndex">row Index of the grid</param>
        /// <param name="objDivtype">Enum type ReportHeader/ReportFooter</param>
        /// <returns></returns>
        private TransformData GetTransformData(Int32 iRowIndex, DivisionType objDivtype)
        {
            foreach (IdNamePair objIpn in m_lstTransformData)
            {
                if (objIpn.ID == iRowIndex && objIpn.Name == objDivtype.ToString())
                {
                    return (TransformData)objIpn.Tag;
                }
            }
            return null;
        }

        /// <summary>
        /// checks whether all the mandatory fields are filled or not
        /// </summary>
        /// <returns>boolean for data available or not for required checks</returns>
        private bool ValidateFields()
        {
            bool boolExpOption = false;

            if (txtTmpltName.Text.Trim() == "") { return false; }
            if (cmbTmpltFormat.SelectedIndex < 0) { return false; }
            if (txtFileName.Text.Trim() == "") { return false; }
            if (txtFldSeptr.Text.Trim() == "") { return false; }
            if (txtLnSepetr.Text.Trim() == "") { return false; }

            for (int i = 0; i < grpExpOptions.Children.Count; i++)
            {
                if ((grpExpOptions.Children[i] as RadioButton).IsChecked == true)
                {
                    boolExpOption = true;
                }
            }

            if (boolExpOption == false) { return false; }

            if (rbFile.IsChecked == true)
            {
                if (txtFilePath.Text.Trim() == "") { return false; }
            }
            else if (rbFTP.IsChecked == true)
            {
                if (txtServer.Text.Trim() == "" || txtLoginId.Text.Trim() == ""
                    || txtPsw.Text.Trim() == "" || txtSMSURL.Text.Trim() == "")
                {
                    return false;
                }
            }
            else
            {
                if (txtEmailId.Text.Trim() == "") { return false; }
            }

            return true;
        }
        /// <summary>
        /// checks whether all the mandatory fields are filled or not
        /// </summary>
        /// <param name="fgrd">Header/Footer Grid</param>
        /// <param name="objDivtype">Enum type ReportHeader/ReportFooter</param>
        /// <returns>boolean for data available or not for required checks</returns>
        private bool ValidateGrid(FGrid fgrd, DivisionType objDivtype)
        {
            //if grid row Count = 1 ie always one row (empty again)
            if (fgrd.GridRows == 1)
            {
                return false;
            }
            //Validates for Fields type column
            for (int i = 0; i < fgrd.GridRows - 1; i++)
            {
                // Only the Field Type column is required. Value, Length and Transform may be left
                // empty.
                if (fgrd.GetText(i, 0) == null)
                {
                    return false;
                }
            }
            return true;
        }
        /// <summary>
        /// checks whether transform data exists for the given row
        /// </summary>
        /// <param name="iRowIndex">row Index of the grid</param>
        /// <param name="objDivtype">Enum type ReportHeader/ReportFooter</param>
        /// <returns></returns>
        private bool ValidateTransforms(Int32 iRowIndex, DivisionType objDivtype)
        {
            bool bIsValidate = false;
            foreach (IdNamePair objIpn in m_lstTransformData)
            {
                if (objIpn.ID == iRowIndex && objIpn.Name == objDivtype.ToString())
                {
                    bIsValidate = true;
                }
            }
            return bIsValidate;
        }

        /// <summary>
        /// Sets the objEDI object to EDI UI
        /// </summary>
        /// <param name="objEDI">EDIdata</param>
        private void SetData(EDIData objEDI)
        {
            // Transform entries are cleared before SetGridData repopulates them from the loaded
            // rows, so entries from a previous template don't survive.
            m_lstTransformData.Clear();
            btnDelete.IsEnabled = true;

            m_iTemplateId = objEDI.TemplateId;
            txtTmpltName.Text = objEDI.TemplateName;
            cmbTmpltFormat.SelectedIndex = (int)objEDI.TemplateFormat;
            txtFileName.Text = objEDI.FileName;
            txtFldSeptr.Text = objEDI.FieldSeparator.ToString();
            chkDontStartNewLine.IsChecked = objEDI.IsDontStartNewLine;
            txtLnSepetr.Text = objEDI.LineSeparator;

            m_FileNameFormat = objEDI.FileNameFormat.ToList();
            (grpExpOptions.Children[(int)objEDI.ExportOptions] as RadioButton).IsChecked = true;

            if (rbFile.IsChecked == true)
            {
                txtFilePath.Text = objEDI.FilePath;
            }
            else if (rbFTP.IsChecked == true)
            {
                txtServer.Text = objEDI.Server;
                txtLoginId.Text = objEDI.LoginId;
                txtPsw.Text = objEDI.LoginPwd;
                txtSMSURL.Text = objEDI.SMSUrl;
            }
            else
            {
                txtEmailId.Text = objEDI.EmailId;
            }

            // Sorting by DivisionType puts ReportHeader at index 0 and ReportFooter at index 1.
            // This relies on both sections being present and on header sorting before footer.
            objEDI.ReportSectionData = objEDI.ReportSectionData.OrderBy(p => p.DivisionType).ToArray();
            SetGridData(grdRepHdr,objEDI.ReportSectionData[0].TranGridInfo,objEDI.ReportSectionData[0].DivisionType);
            SetGridData(grdRepFtr,objEDI.ReportSectionData[1].TranGridInfo,objEDI.ReportSectionData[1].DivisionType);

            // Only the Template tab is kept, so transaction set i is rebuilt in tab i + 1.
            Object objTabItem = tabEDI.Items[0];
            tabEDI.Items.Clear();
            tabEDI.Items.Add(objTabItem);

            for (int i = 0; i < objEDI.TransactionSetData.Length; i++)
            {
                AddTab();
                ((tabEDI.Items[i + 1] as MDITabItem).Content as grdTabItem).SetData(objEDI.TransactionSetData[i]);
            }

            btnSave.Content = "Update";
        }
        /// <summary>
        /// Sets the data according to selected template
        /// </summary>
        /// <param name="objFgrd">FGrid</param>
        /// <param name="objTranGridInfo">TranGridInfo array object</param>
        /// <param name="objDivisionType">Division Type object</param>
        public void SetGridData(FGrid objFgrd, TranGridInfo[] objTranGridInfo, DivisionType objDivisionType)
        {
            //Delets all rows
            for (int i = objFgrd.GridRows - 1; i >= 0; i--)
            {
                objFgrd.DeleteRow(i);
            }

            for (int i = 0; i < objTranGridInfo.Length; i++)
            {
                objFgrd.AddRowToGrid();
            }

            for (int i = 0; i < objTranGridInfo.Length; i++)
            {
                //Sets Transaction field names according to the Object
                if (objDivisionType == DivisionType.ReportHeader)
                {
                    // The combo box acts as an id-to-name lookup: selecting by FieldType lets its
                    // Text supply the name shown in the cell.
                    cmbReportHeader.SelectedValue = objTranGridInfo[i].FieldType;
                    objFgrd.SetCellText(i, 0, cmbReportHeader.Text, true);
                }
                else
                {
                    cmbReportFooter.SelectedValue = objTranGridInfo[i].FieldType;
                    objFgrd.SetCellText(i, 0, cmbReportFooter.Text, true);
                }
                
                objFgrd.SetCellText(i, 1, objTranGridInfo[i].FieldValue, true);
                objFgrd.SetCellText(i, 2, objTranGridInfo[i].Length, true);

                if (objTranGridInfo[i].Transform != null)
                {
                    // Transforms are re-registered under the new row index and division so
                    // btnTransformClick and GetTransformData can find them.
                    m_lstTransformData.Add(new IdNamePair(i, objDivisionType.ToString(), objTranGridInfo[i].Transform));
                }
            }
        }

        /// <summary>
        /// for deleting the template data from the EDIMaster
        /// </summary>
        private void btnDelete_Click(object sender, RoutedEventArgs e)
        {
            if (FMessageBox.Show("Do you want to delete this template?", "", MessageBoxButton.OKCancel, MessageBoxImage.Warning) == MessageBoxResult.OK)
            {
                IdNamePair objRes = (IdNamePair)GlobalPref.CallServeRequest((TransMethods.DELETE_EDITEMPLATEDATA), m_iTemplateId).ReturnData;
                if (objRes.ID == -1)
                {
                    General.StatusBar.SetMessage(FStatusControl.ImageType.Failed, "Error while deleting data", "");
                    return;
                }
                General.StatusBar.SetMessage(FStatusControl.ImageType.Information, "Data Deleted successfully", "");
                // After a successful delete the screen is reset, because the deleted id must not
                // be reused for an update.
                RefreshData();
            }
            else
            {
                return;
            }
        }
        /// <summary>
        /// Resets values to the EDI UI
        /// </summary>
        private void RefreshData()
        {
            btnSave.Content = "Save";
            btnDelete.IsEnabled = false;

            txtTmpltName.Text = "";
            cmbTmpltFormat.SelectedIndex = -1;
            txtFileName.Text = "";
            txtFldSeptr.Text = "";
            txtLnSepetr.Text = "";
            chkDontStartNewLine.IsChecked = false;
            txtFilePath.Text = "";
            txtServer.Text = "";
            txtLoginId.Text = "";
            txtPsw.Text = "";
            txtSMSURL.Text = "";
            txtEmailId.Text = "";
            
            for (int i = 0; i < grpExpOptions.Children.Count; i++)
            {
                (grpExpOptions.Children[i] as RadioButton).IsChecked = false;
            }
            //Deletes Report Header Grid
            for (int i = grdRepHdr.GridRows - 1; i >= 0; i--)
            {
                grdRepHdr.DeleteRow(i);
            }
            //Deletes Report Footer Grid
            for (int i = grdRepFtr.GridRows - 1; i >= 0; i--)
            {
                grdRepFtr.DeleteRow(i);
            }
            //Clears all tabs from 1st
            Object objTabItem = tabEDI.Items[0];
            tabEDI.Items.Clear();
            tabEDI.Items.Add(objTabItem);
            AddTab();

            // A template id of 0 together with the "Save" caption puts the screen back into create
            // mode.
            m_iTemplateId = 0;
            m_lstTransformData.Clear();
            m_FileNameFormat.Clear();            
        }

        /// <summary>
        /// Event handler for the rb button check change
        /// </summary>
        private void rb_Checked(object sender, RoutedEventArgs e)
        {
            //Assigns Export by File
            if((sender as RadioButton).Name.ToString() == "rbFile")
            {
                grdFilePath.Visibility = Visibility.Visible;
                grdFTP.Visibility = Visibility.Collapsed;
                grdEmail.Visibility = Visibility.Collapsed;
            }
            //Assigns Export by FTP
            else if((sender as RadioButton).Name.ToString() == "rbFTP")
            {
                grdFilePath.Visibility = Visibility.Collapsed;
                grdFTP.Visibility = Visibility.Visible;
                grdEmail.Visibility = Visibility.Collapsed;
            }
            //Assigns Export by Email
            else if ((sender as RadioButton).Name.ToString() == "rbEmail")
            {
                grdFilePath.Visibility = Visibility.Collapsed;
                grdFTP.Visibility = Visibility.Collapsed;
                grdEmail.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// Opens wndEDISchedule window
        /// </summary>
        private void btnAutoSchdlr_Click(object sender, RoutedEventArgs e)
        {
            wndEDISchedule objWndEDISchdle = new wndEDISchedule();
            if (m_objEDISchedule != null)
            {
                objWndEDISchdle.set(m_objEDISchedule);
            }
            if (objWndEDISchdle.ShowDialog() == true)
            {
                // The schedule is held in memory and is handed back to the window the next time it
                // is opened.
                m_objEDISchedule = objWndEDISchdle.get();
            }
        }

    }
}
