using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Focus.Common;
using Focus.Common.DataStructs;
using Focus.Common.UI;
using Focus.Masters.DataStructs;
using Focus.Transactions.DataStructs;
using Focus.Transactions.UI;

namespace Focus.Transactions.UI
{
    /// <summary>
    /// Interaction logic for wndBillAdjustment.xaml
    /// </summary>
    public partial class wndBillAdjustment : FControls.FPopupWindow
    {
        #region Methods
        /// <summary>
        ///  To Create Grid Column
        /// </summary>
        private void CreateAdjustmentGridColumnsNew()
        {
            // Builds every column of the adjustment grid, binds the pending bills, hooks the grid
            // events, and sizes and centres the window to fit the visible columns. Any exception
            // is shown to the user as a message box, not rethrown.
            try
            {
                // Running total of column widths, starting from a base allowance of 105. Each
                // block below adds its column's width here, so that the window width can be set at
                // the end to fit the grid.
                double dWidth = 105;
                // Removes the existing columns first, so that calling this method again rebuilds
                // the grid instead of adding a second set of columns.
                fgAdjustment.Columns.Clear();
                //create the dynamic columns one after another with all fields
                FControls.GridColumnDetails col0 = new FControls.GridColumnDetails();
                col0.DataType = FControls.ColumnDataType.Boolean;
                col0.ColumnType = FControls.GridColumnType.CheckBox;
                col0.HeaderText = GlobalPref.GetResourceValueResx("colSelect");
                col0.DataPropertyname = "Select";
                col0.Name = "colSelect";
                col0.Hidden = false;
                col0.Width = 40;
                fgAdjustment.AddColumnToGrid(col0);
                dWidth = dWidth + 40;

                FControls.GridColumnDetails col11 = new FControls.GridColumnDetails();
                col11.DataType = FControls.ColumnDataType.Integer;
                col11.HeaderText = GlobalPref.GetResourceValueResx("colCode");
                col11.DataPropertyname = "iCode";
                col11.Name = "iCode";
                col11.Hidden = true;
                fgAdjustment.AddColumnToGrid(col11);

                FControls.GridColumnDetails col1 = new FControls.GridColumnDetails();
                col1.DataType = FControls.ColumnDataType.Integer;
                col1.HeaderText = GlobalPref.GetResourceValueResx("colRefID");
                col1.DataPropertyname = "iBodyId";
                col1.Name = "iBodyId";
                col1.Hidden = true;
                fgAdjustment.AddColumnToGrid(col1);

                FControls.GridColumnDetails col12 = new FControls.GridColumnDetails();
                col12.DataType = FControls.ColumnDataType.Text;
                col12.HeaderText = GlobalPref.GetResourceValueResx("colRef");
                col12.DataPropertyname = "iRef";
                col12.Name = "iRef";
                col12.Hidden = true;
                fgAdjustment.AddColumnToGrid(col12);

                FControls.GridColumnDetails col13 = new FControls.GridColumnDetails();
                col13.DataType = FControls.ColumnDataType.Decimal;
                col13.HeaderText = GlobalPref.GetResourceValueResx("colRefType");
                col13.DataPropertyname = "iRefType";
                col13.Name = "iRefType";
                col13.Hidden = true;
                fgAdjustment.AddColumnToGrid(col13);

                FControls.GridColumnDetails col14 = new FControls.GridColumnDetails();
                col14.DataType = FControls.ColumnDataType.Integer;
                col14.HeaderText = GlobalPref.GetResourceValueResx("colARTag");
                col14.DataPropertyname = "iARTag";
                col14.Name = "iARTag";
                col14.Hidden = true;   
                col14.DataType = FControls.ColumnDataType.Integer;
                fgAdjustment.AddColumnToGrid(col14);

                FControls.GridColumnDetails col15 = new FControls.GridColumnDetails();
                col15.DataType = FControls.ColumnDataType.Integer;
                col15.HeaderText = GlobalPref.GetResourceValueResx("colAPTag");
                col15.DataPropertyname = "iAPTag";
                col15.Name = "iAPTag";
                col15.Hidden = true;                
                col15.DataType = FControls.ColumnDataType.Integer;
                fgAdjustment.AddColumnToGrid(col15);

                FControls.GridColumnDetails col = new FControls.GridColumnDetails();
                col.HeaderText = GlobalPref.GetResourceValueResx("colDocumentNo");
                col.DataPropertyname = "sReference";
                col.Name = "sReference";
                col.DataType = FControls.ColumnDataType.String;
                col.Width = 100;
                col.ReadOnly = true;                
                fgAdjustment.AddColumnToGrid(col);
                dWidth = dWidth + 100;

                FControls.GridColumnDetails col2 = new FControls.GridColumnDetails();
                col2.HeaderText = GlobalPref.GetResourceValueResx("colDueDate");
                col2.DataPropertyname = "dDueDate";
                col2.Name = "dDueDate";
                col2.ColumnType = FControls.GridColumnType.DatePicker;
                col2.DataType = FControls.ColumnDataType.Integer;
                col2.ReadOnly = true;                
                col2.Width = 70;
                fgAdjustment.AddColumnToGrid(col2);
                dWidth = dWidth + 70;

                FControls.GridColumnDetails col3 = new FControls.GridColumnDetails();
                col3.HeaderText = m_strAgainstRefTagName;
                col3.ColumnType = FControls.GridColumnType.Combobox;
                col3.DisplayColumn = "sName";
                col3.PrimaryColumn = "iMasterId";
                col3.DataPropertyname = "iTag";
                col3.OptType = OptionControlType.comboboxEditable;
                col3.DataType = FControls.ColumnDataType.Integer;
                col3.MasterTypeId = m_iAgainstRefMasterTypeId;
                col3.Name = "iTag";
                col3.Width = 90;
                col3.Hidden = true;     
                col3.ReadOnly = true;                        
                fgAdjustment.AddColumnToGrid(col3);

                FControls.GridColumnDetails col13new = new FControls.GridColumnDetails();
                col13new.HeaderText = GlobalPref.GetResourceValueResx("colAccount");
                col13new.ColumnType = FControls.GridColumnType.Combobox;
                col13new.DisplayColumn = "sName";
                col13new.PrimaryColumn = "iMasterId";
                col13new.DataPropertyname = "iAccount";
                col13new.OptType = OptionControlType.comboboxEditable;
                col13new.DataType = FControls.ColumnDataType.Integer;
                col13new.MasterTypeId = (int)MasterType.Account;
                col13new.Name = "iAccount";                
                col13new.Width = 90;
                col13new.Hidden = true;
                col13new.ReadOnly = true;
                fgAdjustment.AddColumnToGrid(col13new); 

                FControls.GridColumnDetails col17new = new FControls.GridColumnDetails();
                col17new.HeaderText = GlobalPref.GetResourceValueResx("colProduct");
                col17new.ColumnType = FControls.GridColumnType.Combobox;
                col17new.DisplayColumn = "sName";
                col17new.PrimaryColumn = "iMasterId";
                col17new.DataPropertyname = "iProduct";
                col17new.OptType = OptionControlType.comboboxEditable;
                col17new.DataType = FControls.ColumnDataType.Integer;
                col17new.MasterTypeId = (int)global::Focus.Common.DataStructs.MasterType.Product;
                col17new.Name = "iProduct";
                col17new.Width = 90;
                col17new.ReadOnly = true;
                col17new.Hidden = true;
                col17new.Customizable = false;
                fgAdjustment.AddColumnToGrid(col17new);

                FControls.GridColumnDetails col4 = new FControls.GridColumnDetails();
                col4.ColumnType = FControls.GridColumnType.Amount;
                col4.DataType = FControls.ColumnDataType.Integer;
                col4.Hidden = true;
                col4.HeaderText = GlobalPref.GetResourceValueResx("colCurrency");
                col4.DataPropertyname = "iCurrencyId";
                col4.Name = "iCurrencyId";
                col4.ReadOnly = true;
                col4.Width = 50;
                fgAdjustment.AddColumnToGrid(col4);

                FControls.GridColumnDetails col5 = new FControls.GridColumnDetails();
                col5.DataType = FControls.ColumnDataType.Number;
                col5.HeaderText = GlobalPref.GetResourceValueResx("colConvRate");
                col5.DataPropertyname = "mBATDConversionRate";
                col5.Width = 90;
                col5.ColumnType = FControls.GridColumnType.Amount;
                col5.ReadOnly = true;
                col5.Name = "mBATDConversionRate";
                col5.Precision = 10;
                col5.Hidden = true;
                fgAdjustment.AddColumnToGrid(col5);

                FControls.GridColumnDetails coFAO = new FControls.GridColumnDetails();
                coFAO.DataType = FControls.ColumnDataType.Number;
                coFAO.HeaderText = GlobalPref.GetResourceValueResx("colOriginalAmt");
                coFAO.DataPropertyname = "OriginalAmount";
                coFAO.Width = 90;
                coFAO.ColumnType = FControls.GridColumnType.Amount;
                coFAO.ReadOnly = true;
                coFAO.Name = "OriginalAmount";
                coFAO.ShowTotal = true;
                coFAO.Hidden = false;
                coFAO.Precision = DecimalPrecisionVal.GetDecimalPrescison();
                fgAdjustment.AddColumnToGrid(coFAO);
                dWidth = dWidth + 90;

                FControls.GridColumnDetails col51 = new FControls.GridColumnDetails();
                col51.DataType = FControls.ColumnDataType.Number;
                col51.HeaderText = GlobalPref.GetResourceValueResx("colBillCurrency");
                col51.DataPropertyname = "mBATDBillCurrency";
                col51.Width = 100;
                col51.ColumnType = FControls.GridColumnType.Amount;
                col51.ReadOnly = true;
                col51.Name = "mBATDBillCurrency";
                col51.Precision = DecimalPrecisionVal.GetDecimalPrescison();
                // The bill-currency amount is shown only when the account is not limited to base
                // currency and amounts are kept in invoice currency. The width is counted only
                // when the column is visible.
                if (m_bBaseCurrencyOnly || !bMaintainInInvoiceCurrency)
                {
                    col51.Hidden = true;
                }
                else
                {
                    dWidth = dWidth + 100;
                }
                fgAdjustment.AddColumnToGrid(col51);

                FControls.GridColumnDetails col6 = new FControls.GridColumnDetails();
                col6.DataType = FControls.ColumnDataType.Number;
                // The "base currency" caption is used unless the account is base-currency-only and
                // not kept in invoice currency. In that case the base figure is labelled as the
                // bill amount on the transaction date.
                if (!m_bBaseCurrencyOnly || bMaintainInInvoiceCurrency)
                {
                    col6.HeaderText = GlobalPref.GetResourceValueResx("colBaseCurrency");
                }
                else
                {
                    col6.HeaderText = GlobalPref.GetResourceValueResx("colBillAmountonTransactionDate");
                }
                col6.DataPropertyname = "mBATDBaseCurrency";
                col6.Width = 100;
                col6.ColumnType = FControls.GridColumnType.Amount;
                col6.DataType = FControls.ColumnDataType.Number;
                col6.ReadOnly = true;
                col6.Name = "mBATDBaseCurrency";
                col6.ShowTotal = true;
                col6.Precision = DecimalPrecisionVal.GetDecimalPrescison();
                fgAdjustment.AddColumnToGrid(col6);
                dWidth = dWidth + 100;

                FControls.GridColumnDetails col51any = new FControls.GridColumnDetails();
                col4.ColumnType = FControls.GridColumnType.Amount;
                col51any.Hidden = true;
                col51any.DataType = FControls.ColumnDataType.Integer;
                col51any.HeaderText = GlobalPref.GetResourceValueResx("colLocalCurrency");
                col51any.Width = 120;
                dWidth = dWidth + 120;
                fgAdjustment.AddColumnToGrid(col51any);

                FControls.GridColumnDetails col51frg = new FControls.GridColumnDetails();
                col51frg.DataType = FControls.ColumnDataType.Number;
                col51frg.HeaderText = GlobalPref.GetResourceValueResx("colConvRate");
                col51frg.DataPropertyname = "mBATDLocalConversionRate";
                col51frg.Width = 150;
                col51frg.ColumnType = FControls.GridColumnType.Amount;
                col51frg.ReadOnly = true;
                col51frg.Name = "mBATDLocalConversionRate";
                col51frg.Hidden = true;
                col51frg.Precision = 10;
                col51frg.GroupHeader = GlobalPref.GetResourceValueResx("colBillAmountonTransactionDate");
                dWidth = dWidth + 150;
                fgAdjustment.AddColumnToGrid(col51frg);

                FControls.GridColumnDetails col51fr = new FControls.GridColumnDetails();
                col51fr.DataType = FControls.ColumnDataType.Number;
                col51fr.HeaderText = GlobalPref.GetResourceValueResx("colLocalCurrency");
                col51fr.DataPropertyname = "mBATDLocalCurrency";
                col51fr.Width = 150;
                col51fr.ColumnType = FControls.GridColumnType.Amount;
                col51fr.ReadOnly = true;
                col51fr.Name = "mBATDLocalCurrency";
                col51fr.ShowTotal = true;
                // Local-currency amounts are shown only when local currency is in use and
                // m_iFATagId is positive. The same condition is checked again in CheckedChanged
                // before any local amounts are written.
                if (bUseLocalCurrency && m_iFATagId > 0)
                { col51fr.Hidden = false; }
                else
                { col51fr.Hidden = true; }
                col51fr.Precision = DecimalPrecisionVal.GetDecimalPrescison();
                col51fr.GroupHeader = GlobalPref.GetResourceValueResx("colBillAmountonTransactionDate");
                dWidth = dWidth + 150;
                fgAdjustment.AddColumnToGrid(col51fr);

                FControls.GridColumnDetails col52 = new FControls.GridColumnDetails();
                col52.DataType = FControls.ColumnDataType.Number;
                col52.HeaderText = GlobalPref.GetResourceValueResx("colConvRate");
                col52.DataPropertyname = "mBAIDConversionRate";
                col52.Width = 90;
                col52.ColumnType = FControls.GridColumnType.Amount;
                col52.ReadOnly = true;
                col52.Name = "mBAIDConversionRate";
                col52.Precision = 10;
                col52.Hidden = true;
                fgAdjustment.AddColumnToGrid(col52);

                FControls.GridColumnDetails col53 = new FControls.GridColumnDetails();
                col53.DataType = FControls.ColumnDataType.Number;
                col53.HeaderText = GlobalPref.GetResourceValueResx("colInvoiceCurrency");
                col53.DataPropertyname = "mBAIDInvoiceCurrency";
                col53.Width = 115;
                col53.ColumnType = FControls.GridColumnType.Amount;
                col53.ReadOnly = true;
                col53.ShowTotal = true;
                col53.Name = "mBAIDInvoiceCurrency";
                col53.Precision = DecimalPrecisionVal.GetDecimalPrescison();
                col53.Hidden = true;
                fgAdjustment.AddColumnToGrid(col53);

                FControls.GridColumnDetails col53fr = new FControls.GridColumnDetails();
                col53fr.DataType = FControls.ColumnDataType.Number;
                col53fr.HeaderText = GlobalPref.GetResourceValueResx("colConvRate");
                col53fr.DataPropertyname = "mBAIDLocalConversionRate";
                col53fr.Width = 150;
                col53fr.ColumnType = FControls.GridColumnType.Amount;
                col53fr.ReadOnly = true;
                col53fr.Name = "mBAIDLocalConversionRate";
                col53fr.Hidden = true;
                col53fr.Precision = 10;
                dWidth = dWidth + 150;
                col53fr.GroupHeader = GlobalPref.GetResourceValueResx("colBillAmountonInvoiceDate");
                fgAdjustment.AddColumnToGrid(col53fr);

                FControls.GridColumnDetails col53frFgn = new FControls.GridColumnDetails();
                col53frFgn.DataType = FControls.ColumnDataType.Number;
                col53frFgn.HeaderText = GlobalPref.GetResourceValueResx("colLocalCurrency");
                col53frFgn.DataPropertyname = "mBAIDLocalCurrency";
                col53frFgn.Width = 150;
                col53frFgn.ColumnType = FControls.GridColumnType.Amount;
                col53frFgn.ReadOnly = true;
                col53frFgn.Name = "mBAIDLocalCurrency";
                col53frFgn.ShowTotal = true;
                col53frFgn.Hidden = true;
                col53frFgn.Precision = DecimalPrecisionVal.GetDecimalPrescison();
                col53frFgn.GroupHeader = GlobalPref.GetResourceValueResx("colBillAmountonInvoiceDate");
                dWidth = dWidth + 150;
                fgAdjustment.AddColumnToGrid(col53frFgn);

                FControls.GridColumnDetails col7 = new FControls.GridColumnDetails();
                col7.DataType = FControls.ColumnDataType.Number;
                if (!m_bBaseCurrencyOnly || bMaintainInInvoiceCurrency)
                {
                    col7.HeaderText = GlobalPref.GetResourceValueResx("colBaseCurrency");
                }
                col7.DataPropertyname = "mAAIDBaseCurrency";
                col7.Width = 100;
                col7.ColumnType = FControls.GridColumnType.Amount;
                col7.ReadOnly = false;
                col7.ShowTotal = true;
                col7.Precision = DecimalPrecisionVal.GetDecimalPrescison();
                col7.Name = "mAAIDBaseCurrency";
                // Index 1 of cboAdjustBills hides the adjustment amount and shows the
                // advance-adjustment columns instead. Index 0 does the opposite, as the checks on
                // col9 and col10 below show.
                if (cboAdjustBills.SelectedIndex == 1)
                {
                    col7.Hidden = true;
                }
                else
                {
                    dWidth = dWidth + 100;
                }
                if (!m_bBaseCurrencyOnly || bMaintainInInvoiceCurrency)
                {
                    col7.GroupHeader = GlobalPref.GetResourceValueResx("colAdjustmentAmount");
                }
                fgAdjustment.AddColumnToGrid(col7);

                FControls.GridColumnDetails col8 = new FControls.GridColumnDetails();
                col8.DataType = FControls.ColumnDataType.Number;
                col8.HeaderText = GlobalPref.GetResourceValueResx("colBillCurrency");
                col8.DataPropertyname = "mAAIDInvoiceCurrency";
                col8.Width = 90;
                col8.ColumnType = FControls.GridColumnType.Amount;
                col8.ReadOnly = true;
                col8.ShowTotal = false;
                col8.Name = "mAAIDInvoiceCurrency";
                col8.Precision = DecimalPrecisionVal.GetDecimalPrescison();
                col8.Hidden = true;
                fgAdjustment.AddColumnToGrid(col8);

                FControls.GridColumnDetails col810 = new FControls.GridColumnDetails();
                col810.DataType = FControls.ColumnDataType.Number;
                col810.HeaderText = GlobalPref.GetResourceValueResx("colLocalCurrency");
                col810.DataPropertyname = "mAAIDLocalCurrency";
                col810.Width = 150;
                col810.ColumnType = FControls.GridColumnType.Amount;
                col810.ReadOnly = true;
                col810.Name = "mAAIDLocalCurrency";
                col810.ShowTotal = true;
                col810.Hidden = true;
                col810.Precision = DecimalPrecisionVal.GetDecimalPrescison();
                fgAdjustment.AddColumnToGrid(col810);

                FControls.GridColumnDetails col9 = new FControls.GridColumnDetails();
                col9.DataType = FControls.ColumnDataType.Number;
                if (!m_bBaseCurrencyOnly || bMaintainInInvoiceCurrency)
                {
                    col9.HeaderText = GlobalPref.GetResourceValueResx("colBaseCurrency");
                }
                else
                {
                    col9.HeaderText = GlobalPref.GetResourceValueResx("colAdvanceAdjustment");
                }
                col9.DataPropertyname = "mAAdIDBaseCurrency";
                col9.Width = 100;
                col9.ColumnType = FControls.GridColumnType.Amount;
                col9.ReadOnly = false;
                col9.ShowTotal = true;
                col9.Precision = DecimalPrecisionVal.GetDecimalPrescison();
                col9.Name = "mAAdIDBaseCurrency";
                // This must stay the mirror image of the col7 check, so that only one of the two
                // base-amount columns is visible at a time. CheckedChanged reads its pick amount
                // from whichever of the two matches cboAdjustBills.SelectedIndex.
                if (cboAdjustBills.SelectedIndex == 0)
                {
                    col9.Hidden = true;
                }
                else
                {
                    dWidth = dWidth + 100;
                }
                fgAdjustment.AddColumnToGrid(col9);

                FControls.GridColumnDetails col10 = new FControls.GridColumnDetails();
                col10.DataType = FControls.ColumnDataType.Number;
                col10.HeaderText = GlobalPref.GetResourceValueResx("colBillCurrency");
                col10.DataPropertyname = "mAAdIDInvoiceCurrency";
                col10.Width = 90;
                col10.ColumnType = FControls.GridColumnType.Amount;
                col10.ReadOnly = true;
                col10.Name = "mAAdIDInvoiceCurrency";
                col10.ShowTotal = false;
                col10.Precision = DecimalPrecisionVal.GetDecimalPrescison();
                if (cboAdjustBills.SelectedIndex == 0)
                {
                    col10.Hidden = true;
                }
                else
                {
                    dWidth = dWidth + 90;
                }
                fgAdjustment.AddColumnToGrid(col10);

                FControls.GridColumnDetails col1011 = new FControls.GridColumnDetails();
                col1011.DataType = FControls.ColumnDataType.Number;
                col1011.HeaderText = GlobalPref.GetResourceValueResx("colLocalCurrency");
                col1011.DataPropertyname = "mAAdIDLocalCurrency";
                col1011.Width = 150;
                col1011.ColumnType = FControls.GridColumnType.Amount;
                col1011.ReadOnly = true;
                col1011.Name = "mAAdIDLocalCurrency";
                col1011.ShowTotal = true;
                col1011.Precision = DecimalPrecisionVal.GetDecimalPrescison();
                col1011.Hidden = true;
                col1011.GroupHeader = GlobalPref.GetResourceValueResx("colAdvanceAdjustment");
                fgAdjustment.AddColumnToGrid(col1011);

                FControls.GridColumnDetails col11000 = new FControls.GridColumnDetails();
                col11000.DataType = FControls.ColumnDataType.Number;
                col11000.HeaderText = GlobalPref.GetResourceValueResx("colExchangeDifference");
                col11000.DataPropertyname = "mExchangeDifference";
                col11000.Width = 90;
                col11000.ColumnType = FControls.GridColumnType.Amount;
                col11000.ReadOnly = true;
                col11000.Name = "mExchangeDifference";
                col11000.ShowTotal = true;
                col11000.Precision = DecimalPrecisionVal.GetDecimalPrescison();
                col11000.Hidden = true;
                fgAdjustment.AddColumnToGrid(col11000);

                FControls.GridColumnDetails col12000 = new FControls.GridColumnDetails();
                col12000.DataType = FControls.ColumnDataType.Number;
                col12000.HeaderText = GlobalPref.GetResourceValueResx("colLocalExchangeDifference");
                col12000.DataPropertyname = "mLocalExchangeDiff";
                col12000.Width = 90;
                col12000.ColumnType = FControls.GridColumnType.Amount;
                col12000.ReadOnly = true;
                col12000.Name = "mLocalExchangeDiff";
                col12000.ShowTotal = true;
                col12000.Hidden = true;
                col12000.Precision = DecimalPrecisionVal.GetDecimalPrescison();
                fgAdjustment.AddColumnToGrid(col12000);

                FControls.GridColumnDetails colNarration = new FControls.GridColumnDetails();
                colNarration.DataType = FControls.ColumnDataType.String;
                colNarration.HeaderText = GlobalPref.GetResourceValueResx("colNarration");
                colNarration.DataPropertyname = "sNarration";
                colNarration.Width = 200;
                colNarration.ColumnType = FControls.GridColumnType.TextBox;
                colNarration.Name = "sNarration";

                // The narration column adds its 200 width only when narration entry is turned on.
                if (!m_bEnterNarration)
                {
                    colNarration.Hidden = true;
                }
                else
                {
                    dWidth = dWidth + 200;
                }

                fgAdjustment.AddColumnToGrid(colNarration);

                FControls.GridColumnDetails col23 = new FControls.GridColumnDetails();
                col23.Hidden = true;
                col23.DataType = FControls.ColumnDataType.Decimal;
                col23.HeaderText = GlobalPref.GetResourceValueResx("colYearId");
                col23.DataPropertyname = "iYearId";
                col23.Name = "iRefType";
                col23.Hidden = true;
                fgAdjustment.AddColumnToGrid(col23);                

                fgAdjustment.RowHeaderVisible = true;
                fgAdjustment.ShowSerialNumber = true;

                // Each handler is removed before it is added, so that rebuilding the columns does
                // not run the same handler twice per event.
                fgAdjustment.CellLeave -= new FControls.FGrid.CellLeaveEventHandler(fgAdjustment_CellLeave);
                fgAdjustment.CellLeave += new FControls.FGrid.CellLeaveEventHandler(fgAdjustment_CellLeave);

                fgAdjustment.CheckedChanged -= new FControls.FGrid.CheckedChangedEventHandler(fgAdjustment_CheckedChanged);
                fgAdjustment.CheckedChanged += new FControls.FGrid.CheckedChangedEventHandler(fgAdjustment_CheckedChanged);

                fgAdjustment.GotFocus -= new RoutedEventHandler(fgAdjustment_GotFocus);
                fgAdjustment.GotFocus += new RoutedEventHandler(fgAdjustment_GotFocus);

                fgAdjustment.DoubleClick -= new FControls.FGrid.DoubleClickEventHandler(fgAdjustment_DoubleClick);
                fgAdjustment.DoubleClick += new FControls.FGrid.DoubleClickEventHandler(fgAdjustment_DoubleClick);

                fgAdjustment.AllowUserToAddRows = false;

                // With an empty list the grid is bound but disabled, and Select All is hidden,
                // since there are no rows to pick.
                if (m_lstPendingBills != null && m_lstPendingBills.Count == 0)
                {
                   
                    fgAdjustment.DataSource = m_lstPendingBills.ToArray();
                    fgAdjustment.DataBind();
                    btnSelectAll.Visibility = Visibility.Hidden;
                    fgAdjustment.IsEnabled = false;
                }
                else
                {
                    fgAdjustment.DataSource = m_lstPendingBills.ToArray();
                    fgAdjustment.DataBind();
                    btnSelectAll.Visibility = Visibility.Visible;
                    fgAdjustment.IsEnabled = true;
                    // Puts focus on column 7 of the first row once there is data to work on.
                    fgAdjustment.FocusCell(0, 7);
                }
                fgAdjustment.RefreshTotals();
                fgAdjustment.AlternateRowsBackColor = Brushes.Beige;               

                // Caps the summed width at the screen's work area. For example, a sum of 1500 on a
                // work area 1366 wide gives a window 1366 wide.
                dWidth = System.Windows.SystemParameters.WorkArea.Width > dWidth ? dWidth : System.Windows.SystemParameters.WorkArea.Width;

                Width = dWidth;
                // Centres the window on the primary screen using the width just set and the
                // current height.
                Left = (SystemParameters.PrimaryScreenWidth - Width) / 2;
                Top = (SystemParameters.PrimaryScreenHeight - Height) / 2;
                    
                    fgAdjustment.InvalidateArrange();

            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// Double Click On Pick Amount Button to get adjustment of vouchers
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void fgAdjustment_DoubleClick(object sender, FControls.FGrid.DoubleClickEventArgs e)
        {
            // Records the clicked row and column before loading the earlier adjustments for that
            // bill's iBodyId, since other handlers read these fields.
            m_iPickAmountControl = fgAdjustment.CurrentRowIndex;
            m_iColIndex = fgAdjustment.CurrentColumnIndex;
            int iBodyId = Convert.ToInt32(fgAdjustment.GetText(m_iPickAmountControl, "iBodyId"));
            GetAlreadyAjustmentVouchers(iBodyId);
        }

        /// <summary>
        /// On GotFocus Of Pick Amount Column
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void fgAdjustment_GotFocus(object sender, RoutedEventArgs e)
        {
            // Keeps the current row and column so that a later pick knows which row it applies to.
            m_iPickAmountControl = fgAdjustment.CurrentRowIndex;
            m_iColIndex = fgAdjustment.CurrentColumnIndex;
        }

        /// <summary>
        /// Pick amount on voucher adjust 
        /// </summary>
        private void AdjustOnFIFO()
        {
            // Rows are read from the bound data source, so the loop visits every bill that was
            // bound, not only the rows on screen.
            BillAdjustment[] pendingBills = ((IEnumerable<BillAdjustment>)fgAdjustment.DataSource).OfType<BillAdjustment>().ToArray();

            for (int iIndex = 0; iIndex < pendingBills.Length; iIndex++)
            {
                // Sets the tick directly and then calls CheckedChanged. Setting the cell from code
                // does not pass through the grid's CheckedChanged handler, so the call is made by
                // hand.
                fgAdjustment.SetCellText(iIndex, "colSelect", 1);
                CheckedChanged("colSelect", iIndex, true);
            }
            PickNewRef();
        }

        /// <summary>
        /// Select all or Un-Select all 
        /// </summary>
        private void btnSelectAll_Click(object sender, RoutedEventArgs e)
        {
            BillAdjustment[] pendingBills = ((IEnumerable<BillAdjustment>)fgAdjustment.DataSource).OfType<BillAdjustment>().ToArray();

            for (int iIndex = 0; iIndex < pendingBills.Length; iIndex++)
            {
                if (Convert.ToInt16(btnSelectAll.Tag) == 0)
                {
                    fgAdjustment.SetCellText(iIndex, "colSelect", 1);
                    CheckedChanged("colSelect", iIndex, true);
                }
                else
                {
                    fgAdjustment.SetCellText(iIndex, "colSelect", 0);
                    CheckedChanged("colSelect", iIndex, false);
                }
            }
            // The caption is worked out from the Tag before the Tag is flipped on the next line.
            // Swapping these two lines would show the wrong caption.
            btnSelectAll.Content = Convert.ToInt16(btnSelectAll.Tag) == 0 ? "Un-Select All" : "Select All";
            btnSelectAll.Tag = Convert.ToInt16(btnSelectAll.Tag) == 1 ? 0 : 1;
        }

        private void fgAdjustment_CheckedChanged(object sender, FControls.FGrid.CheckedChangedEventArgs e)
        {
            // Forwards the grid event so that user ticks and ticks set from code go through the
            // same calculation.
            CheckedChanged(e.ColumnName, e.RowIndex, e.Checked);
        }

        /// <summary>
        /// Recalculates one row after its tick changes. It updates the invoice-currency, local and
        /// exchange-difference amounts, then the totals, the remaining balance and whether OK is
        /// enabled.
        /// </summary>
        private void CheckedChanged(string ColumnName, int RowIndex, bool Checked)
        {

            if (ColumnName == "colSelect")
            {
                
                // PickAdjustments works on m_iPickAmountControl, so this must be set before that
                // call.
                m_iPickAmountControl = RowIndex;
                if (Checked == true)
                {
                    PickAdjustments();
                    decimal dPickAdjAmt = 0;
                    // The pick amount comes from the column that matches the adjustment mode, as
                    // in the column setup.
                    if (cboAdjustBills.SelectedIndex == 0)
                    {
                        dPickAdjAmt = Convert.ToDecimal(fgAdjustment.GetText(RowIndex, "mAAIDBaseCurrency"));
                    }
                    else
                    {
                        dPickAdjAmt = Convert.ToDecimal(fgAdjustment.GetText(RowIndex, "mAAdIDBaseCurrency"));
                    }
                    // A tick stays only if the pick put a positive amount on the row. A row that
                    // received nothing, for example because the balance was already used up, is
                    // unticked again.
                    if (dPickAdjAmt > 0)
                    { fgAdjustment.SetCellText(RowIndex, "colSelect", 1); }
                    else
                    { fgAdjustment.SetCellText(RowIndex, "colSelect", 0); }
                }
                else
                {
                    // Unticking clears only the base adjustment amount. The derived invoice, local
                    // and exchange-difference cells are recalculated from it below.
                    fgAdjustment.SetCellText(RowIndex, "mAAIDBaseCurrency", 0m);
                    fgAdjustment.SetCellText(RowIndex, "colSelect", 0);
                }
                //mAAIDBaseCurrency/mBAIDConversionRate(mAAIDInvoiceCurrency)
                decimal dAATD = Convert.ToDecimal(fgAdjustment.GetText(RowIndex, "mAAIDBaseCurrency")) / (Convert.ToDecimal(fgAdjustment.GetText(RowIndex, "mBAIDConversionRate") == null ? "1" : fgAdjustment.GetText(RowIndex, "mBAIDConversionRate")));

                // dAATD is the base amount divided by the invoice-date rate, with a rate of 1 when
                // that cell is null. For example, 500 base at a rate of 2 gives 250 in bill
                // currency. A negative result leaves the row's derived cells and the totals
                // unchanged.
                if (dAATD < 0)
                {
                    return;
                }
                
                fgAdjustment.SetCellText(RowIndex, "mAAIDInvoiceCurrency", dAATD);

                if (bUseLocalCurrency && m_iFATagId > 0)
                {
                    // Local amount is the bill-currency amount times the local invoice-date rate,
                    // with a rate of 1 when that cell is null. For example, 250 at a rate of 1.2
                    // gives 300.
                    decimal dAALocal = Convert.ToDecimal(fgAdjustment.GetText(RowIndex, "mAAIDInvoiceCurrency")) * (Convert.ToDecimal(fgAdjustment.GetText(RowIndex, "mBAIDLocalConversionRate") == null ? "1" : fgAdjustment.GetText(RowIndex, "mBAIDLocalConversionRate")));
                    fgAdjustment.SetCellText(RowIndex, "mAAIDLocalCurrency", dAALocal);
                }

                // Exchange difference is the invoice-date rate minus the transaction-date rate,
                // times the bill-currency amount. For example, rates of 2.0 and 1.9 on 250 give
                // 25. The rates are converted to decimal directly, with no null fallback here.
                decimal dExchangediff = (Convert.ToDecimal(fgAdjustment.GetText(RowIndex, "mBAIDConversionRate")) - Convert.ToDecimal(fgAdjustment.GetText(RowIndex, "mBATDConversionRate"))) * Convert.ToDecimal(fgAdjustment.GetText(RowIndex, "mAAIDInvoiceCurrency"));
                fgAdjustment.SetCellText(RowIndex, "mExchangeDifference", dExchangediff);

                if (bUseLocalCurrency && m_iFATagId > 0)
                {
                    // Same calculation using the local rates. For example, local rates of 1.2 and
                    // 1.1 on 250 give 25.
                    decimal dLocalExchangediff = (Convert.ToDecimal(fgAdjustment.GetText(RowIndex, "mBAIDLocalConversionRate")) - Convert.ToDecimal(fgAdjustment.GetText(RowIndex, "mBATDLocalConversionRate"))) * Convert.ToDecimal(fgAdjustment.GetText(RowIndex, "mAAIDInvoiceCurrency"));
                    fgAdjustment.SetCellText(RowIndex, "mLocalExchangeDiff", dLocalExchangediff);
                }

                // The totals must be refreshed before the next line reads the total of
                // mAAIDBaseCurrency.
                CalculateAdjustmentAmount();
                fgAdjustment.RefreshTotals();

                // Amount adjusted is the grid total plus the New Ref and On Account boxes, with an
                // empty box counted as 0. For example, a grid total of 700, a New Ref of 200 and
                // an empty On Account give 900.
                txtblkAmountadjusted.Text = Convert.ToString(Convert.ToDecimal(fgAdjustment.GetTotal("mAAIDBaseCurrency")) + Convert.ToDecimal(txtNewref.Text == string.Empty ? "0" : txtNewref.Text) + Convert.ToDecimal(txtOnAccount.Text == string.Empty ? "0" : txtOnAccount.Text));
                // The remainder is the amount to adjust minus the amount adjusted. For example,
                // 1000 − 900 leaves 100.
                txtblkAmounttobeadjust.Text = Convert.ToString(Convert.ToDecimal(tbAmountToAdjustInBaseCurrencyValue.Text) - Convert.ToDecimal(txtblkAmountadjusted.Text));

                
                
                // With a positive amount to adjust, OK is enabled only when the remainder is
                // exactly zero. When the amount to adjust is zero or less, OK is enabled only
                // while the remainder is non-zero.
                if (Convert.ToDecimal(tbAmountToAdjustInBaseCurrencyValue.Text) > 0)
                {
                    if (Convert.ToDecimal(txtblkAmounttobeadjust.Text) != 0)
                    {
                        btnOk.IsEnabled = false;
                    }
                    else
                    {
                        btnOk.IsEnabled = true;
                    }
                }
                else
                {
                    if (Convert.ToDecimal(txtblkAmounttobeadjust.Text) != 0)
                    {
                        btnOk.IsEnabled = true;
                    }
                    else
                    {
                        btnOk.IsEnabled = false;
                    }
                }

                

            }
        }
        #endregion
    }
}
