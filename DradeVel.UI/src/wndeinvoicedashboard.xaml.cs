/*
 * Shows an e-invoice usage dashboard for the current company: credits, validity, balance and
 * counts of generated and cancelled documents fetched from a remote service. The constructor first
 * loads GST preferences and closes the window without fetching anything if they are missing or
 * have no positive iCDId. DashboardData then reads the CDID, calls the dashboard endpoint once and
 * spreads the result over labels, two column charts and a pie chart. Double-clicking the generated
 * count opens a detail report, and the recharge button opens a URL built from the CDID and company
 * code.
 */
using FControls;
using Focus.Common.DataStructs;
using DradeVel.DataStructs;
using Focus.GSTN.API;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.DataVisualization.Charting;
using System.Windows.Documents;
using System.Windows.Input;

namespace DradeVel.UI
{
    /// <summary>
    /// Interaction logic for wndeInvoiceDashboard.xaml
    /// </summary>
    public partial class wndeInvoiceDashboard : FControls.FPopupWindow
    {
        /// <summary>
        /// Read once when the window is created; Convert.ToInt32 yields 0 when CompId is not set in
        /// the application properties.
        /// </summary>
        private int iCompId = Convert.ToInt32(Application.Current.Properties["CompId"]);
        private DradeVel.DataStructs.GSTPreferences objPref = new DradeVel.DataStructs.GSTPreferences();
        private DradeVel.BL.BLPreferences objBLPref = new DradeVel.BL.BLPreferences();
        private DradeVel.BL.BL_General objBLGen = new DradeVel.BL.BL_General();
        private DradeVel.BL.BLEInvoice _BLEInvoice = new DradeVel.BL.BLEInvoice();
        private string sError = string.Empty;

        /// <summary>
        /// Set to 1 while the detail report dialog is open so further double-clicks do not open a
        /// second one; 0 otherwise.
        /// </summary>
        public int DetRptClick = 0;

        public wndeInvoiceDashboard(string sVersion)
        {
            InitializeComponent();

            this.PreviewKeyDown += new KeyEventHandler(HandleEsc);

            int iYearID = FConvert.GetYearId(iCompId);
            // sError is passed by ref and is the text shown below when no preferences come back.
            objPref = objBLPref.GetPreferencesDetails(iCompId, iYearID, ref sError);
            if (objPref!=null)
            {
                if(objPref.iCDId>0)
                {

                }
                else
                {
                    // Preferences exist but have no positive iCDId; the return keeps DashboardData
                    // from running on a window that is already closing.
                    FControls.FMessageBox.Show("First save GST Preferences.", AppGlobal.ProdName, MessageBoxButton.OK, MessageBoxImage.Error);
                    this.Close();
                    return;
                }
            }
            else
            {
                FControls.FMessageBox.Show(sError, AppGlobal.ProdName, MessageBoxButton.OK, MessageBoxImage.Error);
                this.Close();
                return;
            }
            DashboardData();
        }

        void HandleEsc(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
                this.Close();
        }

        public void DashboardData()
        {
            try
            {
                Focus.GSTN.API.Clients.EWayBill GSTNClient = new Focus.GSTN.API.Clients.EWayBill();
                string sBaseURL = GSTNConstants.EInvoiceDashboardURL;
                    
                string iCDID = objBLGen.GETFocus_CDID(false);
                long CDID=0;
                // TryParse leaves CDID at 0 when the text is not a number, and the request below
                // is still made with 0.
                if (long.TryParse(iCDID, out CDID)) { }
                Focus.GSTN.API.Models.EWayBill.FocusDashBoardData GSTNClientDashboardData = GSTNClient.GETEInvoiceDashboard(sBaseURL, CDID, "");
               
                lblvalidity.Text = GSTNClientDashboardData.data.EInvoiceValidity;
                lblEinvoiceCredits.Text = GSTNClientDashboardData.data.EinvoiceCredits.ToString();

                lblEinvoicesGenerated.Text = GSTNClientDashboardData.data.EinvoicesGenerated.ToString();
                lblEinvoiceBalance.Text = GSTNClientDashboardData.data.EinvoiceBalance.ToString();

                // Falls back to "Generated" when the service sends a blank label; the chosen text
                // is reused in the header and in the pie-chart captions.
                string GeneratedLabel = "Generated";
                if (!string.IsNullOrWhiteSpace(GSTNClientDashboardData.data.GeneratedLabel))
                {
                    GeneratedLabel = GSTNClientDashboardData.data.GeneratedLabel;
                }
                lblGeneratedLabel.Text = "e-Invoice/EWB "+GeneratedLabel;

                GeneratedChartData(GSTNClientDashboardData.data.EinvoicesGenToday,
                    GSTNClientDashboardData.data.EinvoicesGenThisMonth,
                    GSTNClientDashboardData.data.EinvoicesGenCurrentFY);

                CancelledChartData(GSTNClientDashboardData.data.EInvoiceCancelToday,
                    GSTNClientDashboardData.data.EInvoiceCancelThisMonth,
                    GSTNClientDashboardData.data.EInvoiceCancelCurrentFY);

                einvoiceConsumed(
                    GSTNClientDashboardData.data.iLYEinvGen, 
                    GSTNClientDashboardData.data.iLYEWBGen,
                    GSTNClientDashboardData.data.iLYCancel,
                    GSTNClientDashboardData.data.iCYEinvGen, 
                    GSTNClientDashboardData.data.iCYEWBGen,
                    GSTNClientDashboardData.data.iCYCancel,
                    GeneratedLabel);

                // A second client instance asks whether payments are possible; only status 1 makes
                // the recharge panel visible, otherwise it keeps the state set in the markup.
                Focus.GSTN.API.Models.EWayBill.FResult objResult = new Focus.GSTN.API.Clients.EWayBill().checkpaymentgateway();
                if (objResult.iStatus == 1)
                {
                    stpRecharge.Visibility = System.Windows.Visibility.Visible;
                }
            }
            catch (Exception ex)
            {
                // Any failure in fetching or displaying, including a response with null data,
                // shows the message and closes the dashboard.
                FMessageBox.Show(ex.Message, AppGlobal.ProdName, MessageBoxButton.OK, MessageBoxImage.Error);
                this.Close();

            }
        }
       

