/*
 * Handles the budget-plan window's search, Excel import, revision delete, grid column setup and
 * in-grid budget editing, and rolls child account amounts up into their group rows. The fields
 * dAmt, iParentId and iMasterId pass intermediate results between methods.
 * CalculateBudgetAmtForAccountGroup writes dAmt from objBudgetPlanningDetails, and
 * UpdateGroupAccount and the cell-click handler read it right after. BindBudgetPlanning fixes the
 * grid's column order and records each column position in index fields that the cell-click handler
 * reads back. The cmbYear and cmbReport selections made in BindComboValue decide which value set
 * is summed and which net figure is shown.
 */
using Focus.Common.DataStructs;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using Focus.CoreTransaction.DataStructs;
using Focus.TranSettings.DataStructs;
using FocusWpfControls;
using Focus.Pos.UI;
using Focus.Pos.BusinessObjects;
using Focus.Printing.UI;
using FControls;
using System.Windows;
using System.Windows.Controls;
using System.Resources;

/* Title            :   Budget Plan
 * File Name        :   wndBudgetPlan.xaml.cs
 * Creation Date    :   September 29,2014
 * Description      :   This is a transaction file. It is used to save period based Budget Plans
 * 
*/
namespace Focus.CoreTransaction.UI
{
    /// <summary>
    /// This is a transaction file. It is used to save period based Budget Plans
    /// </summary>
    public partial class wndBudgetPlan
    {
        /// <summary>
        /// Sums one value column over every row of objBudgetPlanningDetails whose ParentId equals
        /// the shared iParentId, and leaves the total in dAmt. The caller must set iParentId first.
        /// When IsCreateBudget is false the edited Value column is summed. Otherwise the column is
        /// chosen from the method type (iMethodType) and the year combo.
        /// </summary>
        private void CalculateBudgetAmtForAccountGroup(Boolean IsCreateBudget)
        {
            #region Compute Sum
            if (IsCreateBudget)
            {
                // Year ID 0 reads the "last year" columns and ID 1 reads the "this year" columns.
                // For example, method 1 with year 0 sums LastYearBudgetValue for all children of
                // the group.
                if (iMethodType == 1 && (Convert.ToInt32(cmbYear.SelectedValue) == 0))
                {
                    dAmt = (from p in objBudgetPlanningDetails where p.ParentId == iParentId
                            select p.LastYearBudgetValue).Sum();
                }
                else if (iMethodType == 1 && (Convert.ToInt32(cmbYear.SelectedValue) == 1))
                {
                    dAmt = (from p in objBudgetPlanningDetails where p.ParentId == iParentId
                            select p.ThisYearBudgetValue).Sum();
                }
                else if ((iMethodType == 2 || iMethodType == 3) && (Convert.ToInt32(cmbYear.SelectedValue) == 0))
                {
                    dAmt = (from p in objBudgetPlanningDetails where p.ParentId == iParentId
                            select p.LastYearActualValue).Sum();
                }
                else if (iMethodType == 2 && (Convert.ToInt32(cmbYear.SelectedValue) == 1))
                {
                    dAmt = (from p in objBudgetPlanningDetails where p.ParentId == iParentId
                            select p.ThisYearActualValue).Sum();
                }
                else if ((iMethodType == 3))
                {
                    dAmt = (from p in objBudgetPlanningDetails where p.ParentId == iParentId
                            select p.ThisYearActualValue).Sum();
                }
                else if (iMethodType == 4 && (Convert.ToInt32(cmbYear.SelectedValue) == 1))
                {
                    dAmt = (from p in objBudgetPlanningDetails where p.ParentId == iParentId
                            select p.ThisYearActualValue).Sum();
                }
                else if (iMethodType == 5 && (Convert.ToInt32(cmbYear.SelectedValue) == 1))
                {
                    dAmt = (from p in objBudgetPlanningDetails where p.ParentId == iParentId
                            select p.ThisYearActualValue).Sum();
                }
            }
            else
            {
                dAmt = (from p in objBudgetPlanningDetails where p.ParentId == iParentId
                        select p.Value).Sum();

            }
            #endregion

        }

