/*
 * Fetches a filed GSTR1 return from the GST returns API so it can be reconciled, builds the column
 * layout shared by the report grids, and fills those grids from one DataTable per return section
 * while moving a progress bar. GetReconcileDatafromGSTIN validates the company and period, gets an
 * access token (through an OTP dialog when the first call returns none), then requests each
 * section in turn and merges each reply into the shared _RecoGSTR1Data field. Both bind methods
 * first rebuild the target grid's columns with CreatingGSTR1ReportFGrid, which empties it, and
 * then append rows section by section. On the unsynced grid, the checkbox handler enables or
 * disables the upload button from the Select column, using GetDataGridCheckBoxCheckedCount. sError
 * and bUploadGSTR1 are fields shared with the rest of the class.
 */
using System;
using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows;
using DradeVel.BL;
using System.Data;
using Focus.Common.DataStructs;
using FControls;
using System.Windows.Input;
using System.Windows.Controls.DataVisualization.Charting;
using DradeVel.DataStructs;
using Focus.GSTN.API;
using TelsaRix.Schema.Models.GSTR1;
using System.Web.Script.Serialization;
using Newtonsoft.Json;
using Microsoft.Win32;
using System.IO.Compression;


namespace DradeVel.UI
{
    /// <summary>
    /// Interaction logic for grdMainGSTR1.xaml
    /// </summary>
    public partial class grdMainGSTR1 : Grid
    {
        /// <summary>
        /// Returns the sections read back from the returns API as one GSTR1_Total, which is also
        /// kept in _RecoGSTR1Data. If validation fails, the period cannot be converted or no token
        /// is obtained, it returns the freshly created object with no section assigned here.
        /// Failures are shown in a message box, written to Almeno8GSTUI.log, or dropped, depending
        /// on where they happen.
        /// </summary>
        private GSTR1_Total GetReconcileDatafromGSTIN()
        {
            // Replaced on every call so that sections from an earlier period or company cannot
            // survive into this result.
            _RecoGSTR1Data = new GSTR1_Total();
            int iAlmenoCDID_h = 0;
            string sGSTRRetPeriod = string.Empty, sGSTIN = string.Empty, sUserId = string.Empty, sStateCode = string.Empty;
            // Spaces are stripped from the month combo text before it is validated and before
            // GetRetPeriod converts it into the API period format.
            sGSTRRetPeriod = cmbMonths.Text.Trim().Replace(" ", "");
            sError = string.Empty;

            int iEntityId = 0;
            // The multi-entity selector is only read when objPref.iTag is positive; otherwise
            // entity 0 goes to validation.
            if (objPref.iTag > 0)
            {
                iEntityId = foptMultyEntiyTag.SelectedID;
            }

            // On success this fills sGSTIN, sUserId and sStateCode by ref, and they go into the
            // API payload. On failure only sError is meaningful, and it is shown at the end of the
            // method if it is not blank.
            bool isValidData = new ClsDradeVel().IsValidReturnsPayloadData(iCompId, sGSTRRetPeriod, iEntityId, ref sGSTIN, ref sUserId, ref sStateCode, ref sError);

            if (isValidData)
            {
                sError = string.Empty;

                // If the converted period is blank, every API call is skipped and the empty result
                // is returned without any message.
                sGSTRRetPeriod = objBLGen.GetRetPeriod(sGSTRRetPeriod);
                if (!string.IsNullOrWhiteSpace(sGSTRRetPeriod))
                {
                    string iEntUniqueID = objBLGen.GETFocus_CDID(false);
                    // A blank CDID becomes 0. Non-numeric text would make Convert.ToInt32 throw,
                    // and this method does not catch that.
                    iAlmenoCDID_h = (string.IsNullOrEmpty(iEntUniqueID) ? 0 : Convert.ToInt32(iEntUniqueID));

                    ReturnsAPIPayload objAuthTokenPayload = new ReturnsAPIPayload();
                    objAuthTokenPayload.iFocusCDID = iAlmenoCDID_h;

                    objAuthTokenPayload.userid = sUserId;
                    objAuthTokenPayload.gstin = sGSTIN;
                    objAuthTokenPayload.statecd = sStateCode;
                    objAuthTokenPayload.jsondata = "";
                    objAuthTokenPayload.otp = "";
                    // The first call uses action OTPREQUEST to obtain an access token. A true
                    // result with an empty token means no usable token came back, so the OTP
                    // dialog below is shown.
                    objAuthTokenPayload.apiaction = "OTPREQUEST";

                    string sAuthToken = string.Empty;
                    sError = string.Empty;
                    // When this returns false, the only trace is the log line in the else branch
                    // near the end. The user sees no message box.
                    bool retAuthToken = objBLGen.GSTReturnsAPIAccessToken(objAuthTokenPayload, ref sAuthToken, ref sError);
                    if (retAuthToken)
                    {
                        if (string.IsNullOrEmpty(sAuthToken))
                        {
                            int iWndHeight = 10;

                            wndOTPPopup wndOTPPopup = new wndOTPPopup(objAuthTokenPayload, iWndHeight);
                            // ShowDialog blocks until the popup closes. Both branches then take
                            // back the popup's payload, because that payload carries either the
                            // new access token or the error text.
                            wndOTPPopup.ShowDialog();

                            if (wndOTPPopup.bOTPVerify == true)
                            {
                                objAuthTokenPayload = wndOTPPopup.AuthTokenPayload;
                            }
                            else
                            {
                                objAuthTokenPayload = wndOTPPopup.AuthTokenPayload;
                                // An error is only reported when the payload's error is non-blank.
                                // If the dialog closes without verification and without error
                                // text, nothing is shown, and the token check below skips every
                                // fetch.
                                if (!string.IsNullOrWhiteSpace(Convert.ToString(objAuthTokenPayload.error)))
                                {
                                    sError = objAuthTokenPayload.error.ToString();

                                    if (!string.IsNullOrEmpty(sError))
                                    {
                                        sError = "Auth token failed - " + sError;
                                    }
                                    else
                                    {
                                        sError = "Auth token failed";
                                    }
                                    FMessageBox.Show(sError, "Almeno8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                                }
                            }
                        }
                        else
                        {
                            // An existing token is attached directly, so no OTP is needed for this
                            // run.
                            objAuthTokenPayload.accesstoken = sAuthToken;
                        }

                        // Sections are requested only when a token exists, whether it came from
                        // the first call or from the OTP dialog.
                        if (!string.IsNullOrWhiteSpace(objAuthTokenPayload.accesstoken))
                        {
                            // Each section is fetched in its own request. The order does not
                            // change the result, because each reply is copied into its own
                            // property only.
                            List<string> sAPINames = new List<string>() { "B2B", "B2CL", "EXP", "CDNR", "CDNUR" };
                            foreach (string sApiName in sAPINames)
                            {
                                JavaScriptSerializer serializer = new JavaScriptSerializer();
                                // The same payload object is reused for every section, so otp,
                                // apiaction, retperiod and jsondata are reset on each pass before
                                // the request is made.
                                objAuthTokenPayload.otp = "";
                                objAuthTokenPayload.apiaction = sApiName;
                                objAuthTokenPayload.retperiod = sGSTRRetPeriod;
                                objAuthTokenPayload.jsondata = "";

                                string sManualAckNo = string.Empty;
                                string sFileName = string.Empty;
                                ReturnsStatusInfo objReturnsStatusInfo = new ReturnsStatusInfo();
                                sError = string.Empty;
                                // If one section fails, the loop simply moves on. sError is
                                // overwritten on each pass and is not logged, so only the other
                                // sections are filled.
                                bool respn = objBLGen.GSTGETReturnsAPI(1, objAuthTokenPayload, ref sFileName, ref objReturnsStatusInfo, ref sError);
                                if (respn)
                                {
                                    if (objReturnsStatusInfo.response != null)
                                    {
                                        // The whole reply is deserialized as a GSTR1_Total, but
                                        // only the property matching sApiName is used. For
                                        // example, the B2B reply sets _RecoGSTR1Data.b2b when its
                                        // b2b list is not null; a CDNR reply without cdnr leaves
                                        // cdnr as it was first created.
                                        GSTR1_Total GSTStatusObj = serializer.Deserialize<GSTR1_Total>(objReturnsStatusInfo.response);

                                        if (sApiName == "B2B")
                                        {
                                            if (GSTStatusObj.b2b != null)
                                            {
                                                _RecoGSTR1Data.b2b = GSTStatusObj.b2b;
                                            }
                                        }
                                        else if (sApiName == "B2CL")
                                        {
                                            if (GSTStatusObj.b2cl != null)
                                            {
                                                _RecoGSTR1Data.b2cl = GSTStatusObj.b2cl;
                                            }
                                        }
                                        else if (sApiName == "EXP")
                                        {
                                            if (GSTStatusObj.exp != null)
                                            {
                                                _RecoGSTR1Data.exp = GSTStatusObj.exp;
                                            }
                                        }
                                        else if (sApiName == "CDNR")
                                        {
                                            if (GSTStatusObj.cdnr != null)
                                            {
                                                _RecoGSTR1Data.cdnr = GSTStatusObj.cdnr;
                                            }
                                        }
                                        else if (sApiName == "CDNUR")
                                        {
                                            if (GSTStatusObj.cdnur != null)
                                            {
                                                _RecoGSTR1Data.cdnur = GSTStatusObj.cdnur;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        // This branch is reached only when the first token call returns false.
                        FConvert.LogFile("Almeno8GSTUI.log", System.DateTime.Now.ToString() + " [grdMainGSTR1]Reconciliation GSTR1 API error - " + sError);
                    }
                }
            }
            else
            {
                if (!string.IsNullOrWhiteSpace(sError))
                {
                    // A validation failure with a blank sError ends silently and returns the empty
                    // result.
                    FMessageBox.Show(sError, "Almeno8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
            // The caller receives the same instance that is stored in _RecoGSTR1Data, so changes
            // made by either side are visible to the other.
            return _RecoGSTR1Data;
        }
         
        /// <summary>
        /// Rebuilds fgUnsyncedData and appends the eight section tables in a fixed order: B2B,
        /// B2CL, B2CS, CDNR, CDNUR, EXP, AT, ATADJ. Empty tables are skipped. Returns true on
        /// success. Any exception, including a null table, makes it return false after writing
        /// ex.Message to sLogFileName. Rows already bound stay in the grid in that case.
        /// </summary>
        public bool BindDataToGSTR1Report(DataTable dtB2B, DataTable dtB2CL, DataTable dtB2CS, DataTable dtCDNR, DataTable dtCDNUR, DataTable dtEXP, DataTable dtAT, DataTable dtATADJ, string sLogFileName)
        {
            bool status = true;
            try
            {
                // Disposing the OverrideCursor restores the cursor, even when an exception leaves
                // the block.
                using (new OverrideCursor(Cursors.Wait))
                {
                    // This must run before any binding. It clears the columns, sets GridRows to 0
                    // and re-adds the columns, so rows from an earlier run are discarded and do
                    // not pile up.
                    CreatingGSTR1ReportFGrid(fgUnsyncedData);
                    // Progress rises by 5 after each section, except the EXP step, which goes from
                    // 70 to 80, and the AT step, which goes from 80 to 90. It finishes at 95 and
                    // then 100.
                    SetProgressBarValue(45);
                    if (dtB2B.Rows.Count > 0)
                    {
                        BindingGSTR1RptFGrid(fgUnsyncedData, dtB2B);
                    }
                    SetProgressBarValue(50);

                    if (dtB2CL.Rows.Count > 0)
                    {
                        BindingGSTR1RptFGrid(fgUnsyncedData, dtB2CL);
                    }
                    SetProgressBarValue(55);

                    if (dtB2CS.Rows.Count > 0)
                    {
                        BindingGSTR1RptFGrid(fgUnsyncedData, dtB2CS);
                    }
                    SetProgressBarValue(60);

                    if (dtCDNR.Rows.Count > 0)
                    {
                        BindingGSTR1RptFGrid(fgUnsyncedData, dtCDNR);
                    }
                    SetProgressBarValue(65);

                    if (dtCDNUR.Rows.Count > 0)
                    {
                        BindingGSTR1RptFGrid(fgUnsyncedData, dtCDNUR);
                    }
                    SetProgressBarValue(70);

                    if (dtEXP.Rows.Count > 0)
                    {
                        BindingGSTR1RptFGrid(fgUnsyncedData, dtEXP);
                    }
                    SetProgressBarValue(80);

                    if (dtAT.Rows.Count > 0)
                    {
                        BindingGSTR1RptFGrid(fgUnsyncedData, dtAT);
                    }
                    SetProgressBarValue(90);

                    if (dtATADJ.Rows.Count > 0)
                    {
                        BindingGSTR1RptFGrid(fgUnsyncedData, dtATADJ);
                    }
                    SetProgressBarValue(95);
                    SetProgressBarValue(100);
                }
            }
            catch (Exception ex)
            {
                status = false;
                // The cursor is switched to the arrow while the error is logged, so the wait
                // cursor does not stay up during error handling.
                using (new OverrideCursor(Cursors.Arrow))
                {
                    objBLG1.GSTR1UploadLogOpen("GSTR1 Report binding error : " + ex.Message, sLogFileName, true);
                }
            }
            return status;
        }

        /// <summary>
        /// Same flow as BindDataToGSTR1Report, but it targets fgSyncedData. That grid gets no
        /// Select checkbox column when it is rebuilt, and its error log text carries a "(Synced
        /// Data)" tag.
        /// </summary>
        public bool BindSyncDataToGSTR1Report(DataTable dtB2B, DataTable dtB2CL, DataTable dtB2CS, DataTable dtCDNR, DataTable dtCDNUR, DataTable dtEXP, DataTable dtAT, DataTable dtATADJ, string sLogFileName)
        {
            bool status = true;
            try
            {
                using (new OverrideCursor(Cursors.Wait))
                {
                    // Rebuilding first also resets GridRows to 0, so each call shows only the
                    // tables passed in this time.
                    CreatingGSTR1ReportFGrid(fgSyncedData);

                    SetProgressBarValue(45);
                    if (dtB2B.Rows.Count > 0)
                    {
                        BindingGSTR1RptFGrid(fgSyncedData, dtB2B);
                    }
                    SetProgressBarValue(50);

                    if (dtB2CL.Rows.Count > 0)
                    {
                        BindingGSTR1RptFGrid(fgSyncedData, dtB2CL);
                    }
                    SetProgressBarValue(55);

                    if (dtB2CS.Rows.Count > 0)
                    {
                        BindingGSTR1RptFGrid(fgSyncedData, dtB2CS);
                    }
                    SetProgressBarValue(60);

                    if (dtCDNR.Rows.Count > 0)
                    {
                        BindingGSTR1RptFGrid(fgSyncedData, dtCDNR);
                    }
                    SetProgressBarValue(65);

                    if (dtCDNUR.Rows.Count > 0)
                    {
                        BindingGSTR1RptFGrid(fgSyncedData, dtCDNUR);
                    }
                    SetProgressBarValue(70);

                    if (dtEXP.Rows.Count > 0)
                    {
                        BindingGSTR1RptFGrid(fgSyncedData, dtEXP);
                    }
                    SetProgressBarValue(80);

                    if (dtAT.Rows.Count > 0)
                    {
                        BindingGSTR1RptFGrid(fgSyncedData, dtAT);
                    }
                    SetProgressBarValue(90);

                    if (dtATADJ.Rows.Count > 0)
                    {
                        BindingGSTR1RptFGrid(fgSyncedData, dtATADJ);
                    }
                    SetProgressBarValue(95);
                    SetProgressBarValue(100);
                }
            }
            catch (Exception ex)
            {
                status = false;
                using (new OverrideCursor(Cursors.Arrow))
                {
                    objBLG1.GSTR1UploadLogOpen("GSTR1 Report binding (Synced Data) error : " + ex.Message, sLogFileName, true);
                }
            }
            return status;
        }


        /// <summary>
        /// Sets up column layouts for the metrics grid, the four report grids and the summary.
        /// CreatingGSTR1ReportFGrid catches and reports its own errors, so a failure in one report
        /// grid does not stop the others. An exception from the metrics or summary setup is shown
        /// and logged here, and any steps after it are skipped.
        /// </summary>
        private void CreateColumnsforDataGridViews()
        {
            try
            {
                CreateColumnsForfgSalesMetrics();

                CreatingGSTR1ReportFGrid(fgUnsyncedData);
                CreatingGSTR1ReportFGrid(fgSyncedData);
                CreatingGSTR1ReportFGrid(fgAvailableAcctsData);
                CreatingGSTR1ReportFGrid(fgNotAvailableAcctsData);
                CreatingGSTR1Summary();
            }
            catch (Exception ex)
            {
                FMessageBox.Show(ex.Message, "Almeno8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                FConvert.LogFile("Almeno8GSTUI.log", DateTime.Now.ToString() + " [grdMainGSTR1] CreateColumnsforDataGridViews : " + ex.Message);
            }
        }
        
        //Creating Datagrid for all GSTR1 Report Grid
        private void CreatingGSTR1ReportFGrid(FGrid fgTotalData)
        {
            // Errors are shown in a message box and logged; they are not rethrown. A caller such
            // as the bind methods then carries on with whatever columns were added before the
            // failure.
            try
            {
                fgTotalData.Columns.Clear();

                if (fgTotalData.GridRows > 0)
                {
                    fgTotalData.Columns.Clear();
                }
              
                GridColumnDetails grdcoldetails;

                // Only fgUnsyncedData gets the frozen, editable Select checkbox column, and it
                // becomes the first column. The checked-change handler and
                // GetDataGridCheckBoxCheckedCount both read it by the name "Select".
                if (fgTotalData == fgUnsyncedData)
                {
                    // Column for checkbox
                    GridColumnDetails grdcoldetails1 = new GridColumnDetails();
                    grdcoldetails1.Frozen = true;
                    grdcoldetails1.DataPropertyname = "Select";
                    grdcoldetails1.HeaderText = "";
                    grdcoldetails1.Name = "Select";
                    grdcoldetails1.ColumnType = GridColumnType.CheckBox;
                    grdcoldetails1.DataType = ColumnDataType.Boolean;
                    grdcoldetails1.ColumnAlignment = ColumnAlignment.Center;
                    grdcoldetails1.Hidden = false;
                    grdcoldetails1.ReadOnly = false;
                    grdcoldetails1.Width = 35;
                    fgTotalData.AddColumnToGrid(grdcoldetails1);
                }
                grdcoldetails = null;
                // Each column's DataPropertyname must match a column name in the DataTables passed
                // to BindingGSTR1RptFGrid. Here the visible "VType" header shows the VName field,
                // while the hidden "Voucher Type" column further down holds the field actually
                // named VType.
                grdcoldetails = new GridColumnDetails() { HeaderText = "VType", DataPropertyname = "VName", Name = "VName", ColumnType = GridColumnType.TextBox, ColumnAlignment = ColumnAlignment.Left, DataType = ColumnDataType.String, ReadOnly = true, Width = 150 };
                fgTotalData.AddColumnToGrid(grdcoldetails);

                grdcoldetails = new GridColumnDetails() { HeaderText = "VNo", DataPropertyname = "InvNo", Name = "InvNo", ColumnType = GridColumnType.TextBox, ColumnAlignment = ColumnAlignment.Left, DataType = ColumnDataType.String, ReadOnly = true, Width = 150 };
                fgTotalData.AddColumnToGrid(grdcoldetails);

                grdcoldetails = new GridColumnDetails() { HeaderText = "VDate", DataPropertyname = "InvDate", Name = "InvDate", ColumnType = GridColumnType.TextBox, ColumnAlignment = ColumnAlignment.Left, DataType = ColumnDataType.Decimal, ReadOnly = true, Width = 150 };
                fgTotalData.AddColumnToGrid(grdcoldetails);

                grdcoldetails = new GridColumnDetails() { HeaderText = "GSTIN", DataPropertyname = "GSTIN", Name = "GSTIN", ColumnType = GridColumnType.TextBox, ColumnAlignment = ColumnAlignment.Left, DataType = ColumnDataType.String, Width = 150,ReadOnly = true };
                fgTotalData.AddColumnToGrid(grdcoldetails);

                grdcoldetails = new GridColumnDetails() { HeaderText = "Customer", DataPropertyname = "CustomerVendor", Name = "CustomerVendor", ColumnType = GridColumnType.TextBox, ColumnAlignment = ColumnAlignment.Left, DataType = ColumnDataType.String, Width = 150, ReadOnly = true };
                fgTotalData.AddColumnToGrid(grdcoldetails);

                // The sales account value is bound but hidden from view.
                grdcoldetails = new GridColumnDetails() { HeaderText = "Sales Account", DataPropertyname = "SalesPurAccount", Name = "SalesPurAccount", ColumnType = GridColumnType.TextBox, ColumnAlignment = ColumnAlignment.Left, DataType = ColumnDataType.String, Width = 150, ReadOnly = true ,Hidden = true};
                fgTotalData.AddColumnToGrid(grdcoldetails);

                grdcoldetails = new GridColumnDetails() { HeaderText = "Inv Value", DataPropertyname = "InvValue", Name = "InvValue", ColumnType = GridColumnType.TextBox, ColumnAlignment = ColumnAlignment.Decimal, DataType = ColumnDataType.Decimal, Width = 150, ReadOnly = true };
                fgTotalData.AddColumnToGrid(grdcoldetails);

                grdcoldetails = new GridColumnDetails() { HeaderText = "Taxable Value", DataPropertyname = "TaxableValue", Name = "TaxableValue", ColumnType = GridColumnType.TextBox, ColumnAlignment = ColumnAlignment.Decimal, DataType = ColumnDataType.Decimal, Width = 150, ReadOnly = true };
                fgTotalData.AddColumnToGrid(grdcoldetails);

                grdcoldetails = new GridColumnDetails() { HeaderText = "CGST", DataPropertyname = "CGST", Name = "CGST", ColumnType = GridColumnType.TextBox, ColumnAlignment = ColumnAlignment.Decimal, DataType = ColumnDataType.Decimal, Width = 150, ReadOnly = true };
                fgTotalData.AddColumnToGrid(grdcoldetails);

                grdcoldetails = new GridColumnDetails() { HeaderText = "SGST", DataPropertyname = "SGST", Name = "SGST", ColumnType = GridColumnType.TextBox, ColumnAlignment = ColumnAlignment.Decimal, DataType = ColumnDataType.Decimal, Width = 150, ReadOnly = true };
                fgTotalData.AddColumnToGrid(grdcoldetails);

                grdcoldetails = new GridColumnDetails() { HeaderText = "IGST", DataPropertyname = "IGST", Name = "IGST", ColumnType = GridColumnType.TextBox, ColumnAlignment = ColumnAlignment.Decimal, DataType = ColumnDataType.Decimal, Width = 150, ReadOnly = true };
                fgTotalData.AddColumnToGrid(grdcoldetails);

                grdcoldetails = new GridColumnDetails() { HeaderText = "Cess", DataPropertyname = "Cess", Name = "Cess", ColumnType = GridColumnType.TextBox, ColumnAlignment = ColumnAlignment.Decimal, DataType = ColumnDataType.Decimal, Width = 150, ReadOnly = true };
                fgTotalData.AddColumnToGrid(grdcoldetails);

                grdcoldetails = new GridColumnDetails() { HeaderText = "Place of Supply", DataPropertyname = "PlaceofSupply", Name = "PlaceofSupply", ColumnType = GridColumnType.TextBox, ColumnAlignment = ColumnAlignment.Left, DataType = ColumnDataType.String, Width = 150, ReadOnly = true };
                fgTotalData.AddColumnToGrid(grdcoldetails);

                grdcoldetails = new GridColumnDetails() { HeaderText = "Business Type", DataPropertyname = "BusinessType", Name = "BusinessType", ColumnType = GridColumnType.TextBox, ColumnAlignment = ColumnAlignment.Left, DataType = ColumnDataType.String, Width = 150, ReadOnly = true };
                fgTotalData.AddColumnToGrid(grdcoldetails);

                grdcoldetails = new GridColumnDetails() { HeaderText = "Reverse Charge", DataPropertyname = "ReverseCharge", Name = "ReverseCharge", ColumnType = GridColumnType.TextBox, ColumnAlignment = ColumnAlignment.Left, DataType = ColumnDataType.String, Width = 150, ReadOnly = true };
                fgTotalData.AddColumnToGrid(grdcoldetails);

                grdcoldetails = new GridColumnDetails() { HeaderText = "E-Commerce GSTIN", DataPropertyname = "EcomTIN", Name = "EcomTIN", ColumnType = GridColumnType.TextBox, ColumnAlignment = ColumnAlignment.Left, DataType = ColumnDataType.String, Width = 150, ReadOnly = true };
                fgTotalData.AddColumnToGrid(grdcoldetails);

                //Grid Hidden Columns
                grdcoldetails = new GridColumnDetails() { HeaderText = "Status", DataPropertyname = "iStatus", Name = "iStatus", ColumnType = GridColumnType.TextBox, ColumnAlignment = ColumnAlignment.Left, DataType = ColumnDataType.String, ReadOnly = true, Hidden = true, Width = 50 };
                // This column and the ones after it are bound to table fields but hidden. They
                // carry row data such as status, header id and document without showing it.
                fgTotalData.AddColumnToGrid(grdcoldetails);

                grdcoldetails = new GridColumnDetails() { HeaderText = "Voucher Type", DataPropertyname = "VType", Name = "VType", ColumnType = GridColumnType.TextBox, ColumnAlignment = ColumnAlignment.Left, DataType = ColumnDataType.String, Width = 150, ReadOnly = true, Hidden = true};
                fgTotalData.AddColumnToGrid(grdcoldetails);

                grdcoldetails = new GridColumnDetails() { HeaderText = "iHeaderId", DataPropertyname = "iHeaderId", Name = "iHeaderId", ColumnType = GridColumnType.TextBox, ColumnAlignment = ColumnAlignment.Left, DataType = ColumnDataType.String, ReadOnly = true, Hidden = true,Width = 20 };
                fgTotalData.AddColumnToGrid(grdcoldetails);

                grdcoldetails = new GridColumnDetails() { HeaderText = "Document", DataPropertyname = "Document", Name = "Document", ColumnType = GridColumnType.TextBox, ColumnAlignment = ColumnAlignment.Left, DataType = ColumnDataType.String, ReadOnly = true, Hidden = true,Width = 100 };
                fgTotalData.AddColumnToGrid(grdcoldetails);

                grdcoldetails = new GridColumnDetails() { HeaderText = "BCSRate", DataPropertyname = "BCSRate", Name = "BCSRate", ColumnType = GridColumnType.TextBox, ColumnAlignment = ColumnAlignment.Decimal, DataType = ColumnDataType.String, ReadOnly = true, Hidden = true,Width = 100 };
                fgTotalData.AddColumnToGrid(grdcoldetails);

                // Users cannot add rows, but they can delete them, and these rules are applied
                // anew on every rebuild.
                fgTotalData.AllowUserToAddRows = false;
                fgTotalData.AllowUserToDeleteRows = true;
                fgTotalData.CellSelection = true;
                fgTotalData.RowHeaderVisible = true;
                fgTotalData.ShowSerialNumber = true;
                fgTotalData.ShowCheckBox = true;
                // Setting GridRows to 0 empties the grid, so binding that follows a rebuild always
                // starts from zero rows.
                fgTotalData.GridRows = 0;
                // The check-all control is added only to the grid that has the Select column.
                if (fgTotalData == fgUnsyncedData) AddCheckEAll(fgTotalData);
                fgTotalData.DataBind();
                // The same handler is attached to each grid rebuilt here. The handler itself
                // ignores every grid except fgUnsyncedData.
                fgTotalData.CheckedChanged += new FGrid.CheckedChangedEventHandler(fgTotalData_CheckedChanged);
            }
            catch (Exception e)
            {
                FMessageBox.Show(e.Message, "Almeno8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                FConvert.LogFile("Almeno8GSTUI.log", DateTime.Now.ToString() + " [grdMainGSTR1] CreatingGSTR1ReportFGrid : " + e.Message);
            }
        }

        /// <summary>
        /// Controls the upload button only for Select-column changes on fgUnsyncedData. Changes on
        /// other grids or other columns are ignored, and errors are shown and logged.
        /// </summary>
        private void fgTotalData_CheckedChanged(object sender, FGrid.CheckedChangedEventArgs e)
        {
            try
            {
                if ((FGrid)sender == fgUnsyncedData)
                {
                    int iDefaultRowIndex = e.RowIndex;
                    int iTransColIndex = e.ColumnIndex;
                    if (e.ColumnName == "Select")
                    {
                        // The Select text is read as a string. "false", in any letter case, or an
                        // empty value takes the first branch; anything else takes the count
                        // branch.
                        string sRetVal = Convert.ToString(((FGrid)sender).GetText(iDefaultRowIndex, "Select"));
                        if ((sRetVal.ToLower().Equals("false") || string.IsNullOrEmpty(sRetVal)))
                        {
                            if (Convert.ToBoolean(((FGrid)sender).GetText(iDefaultRowIndex, "Select")))
                            {
                                if (((FGrid)sender).ColumnNames.Contains("Flag")) ((FGrid)sender).SetCellText(iDefaultRowIndex, "Flag", "");
                            }

                            // In the first branch the button is only ever enabled, and only when
                            // the returns API is enabled and bUploadGSTR1 is false. This branch
                            // never disables it.
                            if (GSTNConstants.GSTReturnsAPIEnable == true)
                            {
                                if (!bUploadGSTR1)
                                {
                                    RBTabGSTR1.EnableButton("btnUploadGSTR1");
                                }
                            }
                        }
                        else
                        {
                            // The count is taken over every row whose Select cell reads true, and
                            // one is subtracted before it is compared. For example, 2 checked rows
                            // give 2 - 1 = 1, which is above 0, so the button is enabled when the
                            // API is on; 1 checked row gives 0, so it is disabled.
                            int iChckedCount = GetDataGridCheckBoxCheckedCount((FGrid)sender);
                            if (GSTNConstants.GSTReturnsAPIEnable == true && (iChckedCount - 1) > 0)
                            {
                                if (!bUploadGSTR1)
                                {
                                    RBTabGSTR1.EnableButton("btnUploadGSTR1");
                                }
                            }
                            else
                            {
                                // The button is disabled here whenever the API is off or the
                                // adjusted count is 0 or less, whatever the value of bUploadGSTR1.
                                RBTabGSTR1.DisableButton("btnUploadGSTR1");
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                FMessageBox.Show(ex.Message, "Almeno8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                FConvert.LogFile("Almeno8GSTUI.log", DateTime.Now.ToString() + " [grdMainGSTR1] fgTotalData_CheckedChanged : " + ex.Message);
            }
        }

        /// <summary>
        /// Counts the rows from 0 to GridRows - 1 whose Select cell is non-null and converts to
        /// true. Text that is not a boolean makes Convert.ToBoolean throw, and the calling handler
        /// catches that. A grid with no rows returns 0.
        /// </summary>
        private int GetDataGridCheckBoxCheckedCount(FGrid fg)
        {
            int iCount = 0;
            for (int i = 0; i < fg.GridRows; i++)
            {
                if ((fg.GetText(i, "Select") != null) && Convert.ToBoolean(fg.GetText(i, "Select")))
                {
                    iCount += 1;
                }
            }
            return iCount;
        }
    }
}