        private void GeneratedChartData(int EinvoicesGenToday,
                     int EinvoicesGenThisMonth,
                     int EinvoicesGenCurrentFY)
        {
            // Builds three pairs in fixed order Today, This month, Current FY and makes the list
            // ColumnChart1's DataContext; CancelledChartData does the same for ColumnChart2.
            var GeneratedData = new List<KeyValuePair<string, int>>();
            GeneratedData.Add(new KeyValuePair<string, int>("Today", EinvoicesGenToday));
            GeneratedData.Add(new KeyValuePair<string, int>("This month", EinvoicesGenThisMonth));
            GeneratedData.Add(new KeyValuePair<string, int>("Current FY", EinvoicesGenCurrentFY));
            ColumnChart1.DataContext = GeneratedData;
        }

        private void CancelledChartData(int EInvoiceCancelToday,
                    int EInvoiceCancelThisMonth,
                    int EInvoiceCancelCurrentFY)
        {
            var CancelData = new List<KeyValuePair<string, int>>();
            CancelData.Add(new KeyValuePair<string, int>("Today", EInvoiceCancelToday));
            CancelData.Add(new KeyValuePair<string, int>("This month", EInvoiceCancelThisMonth));
            CancelData.Add(new KeyValuePair<string, int>("Current FY", EInvoiceCancelCurrentFY));
            ColumnChart2.DataContext = CancelData;
        }

        private void einvoiceConsumed(
                    int iLYEinvGen, int iLYEWBGen, int iLYCancel,
                    int iCYEinvGen, int iCYEWBGen, int iCYCancel,
            string GeneratedLabel)
        {
            // Only positive counts become slices, current year before last year. For example,
            // iCYEinvGen 5, iLYCancel 2 and the rest 0 with label "Generated" give two entries:
            // "Current FY Einv Generated" 5 and "Last Year Cancelled" 2. If every count is zero
            // the list is empty.
            var Data = new List<KeyValuePair<string, int>>();
            if (iCYEinvGen > 0)
                Data.Add(new KeyValuePair<string, int>("Current FY Einv "+ GeneratedLabel, iCYEinvGen));
            if (iCYEWBGen > 0)
                Data.Add(new KeyValuePair<string, int>("Current FY EWB " + GeneratedLabel, iCYEWBGen));
            if (iCYCancel > 0)
                Data.Add(new KeyValuePair<string, int>("Current FY Cancelled", iCYCancel));
            if (iLYEinvGen > 0)
                Data.Add(new KeyValuePair<string, int>("Last Year Einv " + GeneratedLabel, iLYEinvGen));
            if (iLYEWBGen > 0)
                Data.Add(new KeyValuePair<string, int>("Last Year EWB " + GeneratedLabel, iLYEWBGen));
            if (iLYCancel > 0)
                Data.Add(new KeyValuePair<string, int>("Last Year Cancelled", iLYCancel));

            PieChart1.DataContext = Data;
        }

        

        private void btnGenINV_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ClickCount == 2)
            {
                if (DetRptClick == 0)
                {
                    // The label holds EinvoicesGenerated as text from DashboardData, so this parse
                    // recovers that count; with zero generated no report opens.
                    int iGenerated = Convert.ToInt32(lblEinvoicesGenerated.Text);
                    if (iGenerated > 0)
                    {
                        DetRptClick = 1;
                        // ShowDialog blocks until the report closes, after which the flag is
                        // cleared to allow another double-click.
                        wndeInvoiceDashboardReport objeInvoiceDashboardReport = new wndeInvoiceDashboardReport();
                        objeInvoiceDashboardReport.ShowDialog();
                        DetRptClick = 0;
                    }

                }
            }
        }

        private void btnRecharge_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // The CDID is read again here, and a missing or unparsable value stops with a message
            // before any URL is built.
            string iCDID = objBLGen.GETFocus_CDID(false);
            long CDID = 0;
            if (long.TryParse(iCDID, out CDID)) { }
            if (CDID==0)
            {
                FControls.FMessageBox.Show("CDID is not available.", AppGlobal.ProdName, MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }

            string CompanyCode = FConvert.CompanyCodeFromId(iCompId);
            string RechargeURL = new Focus.GSTN.API.Clients.EWayBill().RechargeURLGeneration(CDID, CompanyCode, "Valdetra");
            // The URL is handed to Process.Start, which opens it outside the application.
            System.Diagnostics.Process.Start(RechargeURL);
        }
    }
}