        /// <summary>
        /// Opens the budget search dialog modally and loads the chosen plan into this window. It
        /// returns without changes if the dialog was not confirmed or nothing was selected.
        /// </summary>
        private void btnSearch_Click(object sender, RoutedEventArgs e)
        {
            objWndBudgetSearch = new wndBudgetSearch();
            objWndBudgetSearch.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            objWndBudgetSearch.ShowDialog();
            if (objWndBudgetSearch.m_bDialogResult == false) return;
            if (objWndBudgetSearch.m_objSelectedBudget == null) return;
            // The flag is set before the selection changes, so the selection handler runs with it
            // already true.
            m_bIsLoadFromSearch = true;
            BudgetSearch objBudgetSearch = objWndBudgetSearch.m_objSelectedBudget;
            optBudgetPlan.SelectedID = objBudgetSearch.BudgetPlanId;
            // Calls the selection-change handler directly with a new OptionArgs, so the plan
            // chosen in the search dialog goes through the same handler as a manual choice.
            optBudgetPlan_SelectedIDChanged(sender, new OptionArgs());
        }

        /// <summary>
        /// Walks the given rows, recomputes leaf amounts, and recurses into any group that has at
        /// least one child. It then rebuilds the parent total of the last row processed and applies
        /// the percentage to it.
        /// </summary>
        void UpdateGroupAccount(BudgetPlanningDetails[] objBFilter)
        {
            // Iterates by index, so each row's MasterId is still available after the leaf or group
            // branch has run.
            for (int i = 0; i < objBFilter.Count(); i++)
            {
                // The shared iMasterId ends up holding the last row's MasterId. Recursive calls
                // overwrite it as well, and the code after the loop uses it to find the parent to
                // rebuild.
                iMasterId = objBFilter[i].MasterId;
                if (objBFilter[i].IsGroup == false)
                {
                    // CalculateBudgetAmtForAccount leaves the leaf's amount in dAmt. A zero result
                    // keeps the row's existing Value instead of overwriting it.
                    CalculateBudgetAmtForAccount(objBFilter[i].MasterId);
                    if (dAmt != 0)
                        (from p in objBudgetPlanningDetails where p.MasterId == objBFilter[i].MasterId
                         select p).First().Value = dAmt;
                }
                else if (objBFilter[i].IsGroup == true)
                {
                    var objND = (from p in objBudgetPlanningDetails where p.ParentId == objBFilter[i].MasterId
                                 select p).ToArray();
                    if (objND != null)
                    {
                        // A group with no children is not recursed into. Its parent is
                        // instead set straight to the sum of its siblings' Value.
                        if (objND.Count() > 0)
                        {
                            // Recursing first means every nested group's total is finished before
                            // this level computes its own parent total.
                            UpdateGroupAccount(objND);
                        }
                        else
                        {
                            dAmt = (from p in objBudgetPlanningDetails where p.ParentId == objBFilter[i].ParentId
                                    select p.Value).Sum();

                            (from p in objBudgetPlanningDetails where p.MasterId == objBFilter[i].ParentId
                             select p).First().Value = dAmt;
                        }
                    }
                }
            }
            // Finds the parent of the last row processed. All rows in one call share a parent, so
            // this is the group that owns them. FirstOrDefault gives 0 when no row matches.
            iParentId = (from p in objBudgetPlanningDetails where p.MasterId == iMasterId
                         select p.ParentId).FirstOrDefault();
            #region Calculate Budget Amt for Account Group
            // Passing true picks the column from the method type and year, not the edited Value.
            CalculateBudgetAmtForAccountGroup(true);

            // Applies the plan percentage to the group total. For example, dAmt 1000 with dPerc 10
            // gives 1100 when increasing and 900 when decreasing.
            if (bIsIncrease == true) dAmt = dAmt + (dAmt * dPerc) / 100;
            else dAmt = dAmt - (dAmt * dPerc) / 100;

            // A ParentId of 0 is treated as top level, so no row is written.
            if (iParentId > 0)
                (from p in objBudgetPlanningDetails where p.MasterId == iParentId
                 select p).First().Value = dAmt;
            // Changes are pushed further up the tree only for a positive total with a real parent.
            if (iParentId > 0 && dAmt > 0) UpdateParentAccountBudgetValue();           
            #endregion
        }

