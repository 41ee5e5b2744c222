/*
 * Handles e-Way Bill online credential validation and the e-Invoice settings on the preferences
 * grid. The validate handler reads the multi-entity credential rows and resolves each row's GSTIN
 * and company name through objBLGen. For credentials not already stored, it records taxpayer
 * details and requests an access token, then saves the accepted set and marks each grid row
 * Matched or Unmatched. The e-Invoice checkbox handler switches between the single- and
 * multi-entity panels, resets saved settings when the user confirms a disable, and rebuilds the
 * credentials grid. That grid's CellLeave handler fills in GSTINs and moves typed passwords into a
 * hidden column, which the credential reader and the binder both depend on. The handlers share the
 * fields sError, sVEINVMsg, bEInvoiceVouchers, lstEWBOnlineExistsData and lstEInvOnlineExistsData.
 */
using System;
using System.Windows;
using DradeVel.BL;
using DradeVel.DataStructs;
using Focus.Common.DataStructs;
using FControls;
using System.ComponentModel;
using System.Windows.Input;
using System.Windows.Controls;
using System.Reflection;
using System.Data;
using System.Diagnostics;
using System.Windows.Media;
using System.Web.Script.Serialization;
using System.Linq;
using DradeVel.UI;
using Newtonsoft.Json;
using Focus.GSTN.API.Models.EWayBill;
using Focus.GSTN.API;
using Focus.GSTN.API.Clients;
using System.Collections.Generic;
using System.Security.Cryptography;

