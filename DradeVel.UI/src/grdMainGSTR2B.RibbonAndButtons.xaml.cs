/*
 * Drives the ribbon and dialog buttons of this grid. Three panels (main page, summary report and
 * detailed report) are switched by toggling their Visibility. The detailed view opens on the first
 * data category that has rows in _G2BData. Closing removes the hosting MDI tab item. The OK button
 * starts or cancels the shared background worker, and ToDataTable turns a typed list into a
 * DataTable by reflection.
 */
using Focus.Common.DataStructs;
using DradeVel.BL;
using DradeVel.DataStructs;
using FControls;
using System;
using System.Collections.Generic;
using System.Data;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace DradeVel.UI
{
    /// <summary>
    /// Interaction logic for grdMainGSTR2B.xaml
    /// </summary>
    public partial class grdMainGSTR2B : Grid
    {
        /// <summary>
        /// Handles the summary report ribbon. Back returns to the main page and puts all five
        /// action combo boxes back on their first entry. Detailed opens the detailed view, and
        /// Close shuts the whole screen.
        /// </summary>
        private void RBTabReport_OnClick(object sender, MouseEventArgs e)
        {
            try
            {
                FButton btn = sender as FButton;
                FTabRibbon FTabRpt = RBTabReport;
                object obj = btn.Content;

                switch (btn.Name)
                {
                    case "btnBack":
                        grdmainPage.Visibility = Visibility.Visible;
                        grdreport.Visibility = Visibility.Collapsed;
                        grdDetailedreport.Visibility = Visibility.Collapsed;

                        cmbPartialmatchedActions.SelectedIndex = 0;
                        cmbProbablematchedActions.SelectedIndex = 0;
                        cmbMismatchedActions.SelectedIndex = 0;
                        cmbNotAvblInACActions.SelectedIndex = 0;
                        cmbAvblInACActions.SelectedIndex = 0;
                        break;
                    case "btnDetailed":
                        // The wait cursor is disposed at the end of the using block, so the normal
                        // cursor comes back even if an exception leaves the block early.
                        using (new OverrideCursor(Cursors.Wait))
                        {
                            grdmainPage.Visibility = Visibility.Collapsed;
                            grdreport.Visibility = Visibility.Collapsed;
                            grdDetailedreport.Visibility = Visibility.Visible;

                            // Picks the first non-empty category in this fixed order: Matched,
                            // Partial, Probable, Mismatched, Not available, Available, Others. For
                            // example, with 0 matched and 3 partial rows, the partial tab is
                            // selected. If every list is empty, the tab selection is left as it
                            // was.
                            if (_G2BData.MatchedData.Count > 0)
                                tabitemMatchedData.IsSelected = true;
                            else if (_G2BData.PartialMatchedData.Count > 0)
                                tabitemPartialmatchedData.IsSelected = true;
                            else if (_G2BData.ProbableMatchedData.Count > 0)
                                tabitemProbablematchedData.IsSelected = true;
                            else if (_G2BData.MismatchedData.Count > 0)
                                tabitemMismatchedData.IsSelected = true;
                            else if (_G2BData.NotAvailableAcctsData.Count > 0)
                                tabitemNotAvblInACData.IsSelected = true;
                            else if (_G2BData.AvailableAcctsData.Count > 0)
                                tabitemAvblInACData.IsSelected = true;
                            else if (_G2BData.OthersData.Count > 0)
                                tabitemOthersData.IsSelected = true;
                        }
                        break;
                    case "btnClose":
                        // This relies on the grid's Parent being an FMDITabItem that sits inside
                        // an FMDITab. Any other parent makes the cast throw, and the catch below
                        // reports it.
                        FMDITabItem Tab = (FMDITabItem)this.Parent;
                        FMDITab ComTab = (FMDITab)((FMDITabItem)this.Parent).Parent;
                        ComTab.RemoveTabItem(Tab);
                        break;
                }
            }
            catch (Exception ex)
            {
                // Any failure in the handler is shown to the user and appended to the UI log with
                // a timestamp instead of propagating.
                FMessageBox.Show(ex.Message, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                FConvert.LogFile(
                  "Focus8GSTUI.log", DateTime.Now.ToString() + " [grdMainGSTR2B] RBTabGSTR2B_OnClick : " + ex.Message);
            }
        }
        /// <summary>
        /// Handles the detailed report ribbon. Here Back goes to the summary report, not the main
        /// page, so navigation steps back one level at a time. Notify hands off to NotifyMail.
        /// </summary>
        private void RBTabDetailsReport_OnClick(object sender, MouseEventArgs e)
        {
            try
            {
                FButton btn = sender as FButton;
                FTabRibbon FTabRpt = RBTabDetailsReport;
                object obj = btn.Content;
                switch (btn.Name)
                {
                    case "btnBack":
                        grdmainPage.Visibility = Visibility.Collapsed;
                        grdreport.Visibility = Visibility.Visible;
                        grdDetailedreport.Visibility = Visibility.Collapsed;
                        break;
                    case "btnNotify":
                        NotifyMail();
                        break;
                    case "btnClose":
                        FMDITabItem Tab = (FMDITabItem)this.Parent;
                        FMDITab ComTab = (FMDITab)((FMDITabItem)this.Parent).Parent;
                        ComTab.RemoveTabItem(Tab);
                        break;
                }
            }
            catch (Exception ex)
            {
                FMessageBox.Show(ex.Message, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                FConvert.LogFile(
                 "Focus8GSTUI.log", DateTime.Now.ToString() + " [grdMainGSTR2B] RBTabGSTR2B_OnClick : " + ex.Message);
            }
        }
      
        /// <summary>
        /// Uses the same removal path as the ribbon Close buttons, but without a try/catch, so a
        /// failed cast propagates to the caller.
        /// </summary>
        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            FMDITabItem Tab = (FMDITabItem)this.Parent;
            FMDITab ComTab = (FMDITab)((FMDITabItem)this.Parent).Parent;
            ComTab.RemoveTabItem(Tab);
        }
        /// <summary>
        /// Works as a toggle. The first click starts the worker when it is idle, and a click while
        /// it runs requests cancellation. Further clicks while cancellation is pending do nothing
        /// except raise iOkClickCount.
        /// </summary>
        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            iOkClickCount++;
            worker.WorkerReportsProgress = true;
            if (worker.IsBusy != true)
            {
                worker.RunWorkerAsync();
            }
            else if (worker.CancellationPending != true)
            {
                worker.CancelAsync();
            }
            worker.WorkerReportsProgress = false;
        }
        /// <summary>
        /// Builds a table named after T with one column per public instance property, then one row
        /// per list item in list order. An empty list gives a table with columns but no rows.
        /// </summary>
        public static DataTable ToDataTable<T>(List<T> items)
        {
            DataTable dataTable = new DataTable(typeof(T).Name);

            //Get all the properties
            PropertyInfo[] Props = typeof(T).GetProperties(BindingFlags.Public | BindingFlags.Instance);
            foreach (PropertyInfo prop in Props)
            {

                //Defining type of data column gives proper data table 
                var type = (prop.PropertyType.IsGenericType && prop.PropertyType.GetGenericTypeDefinition() == typeof(Nullable<>) ? Nullable.GetUnderlyingType(prop.PropertyType) : prop.PropertyType);

                //Setting column names as Property names
                dataTable.Columns.Add(prop.Name, type);
            }
            foreach (T item in items)
            {
                // Values are filled in Props order, which is the order the columns were added, so
                // each value lands in its matching column.
                var values = new object[Props.Length];
                for (int i = 0; i < Props.Length; i++)
                {
                    //inserting property values to datatable rows
                    values[i] = Props[i].GetValue(item, null);
                }
                dataTable.Rows.Add(values);
            }
            return dataTable;
        }
    }
}
