/*
 * Shows and edits budget planning rows in the fgrdBudget grid of the wndBudgetPlan window, and
 * handles the steps that load a selected budget into it. BindData fills the grid from a list of
 * BudgetPlanningDetails. The shared objBudgetPlanningDetails array is the data that RefreshGrid
 * resets and UpdateParentAccountBudgetValue rolls totals up through. Loading a budget opens a
 * search dialog, then runs a BackgroundWorker whose completion handler applies the chosen plan and
 * revision. Errors are reported through the status bar via SetFooterMessag instead of being
 * rethrown.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Data;
using System.Data.SqlClient;
using FControls;
using Focus.CoreTransaction.DataStructs;
using Focus.Security.DataStructs;
using Focus.Common.DataStructs;
using System.Windows.Threading;
using MessageBox = System.Windows.MessageBox;
using System.Windows.Controls.Primitives;

namespace Focus.CoreTransaction.UI
{
    public partial class wndBudgetPlan : System.Windows.Controls.Grid
    {
        /// <summary>
        /// Binds the budget plan data
        /// </summary>
        /// <param name="lstBudgetDetails">List of budget plan details</param>
        private void BindData(List<BudgetPlanningDetails> lstBudgetDetails)
        {
            // Rows are sized before being filled. Each row takes 18 units of height plus 40 for
            // the grid chrome, so 5 rows give a height of 130. A single row keeps the current
            // height.
            try
            {
                ReportRowHeader objReportRowHeader;
                fgrdBudget.GridRows = lstBudgetDetails.Count();

                if (lstBudgetDetails.Count() > 1)
                {
                    fgrdBudget.Height = (lstBudgetDetails.Count()) * 18 + 40;
                }
                fgrdBudget.RefreshGridRows();
                fgrdBudget.RowsPerPage = lstBudgetDetails.Count();
                // An empty list leaves RowsPerPage at 0, so it is worked out from the grid's
                // actual height instead. With an ActualHeight of 222, (222 - 42) / 18 gives 10.
                if (fgrdBudget.RowsPerPage == 0)
                {
                    fgrdBudget.RowsPerPage = (int)(this.fgrdBudget.ActualHeight - 42) / 18;
                }
                fgrdBudget.AddRows(lstBudgetDetails.Count());
                for (int i = 0; i < lstBudgetDetails.Count(); i++)
                {
                    // Column 0 holds a ReportRowHeader rather than text. It carries the row's id
                    // and its tree level, and group rows are typed Group while all others are
                    // typed Data.
                    objReportRowHeader = new ReportRowHeader();
                    objReportRowHeader.Id = lstBudgetDetails[i].BudgetPlanDetailsId;
                    objReportRowHeader.TreeData = new ReportTreeInfo();
                    objReportRowHeader.TreeData.IsGroup = lstBudgetDetails[i].IsGroup;
                    objReportRowHeader.TreeData.GroupLevel = lstBudgetDetails[i].Level;
                    objReportRowHeader.RowType = objReportRowHeader.TreeData.IsGroup ? global::Focus.Common.DataStructs.ReportRowType.Group : global::Focus.Common.DataStructs.ReportRowType.Data;
                    fgrdBudget.SetCellText(i, 0, objReportRowHeader);
                    fgrdBudget.SetCellText(i, iAccountIndex, lstBudgetDetails[i].Account);
                    fgrdBudget.SetCellText(i, iBudgetIndex, lstBudgetDetails[i].Value);
                    // Only LastYearBudgetValue goes through Convert.ToDecimal before being stored;
                    // the other values are passed as they are.
                    fgrdBudget.SetCellText(i, iLastYearBudgetIndex, Convert.ToDecimal(lstBudgetDetails[i].LastYearBudgetValue));
                    fgrdBudget.SetCellText(i, iLastYearActualIndex, lstBudgetDetails[i].LastYearActualValue);
                    fgrdBudget.SetCellText(i, iThisYearBudgetIndex, lstBudgetDetails[i].ThisYearBudgetValue);
                    fgrdBudget.SetCellText(i, iThisYearActualIndex, lstBudgetDetails[i].ThisYearActualValue);
                    fgrdBudget.SetCellText(i, iSplitTypeIndex, lstBudgetDetails[i].SplitType);
                    fgrdBudget.SetCellText(i, iParentIdIndex, lstBudgetDetails[i].ParentId);
                    fgrdBudget.SetCellText(i, iMasterIdIndex, lstBudgetDetails[i].MasterId);
                }
                // Selection moves to the first row only after every cell is set, and then the grid
                // is redrawn once.
                fgrdBudget.CurrentRowIndex = 0;
                fgrdBudget.RefreshGrid();
            }
            catch (Exception objException)
            {
                SetFooterMessag(true, objException.Message);
            }
        }

        /// <summary>
        /// Refresh grid
        /// </summary>
        private void RefreshGrid()
        {
            try
            {
                // The shared objBudgetPlanningDetails array is replaced by one blank entry, so the
                // grid shows a single empty row and the shared data no longer holds any earlier
                // budget.
                fgrdBudget.DataSource = null;
                objBudgetPlanningDetails = new BudgetPlanningDetails[1];
                objBudgetPlanningDetails[0] = new BudgetPlanningDetails();
                BindData(objBudgetPlanningDetails.ToList());
            }
            catch (Exception Ex)
            {
                SetFooterMessag(true, Ex.Message);
            }
        }

        /// <summary>
        /// Set datasource to combobox
        /// </summary>
        private void BindBRevisionControl()
        {
            try
            {
                // The combo box is bound to a new, empty revision list. Items are shown by their
                // Revision text, and their RevisionId is used as the selected value.
                lstBudgetRevision = new List<BudgetRevision>();
                cmbRevision.ItemsSource = lstBudgetRevision.ToArray();
                cmbRevision.DisplayMemberPath = "Revision";
                cmbRevision.SelectedValuePath = "RevisionId";
            }
            catch (Exception Ex)
            {
                SetFooterMessag(true, Ex.Message);
            }
        }

        /// <summary>
        /// Update budget value to all upper level accounts
        /// </summary>
        private void UpdateParentAccountBudgetValue()
        {
            // Walks one level up the account tree per call, using the shared fields iParentId,
            // iMasterId and dAmt. iParentId is first turned into the ParentId of the row whose
            // MasterId matches it. That row's Value then becomes the sum of the Values of all rows
            // whose ParentId equals it, and the method calls itself for the next level. For rows A
            // (Master 1, Parent 0), B (Master 2, Parent 1) and C (Master 3, Parent 2), starting
            // with iParentId = 2 moves to 1 and sets A to the sum of B. The next call finds parent
            // 0 and stops.
            try
            {
                iParentId = objBudgetPlanningDetails.Where(p => p.MasterId == iParentId).Select(p => p.ParentId).FirstOrDefault();
                // FirstOrDefault returns 0 when no row matches, and a root row has ParentId 0, so
                // either case ends the recursion.
                if (iParentId > 0)
                {
                    if (objBudgetPlanningDetails.Where(p => p.MasterId == iParentId).Count() > 0)
                    {
                        iMasterId = objBudgetPlanningDetails.Where(p => p.MasterId == iParentId).First().MasterId;
                        dAmt = objBudgetPlanningDetails.Where(p => p.ParentId == iParentId).Sum(q => q.Value);
                        objBudgetPlanningDetails.Where(p => p.MasterId == iMasterId).First().Value = dAmt;
                        UpdateParentAccountBudgetValue();
                    }
                }
            }
            catch (Exception Ex)
            {
                SetFooterMessag(true, Ex.Message);
            }
        }

        /// <summary>
        /// To load the action
        /// </summary>
        /// <param name="ActionId">Indicates Action Id</param>
        private bool LoadActions(MenuActions ActionId)
        {
            // Returns true when the action's integer value appears in m_arrActionId.
            return m_arrActionId.Where(p => p == ((int)ActionId)).Count() > 0;
        }

        /// <summary>
        /// To enable / disable the controls based on the action
        /// </summary>
        private void EnableDisableButtons()
        {
            // Each control is enabled only if its own menu action is in the permitted list, and
            // disabled otherwise.
            btnGetDetails.IsEnabled = LoadActions(MenuActions.BudgetPlan_GetBudgetDetails);
            btnCNRevision.IsEnabled = LoadActions(MenuActions.BudgetPlan_CreateNewRevision);
            btnSplit.IsEnabled = LoadActions(MenuActions.BudgetPlan_Split);
            btnCBudget.IsEnabled = LoadActions(MenuActions.BudgetPlan_CreateBudget);
            btnSave.IsEnabled = LoadActions(MenuActions.BudgetPlan_Save);
            btnDelete.IsEnabled = LoadActions(MenuActions.BudgetPlan_DeleteBudget);
            chkActive.IsEnabled = LoadActions(MenuActions.BudgetPlan_ia);
        }

        /// <summary>
        /// Set Message in status bar
        /// </summary>
        /// <param name="bIsError">To identify the mesage if error / not</param>
        /// <param name="strMsg">To get the message to be displayed</param>
        private void SetFooterMessag(bool bIsError, string strMsg)
        {
            string strScreenName = GlobalPref.GetResourceValueResx("Budget_ScrrenName").ToString();
            if (bIsError)
            {
                // The same text is passed as both message arguments; only the image differs
                // between errors and information.
                GlobalPref.StatusBar.SetMessage(FStatusControl.ImageType.Failure, strMsg, strMsg);
            }
            else
            {
                GlobalPref.StatusBar.SetMessage(FStatusControl.ImageType.Info, strMsg, strMsg);
            }
        }

        /// <summary>
        /// To split the values of the account
        /// </summary>
        /// <param name="objBudgetPlanningDetails">Inidcates values</param>
        private void SplitBudgetValue(ref BudgetPlanningDetails objBudgetPlanningDetails)
        {
            try
            {
                // The first 12 slots get Value / 12, and slots 12 to 63 get Value / 52. Each is
                // rounded to the default currency's number of decimals, so 1200 with 2 decimals
                // gives 100.00 and 23.08.
                objBudgetPlanningDetails.SplitValue = new decimal[64];
                short iMonth = 64;
                for (int iIndex = 0;iIndex<64; iIndex++ )
                {
                    for (int i = 0; i < iMonth; i++)
                    {
                        if (i < 12)
                        {
                            objBudgetPlanningDetails.SplitValue[i] = Math.Round(objBudgetPlanningDetails.Value / 12, GlobalPref.DefCurrency.NoofDecimals);
                        }
                        else
                        {
                            objBudgetPlanningDetails.SplitValue[i] = Math.Round(objBudgetPlanningDetails.Value / 52, GlobalPref.DefCurrency.NoofDecimals);
                        }
                    }
                }
            }
            catch (Exception objException)
            {
                FMessageBox.Show(objException.Message);
            }
        }

        /// <summary>
        /// Calls backgroundworker method
        /// </summary>
        private void BackgroundWorkerProcess_LoadDetails()
        {
            // The search dialog is modal. Loading stops if it was not confirmed or nothing was
            // selected.
            objWndBudgetSearch = new wndBudgetSearch();
            objWndBudgetSearch.ShowDialog();
            if (!objWndBudgetSearch.m_bDialogResult || objWndBudgetSearch.m_objSelectedBudget == null)
            {
                return;
            }

            m_bWorkStarted = false;
            if (!m_bWorkStarted)
            {
                // A new worker is created on each load, with its handlers attached before
                // RunWorkerAsync. RunWorkerCompleted is raised back on the thread that started the
                // worker, which is why the completion handler can touch the controls.
                m_worker = new System.ComponentModel.BackgroundWorker();
                m_worker.DoWork += new System.ComponentModel.DoWorkEventHandler(DoWork_LoadDetails);
                m_worker.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(WorkerCompleted_LoadDetails);
                m_worker.RunWorkerAsync();
            }

        }

        /// <summary>
        /// Background work for loading the details
        /// </summary>
        /// <param name="sender">Indicates sender details</param>
        /// <param name="e">Indicates the arguments</param>
        private void DoWork_LoadDetails(object sender, DoWorkEventArgs e)
        {

            MessageBox.Show("hjhkj");
        }

        /// <summary>
        /// after launch the window need to populate the window based on the selection
        /// </summary>
        /// <param name="sender">Indicates sender details</param>
        /// <param name="e">Indicates the arguments</param>
        private void WorkerCompleted_LoadDetails(object sender, RunWorkerCompletedEventArgs e)
        {

            // The selection is read from the objWndBudgetSearch field, which was set before the
            // worker started.
            BudgetSearch objBudgetSearch = objWndBudgetSearch.m_objSelectedBudget;
            optBudgetPlan.SelectedID = objBudgetSearch.BudgetPlanId;
            // The plan's change handler is called explicitly with the stored m_Sender. Only after
            // that is the revision selected and applied.
            optBudgetPlan_SelectedIDChanged(m_Sender, new OptionArgs());
            cmbRevision.SelectedValue = objBudgetSearch.RevisionId;
            RevisionSelectionChanged();

        }
    }
}
