/*
 * Sets up the budget planning grid, the revision combo box, the toolbar buttons and the footer
 * status messages, and keeps group account totals and period splits in step with edited budget
 * values. BindBudgetPlanning defines the grid columns, binds the grid and then calls RefreshGrid
 * to load a single empty detail row before marking columns read-only by index.
 * UpdateParentAccountBudgetValue walks up the account tree through the shared fields iParentId,
 * iMasterId and dAmt, writing each parent's total into the objBudgetPlanningDetails array. Button
 * availability comes from the action ids held in m_arrActionId, and errors from most methods end
 * up on the global status bar through SetFooterMessag.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using FControls;
using Focus.Common.DataStructs;
using Focus.Transactions.DataStructs;
using Focus.Common;
using Microsoft.Win32;
using Focus.Conn;
using Focus.Transactions.UI;
using Focus.Masters.UI;
using System.Linq;
using System.Collections.Generic;
using DataTable = System.Data.DataTable;
using DataRow = System.Data.DataRow;
using System.Data;
using Focus.CoreTransaction.DataStructs;
using System.Collections;

namespace Focus.CoreTransaction.UI
{
    /// <summary>
    ///  BudgetPlanning Window
    /// </summary>
    public partial class wndBudgetPlanning : Grid
    {
        #region Methods
        /// <summary>
        /// Configure the grid control for BudgetPlanning
        /// </summary>
        private void BindBudgetPlanning()
        {
            try
            {
                //Grid Control Columns
                GridColumnDetails objColumn = new GridColumnDetails();
                // Columns are added in a fixed order, and the ReadOnly settings below rely on it:
                // 0 BudgetPlanDetailsId, 1 ParentId, 2 MasterId, 3 IsGroup, 4 Account, 5 Value, 6
                // LastYearBudgetValue, 7 LastYearActualValue, 8 ThisYearBudgetValue, 9
                // ThisYearActualValue, 10 SplitType. Inserting or moving a column shifts those
                // indices.
                objColumn.DataPropertyname = "BudgetPlanDetailsId";
                objColumn.Name = "BudgetPlanDetailsId";
                objColumn.Hidden = true;//set to true
                objColumn.DataType = ColumnDataType.Numeric;
                objColumn.HeaderText = "BudgetPlanDetailsId";
                fgrdBudget.AddColumnToGrid(objColumn);
                objColumn = new GridColumnDetails();
                objColumn.DataPropertyname = "ParentId";
                objColumn.Name = "ParentId";
                objColumn.Hidden = true;
                objColumn.DataType = ColumnDataType.Numeric;
                objColumn.HeaderText = "ParentId";
                objColumn.Frozen = false;
                objColumn.ColumnType = GridColumnType.Label;
                fgrdBudget.AddColumnToGrid(objColumn);
                objColumn = new GridColumnDetails();
                objColumn.DataPropertyname = "MasterId";
                objColumn.Name = "MasterId";
                objColumn.Hidden = true;
                objColumn.DataType = ColumnDataType.Numeric;
                objColumn.HeaderText = "MasterId";
                objColumn.Frozen = false;
                objColumn.ColumnType = GridColumnType.Label;
                fgrdBudget.AddColumnToGrid(objColumn);
                objColumn = new GridColumnDetails();
                objColumn.DataPropertyname = "IsGroup";
                objColumn.Name = "IsGroup";
                objColumn.Hidden = true;
                objColumn.DataType = ColumnDataType.CheckBoxColumn;
                objColumn.HeaderText = "IsGroup";
                fgrdBudget.AddColumnToGrid(objColumn);
                objColumn = new GridColumnDetails();
                objColumn.DataPropertyname = "Account";
                objColumn.Name = "Account";
                objColumn.Frozen = false;
                objColumn.Width = 250;
                objColumn.IsMandatory = true;              
                objColumn.DataType = ColumnDataType.TextBoxColumn;               
                objColumn.TreeStructure = true; //to make visible the tree structure in the grid view
                objColumn.HeaderText = GlobalPref.GetResourceValueResx("grdAccount").ToString();
                fgrdBudget.AddColumnToGrid(objColumn);
                objColumn = new GridColumnDetails();
                objColumn.DataPropertyname = "Value";
                objColumn.Name = "Value";
                objColumn.Frozen = false;
                objColumn.Width = 160;
                objColumn.IsMandatory = true;
                objColumn.ColumnType = GridColumnType.DigitColumn;
                objColumn.DataType = ColumnDataType.Decimal;
                objColumn.ColumnAlignment = ColumnAlignment.RIGHT;
                // Budget amounts show as many decimals as the default currency uses, the same
                // precision SplitBudgetValue rounds to.
                objColumn.Precision = GlobalPref.DefCurrency.NoofDecimals;
                objColumn.HeaderText =  GlobalPref.GetResourceValueResx("grdBudget").ToString();
                fgrdBudget.AddColumnToGrid(objColumn);                
                objColumn = new GridColumnDetails();
                objColumn.DataPropertyname = "LastYearBudgetValue";
                objColumn.Name = "LastYearBudgetValue";
                objColumn.Frozen = false;
                objColumn.HeaderText = GlobalPref.GetResourceValueResx("grdLastYearBudgetValue").ToString();
                objColumn.ColumnAlignment = ColumnAlignment.RIGHT;
                objColumn.Width = 160;
                objColumn.ColumnType = GridColumnType.DigitColumn;
                objColumn.DataType = ColumnDataType.Decimal;
                objColumn.Precision = GlobalPref.DefCurrency.NoofDecimals;
                fgrdBudget.AddColumnToGrid(objColumn);
                objColumn = new GridColumnDetails();
                objColumn.DataPropertyname = "LastYearActualValue";
                objColumn.Name = "LastYearActualValue";
                objColumn.DataType = ColumnDataType.Decimal;
                objColumn.ColumnType = GridColumnType.DigitColumn;
                objColumn.Frozen = false;
                objColumn.Width = 160;
                objColumn.IsMandatory = true;
                objColumn.ColumnAlignment = ColumnAlignment.RIGHT;
                objColumn.HeaderText = GlobalPref.GetResourceValueResx("grdLastyearActualValue").ToString();
                objColumn.Precision = GlobalPref.DefCurrency.NoofDecimals;
                fgrdBudget.AddColumnToGrid(objColumn);
                objColumn = new GridColumnDetails();
                objColumn.DataPropertyname = "ThisYearBudgetValue";
                objColumn.Name = "ThisYearBudgetValue";                
                objColumn.ColumnType = GridColumnType.DigitColumn;
                objColumn.Frozen = false;
                objColumn.Width = 160;
                objColumn.DataType = ColumnDataType.Decimal;
                objColumn.ColumnAlignment = ColumnAlignment.RIGHT;
                objColumn.HeaderText = GlobalPref.GetResourceValueResx("grdThisyearBudgetValue").ToString();
                objColumn.Precision = GlobalPref.DefCurrency.NoofDecimals;
                fgrdBudget.AddColumnToGrid(objColumn);
                objColumn = new GridColumnDetails();
                objColumn.DataPropertyname = "ThisYearActualValue";
                objColumn.Name = "ThisYearActualValue";
                objColumn.ColumnType = GridColumnType.DigitColumn;
                objColumn.Frozen = false;
                objColumn.Width = 160;
                objColumn.DataType = ColumnDataType.Decimal;
                objColumn.ColumnAlignment = ColumnAlignment.RIGHT;
                objColumn.HeaderText = GlobalPref.GetResourceValueResx("grdThisyearActualValue").ToString();               
                objColumn.Precision = GlobalPref.DefCurrency.NoofDecimals;
                fgrdBudget.AddColumnToGrid(objColumn);
                objColumn = new GridColumnDetails();
                objColumn.DataPropertyname = "SplitType";
                objColumn.Name = "SplitType";
                objColumn.Frozen = false;
                objColumn.Width = 150;
                objColumn.DataType = ColumnDataType.TextBoxColumn;
                objColumn.HeaderText = GlobalPref.GetResourceValueResx("grdSplitType").ToString();
                objColumn.Hidden = true;
                fgrdBudget.AddColumnToGrid(objColumn);
                fgrdBudget.RowHeaderVisible = true;
                // Binding happens only after every column is defined, so all eleven columns exist
                // before the grid receives data.
                fgrdBudget.DataBind();
                fgrdBudget.AllowUserToAddRows = true;
                fgrdBudget.ShowCheckBox = true;
                // RefreshGrid runs after DataBind so the empty placeholder data source is in place
                // before column flags are changed by index.
                RefreshGrid();
                // This leaves Value (index 5) as the only visible column the user can edit.
                // Account and the last-year and this-year comparison figures are display-only.
                fgrdBudget.Columns[4].ReadOnly = true;
                fgrdBudget.Columns[6].ReadOnly = true;
                fgrdBudget.Columns[7].ReadOnly = true;
                fgrdBudget.Columns[8].ReadOnly = true;
                fgrdBudget.Columns[9].ReadOnly = true;
                fgrdBudget.Columns[10].ReadOnly = true;
                fgrdBudget.CellSelection = true;
            }
            catch (Exception ex)
            {               
                // Any failure while building the grid goes to the status bar as an error instead
                // of propagating.
                SetFooterMessag(true, ex.Message);
            }
        }
        private void RefreshGrid()
        {
            try
            {                            
                // One empty detail object stands in as the grid's initial data, replacing whatever
                // the shared array held before.
                objBudgetPlanningDetails = new BudgetPlanningDetails[1];
                objBudgetPlanningDetails[0] = new BudgetPlanningDetails();

                ArrayList objAlist = new ArrayList();
                objAlist.Add(objBudgetPlanningDetails);
                // The grid builds its tree by matching each row's ParentId against another row's
                // MasterId, the same link that UpdateParentAccountBudgetValue follows.
                fgrdBudget.ParentColumn = "ParentId";
                fgrdBudget.ChildColumn = "MasterId";
                // The data source is an object array whose single element is the detail array
                // itself, not the detail rows spread out.
                fgrdBudget.DataSource = objAlist.ToArray();
                fgrdBudget.GridRows = 0;
            }
             catch (Exception ex)
            {
                SetFooterMessag(true, ex.Message);
            }
        }
        private void BindBRevisionControl()
        {
            try
            {
                // The revision list starts out empty. The combo box displays each item's Revision
                // and returns its RevisionId as the selected value.
                lstBudgetRevision = new List<BudgetRevision>();              
                cmbRevision.ItemsSource = lstBudgetRevision.ToArray();               
                cmbRevision.DisplayMemberPath = "Revision";
                cmbRevision.SelectedValuePath = "RevisionId";
            }         
            catch (Exception ex)
            {
                SetFooterMessag(true, ex.Message);
            }
        }       
        private void UpdateParentAccountBudgetValue()
        {
            try
            {                               
                // On entry, iParentId holds the MasterId of the row to start from. Its ParentId
                // becomes the next iParentId. If no row matches, FirstOrDefault yields the default
                // value and the climb stops.
                iParentId = (from p in objBudgetPlanningDetails
                             where (p.MasterId == iParentId)                            
                             select p.ParentId).FirstOrDefault();
                // A ParentId of zero or less marks a top-level account, so the recursion ends
                // there.
                if (iParentId > 0)
                {
                        if (objBudgetPlanningDetails.Where(p => p.MasterId == iParentId).Count() > 0)
                        {
                            iMasterId = (from p in objBudgetPlanningDetails
                                         where p.MasterId == iParentId                                       
                                         select p).First().MasterId;

                            // The parent's Value becomes the sum of all its direct children's
                            // Value. Example: children 100 and 50 under MasterId 1 make row 1's
                            // Value 150.
                            dAmt = (from p in objBudgetPlanningDetails
                                    where p.ParentId == iParentId                                   
                                    select p.Value).Sum();

                            (from p in objBudgetPlanningDetails
                             where p.MasterId == iMasterId
                             select p).First().Value = dAmt;
                          // The parent's new total is written before recursing, so each level
                          // above sums children that are already up to date. With rows 1 (ParentId
                          // 0), 2 and 3 (ParentId 1) and iParentId starting at 2, the second pass
                          // finds ParentId 0 and stops.
                          UpdateParentAccountBudgetValue();
                }
               }
            }
            catch (Exception ex)
            {
                SetFooterMessag(true, ex.Message);
            }
        }
       
       
        private bool LoadActions(MenuActions ActionId)
        {
            // Returns true when the user's permitted action ids include the numeric value of
            // ActionId. Duplicates in the list make no difference.
            return (m_arrActionId.Where(p => p == (int)ActionId).Count() > 0);
        }
        private void EnableDisableButtons()
        {
            // Each button is enabled only if its matching menu action is granted, so a user
            // without an action sees that button disabled.
            btnGetDetails.IsEnabled = LoadActions(MenuActions.BUDGETPLANNING_GET);
            btnCNRevision.IsEnabled = LoadActions(MenuActions.BUDGETPLANNING_CREATE_NEW_REVISION);
            btnSplit.IsEnabled = LoadActions(MenuActions.BUDGETPLANNING_SPLIT);
            btnCBudget.IsEnabled = LoadActions(MenuActions.BUDGETPLANNING_COPY_COLUMN);
            btnSave.IsEnabled = LoadActions(MenuActions.BUDGETPLANNING_SAVE);
            btnDelete.IsEnabled = LoadActions(MenuActions.BUDGETPLANNING_DELETE);
            chkActive.IsEnabled= LoadActions(MenuActions.BUDGETPLANNING_ACTIVE);           
        }
        private void SetFooterMessag(bool bIsError, string strMsg)
        {
            string strStatus = string.Empty;
            GlobalPref.GetResourceValueResx( "Budget_ScrrenName").ToString();
            if (bIsError)
            {
                // The same text is passed as both message arguments of the status bar call. Only
                // the icon differs between errors and information.
                GlobalPref.StatusBar.SetMessage(FStatusControl.ImageType.ERROR, strMsg, strMsg);
            }
            else
            {
                GlobalPref.StatusBar.SetMessage(FStatusControl.ImageType.INFORMATION, strMsg, strMsg);
            }
        }

        /// <summary>
        /// The parameter shadows the objBudgetPlanningDetails field, so this method fills in
        /// SplitValue on the object passed in and never touches the shared array.
        /// </summary>
        private void SplitBudgetValue(ref BudgetPlanningDetails objBudgetPlanningDetails)
        {
            try
            {
                // Any earlier split is replaced by a fresh 64-slot array.
                objBudgetPlanningDetails.SplitValue = new decimal[64];
                short sLength = 64;
                for (int i = 0; i < 64; i++)
                {
                    for (int j = 0; j < sLength; j++)
                    {
                        // Slots 0 to 11 each hold a twelfth of Value and slots 12 to 63 a
                        // fifty-second, both rounded to currency decimals. Example: Value 1200
                        // with 2 decimals gives 100.00 in the first twelve and 23.08 in the rest.
                        // Because of rounding, the slots need not add back to Value exactly, as
                        // with 100 / 12 = 8.33, and twelve of those make 99.96.
                        if (j < 12)
                        {
                            objBudgetPlanningDetails.SplitValue[j] = Math.Round(objBudgetPlanningDetails.Value / 12, GlobalPref.DefCurrency.NoofDecimals);
                        }
                        else
                        {
                            objBudgetPlanningDetails.SplitValue[j] = Math.Round(objBudgetPlanningDetails.Value / 52, GlobalPref.DefCurrency.NoofDecimals);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Unlike the other methods, a failure here is shown in a message box, not on the
                // footer.
                FMessageBox.Show(ex.Message);
            }
        }
        #endregion
    }
}
