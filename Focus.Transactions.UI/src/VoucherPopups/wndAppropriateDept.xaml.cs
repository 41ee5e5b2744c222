/*
 * Splits an amount posted to one account across departments. The constructor takes the account,
 * the amount and any earlier split. On first load the window builds a three-column grid and asks
 * the server for the account's department percentages. It fills one row per department and
 * restores earlier amounts by matching department id. Leaving the amount column, or either
 * percentage button, re-runs CheckAndSetAmounts, which updates the applied and remaining totals
 * and enables OK only when nothing remains; OK then replaces ReturnData with the non-zero amounts.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using Focus.Transactions.DataStructs;
using Focus.Common.DataStructs;
using FControls;

namespace Focus.Transactions.UI.VoucherPopups
{
    public partial class wndAppropriateDept : FPopupWindow
    {
        /// <summary>
        /// Guards the Loaded handler so the columns, the server call and the CellLeave subscription
        /// run once, even if Loaded fires again.
        /// </summary>
        bool m_bLoaded;
        int m_iAccountId;
        decimal m_dAmountToApportionate;
        DeptAppropriation[] m_arrDetails = null;
        /// <summary>
        /// Holds the earlier split passed in until OK replaces it, so after Cancel ReturnData still
        /// returns what the caller supplied.
        /// </summary>
        IdNamePair[] m_arrReturn = null;
        public IdNamePair[] ReturnData
        {
            get { return m_arrReturn; }
        }

        public wndAppropriateDept()
        {
            InitializeComponent();
        }

        /// <summary>
        /// arrOldData may be null; its entries are matched to departments by ID, and their Tag
        /// supplies the amount shown.
        /// </summary>
        public wndAppropriateDept(IdNamePair objAccount, decimal dAmountToApportionate, IdNamePair[] arrOldData)
        {
            m_iAccountId = objAccount.ID;
            m_bLoaded = false;
            InitializeComponent();
            lblAccountName.Content = objAccount.Name;
            m_dAmountToApportionate = dAmountToApportionate;
            m_arrReturn = arrOldData;
        }

        private void FPopupWindow_Loaded(object sender, RoutedEventArgs e)
        {
            if (m_bLoaded) return;
            m_bLoaded = true;
            txtAmtApped.DecimalPrecision = GlobalPref.DefaultCurrency.NoofDecimals;
            txtAmtRemaining.DecimalPrecision = GlobalPref.DefaultCurrency.NoofDecimals;
            txtAmtToApp.DecimalPrecision = GlobalPref.DefaultCurrency.NoofDecimals;
            txtAmtToApp.Text = m_dAmountToApportionate.ToString();
            txtAmtRemaining.Text = m_dAmountToApportionate.ToString();
            txtAmtApped.Text = "0";

            //setup grid
            GridColumnDetails codeCol = new GridColumnDetails();
            codeCol.Name = "colDept";
            codeCol.HeaderText = GlobalPref.Pref.FATagName;
            codeCol.ColumnType = GridColumnType.ComboBox;
            codeCol.DataType = ColumnDataType.Text;
            codeCol.OptType = OptionControlType.Optional;
            codeCol.MasterTypeId = GlobalPref.Pref.FATag;
            codeCol.Width = 250;
            codeCol.ReadOnly = true;
            grdBody.AddColumnToGrid(codeCol);

            GridColumnDetails percCol = new GridColumnDetails();
            percCol.Name = "colPerc";
            percCol.HeaderText = "Percentage";
            percCol.ColumnType = GridColumnType.Numeric;
            percCol.DataType = ColumnDataType.Decimal;
            percCol.Width = 150;
            percCol.ReadOnly = true;
            percCol.Precision = GlobalPref.DefaultCurrency.NoofDecimals;
            percCol.ColumnAlignment = ColumnAlignment.Right;
            grdBody.AddColumnToGrid(percCol);

            GridColumnDetails valueCol = new GridColumnDetails();
            valueCol.Name = "colValue";
            valueCol.HeaderText = "Amount";
            valueCol.ColumnType = GridColumnType.Numeric;
            valueCol.DataType = ColumnDataType.Decimal;
            valueCol.Width = 150;
            valueCol.Precision = GlobalPref.DefaultCurrency.NoofDecimals;
            valueCol.ColumnAlignment = ColumnAlignment.Right;
            grdBody.AddColumnToGrid(valueCol);

            // Fetches the department percentages for the account; the grid gets one row per
            // returned entry, and the cast below expects a DeptAppropriation array.
            Output loOutput = GlobalPref.CallServeRequest(new object[]{
                TransMethods.GetDeptAppropriationInfo,
                m_iAccountId});

            m_arrDetails = (DeptAppropriation[])loOutput.ReturnData;

            grdBody.CellSelection = true;
            grdBody.ShowSerialNumber = true;
            grdBody.GridRows = m_arrDetails.Length;
            grdBody.DataBind();
            grdBody.CellLeave += new FGrid.CellLeaveEventHandler(grdBody_CellLeave);
            for (int iRow = 0; iRow < m_arrDetails.Length; iRow++)
            {
                grdBody.SetCellText(iRow, 0, m_arrDetails[iRow].DeptId, true);
                grdBody.SetCellText(iRow, 1, m_arrDetails[iRow].Value, true);
                // Earlier amounts are looked up by department id; a department absent from the old
                // data keeps its amount cell unset.
                if (m_arrReturn != null)
                {
                    for (int iCount = 0; iCount < m_arrReturn.Length; iCount++)
                    {
                        if (m_arrReturn[iCount].ID == m_arrDetails[iRow].DeptId)
                        {
                            grdBody.SetCellText(iRow, 2, m_arrReturn[iCount].Tag, true);
                        }
                    }
                }
            }
            // Runs once after filling so the totals reflect restored amounts: with 1000 to split
            // and 400 and 600 restored, 1000 is applied, 0 remains and OK is enabled.
            CheckAndSetAmounts();
        }

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            List<IdNamePair> lstReturn = new List<IdNamePair>();
            object objAmount = null;
            decimal dAmount;

            // Rows with a null or zero amount are left out, so the returned array can have fewer
            // entries than the grid has rows.
            for (int iCount = 0; iCount < m_arrDetails.Length; iCount++)
            {
                objAmount = grdBody.GetText(iCount, 2);
                dAmount = (objAmount == null) ? 0 : Convert.ToDecimal(objAmount);
                if (dAmount != 0)
                {
                    lstReturn.Add(new IdNamePair(m_arrDetails[iCount].DeptId, dAmount));
                }
            }
            m_arrReturn = lstReturn.ToArray();
            this.DialogResult = true;
            this.Close();
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
            this.Close();
        }

        private void btnPickValue_Click(object sender, RoutedEventArgs e)
        {
            if (grdBody.CurrentColumnIndex == 2 &&
                grdBody.CurrentRowIndex >= 0)
            {
                // Fills only the selected amount cell from its row's percentage: 25 percent of
                // 1000 gives 250. Nothing happens unless a cell in the amount column is current.
                grdBody.SetCellText(grdBody.CurrentRowIndex, 2,
                                    Convert.ToDecimal(m_arrDetails[grdBody.CurrentRowIndex].Value) * m_dAmountToApportionate / 100, true);
                CheckAndSetAmounts();
            }
        }

        private void btnApportionAll_Click(object sender, RoutedEventArgs e)
        {
            // Overwrites every amount cell, including typed ones, with percentage times total
            // divided by 100.
            for (int iCount = 0; iCount < m_arrDetails.Length; iCount++)
            {
                grdBody.SetCellText(iCount, 2, Convert.ToDecimal(m_arrDetails[iCount].Value) * m_dAmountToApportionate / 100, true);
            }
            CheckAndSetAmounts();
        }

        private void grdBody_CellLeave(object Sndr, FGrid.CellLeaveEventArgs e)
        {
            if (e.ColumnIndex == 2)
            {
                CheckAndSetAmounts();
            }
        }

        /// <summary>
        /// Sums the amount column, treating a null cell value as zero. OK is enabled only when the
        /// remainder is exactly zero: with 1000 to split and rows of 600 and 300, 900 is applied,
        /// 100 remains and OK stays disabled. Returns early before the details are loaded.
        /// </summary>
        private void CheckAndSetAmounts()
        {
            if (m_arrDetails == null) return;
            decimal dAmount = 0;
            object objAmount = null;
            for (int iCount = 0; iCount < m_arrDetails.Length; iCount++)
            {
                objAmount = grdBody.GetText(iCount, 2);
                dAmount += (objAmount == null) ? 0 : Convert.ToDecimal(objAmount);
            }
            txtAmtApped.Text = dAmount.ToString();
            txtAmtRemaining.Text = (m_dAmountToApportionate - dAmount).ToString();
            btnOK.IsEnabled = ((m_dAmountToApportionate - dAmount) == 0);
        }
    }
}
