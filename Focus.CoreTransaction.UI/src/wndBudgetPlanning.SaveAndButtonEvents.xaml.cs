/*
 * Handles the budget-planning screen's buttons and grid events: proposing the next revision
 * number, reloading detail rows for a chosen revision, locking cells, saving and clearing.
 * Choosing a report type with a revision selected fills objBudgetPlanningDetails and seeds
 * lstBudgetSplitDetails with one entry per MasterId, and save later reads non-yearly split dates
 * and values from that list, so a revision must be loaded before saving. Entering the Value column
 * records the cell text in strValue, which close uses to decide whether to ask before closing.
 * Save builds a single revision from the grid, sends the plan to the CoreTransaction service, then
 * either clears the form or re-runs the plan selection handler.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using FControls;
using Focus.CoreTransaction.DataStructs;
using Focus.Common;
using Focus.Common.DataStructs;
using Focus.TranSettings.DataStructs;
using Focus.Conn;

namespace Focus.CoreTransaction.UI
{
    public partial class wndBudgetPlanning : Grid
    {
        #region btnCNRevision_Click
        /// <summary>
        /// Proposes the next revision number rather than picking an existing one: with saved
        /// revisions 1, 2 and 3 the box shows 4, and with no plan or no revision array it shows 1.
        /// An empty BRevision array makes Max throw, which the catch reports in the footer.
        /// </summary>
        private void btnCNRevision_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (objBudgetPlan != null && objBudgetPlan.BRevision != null)
                {
                    var varRevision = (from p in objBudgetPlan.BRevision select p.Revision).Max() + 1;
                    cmbRevision.Text = varRevision.ToString();
                }
                else
                {
                    cmbRevision.Text = Convert.ToString(1);
                }
                // Focus moves to the revision box so the proposed number can be edited at once.
                cmbRevision.Focus();
            }
            catch (Exception ex)
            {
                SetFooterMessag(true, ex.Message);
            }
        }
        #endregion
        #region cmbReport_SelectionChanged
        /// <summary>
        /// Reloads the grid for the revision selected in cmbRevision whenever the report type
        /// changes; a revision id of 0 or no selection clears the grid instead.
        /// </summary>
        private void cmbReport_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                // Either branch takes the first revision whose RevisionId matches the selection
                // and keeps its details that carry that revision id or RevisionId 0; First throws
                // when no revision matches, which lands in the catch.
                if (cmbRevision.SelectedValue != null && Convert.ToInt32(cmbRevision.SelectedValue) > 0)
                {
                    if (Convert.ToInt32(cmbReport.SelectedValue) == 0)
                        objBudgetPlanningDetails = (from P in (from Q in objBudgetPlan.BRevision where Q.RevisionId == Convert.ToInt32(cmbRevision.SelectedValue) select Q).First().BPType.OfType<BudgetPlanningDetails>() where P.RevisionId == Convert.ToInt32(cmbRevision.SelectedValue) || P.RevisionId == 0 select P).ToArray();
                    else
                        objBudgetPlanningDetails = (from P in (from Q in objBudgetPlan.BRevision where Q.RevisionId == Convert.ToInt32(cmbRevision.SelectedValue) select Q).First().BPType.OfType<BudgetPlanningDetails>() where P.RevisionId == Convert.ToInt32(cmbRevision.SelectedValue) || P.RevisionId == 0 select P).ToArray();
                    BindBudgetDetails();
                    // The split list is rebuilt with one entry per detail row, holding only its
                    // MasterId; save looks up each non-yearly row's BudgetDate and SplitValue here
                    // by MasterId.
                    lstBudgetSplitDetails = new List<BudgetSplitDetails>();
                    for (int i = 0; i < objBudgetPlanningDetails.Length; i++)
                    {
                        BudgetSplitDetails objSplitDetails = new BudgetSplitDetails();
                        objSplitDetails.MasterId = objBudgetPlanningDetails[i].MasterId;
                        lstBudgetSplitDetails.Add(objSplitDetails);
                    }
                }
                else
                {
                    // Clearing objBudgetPlanningDetails together with the grid source keeps later
                    // handlers from working on rows of a revision that is no longer shown.
                    objBudgetPlanningDetails = null;
                    fgrdBudget.DataSource = null;
                    RefreshGrid();
                }
            }
            catch (Exception ex)
            {
                SetFooterMessag(true, ex.Message);
            }
        }
        #endregion
        #region btnClose_Click
        /// <summary>
        /// Closes the tab hosting this grid; the parent must be an FMDITabItem inside an FMDITab or
        /// the casts throw.
        /// </summary>
        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            // strValue is only filled when a Value cell is entered, so an empty string means no
            // value cell was visited and the tab closes without asking.
            if (strValue == "")
            {
                FMDITabItem mdi = (FMDITabItem)this.Parent;
                ((FMDITab)((FMDITabItem)this.Parent).Parent).RemoveTabItem(mdi);
            }
            else
            {
                if (FMessageBox.Show("Do you Want to Close Current BudgetPlan", "", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
                {
                    FMDITabItem mdi = (FMDITabItem)this.Parent;
                    ((FMDITab)((FMDITabItem)this.Parent).Parent).RemoveTabItem(mdi);
                }
            }
        }
        #endregion
        #region fgrdBudget_CellEnter
        /// <summary>
        /// Decides per cell whether editing is allowed when the cursor enters it, and records the
        /// Value cell text for the close check.
        /// </summary>
        private void fgrdBudget_CellEnter(object Sndr, FControls.FGrid.CellEnterEventArgs e)
        {
            try
            {
                bool bLocked = false;
                if (objBudgetPlan != null && objBudgetPlan.BRevision != null)
                {
                    int iYear = 0;
                    bool isYear = false;
                    // Only the last revision in the array counts: each pass overwrites iYear and
                    // isYear, so they end up holding the final revision's plan year and Year flag.
                    for (int i = 0; i < objBudgetPlan.BRevision.Length; i++)
                    {
                        iYear = objBudgetPlan.BRevision[i].PlanYear;
                        isYear = objBudgetPlan.BRevision[i].Year;
                    }
                    // A plan year below the company's current year id with the Year flag false
                    // locks the cells; with year id 5 and PlanYear 4, every non-group cell becomes
                    // read-only.
                    if (Convert.ToInt16(FConvert.GetYearId(GlobalPref.CompId)) > iYear && isYear == false)
                    {
                        e.ReadOnly = true;
                        bLocked = true;
                    }

                    if (e.ColumnName == "Value")
                    {
                        // Column 5 is read by index, so it must stay the position of the Value
                        // column in the grid.
                        strValue = Convert.ToString(fgrdBudget[e.RowIndex, 5]);
                    }
                }
                // Group rows are always locked; all other rows follow the read-only decision
                // above.
                if (Convert.ToBoolean(fgrdBudget.GetText(e.RowIndex, "IsGroup")))
                {
                    e.ReadOnly = true;
                }
                else
                {
                    e.ReadOnly = bLocked;
                }
                if (e.ColumnName == "Value")
                {
                    strValue = Convert.ToString(fgrdBudget[e.RowIndex, 5]);
                }
            }
            catch (Exception ex)
            {
                SetFooterMessag(true, ex.Message);
            }
        }
        #endregion
        #region btnSave_Click
        /// <summary>
        /// Validates the form, builds one revision from the grid rows and sends the whole plan to
        /// the server.
        /// </summary>
        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            try
            {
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

                // Rows with a zero or negative Value are dropped, unless they are saved details of
                // a saved revision, which are sent so the server deletes them; at least one
                // positive row is required.
                BudgetPlanningDetails[] objBPDetails = (from p in ((object[])fgrdBudget.DataSource).OfType<BudgetPlanningDetails>() where p.Value > 0 || (p.BudgetPlanDetailsId > 0 && Convert.ToInt32(cmbRevision.SelectedValue) > 0) select p).ToArray();

                // Zero-valued rows kept only so the server can delete them do not count; a grid
                // with nothing above zero is rejected before anything is sent.
                if (!objBPDetails.Any(p => p.Value > 0))
                {
                    SetFooterMessag(true, GlobalPref.GetResourceValueResx("msgPlanDetails").ToString());
                    return;
                }

                // The existing revisions are copied into lstBudgetRevision before BRevision is
                // replaced by the single edited revision further down.
                if (objBudgetPlan != null && objBudgetPlan.BRevision != null)
                {
                    lstBudgetRevision = objBudgetPlan.BRevision.ToList();
                }

                // A SelectedID of -1 is sent as plan id 0.
                objBudgetPlan.BudgetPlanId = optBudgetPlan.SelectedID == -1 ? 0 : optBudgetPlan.SelectedID;
                objBudgetPlan.BPlan = optBudgetPlan.Text;

                List<BudgetPlanningDetails> lstPlanDetails = new List<BudgetPlanningDetails>();
                // Year and Report are true only when their combo value is 1; Active follows the
                // check box, which is unchecked again if the server returns status -1.
                BudgetRevision objRevision = new BudgetRevision()
                {
                    BudgetPlanId = Convert.ToInt32(optBudgetPlan.SelectedID),
                    RevisionId = Convert.ToInt32(cmbRevision.SelectedValue),
                    Revision = Convert.ToInt32(cmbRevision.Text.Trim()),
                    Year = Convert.ToInt32(cmbYear.SelectedValue) == 1 ? true : false,
                    Report = Convert.ToInt32(cmbReport.SelectedValue) == 1 ? true : false,
                    BudgetTagId = optBudgetTag.SelectedID,
                    Active = chkActive.IsChecked.Value
                };

                for (int i = 0; i < objBPDetails.Length; i++)
                {
                    // Group rows are headings and are never saved as details.
                    if (objBPDetails[i].IsGroup)
                        continue;

                    // For a new revision (selected id 0 or less) BudgetPlanDetailsId is forced to
                    // 0, so every row goes out as new even when it came from an older revision.
                    BudgetPlanningDetails objDetails = new BudgetPlanningDetails()
                    {
                        RevisionId = Convert.ToInt32(cmbRevision.SelectedValue),
                        BudgetPlanDetailsId = (Convert.ToInt32(cmbRevision.SelectedValue) <= 0) ? 0 : objBPDetails[i].BudgetPlanDetailsId,
                        Account = objBPDetails[i].Account,
                        MasterId = objBPDetails[i].MasterId,
                        ParentId = objBPDetails[i].ParentId,
                        LastYearActualValue = objBPDetails[i].LastYearActualValue,
                        LastYearBudgetValue = objBPDetails[i].LastYearBudgetValue,
                        ThisYearActualValue = objBPDetails[i].ThisYearActualValue,
                        ThisYearBudgetValue = objBPDetails[i].ThisYearBudgetValue,
                        IsGroup = objBPDetails[i].IsGroup,
                        SplitType = objBPDetails[i].SplitType,
                        Value = objBPDetails[i].Value
                    };

                    // Yearly rows get their split from SplitBudgetValue when iCheckBudget is 1 and
                    // iCheckBudgetGroup is at most 1; otherwise they get a single entry holding
                    // the whole value on one date.
                    if (objDetails.SplitType == "Yearly")
                    {
                        if (iCheckBudget == 1 && iCheckBudgetGroup <= 1)
                        {
                            SplitBudgetValue(ref objDetails);
                        }
                        else
                        {
                            // The single date is the accounting date when cmbYear is 0, otherwise
                            // that date moved one year ahead in the configured calendar.
                            objDetails.BudgetDate = new int[] {
                                Convert.ToInt32(cmbYear.SelectedValue) == 0 ?
                                GlobalPref.AccountingDate :
                                (int)new Date(GlobalPref.AccountingDate, GlobalPref.CalenderType).Add(1, DateAdd.Year)
                            };
                            objDetails.SplitValue = new decimal[] { objBPDetails[i].Value };
                        }
                    }
                    else
                    {
                        // Non-yearly rows copy the dates and values stored for their MasterId;
                        // with no entry First throws and the catch reports it.
                        objDetails.BudgetDate = lstBudgetSplitDetails.Where(p => p.MasterId == objBPDetails[i].MasterId).First().BudgetDate;
                        objDetails.SplitValue = lstBudgetSplitDetails.Where(p => p.MasterId == objBPDetails[i].MasterId).First().SplitValue;
                    }
                    lstPlanDetails.Add(objDetails);
                }

                objRevision.BPType = lstPlanDetails.ToArray();
                // The plan goes out carrying only this revision.
                objBudgetPlan.BRevision = new BudgetRevision[] { objRevision };

                // The year-start preference and the same current or next-year date are passed to
                // SaveBudgetPlan beside the plan.
                var ID = Convert.ToInt16(Preference.GetValue((CompanyPreferences)(Application.Current.Properties["Preference"]), PreferenceCategories.Other, (int)OtherPreferences.YearBeginsFrom));
                var Month = Convert.ToInt16(cmbYear.SelectedValue) == 0 ? GlobalPref.AccountingDate : new Date( GlobalPref.AccountingDate , GlobalPref.CalenderType).Add(1, DateAdd.Year).Value;
                Output objOutPut = Conn.Connection.CallServeRequest(ServiceType.CoreTransaction,
                                                  new object[] { CoreTransactionsMethods.SaveBudgetPlan, objBudgetPlan,Convert.ToInt32(Month) , ID});
                // A status of -1 shows the active-revision message and unchecks Active; ReturnData
                // is still evaluated below, so a saved message can follow.
                if (Convert.ToInt32(objOutPut.Status) == -1)
                {
                    SetFooterMessag(true, GlobalPref.GetResourceValueResx("msgactiverevision").ToString());
                    chkActive.IsChecked = false;
                }
                // True clears the form for a new plan; false re-runs the plan selection handler
                // with the current selection. ReturnData must be a bool or the cast throws into
                // the catch.
                if ((bool)objOutPut.ReturnData)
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
        #region btnClear_Click
        /// <summary>
        /// Resets every control to the state for entering a new plan.
        /// </summary>
        private void btnClear_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The handler is detached while the report index is reset, so this reset does not
                // reload the grid from the revision being cleared.
                cmbReport.SelectionChanged -= new SelectionChangedEventHandler(cmbReport_SelectionChanged);
                cmbReport.SelectedIndex = 0;
                cmbReport.SelectionChanged += new SelectionChangedEventHandler(cmbReport_SelectionChanged);
                cmbYear.SelectedValue = 0;
                objBudgetPlanningDetails = null;
                fgrdBudget.DataSource = null;
                RefreshGrid();
                cmbRevision.ItemsSource = null;
                BindBRevisionControl();
                // The revision box ends at 1 further down, the same number btnCNRevision_Click
                // proposes when there are no revisions.
                cmbRevision.Text = "";
                optBudgetPlan.SelectedID = -2;
                optBudgetPlan.Text = string.Empty;
                optBudgetPlan.Text = "";
                // Dropping lstBudgetRevision discards the revision list kept by the last save.
                lstBudgetRevision = null;
                txtNetProfit.Text = "";
                cmbRevision.Text = Convert.ToString(1);
                chkActive.IsChecked = false;
                // The net profit label text is restored from the window resources.
                lblNetProfit.Content = this.FindResource("lblNetProfit").ToString();
            }
            catch (Exception ex)
            {
                SetFooterMessag(true, ex.Message);
            }
        }
        #endregion
    }
}