        /// <summary>
        /// Fills the year and report combos with ID/Name pairs and selects ID 0 in each. Those IDs
        /// are compared elsewhere: year 1 sets BudgetRevision.Year, and report 0 picks the
        /// income-minus-expense net figure. Any exception is shown in the footer.
        /// </summary>
        void BindComboValue()
        {
            try
            {
                objYear = new IdNamePair[]
                                    {
                                        new IdNamePair(){ ID=0, Name=GlobalPref.GetResourceValueResx("cmbThisYear").ToString() },
                                        new IdNamePair(){ ID=1, Name=GlobalPref.GetResourceValueResx("cmbNextYear").ToString() }
                                    };
                // Report ID 0 is Profit & Loss and ID 1 is Balance Sheet. The cell-click handler
                // and the import handler both test these IDs.
                objReport = new IdNamePair[]
                                    {
                                        new IdNamePair(){ ID=0, Name= "Profit & Loss" },
                                        new IdNamePair(){ ID=1, Name= GlobalPref.GetResourceValueResx("cmbBalanceSheet").ToString() }
                                    };
                cmbYear.ItemsSource = objYear.ToArray();
                cmbYear.DisplayMemberPath = "Name";
                cmbYear.SelectedValuePath = "ID";
                cmbYear.SelectedValue = 0;
                cmbReport.ItemsSource = objReport.ToArray();
                cmbReport.DisplayMemberPath = "Name";
                cmbReport.SelectedValuePath = "ID";
                cmbReport.SelectedValue = 0;
            }
            catch (Exception ex)
            {
                SetFooterMessag(true, ex.Message);
            }
        }

        /// <summary>
        /// Builds a BudgetPlan with a single revision from the current screen values and opens the
        /// import dialog with it. A plan name and a revision are required first.
        /// </summary>
        private void btnImportFromExcel_Click(object sender, RoutedEventArgs e)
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

                BudgetPlan objExportToDb = new BudgetPlan();
                // A SelectedID of -1 becomes plan id 0 here. The revision below gets the raw
                // SelectedID.
                objExportToDb.BudgetPlanId = optBudgetPlan.SelectedID == -1 ? 0 : optBudgetPlan.SelectedID;
                objExportToDb.BPlan = optBudgetPlan.Text;

                List<BudgetPlanningDetails> colValues = new List<BudgetPlanningDetails>();
                BudgetRevision[] ObjBudgetRevision = new BudgetRevision[1];
                ObjBudgetRevision[0] = new BudgetRevision();
                ObjBudgetRevision[0].BudgetPlanId = Convert.ToInt32(optBudgetPlan.SelectedID);
                ObjBudgetRevision[0].RevisionId = Convert.ToInt32(cmbRevision.SelectedValue);
                // The revision combo's text is parsed as an integer, so non-numeric text throws
                // and the error is shown in the status bar by the outer catch.
                ObjBudgetRevision[0].Revision = Convert.ToInt32(cmbRevision.Text.Trim());
                // These flags store the combo choices as booleans: year ID 1 gives true, and
                // report ID 1 (Balance Sheet) gives true.
                ObjBudgetRevision[0].Year = (Convert.ToInt32(cmbYear.SelectedValue) == 1) ? true : false;
                ObjBudgetRevision[0].Report = (Convert.ToInt32(cmbReport.SelectedValue) == 1) ? true : false;
                ObjBudgetRevision[0].BudgetTagName = optBudgetTag.Text;
                // The tag name is also kept in strName, which is passed to the import window's
                // constructor.
                strName = ObjBudgetRevision[0].BudgetTagName;
                ObjBudgetRevision[0].Active = (bool)chkActive.IsChecked;

                objExportToDb.BRevision = ObjBudgetRevision;

