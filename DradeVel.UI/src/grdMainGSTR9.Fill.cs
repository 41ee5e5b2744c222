/*
 * Checks the GSTR-9 period and resolves the return's GSTIN and name, fills the GSTR-9 grids or
 * exports the monthly comparison, and saves the return on the GST portal. IsValidFocusData stores
 * the GSTIN, name and year text in shared fields when every check passes. FillGSTR9Data binds each
 * table to its grid and keeps the first six in fields. PrepareJSONData later reads those grids by
 * row position. SaveGSTR9_Data gets a session token, or an OTP-based one when none is kept, then
 * posts the serialized payload under the same credentials.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using DradeVel.BL;
using DradeVel.DataStructs;
using DradeVel.IXVEBEX;
using FControls;
using Focus.Common.DataStructs;
using Focus.GSTN.API;
using Newtonsoft.Json;

namespace DradeVel.UI
{
    /// <summary>
    /// The GSTR-9 screen's refresh, monthly comparison and portal save (its pieces call them and
    /// no piece holds them): the period is checked (IsValidFocusData), the tables are filled from
    /// the vouchers as the web page fills them (016's GSTR9W, with this screen's own HSN summary
    /// GetHSNList) and the return is saved on the GST network (BL_General.GSTReturnsAPI's GSTR-9
    /// save).
    /// </summary>
    public partial class grdMainGSTR9
    {
        /// <summary>
        /// A year and a period within it must be chosen; the return's GSTIN and name are the
        /// chosen tag's when the company reports by tag, else the preferences'.
        /// </summary>
        private bool IsValidFocusData()
        {
            // SelectedIndex -1 means no year is chosen. The check comes first because
            // FillGSTR9Data splits fcboYear.Text on '-'.
            if (fcboYear.SelectedIndex == -1)
            {
                FMessageBox.Show("Year selection is mandatory.", "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                fcboYear.Focus();
                return false;
            }
            // Equal dates pass. Only a To Date earlier than the From Date is refused, and focus
            // moves to the To Date box.
            if (fdtpToDate.Date < fdtpFromDate.Date)
            {
                FMessageBox.Show("To Date can't be less than From Date", "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                fdtpToDate.Focus();
                return false;
            }
            // sError is cleared so that text left by an earlier call does not sit beside the
            // result of the tag lookups below.
            sError = string.Empty;
            // An enabled tag selector means per-tag reporting. Its selected ID picks whose GSTIN
            // and company name the return uses.
            if (foptMultyEntiyTag.IsEnabled)
            {
                bool bIsPromoter = false;
                decimal dAggregateTurnOverLFY = 0, dAggregateTurnOverAprJun = 0;
                sPrefGSTIN = objBLGen.GetMultiEnityTagGSTINIsGroup(iCompId, objPref.iTag, foptMultyEntiyTag.SelectedID, ref bIsPromoter, ref dAggregateTurnOverLFY, ref dAggregateTurnOverAprJun, ref sError);
                // An empty GSTIN for the selected tag stops validation. The name lookup runs only
                // after a GSTIN has been found.
                if (string.IsNullOrWhiteSpace(sPrefGSTIN))
                {
                    FMessageBox.Show("Selected tag (" + Convert.ToString(lblMultyentity.Content) + ") GSTIN can not be empty.", "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                    return false;
                }
                sLegalNameCompanyName = objBLGen.GetMultiEnityTagGSTINIsGroupCmpName(iCompId, objPref.iTag, foptMultyEntiyTag.SelectedID, ref sError);
            }
            else
            {
                sPrefGSTIN = objPref.sGSTIN;
                sLegalNameCompanyName = objPref.sCompanyName;
            }
            // sYear is stored only on the success path, after the GSTIN and name have been set.
            sYear = fcboYear.Text;
            return true;
        }

        /// <summary>
        /// Fills the tables for the chosen period, or, for the monthly comparison, exports them
        /// month by month to the monthly workbook.
        /// </summary>
        private void FillGSTR9Data()
        {
            string sFillError = string.Empty;
            // Spaces are removed and the text is split on '-'. For text "X - Y" the parts are X
            // and Y, which give a start of 01-04-X and an end of 31-03-Y.
            string[] arrYears = fcboYear.Text.Replace(" ", "").Split('-');
            // The dates are built as dd-MM-yyyy strings, then turned into the integer form that
            // objBLDt works with.
            int iStartYearInt = objBLDt.DateToInt(objBLDt.StringToDate("01-04-" + arrYears[0]));
            int iEndYearInt = objBLDt.DateToInt(objBLDt.StringToDate("31-03-" + arrYears[1]));
            // Tag 0 is passed when per-tag reporting is off.
            int iTag = foptMultyEntiyTag.IsEnabled ? foptMultyEntiyTag.SelectedID : 0;
            GSTR9W objGSTR9W = new GSTR9W();
            if (bMonthly)
            {
                // GetHSNList is passed as a delegate, so the builder takes its HSN summary from
                // this screen.
                GSTR9DataListM lstData = objGSTR9W.FillGSTR9MonthlyData(iCompId, objPref, iTag, fdtpFromDate.Date, fdtpToDate.Date, true, iStartYearInt, iEndYearInt, GetHSNList, ref sFillError);
                // A null result means no workbook is produced. The error text is shown as
                // information, and the buttons stay as they were.
                if (lstData == null)
                {
                    FMessageBox.Show(sFillError, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Information);
                    return;
                }
                ExportToExcel(lstData);
                return;
            }
            LstGSTR9 objG9 = objGSTR9W.FillGSTR9Data(iCompId, objPref, iTag, fdtpFromDate.Date, fdtpToDate.Date, true, iStartYearInt, iEndYearInt, GetHSNList, ref sFillError);
            // The first six tables are kept in fields as well as bound to grids. Tables 10 to 19
            // are only bound.
            _lstPTII4 = objG9.gvPTII4;
            _lstPTII5 = objG9.gvPTII5;
            _lstPTIII6 = objG9.gvPTIII6;
            _lstPTIII7 = objG9.gvPTIII7;
            _lstPTIII8 = objG9.gvPTIII8;
            _lstPTIV9 = objG9.gvPTIV9;
            dgPTII4.ItemsSource = _lstPTII4;
            dgPTII5.ItemsSource = _lstPTII5;
            dgPTIII6.ItemsSource = _lstPTIII6;
            dgPTIII7.ItemsSource = _lstPTIII7;
            dgPTIII8.ItemsSource = _lstPTIII8;
            dgPTIV9.ItemsSource = _lstPTIV9;
            dgPTV10.ItemsSource = objG9.gvPTV10;
            dgPTV14.ItemsSource = objG9.gvPTV14;
            dgPTVI15.ItemsSource = objG9.gvPTVI15;
            dgPTVI16.ItemsSource = objG9.gvPTVI16;
            dgPTVI17.ItemsSource = objG9.gvPTVI17;
            dgPTVI18.ItemsSource = objG9.gvPTVI18;
            dgPTVI19.ItemsSource = objG9.gvPTVI19;
            // bEdited is cleared after every fresh fill, even when sFillError carries text.
            bEdited = false;
            // With a fill error the grids still show what was returned, but the export,
            // comparison, save and JSON buttons are not enabled.
            if (!string.IsNullOrEmpty(sFillError))
            {
                FMessageBox.Show(sFillError, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Information);
                return;
            }
            RBTabGSTR9.EnableButton("btnExcel");
            RBTabGSTR9.EnableButton("btnMonthlyComparison");
            RBTabGSTR9.EnableButton("btnSaveData");
            RBTabGSTR9.EnableButton("btnJSON");
        }

        /// <summary>
        /// Saves the return's JSON (PrepareJSONData) on the GST network under the return's
        /// credentials (the tag's or the preferences'), asking the OTP when no session token is
        /// kept; the Save button is enabled again when the save has answered.
        /// </summary>
        private void SaveGSTR9_Data()
        {
            try
            {
                using (new OverrideCursor(Cursors.Wait))
                {
                    string sStateCode = string.Empty, sGSTIN = string.Empty, sUserName = string.Empty;
                    // When the company has a tag (iTag above -1), the selected tag's details are
                    // used. Otherwise -1 asks for the preference-level details.
                    int iTagVal = objPref.iTag > -1 ? foptMultyEntiyTag.SelectedID : -1;
                    sError = string.Empty;
                    objBLGen.GetGSTNDetails(iCompId, iTagVal, ref sStateCode, ref sGSTIN, ref sUserName, ref sError);
                    if (string.IsNullOrWhiteSpace(sGSTIN) || string.IsNullOrWhiteSpace(sUserName) || string.IsNullOrWhiteSpace(sStateCode))
                    {
                        FMessageBox.Show("Define GSTIN, Username and State in GST Preferences - GSTIN tab.", "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                        return;
                    }
                    ReturnsAPIPayload APIpayload = new ReturnsAPIPayload();
                    // The first call uses action OTPREQUEST with an empty OTP and no data. It is
                    // used only to find out whether an access token is kept.
                    APIpayload.iFocusCDID = Convert.ToInt32(objBLGen.GETFocus_CDID(false));
                    APIpayload.userid = sUserName;
                    APIpayload.gstin = sGSTIN;
                    APIpayload.statecd = sStateCode;
                    APIpayload.jsondata = "";
                    APIpayload.sCompanyCode = FConvert.CompanyCodeFromId(iCompId);
                    APIpayload.otp = "";
                    APIpayload.apiaction = "OTPREQUEST";
                    string sAccessToken = string.Empty;
                    if (!objBLGen.GSTReturnsAPIAccessToken(APIpayload, ref sAccessToken, ref sError))
                    {
                        FMessageBox.Show(sError, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                        return;
                    }
                    // A successful call with an empty token means no session is kept. The OTP
                    // dialog then returns a payload that replaces APIpayload completely.
                    if (string.IsNullOrEmpty(sAccessToken))
                    {
                        // The arrow cursor overrides the outer wait cursor while the user types
                        // the OTP.
                        using (new OverrideCursor(Cursors.Arrow))
                        {
                            wndOTPPopup OTPpopup = new wndOTPPopup(APIpayload, 10);
                            OTPpopup.ShowDialog();
                            APIpayload = OTPpopup.AuthTokenPayload;
                        }
                    }
                    else
                    {
                        APIpayload.accesstoken = sAccessToken;
                    }
                    // This covers the case where the OTP dialog handed back a payload without a
                    // token.
                    if (string.IsNullOrWhiteSpace(APIpayload.accesstoken))
                    {
                        FMessageBox.Show("Auth token failed", "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                        return;
                    }
                    // The same payload is reused for the save, so the user, GSTIN, state and token
                    // carry over. Only the action, period and data change.
                    APIpayload.apiaction = "RETSAVE";
                    APIpayload.retperiod = objBLGen.GetJGTRetPeriod(fcboYear.Text);
                    // The JSON is built from the grids' current contents at save time, including
                    // any edits made after the fill.
                    APIpayload.jsondata = JsonConvert.SerializeObject(PrepareJSONData());
                    string sResponse = string.Empty;
                    sError = string.Empty;
                    // The GSTR9 return master ID selects the return type for the shared returns
                    // call. sResponse is appended to the success message.
                    if (objBLGen.GSTReturnsAPI((int)Constants.GSTReturnMasterIds.GSTR9, APIpayload, ref sResponse, ref sError))
                    {
                        FMessageBox.Show("GSTR9 data is saved - " + sResponse, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Information);
                    }
                    else
                    {
                        FMessageBox.Show(sError, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                    }
                }
            }
            catch (Exception ex)
            {
                FMessageBox.Show(ex.Message, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [grdMainGSTR9] SaveGSTR9_Data : " + ex.Message);
            }
            finally
            {
                // This runs on every exit, including the early returns for missing details or a
                // failed token, so the button is always enabled again.
                RBTabGSTR9.EnableButton("btnSaveGSTR9");
            }
        }
    }
}
