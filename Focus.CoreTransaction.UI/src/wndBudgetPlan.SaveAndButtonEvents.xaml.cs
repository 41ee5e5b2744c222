/*
 * Edits and saves a budget plan revision in this window: picking a report reloads the details of
 * the chosen revision, grid cell entry decides which cells may be edited, Save posts the plan to
 * the server, and Close and Clear end or reset the work. The handlers share the window's fields:
 * objBudgetPlan holds the loaded plan and its revisions, objBudgetPlanningDetails holds the rows
 * of the current revision, lstBudgetSplitDetails holds one split entry per row keyed by MasterId,
 * and strValue holds the last value cell entered. Save copies grid amounts back onto
 * objBudgetPlanningDetails, builds one revision from them, and clears or reloads the form
 * depending on the server's answer.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Data;
using System.Data.OleDb;
 
using Imaging = System.Drawing.Imaging;
using System.Net.Mail;

using Focus.Common.DataStructs;
using Focus.Common;
using Focus.Conn;
using Focus.CoreTransaction.DataStructs;
using Focus.TranSettings.DataStructs;

namespace Focus.CoreTransaction.UI
{
    /// <summary>
    /// Interaction logic for wndBudgetPlan.xaml
    /// </summary>
    public partial class wndBudgetPlan : Grid
    {
        #region Report Selection Changed
        /// <summary>
        /// Reloads the current revision's details whenever the report choice changes, and rebuilds
        /// the split list so that it has exactly one entry per loaded detail.
        /// </summary>
        private void cmbReport_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                // A missing revision, or one whose id is zero or less, empties the grid instead of
                // loading anything.
                if (cmbRevision.SelectedValue != null && Convert.ToInt32(cmbRevision.SelectedValue) > 0)
                {
                    if (Convert.ToInt32(cmbReport.SelectedValue) == 0)
                    {
                        // Takes the first revision in the plan whose id matches the selected one,
                        // then keeps its details tagged with that revision id or with 0. If no
                        // revision matches, First throws and the footer shows the message.
                        objBudgetPlanningDetails = objBudgetPlan.BRevision.Where(Q => Q.RevisionId == Convert.ToInt32(cmbRevision.SelectedValue)).First().BPType.OfType<BudgetPlanningDetails>().Where(P => P.RevisionId == Convert.ToInt32(cmbRevision.SelectedValue) || P.RevisionId == 0).ToArray();
                    }
                    else
                    {
                        objBudgetPlanningDetails = objBudgetPlan.BRevision.Where(Q => Q.RevisionId == Convert.ToInt32(cmbRevision.SelectedValue)).First().BPType.OfType<BudgetPlanningDetails>().Where(P => P.RevisionId == Convert.ToInt32(cmbRevision.SelectedValue) || P.RevisionId == 0).ToArray();
                    }
                    BindBudgetDetails();

                    // The split list is rebuilt from scratch, so split data kept from an earlier
                    // selection is dropped. Each new entry carries only its MasterId.
                    lstBudgetSplitDetails = new List<BudgetSplitDetails>();

                    for (int iCount = 0; iCount < objBudgetPlanningDetails.Length; iCount++)
                    {
                        BudgetSplitDetails objBudgetSplitDetails = new BudgetSplitDetails();
                        objBudgetSplitDetails.MasterId = objBudgetPlanningDetails[iCount].MasterId;
                        lstBudgetSplitDetails.Add(objBudgetSplitDetails);
                    }
                }
                else
                {
                    // Clearing the details before RefreshGrid makes the grid show nothing for an
                    // unsaved or empty revision.
                    objBudgetPlanningDetails = null;
                    RefreshGrid();
                }
            }
            catch (Exception ex)
            {
                SetFooterMessag(true, ex.Message);
            }
        }
        #endregion

        #region Button Cliclk Event
        /// <summary>
        /// Closes the hosting tab. It asks for confirmation only after a value cell has been
        /// entered, which is what sets strValue.
        /// </summary>
        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            if (strValue == "")
            {
                // The window must sit directly in an FMDITabItem whose parent is an FMDITab;
                // otherwise the casts throw, and nothing in this handler catches them.
                FControls.FMDITabItem ObjTabCloseItem = (FControls.FMDITabItem)this.Parent;
                ((FControls.FMDITab)((FControls.FMDITabItem)this.Parent).Parent).RemoveTabItem(ObjTabCloseItem);

            }
            else
            {
                if (FControls.FMessageBox.Show("Do you Want to Close Current BudgetPlan", "", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
                {
                    FControls.FMDITabItem ObjTabCloseItem = (FControls.FMDITabItem)this.Parent;
                    ((FControls.FMDITab)((FControls.FMDITabItem)this.Parent).Parent).RemoveTabItem(ObjTabCloseItem);
                }
            }
        }
        #endregion

        #region Grid EnterEvent
        /// <summary>
        /// Decides, on each cell entry, whether the cell is read-only, and records the entered
        /// value cell's text in strValue.
        /// </summary>
        private void fgrdBudget_CellEnter(object Sndr, FControls.FGrid.CellEnterEventArgs e)
        {
            // Keeps the year lock so the group check below can put it back on non-group rows.
            bool bYearLocked = false;
            try
            {
                if (objBudgetPlan != null && objBudgetPlan.BRevision != null)
                {
                    int planyear = 0;
                    bool yearstatus = false;
                    // The loop leaves planyear and yearstatus holding the values of the last
                    // revision in the array.
                    for (int i = 0; i < objBudgetPlan.BRevision.Length; i++)
                    {
                        planyear = objBudgetPlan.BRevision[i].PlanYear;
                        yearstatus = objBudgetPlan.BRevision[i].Year;
                    }
                    // Example: year id 5, plan year 4 and Year false lock the cell; with plan year
                    // 5, or with Year true, the cell stays editable.
                    if (Convert.ToInt16(FConvert.GetYearId(GlobalPref.CompId)) > planyear && yearstatus == false)
                    {
                        e.ReadOnly = true;
                        bYearLocked = true;
                    }
                    if (e.ColumnName == "Value")
                    {
                        strValue = Convert.ToString(fgrdBudget.GetCellText(e.RowIndex, iBudgetIndex));
                    }
                }
                // Column 3 holds a flag, likely the group marker. This check runs last; it can
                // make a cell read-only but keeps the year-based read-only setting above.
                if (Convert.ToBoolean(fgrdBudget.GetCellText(e.RowIndex, 3)))
                {
                    e.ReadOnly = true;
                }
                else
                {
                    // This overwrites whatever ReadOnly value the grid passed in, so a non-group
                    // row is read-only only when year-locked.
                    e.ReadOnly = bYearLocked;
                }
                // This read of column 5 runs after the one above, so it is the value strValue
                // keeps.
                if (e.ColumnName == "Value")
                {
                    strValue = Convert.ToString(this.fgrdBudget.GetCellText(e.RowIndex, 5));
                }
            }
            catch (Exception ex)
            {
                SetFooterMessag(true, ex.Message);
            }
        }
        #endregion

        #region SaveClick
        /// <summary>
        /// Validates the form, writes grid amounts onto the details, builds a single revision and
        /// sends the whole plan to the server.
        /// </summary>
        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                BudgetPlanningDetails[] objBPDetails;
                // The checks run in order and stop at the first failure with a footer message:
                // plan name, revision, grid data, then the tag when a tag type is configured.
                if (optBudgetPlan.Text.Trim() == "")
                {
                    SetFooterMessag(true, GlobalPref.GetResourceValueResx("msgEnterBudgetPlan").ToString());
                    return;
                }
                if (cmbRevision.Text.Trim() == "")
                {
                    SetFooterMessag(true, GlobalPref.GetResourceValueResx("msgEnterRevision").ToString());
                    return;
                }
                if (this.fgrdBudget.DataSource == null)
                {
                    SetFooterMessag(true, GlobalPref.GetResourceValueResx("msgPlanDetails").ToString());
                    return;
                }

                if (iTagId > 0 && optBudgetTag.Text.Trim() == "")
                {
                    SetFooterMessag(true, GlobalPref.GetResourceValueResx("BRS_lblSelect").ToString() + " " + strTagName);
                    return;
                }

                // At least one grid row needs an amount above zero in column 2.
                Object[][] objectData = ((object[])this.fgrdBudget.DataSource).OfType<Object[]>().ToArray();
                // Example: amounts 0, 0 and 150 give a count of 1, so saving goes on; all zero
                // stops with msgPlanDetails.
                if (objectData.Count(p => Convert.ToDecimal(p[2]) > 0) == 0)
                {
                    SetFooterMessag(true, GlobalPref.GetResourceValueResx("msgPlanDetails").ToString());
                    return;
                }
                // Each grid row's amount in column 2 goes onto the detail whose MasterId equals
                // the row's column 9.
                for (int i = 0; i < objectData.Length; i++)
                {
                    objBudgetPlanningDetails.Where(p => p.MasterId == Convert.ToInt32(objectData[i][9])).FirstOrDefault().Value = Convert.ToDecimal(objectData[i][2]);
                }
                // A saved detail of a saved revision cleared to zero is sent too, so the server
                // deletes it.
                objBPDetails = objBudgetPlanningDetails.Where(p => p.Value > 0 || (p.BudgetPlanDetailsId > 0 && Convert.ToInt32(cmbRevision.SelectedValue) > 0)).ToArray();

                // The plan's current revisions are copied to lstBudgetRevision before BRevision is
                // replaced further down.
                if (objBudgetPlan != null && objBudgetPlan.BRevision != null)
                {
                    lstBudgetRevision = objBudgetPlan.BRevision.ToList();

                }

                // An unselected plan, SelectedID -1, is sent with plan id 0.
                objBudgetPlan.BudgetPlanId = optBudgetPlan.SelectedID == -1 ? 0 : optBudgetPlan.SelectedID; 
                objBudgetPlan.BPlan = optBudgetPlan.Text;
               

                List<BudgetPlanningDetails> lstBPDetails = new List<BudgetPlanningDetails>();
                // Only this one revision is sent, because it replaces objBudgetPlan.BRevision
                // below.
                BudgetRevision[] objBudgetRevision = new BudgetRevision[1];
                objBudgetRevision[0] = new BudgetRevision();
                objBudgetRevision[0].BudgetPlanId = Convert.ToInt32(optBudgetPlan.SelectedID);
                objBudgetRevision[0].RevisionId = Convert.ToInt32(cmbRevision.SelectedValue);
                // The revision number is parsed from the combo text, so non-numeric text throws
                // and shows in the footer.
                objBudgetRevision[0].Revision = Convert.ToInt32(cmbRevision.Text.Trim());
                // Combo values of 1 map to true; any other value maps to false.
                objBudgetRevision[0].Year = Convert.ToInt32(cmbYear.SelectedValue) == 1 ? true : false;
                objBudgetRevision[0].Report = Convert.ToInt32(cmbReport.SelectedValue) == 1 ? true : false;
                objBudgetRevision[0].BudgetTagId = optBudgetTag.SelectedID;
                objBudgetRevision[0].Active = (bool)chkActive.IsChecked;
                for (int i = 0; i < objBPDetails.Length; i++)
                {
                    // Group rows are left out, so only leaf accounts are sent.
                    if (objBPDetails[i].IsGroup == false)
                    {
                        BudgetPlanningDetails objBPDetail = new BudgetPlanningDetails();
                        objBPDetail.RevisionId = Convert.ToInt32(cmbRevision.SelectedValue);
                        // A revision id of zero or less means a new revision, so no saved detail
                        // id is carried into it.
                        if (Convert.ToInt32(cmbRevision.SelectedValue) <= 0)
                        {
                            objBPDetail.BudgetPlanDetailsId = 0;
                        }
                        else
                        {
                            objBPDetail.BudgetPlanDetailsId = objBPDetails[i].BudgetPlanDetailsId;
                        }
                        objBPDetail.Account = objBPDetails[i].Account;
                        objBPDetail.MasterId = objBPDetails[i].MasterId;
                        objBPDetail.ParentId = objBPDetails[i].ParentId;
                        objBPDetail.LastYearActualValue = objBPDetails[i].LastYearActualValue;
                        objBPDetail.LastYearBudgetValue = objBPDetails[i].LastYearBudgetValue;
                        objBPDetail.ThisYearActualValue = objBPDetails[i].ThisYearActualValue;
                        objBPDetail.ThisYearBudgetValue = objBPDetails[i].ThisYearBudgetValue;
                        objBPDetail.IsGroup = objBPDetails[i].IsGroup;
                        objBPDetail.SplitType = objBPDetails[i].SplitType;

                        objBPDetail.Value = objBPDetails[i].Value;



                        // Yearly rows are either split by SplitBudgetValue, which gets the detail
                        // by reference, or stored as one date and one value.
                        if (objBPDetail.SplitType == "Yearly")
                        {
                            if (iCheckBudget == 1 && iCheckBudgetGroup < 2)
                            {
                                SplitBudgetValue(ref objBPDetail);
                            }
                            else
                            {
                                // Example: Value 1200 with year choice 0 stores [1200] dated at
                                // the accounting date; with any other choice the date is one year
                                // later.
                                Decimal[] splitValue = new Decimal[1];
                                splitValue[0] = objBPDetails[i].Value;
                                if (Convert.ToInt32(cmbYear.SelectedValue) == 0)
                                {
                                    int[] arr = new int[1];
                                    arr[0] = GlobalPref.AccountingDate;
                                    objBPDetail.BudgetDate = arr;
                                }
                                else
                                {
                                    int[] arr = new int[1];
                                    arr[0] = (int)new Date(GlobalPref.AccountingDate, GlobalPref.CalenderType).Add(1, DateAdd.Year);
                                    objBPDetail.BudgetDate = arr;
                                }
                                objBPDetail.SplitValue = splitValue;
                            }
                        }
                        else
                        {
                            // Other split types copy their dates and values from the split entry
                            // with the same MasterId. First throws when that entry is missing.
                            objBPDetail.BudgetDate = lstBudgetSplitDetails.Where(p => p.MasterId == objBPDetails[i].MasterId).First().BudgetDate;
                            objBPDetail.SplitValue = lstBudgetSplitDetails.Where(p => p.MasterId == objBPDetails[i].MasterId).First().SplitValue;
                        }
                        lstBPDetails.Add(objBPDetail);
                    }
                }
                objBudgetRevision[0].BPType = lstBPDetails.ToArray();

                objBudgetPlan.BRevision = objBudgetRevision;

                // The company currency id is read from entry 9 of the Finance preferences held in
                // the application's Preference property.
                Int16 iCompanyCurrencyId = Convert.ToInt16(global::Focus.TranSettings.DataStructs.Preference.GetValue((CompanyPreferences)System.Windows.Application.Current.Properties["Preference"], PreferenceCategories.Finance, 9));
                // The budget date follows the same year rule as the yearly rows: choice 0 uses the
                // accounting date, and any other choice adds one year.
                int iBudgetDate = Convert.ToInt16(cmbYear.SelectedValue) == 0 ? GlobalPref.AccountingDate : new Date(GlobalPref.AccountingDate, GlobalPref.CalenderType).Add(1, DateAdd.Year).Value;

                Output objOutput = new Output();
                // The request arguments go in this order: method, plan, budget date, currency id.
                Output objSave = Connection.CallServeRequest(ServiceType.CoreTransaction, new object[] { CoreTransactionsMethods.BugetPlan, objBudgetPlan, Convert.ToInt32(iBudgetDate), iCompanyCurrencyId });
                // A status of -1 shows the active-revision message and unticks Active. The
                // ReturnData check below still runs afterwards.
                if (Convert.ToInt32(objSave.Status) == -1)
                {
                    SetFooterMessag(true, GlobalPref.GetResourceValueResx("msgactiverevision").ToString());
                    chkActive.IsChecked = false;
                }

                // ReturnData must be a bool, or the cast throws. On success the form is cleared;
                // otherwise the plan is reloaded from its selected id.
                if ((bool)objSave.ReturnData)
                {
                    SetFooterMessag(false, GlobalPref.GetResourceValueResx("msgBudgetSaved").ToString());
                    btnClear_Click(sender, e);
                }
                else
                {
                    optBudgetPlan_SelectedIDChanged(sender, null);
                }
            }
            catch (Exception ex)
            {
                SetFooterMessag(true, ex.Message);
            }
        }
        #endregion

        #region Button Click Event -- Clear
        /// <summary>
        /// Resets every input to a blank plan, ready for revision 1.
        /// </summary>
        private void btnClear_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The handler is detached so that moving to the first report does not run a reload
                // for the old revision.
                this.cmbReport.SelectionChanged -= new SelectionChangedEventHandler(cmbReport_SelectionChanged);
                this.cmbReport.SelectedIndex = 0;
                this.cmbReport.SelectionChanged += new SelectionChangedEventHandler(cmbReport_SelectionChanged);
                this.cmbYear.SelectedValue = 0;
                objBudgetPlanningDetails = null;
                RefreshGrid();
                this.cmbRevision.ItemsSource = null;
                BindBRevisionControl();
                cmbRevision.Text = "";
                optBudgetPlan.SelectedID = -2;
                optBudgetPlan.Text = string.Empty;
                optBudgetPlan.Text = "";
                lstBudgetRevision = null;
                txtNetProfit.Text = "";
                // The revision text is set to 1 after being blanked, so a later save parses
                // revision number 1.
                cmbRevision.Text = Convert.ToString(1);
                chkActive.IsChecked = false;
                lblNetProfit.Content = GlobalPref.GetResourceValueResx("lblNetProfit").ToString();
            }
            catch (Exception ex)
            {
                SetFooterMessag(true, ex.Message);
            }
        }
        #endregion
    }
}
