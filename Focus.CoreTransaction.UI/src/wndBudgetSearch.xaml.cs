/*
 * A popup for picking one budget plan. The constructor fills the year combo, shows the budget-tag
 * filter when the Budget preference names a tag master type, then builds the grid and loads it
 * once with the default filter. Filter sends the same server request again with the current filter
 * values. OK or a double-click copies the chosen row from the grid's bound array into
 * m_objSelectedBudget, sets m_bDialogResult to true and closes the window. Cancel sets the flag to
 * false. The caller reads both public fields after the window closes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using Focus.Common.DataStructs;
using Focus.CoreTransaction.DataStructs;
using CommonUI = Focus.Common.DataStructs;
using Focus.Conn;
using Focus.CoreMasters.DataStructs;

namespace Focus.CoreTransaction.UI
{
    /// <summary>
    /// Interaction logic for wndBudgetSearch.xaml
    /// </summary>
    public partial class wndBudgetSearch : FControls.FPopupWindow
    {
        // To return selected Budget plan
        public bool m_bDialogResult = false;
        // To return selected Budget .
        public Focus.CoreTransaction.DataStructs.BudgetSearch m_objSelectedBudget = null;
        /// <summary>
        /// Master type id read from the Budget preference. A value of 0 or less keeps the tag label
        /// and picker hidden. It is also the MasterTypeId of the Budget Tag column, so it must be
        /// set before CreateBudgetGridColumns runs.
        /// </summary>
        int m_iBudgetTagId = 0;

        public wndBudgetSearch()
        {
            InitializeComponent();
            // The IDs 0 and 1 feed two request fields. They are sent as PlanYear (0 or 1) and,
            // through Convert.ToBoolean, as Year (0 gives false, 1 gives true).
            IdNamePair[] oResult = {
                        new IdNamePair() {
                            ID = 0,
                            Name = GlobalPref.GetResourceValueResx("cmbThisYear").ToString()
                        },
                        new IdNamePair() {
                            ID = 1,
                            Name = GlobalPref.GetResourceValueResx("cmbNextYear").ToString()
                        }
                    };
            cmbYear.ItemsSource = oResult.ToArray();
            cmbYear.DisplayMemberPath = "Name";
            cmbYear.SelectedValuePath = "ID";
            // Selecting ID 0 makes the first load in CreateBudgetGridColumns ask for PlanYear 0
            // with Year false.
            cmbYear.SelectedValue = 0;
            m_iBudgetTagId = global::Focus.TranSettings.DataStructs.Preference.GetValue(GlobalPref.Preferences, TranSettings.DataStructs.PreferenceCategories.Budget, (int)TranSettings.DataStructs.BudgetPref.BudgetTag);
            if (m_iBudgetTagId > 0)
            {
                lblTag.Visibility = Visibility.Visible;
                // Takes the name of the first master whose ID matches the tag type id. With no
                // match, FirstOrDefault gives null and the label shows nothing.
                lblTag.Content = GlobalPref.Master.Where((p) => p.ID == m_iBudgetTagId).Select((p) => p.Name).FirstOrDefault();
                optBudgetTag.Visibility = Visibility.Visible;
                optBudgetTag.OptionType = OptionControlType.Master;
                optBudgetTag.MasterTypeId = m_iBudgetTagId;
            }
            // Runs last because it reads m_iBudgetTagId and the filter controls set up above.
            CreateBudgetGridColumns();
        }

        private void btnFilter_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                List<Focus.CoreTransaction.DataStructs.BudgetSearch> lstBudgetList = new List<BudgetSearch>();
                Focus.CoreTransaction.DataStructs.BudgetSearch objBudget = new Focus.CoreTransaction.DataStructs.BudgetSearch();
                objBudget.BudgetTagId = optBudgetTag.SelectedID;
                objBudget.Active = chkActive.IsChecked.Value;
                // For combo ID 1 these two lines give PlanYear = 1 and Year = true. For ID 0 they
                // give 0 and false.
                objBudget.PlanYear = Convert.ToInt32(cmbYear.SelectedValue);
                objBudget.Year = Convert.ToBoolean(cmbYear.SelectedValue);
                // ReturnData is cast to a list. If the cast fails, or the result is null so that
                // ToArray throws, the catch reports the error and the grid keeps its old rows.
                lstBudgetList = (List<BudgetSearch>)Connection.CallServeRequest(global::Focus.Common.DataStructs.ServiceType.CoreTransaction, new object[] { global::Focus.Common.DataStructs.CoreTransactionsMethods.GetBudgetPlanDetails, objBudget }).ReturnData;
                // The grid is bound to an array. btnOK_Click and the double-click handler cast
                // DataSource back to Array and index it by row number.
                grdBudgetPlans.DataSource = lstBudgetList.ToArray();
            }
            catch (Exception ex)
            {
                // Errors go to the status bar and the window stays open.
                GlobalPref.StatusBar.SetMessage(FControls.FStatusControl.ImageType.Error, ex.Message, ex.Message);
            }
        }

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            // A null selection or a negative first index counts as no selection. Only the first
            // selected row is ever used.
            if (grdBudgetPlans.SelectedRowIndex != null && grdBudgetPlans.SelectedRowIndex[0] >= 0)
            {
                List<int> iSelectedRows = grdBudgetPlans.SelectedRowIndex.ToList<int>();
                // The first selected row index is used directly as a position in the bound array.
                m_objSelectedBudget = (grdBudgetPlans.DataSource as Array).OfType<BudgetSearch>().ToList<BudgetSearch>()[iSelectedRows[0]];

                // The caller checks this flag after Close to tell a real choice from a cancel.
                m_bDialogResult = true;
                this.Close();
            }
            else
            {
                // Asks the user to select a budget and leaves the window open.
                FControls.FMessageBox.Show(GlobalPref.GetResourceValueResx("msgSelectBudget").ToString(), GlobalPref.GetResourceValueResx("lblBudgetFilter").ToString());
            }
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            // Only the flag is reset here. m_objSelectedBudget keeps whatever value it already
            // had.
            m_bDialogResult = false;
            this.Close();
        }

        #region Grid Related...

        /// <summary>
        /// Create grid columns for grdBudget plans 
        /// </summary>
        void CreateBudgetGridColumns()
        {
            // Adds seven read-only columns in a fixed order. The BudgetPlanId and RevisionId
            // columns are hidden, so each row still carries its ids.
            try
            {
                var oColManufacturerId = new FControls.GridColumnDetails
                {
                    HeaderText = "BudgetPlanId",
                    Name = "colBudgetPlanId",
                    Width = 120,
                    DataPropertyname = "BudgetPlanId",
                    ColumnType = FControls.GridColumnType.Text,
                    DataType = FControls.ColumnDataType.Integer,
                    ReadOnly = true,
                    Hidden = true
                };
                grdBudgetPlans.AddColumnToGrid(oColManufacturerId);

                oColManufacturerId = new FControls.GridColumnDetails
                {
                    HeaderText = "BudgetPlan",
                    Name = "colBudgetPlan",
                    Width = 120,
                    DataPropertyname = "BudgetPlan",
                    ColumnType = FControls.GridColumnType.Text,
                    DataType = FControls.ColumnDataType.String,
                    ReadOnly = true
                };
                grdBudgetPlans.AddColumnToGrid(oColManufacturerId);

                oColManufacturerId = new FControls.GridColumnDetails
                {
                    HeaderText = "RevisionId",
                    Name = "colRevisionId",
                    Width = 120,
                    DataPropertyname = "RevisionId",
                    ColumnType = FControls.GridColumnType.Text,
                    DataType = FControls.ColumnDataType.Integer,
                    ReadOnly = true,
                    Hidden = true
                };
                grdBudgetPlans.AddColumnToGrid(oColManufacturerId);

                oColManufacturerId = new FControls.GridColumnDetails
                {
                    HeaderText = "Revision",
                    Name = "colRevision",
                    Width = 120,
                    DataPropertyname = "Revision",
                    ColumnType = FControls.GridColumnType.Text,
                    DataType = FControls.ColumnDataType.Integer,
                    ReadOnly = true
                };
                grdBudgetPlans.AddColumnToGrid(oColManufacturerId);

                oColManufacturerId = new FControls.GridColumnDetails
                {
                    HeaderText = "Year",
                    Name = "colYear",
                    Width = 120,
                    DataPropertyname = "Year",
                    ColumnType = FControls.GridColumnType.Text,
                    DataType = FControls.ColumnDataType.String,
                    ReadOnly = true
                };
                grdBudgetPlans.AddColumnToGrid(oColManufacturerId);

                // An option-list column over masters of type m_iBudgetTagId, bound to BudgetTagId.
                // With a tag type id of 0 its master type is 0.
                oColManufacturerId = new FControls.GridColumnDetails
                {
                    HeaderText = "Budget Tag",
                    Name = "colBudgetTag",
                    Width = 120,
                    DataPropertyname = "BudgetTagId",
                    ColumnType = FControls.GridColumnType.OptionList,
                    OptType = CommonUI.OptionControlType.Master,
                    MasterTypeId = m_iBudgetTagId,
                    DataType = FControls.ColumnDataType.Integer,
                    ReadOnly = true
                };
                grdBudgetPlans.AddColumnToGrid(oColManufacturerId);

                oColManufacturerId = new FControls.GridColumnDetails
                {
                    HeaderText = "Active",
                    Name = "colActive",
                    Width = 120,
                    DataPropertyname = "Active",
                    ColumnType = FControls.GridColumnType.Text,
                    DataType = FControls.ColumnDataType.Boolean,
                    ReadOnly = true     
                };
                grdBudgetPlans.AddColumnToGrid(oColManufacturerId);

                // Shows row headers on the grid.
                grdBudgetPlans.RowHeaderVisible = true;

                // Repeats the btnFilter_Click request using the constructor's default filter
                // values, so the window opens already filled. A change to the request has to be
                // made in both places.
                List<Focus.CoreTransaction.DataStructs.BudgetSearch> lstBudgetList = new List<BudgetSearch>();
                Focus.CoreTransaction.DataStructs.BudgetSearch objBudget = new Focus.CoreTransaction.DataStructs.BudgetSearch();
                objBudget.BudgetTagId = optBudgetTag.SelectedID;
                objBudget.Active = chkActive.IsChecked.Value;
                objBudget.PlanYear = Convert.ToInt32(cmbYear.SelectedValue);
                objBudget.Year = Convert.ToBoolean(cmbYear.SelectedValue);
                lstBudgetList = (List<BudgetSearch>)Connection.CallServeRequest(global::Focus.Common.DataStructs.ServiceType.CoreTransaction, new object[] { global::Focus.Common.DataStructs.CoreTransactionsMethods.GetBudgetPlanDetails, objBudget }).ReturnData;
                grdBudgetPlans.DataSource = lstBudgetList.ToArray();
            }
            catch (Exception ex)
            {
                // A failure here can leave the columns in place with no rows loaded.
                GlobalPref.StatusBar.SetMessage(FControls.FStatusControl.ImageType.Error, ex.Message, ex.Message);
            }
        }        

        #endregion

        private void grdBudgetPlans_DoubleClick(object sender, FControls.FGrid.DoubleClickEventArgs e)
        {
            try
            {
                // A negative RowIndex is ignored, so the window stays open.
                if (e.RowIndex >= 0)
                {
                    if (grdBudgetPlans.SelectedRowIndex != null)
                    {
                        if (e.RowIndex >= 0)
                        {
                            List<int> iSelectedRows = grdBudgetPlans.SelectedRowIndex.ToList<int>();
                            // Takes the row from the clicked RowIndex rather than from
                            // SelectedRowIndex, but only after checking that SelectedRowIndex is
                            // not null.
                            m_objSelectedBudget = (grdBudgetPlans.DataSource as Array).OfType<BudgetSearch>().ToList<BudgetSearch>()[e.RowIndex];

                            m_bDialogResult = true;
                            this.Close();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // An indexing or cast failure is reported in the status bar and the window stays
                // open.
                GlobalPref.StatusBar.SetMessage(FControls.FStatusControl.ImageType.Error, ex.Message, ex.Message);
            }
        }

    }
}