                wndBudgetPlanningImport objBudgetPlanningImport = new wndBudgetPlanningImport(objExportToDb, m_bScreenIdentityFlag, strName);
                try
                {
                    // Walks up a fixed chain of parent controls to reach the hosting Window and
                    // uses it as the dialog owner. If the layout differs, the cast throws, the
                    // empty catch ignores it, and the dialog opens without an owner.
                    objBudgetPlanningImport.Owner = (Window)((Border)((Grid)((Grid)((Grid)((Grid)((TabControl)((TabItem)this.Parent).Parent).Parent).Parent).Parent).Parent).Parent).Parent;
                }
                catch { }
                bool? objResult = objBudgetPlanningImport.ShowDialog();
                // The "plan exists" message appears only when the import was confirmed and the
                // plan already had an id.
                if (objResult == true && optBudgetPlan.SelectedID > 0)
                {
                    GlobalPref.StatusBar.SetMessage(FStatusControl.ImageType.Information, GlobalPref.GetResourceValueResx("msgBPlanExist").ToString(), GlobalPref.GetResourceValueResx("msgBPlanExist").ToString());
                }
            }
            catch (Exception ex)
            {
                GlobalPref.StatusBar.SetMessage(FStatusControl.ImageType.Information, ex.Message, ex.Message);
            }
        }

        /// <summary>
        /// Selects and scrolls to the first grid row whose account text (array position 1) contains
        /// the search text, ignoring case. Only the first match is selected.
        /// </summary>
        private void txtFSearch_Search(object sender, RoutedEventArgs e)
        {
            if (fgrdBudget.DataSource == null) return;

            object[][] values = fgrdBudget.DataSource.OfType<object[]>().ToArray(); ;
            for (int i = 0; i < values.Count(); i++)
            {
                if (values[i][1].ToString().ToLower().Contains(txtFSearch.Text.ToLower()))
                {
                    fgrdBudget.SelectedRowIndex = new int[1] { i };
                    fgrdBudget.Focus();
                    // Vertical offset grows in steps of 18 per row index, so a match at row 10
                    // scrolls to 180.
                    grdDisplayArea.ScrollToVerticalOffset(i * 18);
                    break;
                }
            }
            // The event is marked handled even when no row matches.
            e.Handled = true;
        }

        /// <summary>
        /// Deletes the selected revision of the current plan on the server. Nothing happens unless
        /// a plan is selected (id above 0).
        /// </summary>
        private void btnDeleteRevision_Click(object sender, RoutedEventArgs e)
        {
            if (optBudgetPlan.SelectedID <= 0)
                return;
            Output opBooked = new Output();
            var strBudget = "";
            opBooked = global::Focus.Conn.Connection.CallServeRequest(Common.DataStructs.ServiceType.CoreTransaction,
                                         CoreTransactionsMethods.DeleteBudgetPlan, optBudgetPlan.SelectedID, cmbRevision.SelectedValue, GlobalPref.CompId, strBudget);
            // ReturnData is cast to bool. The status message and screen clear happen only on true,
            // and a false result is silent.
            if ((bool)opBooked.ReturnData)
            {
                GlobalPref.StatusBar.SetMessage(FStatusControl.ImageType.Information, "Delete Budget plan by Revision", "");
                btnClear_Click(sender, e);
                return;
            }
        }

        /// <summary>
        /// Rebuilds the grid's columns in a fixed order and records each position in an index
        /// field. The cell-click handler uses both these fields and the literal positions 2
        /// (budget) and 9 (MasterId), so inserting or reordering a column here means updating both.
        /// </summary>
        private void BindBudgetPlanning()
        {
            try
            {
                fgrdBudget.Columns.Clear();

                // The hidden column 0 holds a ReportRowHeader. The cell-click handler reads it to
                // find out whether a row is a group.
                ColumnDetails colDetails = new ColumnDetails
                {
                    Name = "ReportRowHeader",
                    Hidden = true,
                    HeaderText = "BudgetPlanDetailsId",

                };

                fgrdBudget.AddColumn(colDetails);

                colDetails = new ColumnDetails
                {
                    Name = "Account",
                    Width = 250,
                    DataType = MasterDataType.STRING,
                    HeaderText = GlobalPref.GetResourceValueResx("grdAccount").ToString(),

                };

                fgrdBudget.AddColumn(colDetails);
                iAccountIndex = 1;

                colDetails = new ColumnDetails
                {
                    Name = "Value",
                    Width = 160,
                    DataType = MasterDataType.NUMERIC,
                    ColumnAlignment = ColumnAlignment.RIGHT,
                    HeaderText = GlobalPref.GetResourceValueResx("grdBudget").ToString(),
                };

                fgrdBudget.AddColumn(colDetails);
                iBudgetIndex = 2;

                colDetails = new ColumnDetails
                {
                    Name = "LastYearBudgetValue",
                    HeaderText = GlobalPref.GetResourceValueResx("grdLastYearBudgetValue").ToString(),
                    ColumnAlignment = ColumnAlignment.RIGHT,
                    Width = 160,
                    DataType = MasterDataType.NUMERIC,

                };
                fgrdBudget.AddColumn(colDetails);
                iLastYearBudgetIndex = 3;

                colDetails = new ColumnDetails
                {
                    Name = "LastYearActualValue",
                    DataType = MasterDataType.NUMERIC,
                    Width = 160,
                    ColumnAlignment = ColumnAlignment.RIGHT,
                    HeaderText = GlobalPref.GetResourceValueResx("grdLastyearActualValue").ToString(),
                };
                fgrdBudget.AddColumn(colDetails);
                iLastYearActualIndex = 4;

                colDetails = new ColumnDetails
                {
                    Name = "ThisYearBudgetValue",
                    Width = 160,
                    DataType = MasterDataType.NUMERIC,
                    ColumnAlignment = ColumnAlignment.RIGHT,
                    HeaderText = GlobalPref.GetResourceValueResx("grdThisyearBudgetValue").ToString(),
                };
                fgrdBudget.AddColumn(colDetails);
                iThisYearBudgetIndex = 5;

                colDetails = new ColumnDetails
                {
                    Name = "ThisYearActualValue",
                    Width = 160,
                    DataType = MasterDataType.NUMERIC,
                    ColumnAlignment = ColumnAlignment.RIGHT,
                    HeaderText = GlobalPref.GetResourceValueResx("grdThisyearActualValue").ToString(),
                };
                fgrdBudget.AddColumn(colDetails);
                iThisYearActualIndex = 6;

                colDetails = new ColumnDetails
                {
                    Name = "SplitType",
                    Width = 150,
                    DataType = MasterDataType.STRING,
                    HeaderText = GlobalPref.GetResourceValueResx("grdSplitType").ToString(),
                    Hidden = true,

                };
                fgrdBudget.AddColumn(colDetails);
                iSplitTypeIndex = 7;

                colDetails = new ColumnDetails
                {
                    DataPropertyName = "ParentId",
                    Name = "ParentId",
                    Hidden = true,
                    HeaderText = "ParentId",
                    DataType = Common.DataStructs.MasterDataType.NUMERIC,
                };

                fgrdBudget.AddColumn(colDetails);
                iParentIdIndex = 8;

                colDetails = new ColumnDetails
                {
                    DataPropertyName = "MasterId",
                    Name = "MasterId",
                    Hidden = true,
                    HeaderText = "MasterId",
                    DataType = Common.DataStructs.MasterDataType.NUMERIC,
                };

                fgrdBudget.AddColumn(colDetails);

                iMasterIdIndex = 9;
                fgrdBudget.ShowActions = true;
                fgrdBudget.ShowTreeEffect = true;
                fgrdBudget.ShowExpandCollapsed = fgrdBudget.ShowEditActions = false;
                fgrdBudget.EnableColumnFilter = true;
                // Clearing DataSource here leaves the grid empty until data is bound later.
                fgrdBudget.DataSource = null;
            }
            catch (Exception ex)
            {
                SetFooterMessag(true, ex.Message);
            }
        }

        /// <summary>
        /// Lets the user edit a leaf account's budget (column 2) in a dialog. It then updates the
        /// stored totals, rebuilds the grid and refreshes the net profit or loss figure. Group rows
        /// are skipped, so their totals only change by roll-up.
        /// </summary>
        private void fgrdBudget_CellClick(object sender, RGrid.CellClickEventArgs e)
        {
            try
            {
                if (e.ColumnIndex == 2)
                {
                    var objRowHeader = (ReportRowHeader)fgrdBudget.GetCellText(e.RowIndex, 0);
                    if (objRowHeader.TreeData.IsGroup == true) return;

                    wndBudget objwndB = new wndBudget(((object)fgrdBudget.GetCellText(e.RowIndex, iAccountIndex)).ToString());
                    objwndB.m_dBudgetValue = Convert.ToDecimal(fgrdBudget.GetCellText(e.RowIndex, e.ColumnIndex));
                    bool? result = objwndB.ShowDialog();

                    if (result == true)
                    {
                        fgrdBudget.SetCellText(e.RowIndex, e.ColumnIndex, objwndB.m_dBudgetValue);

                        // Runs after SetCellText, so the new amount is part of the sum of all grid
                        // rows that share the edited row's parent. The (decimal) cast requires the
                        // budget cells to hold boxed decimals.
                        dAmt = (from p in fgrdBudget.DataSource.OfType<object[]>()
                                where Convert.ToInt32(p[iParentIdIndex]) == Convert.ToInt32(fgrdBudget.GetCellText(e.RowIndex, iParentIdIndex))
                                select (decimal)p[iBudgetIndex]).Sum();

                        // This local iMasterId hides the shared field, so UpdateGroupAccount's
                        // state is not changed here.
                        int iMasterId = Convert.ToInt32(fgrdBudget.GetCellText(e.RowIndex, iMasterIdIndex));
                        iParentId = Convert.ToInt32(fgrdBudget.GetCellText(e.RowIndex, iParentIdIndex));

                        (from p in objBudgetPlanningDetails where p.MasterId == iParentId
                         select p).First().Value = dAmt;


                        decimal damt = Convert.ToDecimal(fgrdBudget.GetCellText(e.RowIndex, iBudgetIndex));

                        (from p in objBudgetPlanningDetails where p.MasterId == iMasterId
                         select p).First().Value = Convert.ToDecimal(damt);


                        // Both the parent and the edited row are written to
                        // objBudgetPlanningDetails before propagation and rebinding, so the
                        // rebuilt grid shows the new values.
                        if (iParentId > 0) UpdateParentAccountBudgetValue();

                        #region Netprofit += NetLoss

                        BindBudgetDetails();
                        fgrdBudget.Focus();

                        decimal AccValue;
                        // Profit & Loss nets income against expense, and Balance Sheet nets assets
                        // against liabilities. Rows are matched by MasterId (position 9) and their
                        // budget amounts (position 2) are summed.
                        if (Convert.ToInt32(cmbReport.SelectedValue) == 0)
                        {
                            AccValue = (from p in fgrdBudget.DataSource.OfType<object[]>()
                                        where Convert.ToInt32(p[9]) == iIncomeGroupId
                                        select Convert.ToDecimal(p[2])).Sum() - (from p in fgrdBudget.DataSource.OfType<object[]>()
                                                                                 where Convert.ToInt32(p[9]) == iExpenseGroupId
                                                                                 select Convert.ToDecimal(p[2])).Sum();
                        }
                        else
                        {
                            AccValue = (from p in fgrdBudget.DataSource.OfType<object[]>()
                                        where Convert.ToInt32(p[9]) == iAssetsGroupId
                                        select Convert.ToDecimal(p[2])).Sum() - (from p in fgrdBudget.DataSource.OfType<object[]>()
                                                                                 where Convert.ToInt32(p[9]) == iLiabilityGroupId
                                                                                 select Convert.ToDecimal(p[2])).Sum();
                        }

                        // A negative result is shown as a positive amount with the Net Loss label.
                        // For example, income 5000 and expense 7000 give -2000, displayed as 2000
                        // Net Loss.
                        if (AccValue < 0)
                        {
                            txtNetProfit.Text = (-1 * AccValue).ToString();
                            lblNetProfit.Content = GlobalPref.GetResourceValueResx("lblNetLoss").ToString();

                        }
                        else
                        {
                            txtNetProfit.Text = AccValue.ToString();
                            lblNetProfit.Content = GlobalPref.GetResourceValueResx("lblNetProfit").ToString();
                        }
                        #endregion

                    }
                }
            }
            catch (Exception ex)
            {
                SetFooterMessag(true, ex.Message);
            }
        }
    }
}
