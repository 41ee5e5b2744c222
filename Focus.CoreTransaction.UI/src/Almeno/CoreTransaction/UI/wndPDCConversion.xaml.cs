/*
 * Drives a popup that lists post-dated cheque documents in a grid and lets the user map each one
 * to a converted voucher type, an optional bank account, a prefix and two voucher-number/date
 * flags. On first load the window builds the grid columns, then fetches rows from the core
 * transaction service and shows them sorted by the high byte of PDCDocNo. Cell enter and leave
 * handlers limit which converted voucher types a row may take, based on the high byte of its
 * source type. OK validates the selected rows and saves the mapping for the whole grid through the
 * service. It then packs the header controls and selected rows into a parameter list, raises
 * OnOkClick and closes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows;
using FControls;
using Focus.Common.DataStructs;
using Focus.CoreTransaction.DataStructs;
using Focus.Masters.DataStructs;
using Focus.Masters.UI;
using Focus.TranSettings.DataStructs;
using Focus.Conn;

namespace Focus.CoreTransaction.UI
{
    /// <summary>
    /// Interaction logic for wndPDCConversion.xaml
    /// </summary>
    public partial class wndPDCConversion : FControls.FPopupWindow
    {
        #region Constructor
        /// <summary>
        /// The action ids are stored before EnableDisableButtons runs, because LoadActions reads
        /// m_arrActionId to decide whether OK is enabled; strScreenName is set afterwards and
        /// becomes the caption of every message box.
        /// </summary>
        public wndPDCConversion(int[] arrActionId)
        {
            InitializeComponent();
            m_arrActionId = arrActionId;
            EnableDisableButtons();
            strScreenName = "PDC Conversion";

        }
        #endregion

        #region Event Handlers
        private void CustomWindow_Loaded(object sender, RoutedEventArgs e)
        {
            // The flag lets the setup below run once, so columns and the CellEnter/CellLeave
            // handlers are not added a second time if Loaded is raised again.
            if (!m_bIsLoaded)
            {
                m_bIsLoaded = true;
                // Columns must exist before BindGridData assigns data. The indexes used in this
                // class follow the order they are added: Select, PDCDocNo, PDCDocName,
                // ConvertedDocNo, BankId, Prefix, chkVoucherNo, chkVoucherDate.
                CreateColumnsinPDCGrid();
                BindGridData();
                // Prefix is editable only while Reassign is ticked; BindGridData may already have
                // ticked it when a returned row carried a non-empty prefix.
                grdPDC.Columns[5].ReadOnly = chkReassign.IsChecked == false ? true : false;
                // The header bank picker is hidden, but its SelectedID is still sent to the caller
                // on OK.
                optBank.Visibility = Visibility.Collapsed;
                lblBank.Visibility = Visibility.Collapsed;
                dtDate.Focus();
                
            }

        }

        private void btnClear_Click(object sender, RoutedEventArgs e)
        {
            // Resets the header dates to today in the user's calendar type and disables the post
            // date, matching an unticked Post On box.
            dtDate.Date = new Date().GetToday(GlobalPref.CalenderType).Value;
            chkPostOn.IsChecked = false;
            dtPostDate.IsEnabled = false;
            chkReassign.IsChecked = false;
            dtPostDate.Date = new Date().GetToday(GlobalPref.CalenderType).Value;
            optBank.SelectedID = -1;
            
            // Clears selection and the conversion mapping on every row object in place; BankId,
            // PDCDocNo and the voucher flags keep their values.
            PDCConversionDetails[] arrObj = grdPDC.DataSource.OfType<PDCConversionDetails>().ToArray();
            if (arrObj != null)
            {
                grdPDC.DataSource = arrObj.Select(p =>
                    {
                        p.Select = false;
                        p.ConvertedDocNo = 0;
                        p.ConvertedDocName = string.Empty;
                        p.Prefix = string.Empty;
                        return p;
                    }).ToArray();
                // Rebinds so the grid shows the values changed directly on the row objects.
                grdPDC.DataBind();
            }
        }
       
        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Validation runs in a fixed order: at least one selected row, a consistent
                // voucher-number flag, a converted document on every selected row, then a bank on
                // every selected row when reverse posting is on. The first failure shows a message
                // and leaves the window open.
                PDCConversionDetails[] arrPdcDet = grdPDC.DataSource.OfType<PDCConversionDetails>().ToArray();
                PDCConversionDetails[] arrtemp;
                int intCnt;
                // Copies bank and converted document text and id from grid columns 4 and 3 back
                // into each row, so the objects hold the option cells' current values, including
                // cells cleared by grdPDC_CellLeave.
                for (int i = 0; i < arrPdcDet.Count(); i++)
                {
                    arrPdcDet[i].BankText = Convert.ToString(grdPDC.GetText(i, 4));
                    arrPdcDet[i].BankId = Convert.ToInt32(grdPDC.GetValue(i, 4));
                    arrPdcDet[i].ConvertedDocName = Convert.ToString(grdPDC.GetText(i, 3));
                    arrPdcDet[i].ConvertedDocNo = Convert.ToInt32(grdPDC.GetValue(i, 3));
                }
                arrtemp = arrPdcDet.Where(p => p.Select).ToArray();
                intCnt = 0;

                if (arrtemp.Length == 0)
                {
                    FMessageBox.Show(GlobalPref.GetResourceValueResx("msgSelectOnerow_PDC").ToString(), strScreenName, MessageBoxButton.OK, MessageBoxImage.Asterisk);
                    return;
                }
                else
                {
                    // Counts selected rows whose voucher-number flag is ticked.
                    intCnt = arrtemp.Where(q => q.chkVoucherNo).ToArray().Length;
                }
                // The flag must be ticked on all selected rows or on none. For example, with 3
                // selected rows a count of 0 or 3 passes, while 1 or 2 stops here.
                if ((intCnt != 0) && (intCnt != arrtemp.Length))
                {
                    FMessageBox.Show(GlobalPref.GetResourceValueResx("msgSelVoucherNo_PDC").ToString(), strScreenName, MessageBoxButton.OK, MessageBoxImage.Asterisk);
                    return;
                }
                // m_bSelect is recomputed here from the rows, so values left by grdPDC_CellLeave
                // or BindGridData do not affect this check; a single selected row with
                // ConvertedDocNo 0 fails the whole OK.
                if (arrtemp.Count(p => p.ConvertedDocNo != 0) == arrtemp.Length)
                {
                    m_bSelect = true;
                }
                else
                {
                    m_bSelect = false;
                }
                if (!m_bSelect)
                {
                    FMessageBox.Show(GlobalPref.GetResourceValueResx("msgInvalidMapping_PDC").ToString(), strScreenName, MessageBoxButton.OK, MessageBoxImage.Asterisk);
                    return;
                }
                if (m_bReversePosting)
                {
                    // Walks every row but rejects only selected ones whose BankId is zero or
                    // negative.
                    for (int j = 0; j < arrPdcDet.Count(); j++)
                    {
                        if (arrPdcDet[j].BankId <= 0 && arrPdcDet[j].Select)
                        {
                            FMessageBox.Show(GlobalPref.GetResourceValueResx("msgSelectReversePostin_PDC").ToString(), strScreenName, MessageBoxButton.OK, MessageBoxImage.Asterisk);
                            return;
                        }
                    }
                }
                // Saves the mapping for every grid row, not only the selected ones.
                SavePDCMappingDetails(arrPdcDet);

                // Entries are keyed by control name, with fixed keys for the selected rows, the
                // reverse-posting setting and the action ids; the check boxes are normalised so
                // that a null state is sent as false.
                lstParam.Add(new IdNamePair { Name = dtDate.Name, Tag = dtDate.Date });
                lstParam.Add(new IdNamePair { Name = chkPostOn.Name, Tag = chkPostOn.IsChecked == true ? true : false });
                lstParam.Add(new IdNamePair { Name = dtPostDate.Name, Tag = dtPostDate.Date });
                lstParam.Add(new IdNamePair { Name = "Data", Tag = arrtemp });
                lstParam.Add(new IdNamePair { Name = chkReassign.Name, Tag = chkReassign.IsChecked == true ? true : false });
                lstParam.Add(new IdNamePair { Name = "IsReversePosting", Tag = m_bReversePosting });
                lstParam.Add(new IdNamePair { Name = optBank.Name, Tag = optBank.SelectedID });
                lstParam.Add(new IdNamePair { Name = "Actions", Tag = m_arrActionId });
                // Subscribers receive the PDC screen id and the document reassignment menu id
                // along with the parameter list; the window closes whether or not anyone
                // subscribed.
                if (this.OnOkClick != null)
                {
                    this.OnOkClick((int)FIntializeLedgerOpBalScreens.PDCScreen, (int)Menus.FMPDCDocumentReassignment, lstParam);
                }
                this.Close();
                
            }
            catch (Exception ex)
            {
                // Any exception raised above, including one from an OnOkClick handler, is shown
                // here and the window stays open.
                FMessageBox.Show(ex.Message, strScreenName, MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
        
        private void btnSelectAll_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Sets Select on every row object and rebinds; the other columns are left
                // untouched.
                PDCConversionDetails[] arrObj = grdPDC.DataSource.OfType<PDCConversionDetails>().ToArray();
                if (arrObj != null)
                {
                    grdPDC.DataSource = arrObj.Select(p =>
                    {
                        p.Select = true;
                        return p;
                    }).ToArray();
                    grdPDC.DataBind();
                }
            }
            catch (Exception ex)
            {
                FMessageBox.Show(ex.Message, strScreenName, MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        private void btnUnSelectAll_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Mirror of btnSelectAll_Click that clears Select on every row.
                PDCConversionDetails[] arrObj = grdPDC.DataSource.OfType<PDCConversionDetails>().ToArray();
                if (arrObj != null)
                {
                    grdPDC.DataSource = arrObj.Select(p =>
                    {
                        p.Select = false;
                        return p;
                    }).ToArray();
                    grdPDC.DataBind();

                }
            }
            catch (Exception ex)
            {
                FMessageBox.Show(ex.Message, strScreenName, MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void grdPDC_CellLeave(object Sndr, FGrid.CellLeaveEventArgs e)
        {
            try
            {
                // Only the converted-document column, index 3, is validated when the user leaves a
                // cell.
                if (e.ColumnIndex == 3)
                {
                    m_bSelect = false;
                    // Column 1 holds the hidden PDCDocNo, treated as the source voucher type; the
                    // option cell in column 3 yields the chosen target voucher type id.
                    int sourceDocType = Convert.ToInt32(grdPDC[e.RowIndex, 1]);
                    int targetDocType = Convert.ToInt32(grdPDC.GetValue(e.RowIndex, 3));
                    // An empty choice is accepted here; btnOk_Click later rejects it for selected
                    // rows.
                    if (targetDocType == 0)
                    {
                        m_bSelect = true;
                        return;
                    }
                    else if ((sourceDocType & 0xff00) == 0x1700 && (targetDocType & 0xff00) != 0x1200)
                    {
                        // The pairing rule compares only the high byte. A source in the 0x17 group
                        // needs a target in the 0x12 group: source 0x1705 with target 0x1203
                        // passes, while target 0x1303 is cleared here and a message is shown.
                        grdPDC.SetCellText(e.RowIndex, e.ColumnIndex, "", true);
                        FMessageBox.Show(GlobalPref.GetResourceValueResx("msgCheckDocType_PDC").ToString(), strScreenName, MessageBoxButton.OK, MessageBoxImage.Error);
                    }
                    else if ((sourceDocType & 0xff00) == 0x1C00 && (targetDocType & 0xff00) != 0x1300)
                    {
                        // Same clearing and message for a source in the 0x1C group whose target is
                        // outside the 0x13 group.
                        grdPDC.SetCellText(e.RowIndex, e.ColumnIndex, "", true);
                        FMessageBox.Show(GlobalPref.GetResourceValueResx("msgCheckDocType_PDC").ToString(), strScreenName, MessageBoxButton.OK, MessageBoxImage.Error);
                    }
                    else
                    {
                        // Sources outside both groups accept any target.
                        m_bSelect = true;
                    }
                }
            }
            catch (Exception ex)
            {
                FMessageBox.Show(ex.Message, strScreenName, MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        #endregion

        #region Constants
        /// <summary>
        /// Guards the one-time setup in CustomWindow_Loaded.
        /// </summary>
        bool m_bIsLoaded = false;
        /// <summary>
        /// Written by BindGridData, grdPDC_CellLeave and btnOk_Click; only btnOk_Click reads it,
        /// right after recomputing it.
        /// </summary>
        bool m_bSelect = false;
        int[] m_arrActionId;
        /// <summary>
        /// Read from the voucher posting preferences when the window is constructed. It decides
        /// whether the Bank column is editable and whether OK demands a bank on each selected row.
        /// </summary>
        bool m_bReversePosting = Convert.ToBoolean(Preference.GetValue(GlobalPref.Preferences, PreferenceCategories.VoucherPosting, (int)PreferenceFields.ReversePosting));
        /// <summary>
        /// Starts as one empty row, which is sent as the request argument to GetPDCDetails and then
        /// replaced by the rows that come back.
        /// </summary>
        PDCConversionDetails[] m_arrPDCConversionDet = new PDCConversionDetails[] { new PDCConversionDetails() };
        /// <summary>
        /// Filled by btnOk_Click and handed to OnOkClick subscribers.
        /// </summary>
        List<IdNamePair> lstParam = new List<IdNamePair>();
        string strScreenName = string.Empty;
        #endregion


        #region Utilities
        /// <summary>
        /// OK is enabled only when the caller's action ids include the Management action.
        /// </summary>
        void EnableDisableButtons()
        {
            btnOk.IsEnabled = LoadActions(MenuActions.Management);

        }


        /// <summary>
        /// Returns true when ActionId appears at least once in m_arrActionId; duplicate ids make no
        /// difference.
        /// </summary>
        bool LoadActions(MenuActions ActionId)
        {
            return m_arrActionId.Where(p => p == (int)ActionId).Count() > 0;
        }

        #endregion

        #region Service Handlers

        /// <summary>
        /// Sends all rows with the log id to the core transaction service. A false status shows the
        /// service's message, and exceptions are shown as well, so neither reaches btnOk_Click.
        /// </summary>
        private void SavePDCMappingDetails(PDCConversionDetails[] arrobjPdcDet)
        {
            try
            {
                Output objOutput = Connection.CallServeRequest(ServiceType.CoreTransaction, new object[] { CoreTransactionsMethods.SavePDCMappingDetails, arrobjPdcDet, GlobalPref.LogId });
                if (!Convert.ToBoolean(objOutput.Status))
                {
                    FMessageBox.Show(objOutput.Message, strScreenName, MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }

            catch (Exception ex)
            {
                FMessageBox.Show(ex.Message, strScreenName, MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        #endregion

        #region DAL
        /// <summary>
        /// Requests rows for the current language and log id, keeps them in m_arrPDCConversionDet
        /// and shows them ordered by PDCDocNo &amp; 0xFF00. This groups rows by the high byte of
        /// their type, while OrderBy keeps the service's order within each group. A false status
        /// shows the service message and leaves the placeholder row.
        /// </summary>
        private void BindGridData()
        {
            try
            {
                Output objOutput = Connection.CallServeRequest(ServiceType.CoreTransaction, new object[] { CoreTransactionsMethods.GetPDCDetails, m_arrPDCConversionDet, GlobalPref.LanguageId, GlobalPref.LogId });
                if (Convert.ToBoolean(objOutput.Status))
                {
                    if (objOutput.ReturnData != null)
                    {
                        m_arrPDCConversionDet = objOutput.ReturnData as PDCConversionDetails[];
                        // m_bSelect becomes true when at least one returned row already has a
                        // converted document.
                        if (m_arrPDCConversionDet.Where(p => p.ConvertedDocNo == 0).Count() != m_arrPDCConversionDet.Count())
                        {
                            m_bSelect = true;
                        }
                        if (objOutput.ReturnData != null)
                        {
                            grdPDC.DataSource = (objOutput.ReturnData as PDCConversionDetails[]).OrderBy(p => p.PDCDocNo & 0xFF00).ToArray();
                            grdPDC.DataBind();
                        }
                        else
                        {
                            grdPDC.DataSource = new PDCConversionDetails[] { new PDCConversionDetails() };
                            grdPDC.DataBind();
                        }
                        // If any row has a null prefix, Reassign is left as it is, even when other
                        // rows carry a prefix.
                        if (m_arrPDCConversionDet.Where(p => p.Prefix == null).Count() > 0)
                        {
                            return;
                        }
                        if (m_arrPDCConversionDet.Where(p => p.Prefix != null).Count() > 0)
                        {
                            // Ticks Reassign when at least one row already has a non-empty prefix,
                            // so CustomWindow_Loaded then makes the Prefix column editable.
                            if (m_arrPDCConversionDet.Where(p => p.Prefix.Length > 0).Count() > 0)
                            {
                                chkReassign.IsChecked = true;
                            }
                        }
                    }
                }
                else
                {
                    FMessageBox.Show(objOutput.Message, strScreenName, MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
            catch (Exception ex)
            {
                FMessageBox.Show(ex.Message, strScreenName, MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
        #endregion

        #region Grid
        /// <summary>
        /// Column order matters, because other methods address columns by index: 1 for PDCDocNo, 3
        /// for the converted document, 4 for the bank and 5 for the prefix.
        /// </summary>
        void CreateColumnsinPDCGrid()
        {
            try
            {
                GridColumnDetails objFixedColumnDetails = new GridColumnDetails()
                 {   
                     HeaderText = GlobalPref.GetResourceValueResx("lblSelect_PDC").ToString(),
                     DataPropertyname = "Select",
                     ColumnType = GridColumnType.CheckBox,
                     DataType = ColumnDataType.Bool,
                     Width  = 40
                 };

                grdPDC.AddColumnToGrid(objFixedColumnDetails);

                // PDCDocNo is hidden but still read by both cell handlers as the row's source
                // type.
                objFixedColumnDetails = new GridColumnDetails()
                 {
                     
                     DataPropertyname = "PDCDocNo",
                     ColumnType = GridColumnType.Custom,
                     DataType = ColumnDataType.Numeric,
                     Hidden = true,
                     Width=70
                 };

                grdPDC.AddColumnToGrid(objFixedColumnDetails);

                objFixedColumnDetails = new GridColumnDetails()
                 {
                     Name = "PDCDocName",
                     HeaderText = GlobalPref.GetResourceValueResx("lblDoc_PDC").ToString(),
                     DataPropertyname = "PDCDocName",
                     ColumnType = GridColumnType.Custom,
                     DataType = ColumnDataType.String,
                     ReadOnly = true,
                     Width = 150
                 };

                grdPDC.AddColumnToGrid(objFixedColumnDetails);

                // Lists voucher types from the company's current-year voucher table. Each type
                // shows the alias for the user's language when one exists and the base name
                // otherwise, and grdPDC_CellEnter narrows the list per row.
                objFixedColumnDetails = new GridColumnDetails()
                 {
                     Name = "ConvertedDocument",
                     HeaderText = GlobalPref.GetResourceValueResx("lblConvDoc_PDC").ToString(),
                     DataPropertyname = "ConvertedDocNo",
                     ColumnType = GridColumnType.Option,
                     OptType = OptionControlType.Voucher,
                     DataType = ColumnDataType.Numeric,
                     TableView = string.Format(@"cCore_Vouchers_{0} v 
                                Join
                                        (
	                                        SELECT iVoucherType iVT, sVoucherNameAlias, ISNULL(sVoucherNameAlias, sName) sLName from cCore_Vouchers_{0} v1 
	                                        Left Join 
	                                        (
		                                        SELECT iVoucherId, sVoucherName sVoucherNameAlias FROM cCore_VouchersLanguage_{0} WHERE iLanguageId = {1}
	                                        ) l
	                                        On v1.iVoucherType = l.iVoucherId
                                        )a
                                        ON v.iVoucherType = a.iVT ", FConvert.GetYearId(GlobalPref.CompId), GlobalPref.LanguageId),
                     PrimaryColumn = "iVoucherType",
                     DisplayColumn = "sLName",
                     Width = 200
                 };

                grdPDC.AddColumnToGrid(objFixedColumnDetails);

                // Offers account masters filtered to account type 2; the column is editable only
                // when reverse posting is on.
                objFixedColumnDetails = new GridColumnDetails()
                 {
                     Name = "Bank",
                     HeaderText = GlobalPref.GetResourceValueResx("lblBank_PDC").ToString(),
                     DataPropertyname = "BankId",
                     ColumnType = GridColumnType.Option,
                     OptType = OptionControlType.Master,
                     DataType = ColumnDataType.Numeric,
                     MasterTypeId = (int)global::Focus.Common.DataStructs.MasterType.Account,
                     Filter = " a.iAccountType=2 ",
                     PrimaryColumn = "iMasterId",
                     DisplayColumn = "sName",
                     ReadOnly = m_bReversePosting ? false : true,
                     Width = 200
                 };

                grdPDC.AddColumnToGrid(objFixedColumnDetails);

                // Prefix takes up to 3 characters. Although ReadOnly is false here,
                // CustomWindow_Loaded and chkReassign_Click switch it through Columns[5].
                objFixedColumnDetails = new GridColumnDetails()
                 {
                     Name = "DocPrefix",
                     HeaderText = GlobalPref.GetResourceValueResx("lblPrefix_PDC").ToString(),
                     DataPropertyname = "Prefix",
                     ColumnType = GridColumnType.Custom,
                     DataType = ColumnDataType.String,
                     TextLength = 3,
                     ReadOnly = false,
                     Width = 180
                 };

                grdPDC.AddColumnToGrid(objFixedColumnDetails);

                objFixedColumnDetails = new GridColumnDetails()
                 {
                     HeaderText = GlobalPref.GetResourceValueResx("chkVoucherNo_PDC").ToString(),
                     DataPropertyname = "chkVoucherNo",
                     ColumnType = GridColumnType.CheckBox,
                     DataType = ColumnDataType.Bool,
                     Width = 90
                 };

                grdPDC.AddColumnToGrid(objFixedColumnDetails);

                objFixedColumnDetails = new GridColumnDetails()
                 {
                     HeaderText = GlobalPref.GetResourceValueResx("chkVoucherDate_PDC").ToString(),
                     DataPropertyname = "chkVoucherDate",
                     ColumnType = GridColumnType.CheckBox,
                     DataType = ColumnDataType.Bool,
                     Width = 90
                 };

                grdPDC.AddColumnToGrid(objFixedColumnDetails);

                grdPDC.RowHeaderVisible = true;
                // Running this method again would add the columns and both handlers a second time,
                // which is why CustomWindow_Loaded guards it. The placeholder row keeps the grid
                // bound until BindGridData replaces it.
                grdPDC.CellEnter += new FGrid.CellEnterEventHandler(grdPDC_CellEnter);
                grdPDC.CellLeave += new FGrid.CellLeaveEventHandler(grdPDC_CellLeave);
                grdPDC.DataSource = new PDCConversionDetails[] { new PDCConversionDetails() };
                grdPDC.DataBind();
            }
            catch (Exception ex)
            {
                FMessageBox.Show(ex.Message, strScreenName, MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
        #endregion

        /// <summary>
        /// Before the converted-document option is used, sets its filter from the row's hidden
        /// source type. The 0x1C group is offered only 0x13 voucher types and the 0x17 group only
        /// 0x12 types, matching the checks in grdPDC_CellLeave.
        /// </summary>
        private void grdPDC_CellEnter(object sender, FGrid.CellEnterEventArgs e)
        {
            try
            {
                if (e.ColumnName == "ConvertedDocument")
                {
                    var optSource = e.Control as FOptionControl;
                    string strValue = Convert.ToString(grdPDC.GetText(e.RowIndex, e.ColumnIndex));

                    if ((Convert.ToInt32(grdPDC.GetText(e.RowIndex, 1)) & 0xff00) == 0x1C00)
                        optSource.Filter = string.Format("iVoucherType&0xff00={0}", 0x1300);
                    else if ((Convert.ToInt32(grdPDC.GetText(e.RowIndex, 1)) & 0xff00) == 0x1700)
                        optSource.Filter = string.Format("iVoucherType&0xff00={0}", 0x1200);
                }

            }
            catch (Exception ex)
            {
                FMessageBox.Show(ex.Message, strScreenName, MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        private void chkReassign_Click(object sender, RoutedEventArgs e)
        {
            // The Prefix column is editable only while the box is ticked.
            grdPDC.Columns[5].ReadOnly = (chkReassign.IsChecked == true) ? false : true;
            // Unticking Reassign while prefixes are present asks for confirmation. Yes clears
            // every prefix and rebinds; No ticks the box again.
            if (chkReassign.IsChecked == false)
            {
                PDCConversionDetails[] arrobj = grdPDC.DataSource.OfType<PDCConversionDetails>().ToArray();
                if (arrobj.Where(p => p.Prefix != null && p.Prefix.Length > 0).Count() > 0)
                {
                    if (FMessageBox.Show(GlobalPref.GetResourceValueResx("msgClearReassign").ToString(), strScreenName, MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
                    {
                        for (int i = 0; i < arrobj.Length; i++)
                        {
                            arrobj[i].Prefix = "";
                        }
                        grdPDC.DataSource = arrobj;
                        grdPDC.DataBind();
                    }
                    else
                    {
                        chkReassign.IsChecked = true;
                    }
                }
            }
        }

        private void chkPostOn_Click(object sender, RoutedEventArgs e)
        {
            // Enables the post date only when Post On is ticked, and copies the document date into
            // it in either case.
            dtPostDate.IsEnabled = (chkPostOn.IsChecked == true) ? true : false;
            dtPostDate.Date = dtDate.Date;
        }

        #region Hyperlink
        private void hyLoc_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Opens the master layout designer for the id stored in the Tag of the label that
                // holds the hyperlink, or 0 when the Tag is null; errors go to the status bar
                // rather than a message box.
                System.Windows.Controls.Label objsender = ((sender as System.Windows.Documents.Hyperlink).Parent as System.Windows.Controls.Label);
                DesignMasterLayout objDesignDetails = new DesignMasterLayout(Convert.ToInt32(objsender.Tag != null ? objsender.Tag : 0), false);
                objDesignDetails.ShowDialog();
            }
            catch (Exception ex)
            {
                GlobalPref.StatusBar.SetMessage(FStatusControl.ImageType.Error, ex.Message, ex.Message);
            }
        }
        #endregion

        #region Events

        private void FPopupWindow_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            try
            {
                // Escape closes the window without raising OnOkClick.
                if (e.Key == System.Windows.Input.Key.Escape)
                {
                    this.Close();
                }
            }
            catch (Exception ex)
            {
                GlobalPref.StatusBar.SetMessage(FStatusControl.ImageType.Error, ex.Message, ex.Message);
            }
        }

        #endregion

        /// <summary>
        /// Raised only by btnOk_Click, after validation and saving.
        /// </summary>
        public event OnOkClick OnOkClick;

        private void dtDate_LostFocus(object sender, RoutedEventArgs e)
        {
            // Keeps the post date in step with the document date while Post On is ticked.
            if(chkPostOn.IsChecked == true)
            dtPostDate.Date= dtDate.Date;
        }
    }

}
