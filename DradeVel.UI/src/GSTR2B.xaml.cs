/*
 * Builds the GSTR2B screen and prepares it for later report runs. The constructor loads the
 * company's GST preferences and builds the report ribbons and grid columns. It turns on online
 * returns only when the global API switch is on and credentials exist. It fills the date, month,
 * voucher-type and account pickers and shows the main page with both report grids hidden. It also
 * wires a BackgroundWorker whose progress and completion events drive the status bar.
 */
using FControls;
using Focus.Common.DataStructs;
using Focus.Conn;
using DradeVel.BL;
using DradeVel.DataStructs;
using Focus.GSTN.API;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Web;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.DataVisualization.Charting;
using System.Windows.Markup;

namespace DradeVel.UI
{
    public partial class grdMainGSTR2B : Grid
    {
        private CultureInfo cultureinfo = new CultureInfo("en-GB");
        /// <summary>
        /// Read once when the control is built; Convert.ToInt32 gives 0 if the "CompId" property is
        /// null.
        /// </summary>
        private int iCompId = Convert.ToInt32(Application.Current.Properties["CompId"]);
        private BL_General objBLGen = new BL_General();
        private BLGSTR1 objBLG1 = new BLGSTR1();
        private BLGSTR2 objBLG2 = new BLGSTR2();
        private BLPreferences objBLPref = new BLPreferences();
        private GSTPreferences objPref = new GSTPreferences();
        private G2BITC _G2BData = new G2BITC();
        private string sError = string.Empty;
        CheckBox chkE = null;
        bool bReturnsOnline = true;
        int iMultiTag = -1, iOkClickCount = 0;
        string sellarGSTIN = string.Empty;
        FGrid _PreviewGrid = null;
        int _PreviewRowIndex = -1;
        BackgroundWorker worker = new BackgroundWorker();
        public grdMainGSTR2B(int[] arrActionId, string sVersion)
        {
            InitializeComponent();

            int iYearId = GetiYearID.iYearID;
            // A load error is only logged, and construction carries on with whatever preferences
            // object came back.
            objPref = objBLPref.GetPreferencesDetails(iCompId, iYearId, ref sError);
            if (!string.IsNullOrEmpty(sError))
                FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [grdMainGSTR2B] grdMainGSTR2B : GetPreferencesDetails -  " + sError);

            InitializeReportRibbon();
            InitializeDetailsReportRibbon();

            bool returnsAPI = false;
            // Online mode needs both the global API switch and at least one credential stored for
            // this company and objPref.iTag.
            if (!GSTNConstants.GSTReturnsAPIEnable)
                returnsAPI = false;
            else
            {
                List<ReturnsCredentials> lRetCred = objBLPref.GetReturnsCredentials(iCompId, objPref.iTag, ref sError);
                if (lRetCred.Count > 0)
                    returnsAPI = true;
            }

            // Without online access, the offline option is selected and the online radio is
            // collapsed so it cannot be picked.
            if (returnsAPI)
                rdoOnline.IsChecked = true;
            else
            {
                rdoOFD.IsChecked = true;
                rdoOnline.Visibility = Visibility.Collapsed;
            }

            CreateColumnsforITCReports();
            CreateColumnsforDetailsReports();

            // The multi-entity tag picker is shown only when a non-empty CDID is returned and
            // preferences have iCDId above 0 and iTag of 0 or more; otherwise it and its label are
            // collapsed.
            if (!string.IsNullOrEmpty(objBLGen.GETFocus_CDID(false)))
            {
                if (objPref.iCDId > 0 && objPref.iTag > -1)
                {
                    foptMultyEntiyTag.IsEnabled = true;
                    BindOptTags();
                }
                else
                {
                    foptMultyEntiyTag.IsEnabled = false;
                    foptMultyEntiyTag.Visibility = Visibility.Collapsed;
                    lblMultyentity.Visibility = Visibility.Collapsed;
                }
            }
            else
            {
                foptMultyEntiyTag.IsEnabled = false;
                foptMultyEntiyTag.Visibility = Visibility.Collapsed;
                lblMultyentity.Visibility = Visibility.Collapsed;
            }

            List<string> lstDates = new List<string>() { "Month", "Quarterly" };
            // "Date Range" is added only in online mode, so the index order is 0 Month, 1
            // Quarterly, then 2 Date Range when present.
            if (returnsAPI)
                lstDates.Add("Date Range");
            cmbDateOption.ItemsSource = lstDates;
            cmbDateOption.SelectedIndex = 0;

            List<IdNamePair> lstMonth = objBLGen.BindGSTR2BMonth(iCompId, true);
            cmbMonth.ItemsSource = lstMonth; cmbMonth.DisplayMemberPath = "Name";
            // Months are bound but none is preselected.
            cmbMonth.SelectedIndex = -1;

            BindVoucherTypes();

            // Account Filter Option
            // --------------------------------
            foptCustomer.TableView = string.Format("vmCore_Account");
            // Limits the account picker to the iMasterId 0 row or non-group accounts of type 5, 6
            // or 7 whose iStatus is 0.
            foptCustomer.Filter = string.Format("(iMasterId = 0 OR (iAccountType=5 or iAccountType=6 or iAccountType=7)) and iStatus =0 and bGroup=0");
            // --------------------------------
            cmbOutput.SelectedIndex = 0;

            // --Setting Default View
            grdmainPage.Visibility = Visibility.Visible;
            grdreport.Visibility = Visibility.Hidden;
            grdDetailedreport.Visibility = Visibility.Hidden;

            StatusBarVisibilty(true);

            // Handlers are only attached here; the worker is not started by the constructor.
            worker.DoWork += new DoWorkEventHandler(worker_DoWork);
            worker.ProgressChanged += new ProgressChangedEventHandler(Worker_ProgressChanged);
            worker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(Worker_RunWorkerCompleted);
        }
        /// <summary>
        /// Resets the status area after a run by clearing the message, zeroing the bar and making
        /// the status bar visible again.
        /// </summary>
        private void Worker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            this.lblStausMsg.Content = "";
            this.SetProgressBarValue(0);
            this.StatusBarVisibilty(true);
        }
        private void Worker_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            // The reported percentage is assigned to the progress bar value unchanged.
            this.pbStatus.Value = e.ProgressPercentage;
        }
    }
}