namespace DradeVel.UI
{
    /// <summary>
    /// Interaction logic for grdPreferences.xaml
    /// </summary>
    public partial class grdPreferences : Grid
    {
        #region e-Way Bill Online
        /// <summary>
        /// VALIDATE BUTTON CLCIK EVENT OF CREDENTIALS
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnEWBMasterValidate_Click(object sender, RoutedEventArgs e)
        {
            // Validation runs only when both the multi-entity option and the e-Way Bill online
            // option are ticked; in any other state the click does nothing at all.
            if (chkMultiEntity.IsChecked.Value && rbeWayBillOnline.IsChecked.Value)
            {
                // Collects only the rows that pass both the GSTIN and the company-name lookups.
                // Each entry carries the resolved GSTIN and company name rather than the raw grid
                // values, so later steps can use them directly.
                List<GSTEWayBill> lstGSTEWayBillValidate = new List<GSTEWayBill>();
                // These two strings collect master names as comma-separated lists, so that a
                // single message can name every failing master instead of stopping at the first.
                string sGSTINNotExists = string.Empty;
                string sCompanyNotExists = string.Empty;
                bool bDuplicate = false;

                // bDuplicate is filled by the same call that reads the grid. A null list and an
                // empty list get separate messages, and each of the three checks refocuses the
                // credentials grid and returns before anything is sent online.
                List<GSTEWayBill> lstGSTEWayBill = GetDGVEWBCredentials(ref bDuplicate);
                if (lstGSTEWayBill == null)
                {
                    FMessageBox.Show("Online E-Way Bill master entry is mandatory.", "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                    fgEWBCredentials.Focus();
                    return;
                }
                else if (lstGSTEWayBill.Count <= 0)
                {
                    FMessageBox.Show("At least one Online E-Way Bill master entry is mandatory.", "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                    fgEWBCredentials.Focus();
                    return;
                }
                else if (bDuplicate)
                {
                    FMessageBox.Show("E-Way Bill Online grid master name fields are mapped multiple times.", "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                    fgEWBCredentials.Focus();
                    return;
                }
                else
                {
                    if (lstGSTEWayBill != null)
                    {
                        foreach (var item in lstGSTEWayBill)
                        {
                            string sGSTIN = item.sGSTIN;
                            string sCompanyNameNew = string.Empty;
                            bool bGSTIN = false;
                            // When a row carries no GSTIN of its own, it is looked up from the
                            // multi-entity tag master. bGSTIN is passed by reference here and then
                            // passed again to the company-name lookup below.
                            if (string.IsNullOrEmpty(sGSTIN))
                            {
                                decimal dAggregateTurnOverLFY = 0;
                                decimal dAggregateTurnOverAprJun = 0;
                                sGSTIN = objBLGen.GetMultiEnityTagGSTINIsGroup(iCompId, foptMultiEntity.SelectedID, item.iTagMasterId, ref bGSTIN, ref dAggregateTurnOverLFY, ref dAggregateTurnOverAprJun, ref sError);
                            }
                            // The company name is fetched for every row, even when the GSTIN
                            // lookup came back empty. Because the GSTIN test comes first, a row
                            // missing both values is listed only among the GSTIN failures.
                            sCompanyNameNew = objBLGen.GetMultiEnityTagCompanyName(iCompId, foptMultiEntity.SelectedID, item.iTagMasterId, ref bGSTIN, ref sError);
                            if (string.IsNullOrEmpty(sGSTIN))
                            {
                                if (string.IsNullOrEmpty(sGSTINNotExists))
                                {
                                    sGSTINNotExists = item.sTagMasterName;
                                }
                                else
                                {
                                    // Example: if masters A and then B both lack a GSTIN, the list
                                    // becomes "A" and then "A,B".
                                    sGSTINNotExists = sGSTINNotExists + "," + item.sTagMasterName;
                                }
                            }
                            else
                            if (string.IsNullOrEmpty(sCompanyNameNew))
                            {
                                if (string.IsNullOrEmpty(sCompanyNotExists))
                                {
                                    sCompanyNotExists = item.sTagMasterName;
                                }
                                else
                                {
                                    sCompanyNotExists = sCompanyNotExists + "," + item.sTagMasterName;
                                }
                            }
                            else
                            {
                                // Builds a fresh entry from the resolved sGSTIN and
                                // sCompanyNameNew rather than reusing the grid item.
                                lstGSTEWayBillValidate.Add(new GSTEWayBill()
                                {
                                    iTagMasterId = item.iTagMasterId,
                                    UserName = item.UserName,
                                    Password = item.Password,
                                    sGSTIN = sGSTIN,
                                    sCompanyName = sCompanyNameNew
                                });
                            }
                        }
                        // GSTIN failures are reported before company-name failures. If either list
                        // is non-empty, the click ends here, so nothing is checked online or
                        // saved.
                        if (!string.IsNullOrEmpty(sGSTINNotExists))
                        {
                            FMessageBox.Show("GSTIN can not be empty for seleced E-Way Bill Online credentials masters (" + sGSTINNotExists + ").", "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                            fgEWBCredentials.Focus();
                            return;
                        }
                        if (!string.IsNullOrEmpty(sCompanyNotExists))
                        {
                            FMessageBox.Show("Company Name can not be empty for seleced E-Way Bill Online credentials masters (" + sCompanyNotExists + ").", "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                            fgEWBCredentials.Focus();
                            return;
                        }
                    }
                    if (lstGSTEWayBillValidate.Count > 0)
                    {
                        List<GSTEWayBill> lstGSTEWayBillTemp = new List<GSTEWayBill>();
                        // The company code is derived from iCompId. It is sent both with the
                        // taxpayer details and with the access token request.
                        string sCompanyCode = global::Focus.Common.DataStructs.FConvert.CompanyCodeFromId(this.iCompId);
                        EWayBill objEWayBillAlready = new EWayBill();
                        string sCDID = objBLGen.GETFocus_CDID(false);
                        // An empty CDID string is mapped to 0 rather than converted.
                        int iCDID = string.IsNullOrEmpty(sCDID) ? 0 : Convert.ToInt32(sCDID);

                        // A single CheckTaxpayer object is reused for every row in the loop; only
                        // sGSTINNo is changed per row.
                        CheckTaxpayer objCheck = new CheckTaxpayer();
                        objCheck.iCDIDNo = iCDID;
                        foreach (var item in lstGSTEWayBillValidate)
                        {
                            // A credential whose username and password pair already appears in
                            // lstEWBOnlineExistsData skips the online round trip entirely and goes
                            // straight into the accepted list in the else branch.
                            if (lstEWBOnlineExistsData.Where(x => x.UserName == item.UserName && x.Password == item.Password).Count() <= 0)
                            {
                                objCheck.sGSTINNo = item.sGSTIN;
                                Assembly objAssembly = Assembly.GetExecutingAssembly();
                                // The version passed with the taxpayer details is the file version
                                // of the executing assembly.
                                FileVersionInfo objFileVersion = FileVersionInfo.GetVersionInfo(objAssembly.Location);
                                string sFocus8ASPVersion = objFileVersion.FileVersion;

                                // Taxpayer details are saved before the online check runs. They
                                // are therefore recorded even when that check ends the loop for
                                // this row.
                                SaveTaxpayerdetailsMultiEntity(iCDID, sFocus8ASPVersion, item.sCompanyName, sCompanyCode, item.sGSTIN, item.iTagMasterId, item.UserName, item.Password, "", "", "");
                                string sCheckURL = GSTNConstants.Check_TaxpayerURL; ;
                                objCheck.iCheckEnable = 2;

                                FResult objFResult = objEWayBillAlready.Check_Taxpayer(sCheckURL, objCheck);
                                // A status of -1 or 0 ends the whole click. SaveEWaBill is not
                                // reached, so no rows from this click are saved and no row
                                // statuses are updated, including rows that were accepted earlier
                                // in the loop.
                                if (objFResult.iStatus == -1 || objFResult.iStatus == 0)
                                {
                                    FMessageBox.Show("Please contact Support Team or Call Toll free number 1800 000 0000 for enabling eWay bill online integration feature for your GSTIN", "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Information);
                                    return;
                                }

                                // The token request combines the client id and secret constants
                                // with the row's username, password and GSTIN, the company code,
                                // and the machine's public IP.
                                FASPAccessToken objFASPAccessToken = new FASPAccessToken();
                                objFASPAccessToken.clientid = GSTNConstants.Focusclient_id;
                                objFASPAccessToken.clientsecret = GSTNConstants.Focusclient_secret;
                                objFASPAccessToken.username = item.UserName;
                                objFASPAccessToken.password = item.Password;
                                objFASPAccessToken.gstin = item.sGSTIN;
                                objFASPAccessToken.focuscompanycode = sCompanyCode;
                                objFASPAccessToken.taxpayerip = DradeVel.BL.BL_General.GetPublicIP();
                                string sReq_URL = GSTNConstants.Focusclient_Accesstokenurl;
                                FASPAccessTokenResponse objresponse = objEWayBillAlready.FocusASP_AccessToken(sReq_URL, objFASPAccessToken);
                                // A row is admitted only when the response is non-null and its
                                // status is above zero. A failed token request adds no message;
                                // the row simply ends up marked Unmatched below.
                                if (objresponse != null)
                                {
                                    if (objresponse.status > 0)
                                    {
                                        lstGSTEWayBillTemp.Add(new GSTEWayBill()
                                        {
                                            iTagMasterId = item.iTagMasterId,
                                            UserName = item.UserName,
                                            Password = item.Password
                                        });
                                    }
                                }
                            }
                            else
                            {
                                lstGSTEWayBillTemp.Add(new GSTEWayBill()
                                {
                                    iTagMasterId = item.iTagMasterId,
                                    UserName = item.UserName,
                                    Password = item.Password
                                });
                            }
                        }
                        // Saves the accepted list, which may be empty, under iPublicCDID rather
                        // than the iCDID read above.
                        SaveEWaBill(iPublicCDID, "", "", lstGSTEWayBillTemp);
                        // ATTACH ONLINE DETAILS TO GRID
                        for (int i = 0; i < fgEWBCredentials.GridRows; i++)
                        {
                            // Rows are scanned until the first one without a positive tag id. Rows
                            // that come after such a gap keep whatever status they had before.
                            if (Convert.ToInt32(fgEWBCredentials.GetValue(i, "sMETagId")) <= 0)
                            {
                                break;
                            }
                            if (Convert.ToInt32(fgEWBCredentials.GetValue(i, "sMETagId")) > 0)
                            {
                                string sStatusMatched = "Unmatched";
                                // A row's status depends only on whether its tag id appears in the
                                // accepted list. Example: rows with tag ids 5 and 7, with only 5
                                // accepted, show Matched and Unmatched.
                                if (lstGSTEWayBillTemp.Where(x =>  x.iTagMasterId == Convert.ToInt32(fgEWBCredentials.GetValue(i, "sMETagId"))).Count() > 0)
                                {
                                    sStatusMatched = "Matched";
                                }
                                fgEWBCredentials.SetCellText(i, "sEWBEnableStatus", sStatusMatched);
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Set while the handler itself re-ticks chkEInvoice, so that the event raised by that
        /// change returns at once instead of running the handler a second time.
        /// </summary>
        private bool bEInvoiceRestoring = false;

        /// <summary>
        /// CHECKBOX CLICK EVENT OF EINVOICE CHECKBOX 
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void chkEInvoice_Checked(object sender, RoutedEventArgs e)
        {
            // The body handles both the ticked and the unticked state, so this same handler serves
            // both events.
            if (bEInvoiceRestoring)
            {
                return;
            }
            if (chkEInvoice.IsChecked.Value)
            {
                if (!chkMultiEntity.IsChecked.Value)
                {
                    // For a single-entity company, a taxpayer-type index of 8 gives the SEZ error.
                    // The return leaves the box ticked and the panels as they were. Multi-entity
                    // rows are checked one by one in FgEInvMultiEntity_CellLeave instead.
                    if (fcboTaxPayersType.SelectedIndex == 8)
                    {
                        FMessageBox.Show("Type of Taxpayer(supplier) is SEZ unit, then you cannot generate e-Invoice", "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                        return;
                    }
                }
            }
            if (!chkEInvoice.IsChecked.Value)
            {
                // The confirmation is asked only when an e-Invoice setting has already been saved
                // (iEInvoiceId above zero). Otherwise unticking just falls through to the hiding
                // code at the end.
                if (objEInvoice.iEInvoiceId > 0)
                {
                    if (FMessageBox.Show("Are you sure to disable e-Invoice?", "Focus8GST", MessageBoxButton.YesNo, MessageBoxImage.Information)
                    == MessageBoxResult.Yes)
                    {
                        sError = string.Empty;
                        // On Yes, the reset runs at once, not on a later save of the preferences.
                        // sError is cleared first so that it holds only this call's error.
                        objBLPref.ReseteInvoice(iCompId, ref sError);
                        chkEWBEINVValues.IsChecked = false;
                        chkEWBEINVValues.Visibility = Visibility.Collapsed;
                        spDispatchDetails.Visibility = Visibility.Hidden;
                        spEInvSingleEntity.Visibility = Visibility.Hidden;
                        spEInvMultiEntity.Visibility = Visibility.Hidden;
                    }
                    else
                    {
                        // Answering No puts the tick back and leaves the panels and the
                        // credentials grid as they were.
                        bEInvoiceRestoring = true;
                        // Setting IsChecked raises the event again; the flag makes that nested
                        // call return immediately, and it is cleared straight afterwards so that
                        // later user clicks are handled normally.
                        chkEInvoice.IsChecked = true;
                        bEInvoiceRestoring = false;
                        return;
                    }
                }
            }
            if (chkEInvoice.IsChecked.Value)
            {
                // Multi-entity companies get the credentials grid panel; single-entity companies
                // get the single-entity panel.
                if (chkMultiEntity.IsChecked.Value)
                {
                    spEInvSingleEntity.Visibility = Visibility.Collapsed;
                    spEInvMultiEntity.Visibility = Visibility.Visible;
                }
                else
                {
                    spEInvSingleEntity.Visibility = Visibility.Visible;
                    spEInvMultiEntity.Visibility = Visibility.Collapsed;
                }
                fgEInvoiceVMapping.Visibility = Visibility.Visible;
                // The credentials grid columns are rebuilt each time e-Invoice is ticked.
                CreateEInvCredentialsFGridColumns();
            }
            else
            {
                // Unticking collapses all three panels and also clears and hides chkEWBEINVValues,
                // the same as the Yes branch above.
                spDispatchDetails.Visibility = Visibility.Collapsed;
                spEInvSingleEntity.Visibility = Visibility.Collapsed;
                spEInvMultiEntity.Visibility = Visibility.Collapsed;

                chkEWBEINVValues.IsChecked = false;
                chkEWBEINVValues.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// The separate-master selector is shown, enabled and focused only while this radio button
        /// is checked. Hidden, rather than Collapsed, keeps its layout space when it is off.
        /// </summary>
        private void rbnEInvDisSeparateMaster_Checked(object sender, RoutedEventArgs e)
        {
            if (rbnEInvDisSeparateMaster.IsChecked.Value)
            {
                foptEInvDisSeparateMaster.Visibility = Visibility.Visible;
                foptEInvDisSeparateMaster.IsEnabled = true;
                foptEInvDisSeparateMaster.Focus1();
            }
            else
            {
                foptEInvDisSeparateMaster.Visibility = Visibility.Hidden;
                foptEInvDisSeparateMaster.IsEnabled = false;
            }
        }

        /// <summary>
        /// CREATE FGRIG COLUMNS
        /// </summary>
        private void CreateEInvoiceMappingColumns()
        {
            // Rebuilds the voucher mapping grid with three columns: a selection checkbox, a hidden
            // read-only id, and a read-only voucher type picker. Any exception is shown to the
            // user and logged.
            try
            {
                //Re-Create all the columns  
                fgEInvoiceVMapping.Columns.Clear();
                GridColumnDetails objGridColumnDetails = null;

                objGridColumnDetails = new GridColumnDetails();
                objGridColumnDetails.HeaderText = "Select";
                objGridColumnDetails.DataPropertyname = "Selection";
                objGridColumnDetails.Name = "Selection";
                objGridColumnDetails.ColumnAlignment = ColumnAlignment.Near;
                objGridColumnDetails.ColumnType = GridColumnType.CheckBox;
                objGridColumnDetails.DataType = ColumnDataType.Boolean;
                objGridColumnDetails.Width = 50;
                fgEInvoiceVMapping.AddColumnToGrid(objGridColumnDetails);

                objGridColumnDetails = new GridColumnDetails();
                objGridColumnDetails.HeaderText = "iEInvoiceSId";
                objGridColumnDetails.DataPropertyname = "iEInvoiceSId";
                objGridColumnDetails.Name = "iEInvoiceSId";
                objGridColumnDetails.ColumnType = GridColumnType.TextBox;
                objGridColumnDetails.ColumnAlignment = ColumnAlignment.Near;
                objGridColumnDetails.ReadOnly = true;
                objGridColumnDetails.Hidden = true;
                objGridColumnDetails.DataType = ColumnDataType.Number;
                objGridColumnDetails.Width = 50;
                fgEInvoiceVMapping.AddColumnToGrid(objGridColumnDetails);

                objGridColumnDetails = new GridColumnDetails();
                objGridColumnDetails.HeaderText = "Voucher Types";
                objGridColumnDetails.DataPropertyname = "iVoucherType";
                objGridColumnDetails.Name = "iVoucherType";
                objGridColumnDetails.DataType = ColumnDataType.Number;
                objGridColumnDetails.ColumnType = GridColumnType.OptionControl;
                objGridColumnDetails.OptType = OptionControlType.GeneralType;
                // Voucher choices come from a year-specific view whose name is built from
                // GetiYearID.iYearID.
                objGridColumnDetails.TableView = string.Format("cCore_Vouchers_{0}", GetiYearID.iYearID);
                // The filter masks iVoucherType with 0xff00, so only the high byte is compared
                // with the listed values. Example: 773 masks to 768 and passes the filter.
                objGridColumnDetails.Filter = string.Format("(iVoucherType&0xff00) IN (768,1280,2560,6400,2304,7936,8192,3328,1792,5632,3840,7424,4096,4608,4864,6144,6912,2048)", "");
                objGridColumnDetails.DisplayColumn = "sName";
                objGridColumnDetails.PrimaryColumn = "iVoucherType";
                objGridColumnDetails.Width = 730;
                objGridColumnDetails.ReadOnly = true;
                fgEInvoiceVMapping.AddColumnToGrid(objGridColumnDetails);

                fgEInvoiceVMapping.AllowUserToAddRows = true;
                fgEInvoiceVMapping.AllowUserToDeleteRows = false;
                fgEInvoiceVMapping.CellSelection = true;
                fgEInvoiceVMapping.RowHeaderVisible = true;
                fgEInvoiceVMapping.ShowSerialNumber = true;
                fgEInvoiceVMapping.ShowCheckBox = true;
                // Users can append rows at the bottom but cannot delete rows or insert them
                // between existing ones.
                fgEInvoiceVMapping.DonotAllowToInsertRow = true;
                fgEInvoiceVMapping.AlternateRowsBackColor = System.Windows.Media.Brushes.Beige;

                // The grid starts with 10 blank rows for multi-entity companies and 14 otherwise.
                // BindDGVEInvMapping relies on these counts when deciding whether to add rows.
                if (chkMultiEntity.IsChecked.Value)
                {
                    fgEInvoiceVMapping.GridRows = 10;
                }
                else
                {
                    fgEInvoiceVMapping.GridRows = 14;
                }

                fgEInvoiceVMapping.DataBind();
            }
            catch (Exception ex)
            {
                FMessageBox.Show(ex.Message, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                // The log entry is tagged CreateColumnsForVoucherMappingFGrid, so search the log
                // for that name to find this method's errors.
                FConvert.LogFile("Focus8GSTUI.log", System.DateTime.Now.ToString() + " [grdPreferences] CreateColumnsForVoucherMappingFGrid : " + ex.Message);
            }
        }
        /// <summary>
        /// BIND
        /// </summary>
        private void BindDGVEInvMapping()
        {
            try
            {
                // The wait cursor stays in place for both the grid rebuild and the data load, and
                // it is restored when the using block is disposed, including when an exception is
                // thrown.
                using (new OverrideCursor(Cursors.Wait))
                {
                    CreateEInvoiceMappingColumns();
                    bool bEInvoiceVouchers = false;
                    // Both the local flag and the field are reset before loading, so an empty or
                    // null result leaves them false.
                    this.bEInvoiceVouchers = false;
                    List<EInvoice> lstEInvoiceMappingData = objBLPref.GetEInvoiceMappingDetails(iCompId, ref sError);

                    if (lstEInvoiceMappingData != null)
                    {
                        if (lstEInvoiceMappingData.Count > 0)
                        {
                            bEInvoiceVouchers = true;
                            this.bEInvoiceVouchers = true;

                            for (int i = 0; i < lstEInvoiceMappingData.Count; i++)
                            {
                                if (i > 11)
                                {
                                    fgEInvoiceVMapping.AddRowToGrid();
                                }

                                // Extra rows are added once the index reaches the preset row count
                                // (10 for multi-entity, 14 otherwise), so that SetCellText always
                                // has a row to write into.
                                if (chkMultiEntity.IsChecked.Value)
                                {
                                    if (i > 9)
                                    {
                                        fgEInvoiceVMapping.AddRowToGrid();
                                    }
                                }
                                else
                                {
                                    if (i > 13)
                                    {
                                        fgEInvoiceVMapping.AddRowToGrid();
                                    }
                                }
                                fgEInvoiceVMapping.SetCellText(i, "iEInvoiceSId", Convert.ToString(lstEInvoiceMappingData[i].iEInvoiceSId));
                                // The raw voucher type value is written to the cell; the option
                                // column resolves it to a display name through its sName column.
                                fgEInvoiceVMapping.SetCellText(i, "iVoucherType", lstEInvoiceMappingData[i].iVoucherType);
                            }
                        }
                    }

                    // Once any voucher mapping exists, the shipping and dispatch panels are
                    // disabled. When there are no mappings, both panels stay editable.
                    if (bEInvoiceVouchers)
                    {
                        spShippingDetails.IsEnabled = false;
                        spDispatchDetails.IsEnabled = false;
                    }
                    else
                    {
                        spShippingDetails.IsEnabled = true;
                        spDispatchDetails.IsEnabled = true;
                    }
                }
            }
            catch (Exception ex)
            {
                FMessageBox.Show(ex.Message, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                FConvert.LogFile("Focus8GSTUI.log", System.DateTime.Now.ToString() + " [grdPreferences] BindDGVEInvMapping : " + ex.Message);
            }
        }

        /// <summary>
        /// E-INVOICE CAPTURE ONLINE DETAILS
        /// </summary>
        private void CreateEInvCredentialsFGridColumns()
        {
            try
            {
                //Re-Create all the columns  
                fgEInvMultiEntity.Columns.Clear();
                GridColumnDetails objGridColumnDetails = null;

                // The Name column picks a master from the vmCore_ view of the multi-entity tag.
                // Setting MandatoryFields to GSTIN lets FgEInvMultiEntity_CellLeave read that
                // master's GSTIN through GetMandatoryValues.
                objGridColumnDetails = new GridColumnDetails();
                objGridColumnDetails.HeaderText = "Name";
                objGridColumnDetails.DataPropertyname = "sMETagId";
                objGridColumnDetails.Name = "sMETagId";
                objGridColumnDetails.DataType = ColumnDataType.Number;
                objGridColumnDetails.ColumnType = GridColumnType.OptionControl;
                objGridColumnDetails.OptType = OptionControlType.GeneralType;
                objGridColumnDetails.TableView = string.Format("vmCore_{0}", sMultiEntityTagName);
                // Masters with iStatus 1 or 5 are excluded, and only masters with iTreeId 0 are
                // offered.
                objGridColumnDetails.Filter = "(iStatus <> 1 and iStatus <> 5) and iTreeId = 0";
                objGridColumnDetails.DisplayColumn = "sName";
                objGridColumnDetails.PrimaryColumn = "iMasterId";
                objGridColumnDetails.MandatoryFields = "GSTIN";
                objGridColumnDetails.Width = 200;
                objGridColumnDetails.ReadOnly = false;
                objGridColumnDetails.Hidden = false;
                fgEInvMultiEntity.AddColumnToGrid(objGridColumnDetails);

                objGridColumnDetails = new GridColumnDetails();
                objGridColumnDetails.HeaderText = "GSTIN";
                objGridColumnDetails.DataPropertyname = "sGSTIN";
                objGridColumnDetails.Name = "sGSTIN";
                objGridColumnDetails.ColumnType = GridColumnType.TextBox;
                objGridColumnDetails.ColumnAlignment = ColumnAlignment.Near;
                objGridColumnDetails.ReadOnly = true;
                objGridColumnDetails.Hidden = false;
                objGridColumnDetails.DataType = ColumnDataType.Text;
                objGridColumnDetails.Width = 150;
                fgEInvMultiEntity.AddColumnToGrid(objGridColumnDetails);

                objGridColumnDetails = new GridColumnDetails();
                objGridColumnDetails.HeaderText = "e-Invoice Username";
                objGridColumnDetails.DataPropertyname = "sEInvUsername";
                objGridColumnDetails.Name = "sEInvUsername";
                objGridColumnDetails.ColumnType = GridColumnType.TextBox;
                objGridColumnDetails.ColumnAlignment = ColumnAlignment.Near;
                objGridColumnDetails.ReadOnly = false;
                objGridColumnDetails.Hidden = false;
                objGridColumnDetails.DataType = ColumnDataType.Text;
                objGridColumnDetails.Width = 150;
                fgEInvMultiEntity.AddColumnToGrid(objGridColumnDetails);

                // After CellLeave runs, this visible column shows only asterisks; the typed text
                // is kept in the hidden sHEInvPassword column.
                objGridColumnDetails = new GridColumnDetails();
                objGridColumnDetails.HeaderText = "e-Invoice Password";
                objGridColumnDetails.DataPropertyname = "sEInvPassword";
                objGridColumnDetails.Name = "sEInvPassword";
                objGridColumnDetails.ColumnType = GridColumnType.TextBoxPassword;
                objGridColumnDetails.ColumnAlignment = ColumnAlignment.Near;
                objGridColumnDetails.ReadOnly = false;
                objGridColumnDetails.Hidden = false;
                objGridColumnDetails.DataType = ColumnDataType.Text;
                objGridColumnDetails.Width = 150;
                fgEInvMultiEntity.AddColumnToGrid(objGridColumnDetails);

                objGridColumnDetails = new GridColumnDetails();
                objGridColumnDetails.HeaderText = "Status";
                objGridColumnDetails.DataPropertyname = "sEInvEnableStatus";
                objGridColumnDetails.Name = "sEInvEnableStatus";
                objGridColumnDetails.ColumnType = GridColumnType.TextBox;
                objGridColumnDetails.ColumnAlignment = ColumnAlignment.Near;
                objGridColumnDetails.ReadOnly = true;
                objGridColumnDetails.Hidden = false;
                objGridColumnDetails.DataType = ColumnDataType.Text;
                objGridColumnDetails.Width = 100;
                fgEInvMultiEntity.AddColumnToGrid(objGridColumnDetails);

                // This hidden column holds the unmasked password. GetDGVEInvoiceCredentials reads
                // the password from this column, not from the visible one.
                objGridColumnDetails = new GridColumnDetails();
                objGridColumnDetails.HeaderText = "Password";
                objGridColumnDetails.DataPropertyname = "sHEInvPassword";
                objGridColumnDetails.Name = "sHEInvPassword";
                objGridColumnDetails.ColumnType = GridColumnType.TextBoxPassword;
                objGridColumnDetails.ColumnAlignment = ColumnAlignment.Near;
                objGridColumnDetails.ReadOnly = true;
                objGridColumnDetails.Hidden = true;
                objGridColumnDetails.DataType = ColumnDataType.Text;
                objGridColumnDetails.Width = 100;
                fgEInvMultiEntity.AddColumnToGrid(objGridColumnDetails);

                fgEInvMultiEntity.AllowUserToAddRows = true;
                fgEInvMultiEntity.AllowUserToDeleteRows = true;
                fgEInvMultiEntity.CellSelection = true;
                fgEInvMultiEntity.RowHeaderVisible = true;
                fgEInvMultiEntity.ShowSerialNumber = true;
                fgEInvMultiEntity.AlternateRowsBackColor = System.Windows.Media.Brushes.Beige;

                // The grid starts with five blank rows; BindDGVEInvCredentials appends a row for
                // each saved master beyond the fifth.
                fgEInvMultiEntity.GridRows = 5;
                fgEInvMultiEntity.DataBind();
                fgEInvMultiEntity.Focus();

                // Detaching before attaching keeps a single CellLeave subscription no matter how
                // many times the grid is rebuilt.
                fgEInvMultiEntity.CellLeave -= new FGrid.CellLeaveEventHandler(FgEInvMultiEntity_CellLeave);
                fgEInvMultiEntity.CellLeave += new FGrid.CellLeaveEventHandler(FgEInvMultiEntity_CellLeave);
            }
            catch (Exception ex)
            {
                FConvert.LogFile("Focus8GSTUI.log", System.DateTime.Now.ToString() + " [grdPreferences] CreateColumnsForVoucherFieldsMappingFGrid : " + ex.Message);
                FMessageBox.Show(ex.Message, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// CELL LEAVE EVENT TO VALIDATE GSTIN FROM MASTERS
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void FgEInvMultiEntity_CellLeave(object sender, FGrid.CellLeaveEventArgs e)
        {
            try
            {
                int rowIndex = e.RowIndex;
                int colIndex = e.ColumnIndex;
                if (e.ColumnName == "sMETagId")
                {
                    // sVEINVMsg remembers the last error shown, so the same error is not repeated
                    // as focus moves between cells. Leaving the Name cell clears it.
                    sVEINVMsg = "";
                }

                if (e.ColumnName == "sEInvUsername" || e.ColumnName == "sEInvPassword")
                {
                    // Username and password edits need a master selected first. Because ||
                    // short-circuits, Convert.ToInt32 runs only on a non-empty value. When no
                    // valid master is set, the username and GSTIN cells are cleared.
                    if (string.IsNullOrEmpty(Convert.ToString(fgEInvMultiEntity.GetValue(rowIndex, "sMETagId"))) ||
                        Convert.ToInt32(fgEInvMultiEntity.GetValue(rowIndex, "sMETagId")) <= 0)
                    {
                        fgEInvMultiEntity.SetCellText(rowIndex, "sEInvUsername", "");
                        fgEInvMultiEntity.SetCellText(rowIndex, "sGSTIN", "");
                        string sMsgCheckEmpty = "Select Onilne e-Invoice Master Name.";
                        // SHOW ERROR MESSAGE BOX
                        if (sVEINVMsg != sMsgCheckEmpty)
                        {
                            // If either of the two errors has already been shown, this one is
                            // suppressed, so at most one of them appears until the Name cell is
                            // left again.
                            if (sVEINVMsg != "GSTIN can not be empty for selected master.")
                            {
                                FMessageBox.Show(sMsgCheckEmpty, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                                sVEINVMsg = sMsgCheckEmpty;
                                // Clears the cell the user is leaving, which is either the
                                // username or the password cell.
                                fgEInvMultiEntity.SetCellText(rowIndex, colIndex, "", true);
                                fgEInvMultiEntity.Focus();
                            }
                        }
                    }
                    else
                    {
                        int TOP = 0;
                        // The GSTIN is first taken from the master's mandatory GSTIN field. Only
                        // if that is blank does the code fall back to the objBLGen lookup below.
                        string sGSTIN = Convert.ToString(fgEInvMultiEntity.GetMandatoryValues("sMETagId", rowIndex, "GSTIN", 0));
                        int iMetaTagId = Convert.ToInt32(fgEInvMultiEntity.GetValue(rowIndex, "sMETagId"));
                        decimal dAggregateTurnOverLFY = 0;
                        decimal dAggregateTurnOverAprJun = 0;
                        if (string.IsNullOrWhiteSpace(sGSTIN))
                        {
                            bool bGSTIN = true;
                            sGSTIN = objBLGen.GetMultiEnityTagGSTINIsGroup(iCompId, foptMultiEntity.SelectedID, iMetaTagId, ref bGSTIN, ref dAggregateTurnOverLFY, ref dAggregateTurnOverAprJun, ref sError);
                        }
                        string sTerm = string.Empty;
                        // TOP is read whichever way the GSTIN was found, so the SEZ check below
                        // always applies.
                        TOP = objBLGen.GetMETagTypeofTaxpayersGSTIN(iCompId, foptMultiEntity.SelectedID, iMetaTagId, ref sTerm, ref sError, ref dAggregateTurnOverLFY, ref dAggregateTurnOverAprJun);

                        // A GSTIN that is still blank resets the master selection to 0 and clears
                        // the GSTIN cell.
                        if (string.IsNullOrWhiteSpace(sGSTIN))
                        {
                            string sMsgGSTINEmpty = "GSTIN can not be empty for selected master.";
                            // SHOW ERROR MESSAGE BOX
                            if (sVEINVMsg != sMsgGSTINEmpty)
                            {
                                if (sVEINVMsg != "Select Onilne e-Invoice Master Name.")
                                {
                                    FMessageBox.Show(sMsgGSTINEmpty, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                                    sVEINVMsg = sMsgGSTINEmpty;
                                    fgEInvMultiEntity.SetCellText(rowIndex, "sMETagId", 0);
                                    fgEInvMultiEntity.SetCellText(rowIndex, "sGSTIN", "");
                                    fgEInvMultiEntity.Focus();
                                }
                            }
                        }
                        else
                        {
                            // A taxpayer type of 8 gives the SEZ error and resets the master
                            // selection to 0. The return skips both the GSTIN write and the
                            // password masking below.
                            if (TOP == 8)
                            {
                                FMessageBox.Show("Type of Taxpayer(supplier) is SEZ unit, then you cannot generate e-Invoice", "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                                fgEInvMultiEntity.SetCellText(rowIndex, "sMETagId", 0);
                                return;
                            }
                            // The GSTIN cell is written only when a GSTIN was found and the
                            // taxpayer type is not 8.
                            fgEInvMultiEntity.SetCellText(rowIndex, "sGSTIN", sGSTIN);
                        }
                    }

                    // Masking runs after either branch above, with the single exception of the SEZ
                    // return.
                    if (e.ColumnName == "sEInvPassword")
                    {
                        if (!string.IsNullOrEmpty(Convert.ToString(fgEInvMultiEntity.GetText(rowIndex, "sEInvPassword"))))
                        {
                            string sPassword = Convert.ToString(fgEInvMultiEntity.GetText(rowIndex, "sEInvPassword"));
                            string strMask = new string('*', sPassword.Length);
                            // A value made entirely of asterisks is treated as already masked and
                            // left alone. Any other text is first copied to the hidden column and
                            // then replaced with asterisks of the same length. Example: "abc1" is
                            // stored hidden and shown as "****".
                            if (!strMask.Equals(sPassword))
                            {
                                fgEInvMultiEntity.SetCellText(rowIndex, "sHEInvPassword", Convert.ToString(fgEInvMultiEntity.GetText(rowIndex, "sEInvPassword")));
                                string sMask = string.Empty;
                                sMask = sMask.PadLeft(Convert.ToString(fgEInvMultiEntity.GetText(rowIndex, "sEInvPassword")).Length, '*');
                                fgEInvMultiEntity.SetCellText(rowIndex, "sEInvPassword", sMask);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                FMessageBox.Show(ex.Message, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                FConvert.LogFile("Focus8GSTUI.log", System.DateTime.Now.ToString() + " [grdPreferences] FgEInvMultiEntity_CellLeave : " + ex.Message);
            }
        }

        /// <summary>
        /// GET ALL MASTERS 
        /// </summary>
        /// <param name="bDuplicate">DUPLICATE CHECK</param>
        /// <returns>TRUE FALSE RETURN VALUE</returns>
        private List<GSTEInvoice> GetDGVEInvoiceCredentials(ref bool bDuplicate)
        {
            // bDuplicate is reset first, so the caller sees only this call's result.
            bDuplicate = false;
            List<GSTEInvoice> lstGSTEInvoice = new List<GSTEInvoice>();
            try
            {
                for (int i = 0; i < fgEInvMultiEntity.GridRows; i++)
                {
                    // Reading stops at the first row without a positive master; any rows after it
                    // are ignored.
                    if (Convert.ToInt32(fgEInvMultiEntity.GetValue(i, "sMETagId")) <= 0)
                    {
                        break;
                    }
                    // Rows that have a master but are missing the GSTIN, the username or the
                    // visible password are skipped without a message, and the scan carries on to
                    // the next row.
                    if (Convert.ToInt32(fgEInvMultiEntity.GetValue(i, "sMETagId")) > 0 &&
                           !string.IsNullOrEmpty(fgEInvMultiEntity.GetText(i, "sGSTIN").ToString()) && !string.IsNullOrEmpty(fgEInvMultiEntity.GetText(i, "sEInvUsername").ToString()) && !string.IsNullOrEmpty(fgEInvMultiEntity.GetText(i, "sEInvPassword").ToString()))
                    {
                        lstGSTEInvoice.Add(new GSTEInvoice()
                        {
                            sTagMasterName = Convert.ToString(fgEInvMultiEntity.GetText(i, "sMETagId")),
                            iTagMasterId = Convert.ToInt32(fgEInvMultiEntity.GetValue(i, "sMETagId")),
                            sUserName = fgEInvMultiEntity.GetText(i, "sEInvUsername").ToString(),
                            sPassword = fgEInvMultiEntity.GetText(i, "sHEInvPassword").ToString(),
                            sGSTIN = Convert.ToString(fgEInvMultiEntity.GetText(i, "sGSTIN")),
                            sEnableStatus = Convert.ToString(fgEInvMultiEntity.GetText(i, "sEInvEnableStatus"))
                        });
                    }
                }
                HashSet<int> templist = new HashSet<int>();

                // HashSet.Add returns false for an id it has already seen, so the filter yields
                // the second and later occurrences of each id; Count enumerates the filter once.
                // Example: ids 3, 5, 3 yield one duplicate, so bDuplicate becomes true. The list
                // is returned either way.
                var duplicates = lstGSTEInvoice.Where(x => !templist.Add(x.iTagMasterId));
                if (duplicates.Count() > 0)
                {
                    bDuplicate = true;
                }
            }
            catch (Exception ex)
            {
                FMessageBox.Show(ex.Message, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                FConvert.LogFile("Focus8GSTUI.log", System.DateTime.Now.ToString() + " [grdPreferences] GetDGVEInvoiceCredentials : " + ex.Message);
                // Returns null on an exception, which lets callers tell a failed read apart from
                // an empty grid.
                return null;
            }
            return lstGSTEInvoice;
        }

        /// <summary>
        /// BIND
        /// </summary>
        private void BindDGVEInvCredentials()
        {
            try
            {
                using (new OverrideCursor(Cursors.Wait))
                {
                    CreateEInvCredentialsFGridColumns();
                    // The saved masters are kept in the lstEInvOnlineExistsData field as well as
                    // being written into the grid.
                    lstEInvOnlineExistsData = objBLPref.GetMETagEInvMastersData(iCompId, ref sError);
                    if (lstEInvOnlineExistsData != null)
                    {
                        if (lstEInvOnlineExistsData.Count() > 0)
                        {
                            int iRowIndex = 0;
                            foreach (var item in lstEInvOnlineExistsData)
                            {
                                // Rows from index 5 onward are appended, because the grid was
                                // built with five blank rows.
                                if (iRowIndex > 4)
                                {
                                    fgEInvMultiEntity.AddRowToGrid();
                                }
                                string sPassword = string.Empty;
                                // The visible password is shown as asterisks of the stored
                                // password's length, while the real value goes to the hidden
                                // column. CellLeave's all-asterisk check then leaves the hidden
                                // value untouched.
                                sPassword = sPassword.PadLeft(item.sPassword.Length, '*');
                                fgEInvMultiEntity.SetCellText(iRowIndex, "sMETagId", Convert.ToInt32(item.iTagMasterId));
                                fgEInvMultiEntity.SetCellText(iRowIndex, "sEInvUsername", Convert.ToString(item.sUserName));
                                fgEInvMultiEntity.SetCellText(iRowIndex, "sEInvPassword", Convert.ToString(sPassword));
                                fgEInvMultiEntity.SetCellText(iRowIndex, "sHEInvPassword", Convert.ToString(item.sPassword));
                                fgEInvMultiEntity.SetCellText(iRowIndex, "sGSTIN", Convert.ToString(item.sGSTIN));
                                // Every loaded row is marked Matched without any online check.
                                fgEInvMultiEntity.SetCellText(iRowIndex, "sEInvEnableStatus", "Matched");
                                iRowIndex = iRowIndex + 1;
                            }
                        }
                    }
                    else
                    {
                        // A null result only writes sError to the log and returns without a
                        // message, leaving the freshly built grid with its empty rows.
                        FConvert.LogFile("Focus8GSTUI.log", System.DateTime.Now.ToString() + " [grdPreferences] BindDGVEInvCredentials : GetMETagEInvMastersData - " + sError);
                        return;
                    }

                }
            }
            catch (Exception ex)
            {
                FMessageBox.Show(ex.Message, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                FConvert.LogFile("Focus8GSTUI.log", System.DateTime.Now.ToString() + " [grdPreferences] BindDGVEInvCredentials : " + ex.Message);
            }
        }
        #endregion e-Way Bill Online
    }
}
