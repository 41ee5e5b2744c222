/*
 * Builds and drives the bill-adjustment grid of wndBillAdjustment. CreateAdjustmentGridColumnsNew
 * defines the columns, binds m_lstPendingBills, sizes the window to the visible columns and
 * centers it, then wires the grid events. Ticking a row, whether by the user, select-all or the
 * FIFO pass, goes through CheckedChanged. CheckedChanged picks an amount for that row and converts
 * it into invoice-currency, local-currency and exchange-difference cells. It then recomputes the
 * adjusted and remaining totals, which decide whether OK is enabled. m_iPickAmountControl and
 * m_iColIndex hold the row and column last focused, double-clicked or ticked.
 * cboAdjustBills.SelectedIndex chooses which base-amount column is shown and read.
 */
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
            // Any exception raised while building, binding or sizing is caught at the end and
            // shown as a message box. The steps after the failing one do not run, so the grid can
            // be left partly built.
            try
            {
                // dWidth starts at 105 for the window frame and row header. Each block below adds
                // the width it counts, and the sum becomes the window width near the end of the
                // method.
                double dWidth = 105;
                // Clearing first means a repeat call rebuilds the grid from scratch instead of
                // appending a second copy of every column.
                fgAdjustment.Columns.Clear();
                //create the dynamic columns one after another with all fields
                FControls.GridColumnDetails colSelect = new FControls.GridColumnDetails();
                colSelect.DataType = FControls.ColumnDataType.Boolean;
                colSelect.ColumnType = FControls.GridColumnType.CheckBox;
                colSelect.HeaderText = GlobalPref.GetResourceValueResx("colSelect");
                // The checkbox binds to the Select property, but SetCellText and CheckedChanged
                // address it by its Name, colSelect, so that Name must not change.
                colSelect.DataPropertyname = "Select";
                colSelect.Name = "colSelect";
                colSelect.Hidden = false;
                colSelect.Width = 40;
                fgAdjustment.AddColumnToGrid(colSelect);
                dWidth = dWidth + 40;

                // The columns from iCode through iAPTag are hidden keys carried on each row and
                // add no width. The double-click handler reads iBodyId to look up earlier
                // adjustments for the row.
                FControls.GridColumnDetails colCode = new FControls.GridColumnDetails();
                colCode.DataType = FControls.ColumnDataType.Integer;
                colCode.HeaderText = GlobalPref.GetResourceValueResx("colCode");
                colCode.DataPropertyname = "iCode";
                colCode.Name = "iCode";
                colCode.Hidden = true;
                fgAdjustment.AddColumnToGrid(colCode);

                FControls.GridColumnDetails colBodyId = new FControls.GridColumnDetails();
                colBodyId.DataType = FControls.ColumnDataType.Integer;
                colBodyId.HeaderText = GlobalPref.GetResourceValueResx("colRefID");
                colBodyId.DataPropertyname = "iBodyId";
                colBodyId.Name = "iBodyId";
                colBodyId.Hidden = true;
                fgAdjustment.AddColumnToGrid(colBodyId);

                FControls.GridColumnDetails colRef = new FControls.GridColumnDetails();
                colRef.DataType = FControls.ColumnDataType.Text;
                colRef.HeaderText = GlobalPref.GetResourceValueResx("colRef");
                colRef.DataPropertyname = "iRef";
                colRef.Name = "iRef";
                colRef.Hidden = true;
                fgAdjustment.AddColumnToGrid(colRef);

                FControls.GridColumnDetails colRefType = new FControls.GridColumnDetails();
                colRefType.DataType = FControls.ColumnDataType.Decimal;
                colRefType.HeaderText = GlobalPref.GetResourceValueResx("colRefType");
                colRefType.DataPropertyname = "iRefType";
                colRefType.Name = "iRefType";
                colRefType.Hidden = true;
                fgAdjustment.AddColumnToGrid(colRefType);

                FControls.GridColumnDetails colARTag = new FControls.GridColumnDetails();
                colARTag.DataType = FControls.ColumnDataType.Integer;
                colARTag.HeaderText = GlobalPref.GetResourceValueResx("colARTag");
                colARTag.DataPropertyname = "iARTag";
                colARTag.Name = "iARTag";
                colARTag.Hidden = true;   
                colARTag.DataType = FControls.ColumnDataType.Integer;
                fgAdjustment.AddColumnToGrid(colARTag);

                FControls.GridColumnDetails colAPTag = new FControls.GridColumnDetails();
                colAPTag.DataType = FControls.ColumnDataType.Integer;
                colAPTag.HeaderText = GlobalPref.GetResourceValueResx("colAPTag");
                colAPTag.DataPropertyname = "iAPTag";
                colAPTag.Name = "iAPTag";
                colAPTag.Hidden = true;                
                colAPTag.DataType = FControls.ColumnDataType.Integer;
                fgAdjustment.AddColumnToGrid(colAPTag);

                // Counting from 0 in the order added, sReference is index 7, the cell that
                // FocusCell(0, 7) targets below when there are rows to show.
                FControls.GridColumnDetails colReference = new FControls.GridColumnDetails();
                colReference.HeaderText = GlobalPref.GetResourceValueResx("colDocumentNo");
                colReference.DataPropertyname = "sReference";
                colReference.Name = "sReference";
                colReference.DataType = FControls.ColumnDataType.String;
                colReference.Width = 100;
                colReference.ReadOnly = true;                
                fgAdjustment.AddColumnToGrid(colReference);
                dWidth = dWidth + 100;

                // The due date is shown read-only through a DatePicker cell and adds 70 to the
                // window width.
                FControls.GridColumnDetails colDueDate = new FControls.GridColumnDetails();
                colDueDate.HeaderText = GlobalPref.GetResourceValueResx("colDueDate");
                colDueDate.DataPropertyname = "dDueDate";
                colDueDate.Name = "dDueDate";
                colDueDate.ColumnType = FControls.GridColumnType.DatePicker;
                colDueDate.DataType = FControls.ColumnDataType.Integer;
                colDueDate.ReadOnly = true;                
                colDueDate.Width = 70;
                fgAdjustment.AddColumnToGrid(colDueDate);
                dWidth = dWidth + 70;

                // The header and master type come from m_strAgainstRefTagName and
                // m_iAgainstRefMasterTypeId, so those fields must hold their values before this
                // method runs. The combobox shows sName and stores iMasterId in iTag.
                FControls.GridColumnDetails colTag = new FControls.GridColumnDetails();
                colTag.HeaderText = m_strAgainstRefTagName;
                colTag.ColumnType = FControls.GridColumnType.Combobox;
                colTag.DisplayColumn = "sName";
                colTag.PrimaryColumn = "iMasterId";
                colTag.DataPropertyname = "iTag";
                colTag.OptType = OptionControlType.comboboxEditable;
                colTag.DataType = FControls.ColumnDataType.Integer;
                colTag.MasterTypeId = m_iAgainstRefMasterTypeId;
                colTag.Name = "iTag";
                colTag.Width = 90;
                colTag.Hidden = true;     
                colTag.ReadOnly = true;                        
                fgAdjustment.AddColumnToGrid(colTag);

                // Account and product follow the same combobox pattern as the tag column, showing
                // sName and storing iMasterId. Both are hidden and read-only, so they add no
                // width.
                FControls.GridColumnDetails colAccount = new FControls.GridColumnDetails();
                colAccount.HeaderText = GlobalPref.GetResourceValueResx("colAccount");
                colAccount.ColumnType = FControls.GridColumnType.Combobox;
                colAccount.DisplayColumn = "sName";
                colAccount.PrimaryColumn = "iMasterId";
                colAccount.DataPropertyname = "iAccount";
                colAccount.OptType = OptionControlType.comboboxEditable;
                colAccount.DataType = FControls.ColumnDataType.Integer;
                colAccount.MasterTypeId = (int)MasterType.Account;
                colAccount.Name = "iAccount";                
                colAccount.Width = 90;
                colAccount.Hidden = true;
                colAccount.ReadOnly = true;
                fgAdjustment.AddColumnToGrid(colAccount); 

                FControls.GridColumnDetails colProduct = new FControls.GridColumnDetails();
                colProduct.HeaderText = GlobalPref.GetResourceValueResx("colProduct");
                colProduct.ColumnType = FControls.GridColumnType.Combobox;
                colProduct.DisplayColumn = "sName";
                colProduct.PrimaryColumn = "iMasterId";
                colProduct.DataPropertyname = "iProduct";
                colProduct.OptType = OptionControlType.comboboxEditable;
                colProduct.DataType = FControls.ColumnDataType.Integer;
                colProduct.MasterTypeId = (int)global::Focus.Common.DataStructs.MasterType.Product;
                colProduct.Name = "iProduct";
                colProduct.Width = 90;
                colProduct.ReadOnly = true;
                colProduct.Hidden = true;
                colProduct.Customizable = false;
                fgAdjustment.AddColumnToGrid(colProduct);

                // The currency id rides along hidden and read-only and is never counted in the
                // window width.
                FControls.GridColumnDetails colCurrencyId = new FControls.GridColumnDetails();
                colCurrencyId.ColumnType = FControls.GridColumnType.Amount;
                colCurrencyId.DataType = FControls.ColumnDataType.Integer;
                colCurrencyId.Hidden = true;
                colCurrencyId.HeaderText = GlobalPref.GetResourceValueResx("colCurrency");
                colCurrencyId.DataPropertyname = "iCurrencyId";
                colCurrencyId.Name = "iCurrencyId";
                colCurrencyId.ReadOnly = true;
                colCurrencyId.Width = 50;
                fgAdjustment.AddColumnToGrid(colCurrencyId);

                // Conversion-rate columns use 10 decimal places, while amount columns use
                // DecimalPrecisionVal.GetDecimalPrescison(), so rates keep more digits than the
                // amounts they convert.
                FControls.GridColumnDetails colBATDConversionRate = new FControls.GridColumnDetails();
                colBATDConversionRate.DataType = FControls.ColumnDataType.Number;
                colBATDConversionRate.HeaderText = GlobalPref.GetResourceValueResx("colConvRate");
                colBATDConversionRate.DataPropertyname = "mBATDConversionRate";
                colBATDConversionRate.Width = 90;
                colBATDConversionRate.ColumnType = FControls.GridColumnType.Amount;
                colBATDConversionRate.ReadOnly = true;
                colBATDConversionRate.Name = "mBATDConversionRate";
                colBATDConversionRate.Precision = 10;
                colBATDConversionRate.Hidden = true;
                fgAdjustment.AddColumnToGrid(colBATDConversionRate);

                // The original amount is always visible with a column total and adds 90 to the
                // width.
                FControls.GridColumnDetails colOriginalAmount = new FControls.GridColumnDetails();
                colOriginalAmount.DataType = FControls.ColumnDataType.Number;
                colOriginalAmount.HeaderText = GlobalPref.GetResourceValueResx("colOriginalAmt");
                colOriginalAmount.DataPropertyname = "OriginalAmount";
                colOriginalAmount.Width = 90;
                colOriginalAmount.ColumnType = FControls.GridColumnType.Amount;
                colOriginalAmount.ReadOnly = true;
                colOriginalAmount.Name = "OriginalAmount";
                colOriginalAmount.ShowTotal = true;
                colOriginalAmount.Hidden = false;
                colOriginalAmount.Precision = DecimalPrecisionVal.GetDecimalPrescison();
                fgAdjustment.AddColumnToGrid(colOriginalAmount);
                dWidth = dWidth + 90;

                FControls.GridColumnDetails colBATDBillCurrency = new FControls.GridColumnDetails();
                colBATDBillCurrency.DataType = FControls.ColumnDataType.Number;
                colBATDBillCurrency.HeaderText = GlobalPref.GetResourceValueResx("colBillCurrency");
                colBATDBillCurrency.DataPropertyname = "mBATDBillCurrency";
                colBATDBillCurrency.Width = 100;
                colBATDBillCurrency.ColumnType = FControls.GridColumnType.Amount;
                colBATDBillCurrency.ReadOnly = true;
                colBATDBillCurrency.Name = "mBATDBillCurrency";
                colBATDBillCurrency.Precision = DecimalPrecisionVal.GetDecimalPrescison();
                // The bill-currency column is shown only when both !m_bBaseCurrencyOnly and
                // bMaintainInInvoiceCurrency hold, and only then are its 100 counted.
                if (m_bBaseCurrencyOnly || !bMaintainInInvoiceCurrency)
                {
                    colBATDBillCurrency.Hidden = true;
                }
                else
                {
                    dWidth = dWidth + 100;
                }
                fgAdjustment.AddColumnToGrid(colBATDBillCurrency);

                FControls.GridColumnDetails colBATDBaseCurrency = new FControls.GridColumnDetails();
                colBATDBaseCurrency.DataType = FControls.ColumnDataType.Number;
                // This test is not the exact opposite of the one above. With m_bBaseCurrencyOnly
                // and bMaintainInInvoiceCurrency both true, the bill-currency column is hidden yet
                // this header still reads colBaseCurrency. Only base-only without invoice currency
                // gives the transaction-date header.
                if (!m_bBaseCurrencyOnly || bMaintainInInvoiceCurrency)
                {
                    colBATDBaseCurrency.HeaderText = GlobalPref.GetResourceValueResx("colBaseCurrency");
                }
                else
                {
                    colBATDBaseCurrency.HeaderText = GlobalPref.GetResourceValueResx("colBillAmountonTransactionDate");
                }
                colBATDBaseCurrency.DataPropertyname = "mBATDBaseCurrency";
                colBATDBaseCurrency.Width = 100;
                colBATDBaseCurrency.ColumnType = FControls.GridColumnType.Amount;
                colBATDBaseCurrency.DataType = FControls.ColumnDataType.Number;
                colBATDBaseCurrency.ReadOnly = true;
                colBATDBaseCurrency.Name = "mBATDBaseCurrency";
                colBATDBaseCurrency.ShowTotal = true;
                colBATDBaseCurrency.Precision = DecimalPrecisionVal.GetDecimalPrescison();
                fgAdjustment.AddColumnToGrid(colBATDBaseCurrency);
                // This base-currency amount is always visible with a total, so its 100 are always
                // counted.
                dWidth = dWidth + 100;

                FControls.GridColumnDetails colHiddenLocalCurrency = new FControls.GridColumnDetails();
                colCurrencyId.ColumnType = FControls.GridColumnType.Amount;
                // Width is counted for this column and for the four local-currency columns after
                // it whether or not they are shown. Together they add 120 + 4 × 150 = 720 to
                // dWidth in every case.
                colHiddenLocalCurrency.Hidden = true;
                colHiddenLocalCurrency.DataType = FControls.ColumnDataType.Integer;
                colHiddenLocalCurrency.HeaderText = GlobalPref.GetResourceValueResx("colLocalCurrency");
                colHiddenLocalCurrency.Width = 120;
                dWidth = dWidth + 120;
                fgAdjustment.AddColumnToGrid(colHiddenLocalCurrency);

                FControls.GridColumnDetails colBATDLocalConversionRate = new FControls.GridColumnDetails();
                colBATDLocalConversionRate.DataType = FControls.ColumnDataType.Number;
                colBATDLocalConversionRate.HeaderText = GlobalPref.GetResourceValueResx("colConvRate");
                colBATDLocalConversionRate.DataPropertyname = "mBATDLocalConversionRate";
                colBATDLocalConversionRate.Width = 150;
                colBATDLocalConversionRate.ColumnType = FControls.GridColumnType.Amount;
                colBATDLocalConversionRate.ReadOnly = true;
                colBATDLocalConversionRate.Name = "mBATDLocalConversionRate";
                colBATDLocalConversionRate.Hidden = true;
                colBATDLocalConversionRate.Precision = 10;
                // The group header places this rate and the following local amount under one
                // heading for the amount on the transaction date.
                colBATDLocalConversionRate.GroupHeader = GlobalPref.GetResourceValueResx("colBillAmountonTransactionDate");
                dWidth = dWidth + 150;
                fgAdjustment.AddColumnToGrid(colBATDLocalConversionRate);

                FControls.GridColumnDetails colBATDLocalCurrency = new FControls.GridColumnDetails();
                colBATDLocalCurrency.DataType = FControls.ColumnDataType.Number;
                colBATDLocalCurrency.HeaderText = GlobalPref.GetResourceValueResx("colLocalCurrency");
                colBATDLocalCurrency.DataPropertyname = "mBATDLocalCurrency";
                colBATDLocalCurrency.Width = 150;
                colBATDLocalCurrency.ColumnType = FControls.GridColumnType.Amount;
                colBATDLocalCurrency.ReadOnly = true;
                colBATDLocalCurrency.Name = "mBATDLocalCurrency";
                colBATDLocalCurrency.ShowTotal = true;
                // The local amount column is shown only when bUseLocalCurrency is set and
                // m_iFATagId is positive. CheckedChanged uses the same test before writing
                // local-currency values.
                if (bUseLocalCurrency && m_iFATagId > 0)
                { colBATDLocalCurrency.Hidden = false; }
                else
                { colBATDLocalCurrency.Hidden = true; }
                colBATDLocalCurrency.Precision = DecimalPrecisionVal.GetDecimalPrescison();
                colBATDLocalCurrency.GroupHeader = GlobalPref.GetResourceValueResx("colBillAmountonTransactionDate");
                dWidth = dWidth + 150;
                fgAdjustment.AddColumnToGrid(colBATDLocalCurrency);

                // This invoice-date rate stays hidden, but CheckedChanged divides the picked base
                // amount by it and uses it in the exchange difference.
                FControls.GridColumnDetails colBAIDConversionRate = new FControls.GridColumnDetails();
                colBAIDConversionRate.DataType = FControls.ColumnDataType.Number;
                colBAIDConversionRate.HeaderText = GlobalPref.GetResourceValueResx("colConvRate");
                colBAIDConversionRate.DataPropertyname = "mBAIDConversionRate";
                colBAIDConversionRate.Width = 90;
                colBAIDConversionRate.ColumnType = FControls.GridColumnType.Amount;
                colBAIDConversionRate.ReadOnly = true;
                colBAIDConversionRate.Name = "mBAIDConversionRate";
                colBAIDConversionRate.Precision = 10;
                colBAIDConversionRate.Hidden = true;
                fgAdjustment.AddColumnToGrid(colBAIDConversionRate);

                // The invoice-currency amount is hidden and read-only, yet its total is still kept
                // through ShowTotal.
                FControls.GridColumnDetails colBAIDInvoiceCurrency = new FControls.GridColumnDetails();
                colBAIDInvoiceCurrency.DataType = FControls.ColumnDataType.Number;
                colBAIDInvoiceCurrency.HeaderText = GlobalPref.GetResourceValueResx("colInvoiceCurrency");
                colBAIDInvoiceCurrency.DataPropertyname = "mBAIDInvoiceCurrency";
                colBAIDInvoiceCurrency.Width = 115;
                colBAIDInvoiceCurrency.ColumnType = FControls.GridColumnType.Amount;
                colBAIDInvoiceCurrency.ReadOnly = true;
                colBAIDInvoiceCurrency.ShowTotal = true;
                colBAIDInvoiceCurrency.Name = "mBAIDInvoiceCurrency";
                colBAIDInvoiceCurrency.Precision = DecimalPrecisionVal.GetDecimalPrescison();
                colBAIDInvoiceCurrency.Hidden = true;
                fgAdjustment.AddColumnToGrid(colBAIDInvoiceCurrency);

                // The invoice-date local rate and the local amount after it share the invoice-date
                // group header. CheckedChanged multiplies by this rate when local currency is in
                // use.
                FControls.GridColumnDetails colBAIDLocalConversionRate = new FControls.GridColumnDetails();
                colBAIDLocalConversionRate.DataType = FControls.ColumnDataType.Number;
                colBAIDLocalConversionRate.HeaderText = GlobalPref.GetResourceValueResx("colConvRate");
                colBAIDLocalConversionRate.DataPropertyname = "mBAIDLocalConversionRate";
                colBAIDLocalConversionRate.Width = 150;
                colBAIDLocalConversionRate.ColumnType = FControls.GridColumnType.Amount;
                colBAIDLocalConversionRate.ReadOnly = true;
                colBAIDLocalConversionRate.Name = "mBAIDLocalConversionRate";
                colBAIDLocalConversionRate.Hidden = true;
                colBAIDLocalConversionRate.Precision = 10;
                dWidth = dWidth + 150;
                colBAIDLocalConversionRate.GroupHeader = GlobalPref.GetResourceValueResx("colBillAmountonInvoiceDate");
                fgAdjustment.AddColumnToGrid(colBAIDLocalConversionRate);

                FControls.GridColumnDetails colBAIDLocalCurrency = new FControls.GridColumnDetails();
                colBAIDLocalCurrency.DataType = FControls.ColumnDataType.Number;
                colBAIDLocalCurrency.HeaderText = GlobalPref.GetResourceValueResx("colLocalCurrency");
                colBAIDLocalCurrency.DataPropertyname = "mBAIDLocalCurrency";
                colBAIDLocalCurrency.Width = 150;
                colBAIDLocalCurrency.ColumnType = FControls.GridColumnType.Amount;
                colBAIDLocalCurrency.ReadOnly = true;
                colBAIDLocalCurrency.Name = "mBAIDLocalCurrency";
                colBAIDLocalCurrency.ShowTotal = true;
                colBAIDLocalCurrency.Hidden = true;
                colBAIDLocalCurrency.Precision = DecimalPrecisionVal.GetDecimalPrescison();
                colBAIDLocalCurrency.GroupHeader = GlobalPref.GetResourceValueResx("colBillAmountonInvoiceDate");
                dWidth = dWidth + 150;
                fgAdjustment.AddColumnToGrid(colBAIDLocalCurrency);

                // When the test fails, no header or group header is assigned, so this column keeps
                // whatever defaults GridColumnDetails has.
                FControls.GridColumnDetails colAAIDBaseCurrency = new FControls.GridColumnDetails();
                colAAIDBaseCurrency.DataType = FControls.ColumnDataType.Number;
                if (!m_bBaseCurrencyOnly || bMaintainInInvoiceCurrency)
                {
                    colAAIDBaseCurrency.HeaderText = GlobalPref.GetResourceValueResx("colBaseCurrency");
                }
                colAAIDBaseCurrency.DataPropertyname = "mAAIDBaseCurrency";
                colAAIDBaseCurrency.Width = 100;
                colAAIDBaseCurrency.ColumnType = FControls.GridColumnType.Amount;
                // This column is editable. It holds the amount adjusted against the row in base
                // currency, which CheckedChanged reads after a tick, zeroes on untick, and totals
                // into the adjusted amount.
                colAAIDBaseCurrency.ReadOnly = false;
                colAAIDBaseCurrency.ShowTotal = true;
                colAAIDBaseCurrency.Precision = DecimalPrecisionVal.GetDecimalPrescison();
                colAAIDBaseCurrency.Name = "mAAIDBaseCurrency";
                // Index 1 of cboAdjustBills hides the adjustment amount and shows the
                // advance-adjustment columns instead. Index 0 does the opposite, as the checks on
                // colAAdIDBaseCurrency and colAAdIDInvoiceCurrency below show.
                if (cboAdjustBills.SelectedIndex == 1)
                {
                    colAAIDBaseCurrency.Hidden = true;
                }
                else
                {
                    dWidth = dWidth + 100;
                }
                if (!m_bBaseCurrencyOnly || bMaintainInInvoiceCurrency)
                {
                    colAAIDBaseCurrency.GroupHeader = GlobalPref.GetResourceValueResx("colAdjustmentAmount");
                }
                fgAdjustment.AddColumnToGrid(colAAIDBaseCurrency);

                // CheckedChanged fills this hidden cell with the base amount divided by the
                // invoice-date rate.
                FControls.GridColumnDetails colAAIDInvoiceCurrency = new FControls.GridColumnDetails();
                colAAIDInvoiceCurrency.DataType = FControls.ColumnDataType.Number;
                colAAIDInvoiceCurrency.HeaderText = GlobalPref.GetResourceValueResx("colBillCurrency");
                colAAIDInvoiceCurrency.DataPropertyname = "mAAIDInvoiceCurrency";
                colAAIDInvoiceCurrency.Width = 90;
                colAAIDInvoiceCurrency.ColumnType = FControls.GridColumnType.Amount;
                colAAIDInvoiceCurrency.ReadOnly = true;
                colAAIDInvoiceCurrency.ShowTotal = false;
                colAAIDInvoiceCurrency.Name = "mAAIDInvoiceCurrency";
                colAAIDInvoiceCurrency.Precision = DecimalPrecisionVal.GetDecimalPrescison();
                colAAIDInvoiceCurrency.Hidden = true;
                fgAdjustment.AddColumnToGrid(colAAIDInvoiceCurrency);

                // CheckedChanged writes this hidden cell only when local currency is in use.
                FControls.GridColumnDetails colAAIDLocalCurrency = new FControls.GridColumnDetails();
                colAAIDLocalCurrency.DataType = FControls.ColumnDataType.Number;
                colAAIDLocalCurrency.HeaderText = GlobalPref.GetResourceValueResx("colLocalCurrency");
                colAAIDLocalCurrency.DataPropertyname = "mAAIDLocalCurrency";
                colAAIDLocalCurrency.Width = 150;
                colAAIDLocalCurrency.ColumnType = FControls.GridColumnType.Amount;
                colAAIDLocalCurrency.ReadOnly = true;
                colAAIDLocalCurrency.Name = "mAAIDLocalCurrency";
                colAAIDLocalCurrency.ShowTotal = true;
                colAAIDLocalCurrency.Hidden = true;
                colAAIDLocalCurrency.Precision = DecimalPrecisionVal.GetDecimalPrescison();
                fgAdjustment.AddColumnToGrid(colAAIDLocalCurrency);

                // This is the editable advance-adjustment base amount. CheckedChanged reads it
                // instead of mAAIDBaseCurrency whenever cboAdjustBills.SelectedIndex is not 0.
                FControls.GridColumnDetails colAAdIDBaseCurrency = new FControls.GridColumnDetails();
                colAAdIDBaseCurrency.DataType = FControls.ColumnDataType.Number;
                if (!m_bBaseCurrencyOnly || bMaintainInInvoiceCurrency)
                {
                    colAAdIDBaseCurrency.HeaderText = GlobalPref.GetResourceValueResx("colBaseCurrency");
                }
                else
                {
                    colAAdIDBaseCurrency.HeaderText = GlobalPref.GetResourceValueResx("colAdvanceAdjustment");
                }
                colAAdIDBaseCurrency.DataPropertyname = "mAAdIDBaseCurrency";
                colAAdIDBaseCurrency.Width = 100;
                colAAdIDBaseCurrency.ColumnType = FControls.GridColumnType.Amount;
                colAAdIDBaseCurrency.ReadOnly = false;
                colAAdIDBaseCurrency.ShowTotal = true;
                colAAdIDBaseCurrency.Precision = DecimalPrecisionVal.GetDecimalPrescison();
                colAAdIDBaseCurrency.Name = "mAAdIDBaseCurrency";
                // This must stay the mirror image of the colAAIDBaseCurrency check, so that only one of the two
                // base-amount columns is visible at a time. CheckedChanged reads its pick amount
                // from whichever of the two matches cboAdjustBills.SelectedIndex.
                if (cboAdjustBills.SelectedIndex == 0)
                {
                    colAAdIDBaseCurrency.Hidden = true;
                }
                else
                {
                    dWidth = dWidth + 100;
                }
                fgAdjustment.AddColumnToGrid(colAAdIDBaseCurrency);

                FControls.GridColumnDetails colAAdIDInvoiceCurrency = new FControls.GridColumnDetails();
                colAAdIDInvoiceCurrency.DataType = FControls.ColumnDataType.Number;
                colAAdIDInvoiceCurrency.HeaderText = GlobalPref.GetResourceValueResx("colBillCurrency");
                colAAdIDInvoiceCurrency.DataPropertyname = "mAAdIDInvoiceCurrency";
                colAAdIDInvoiceCurrency.Width = 90;
                colAAdIDInvoiceCurrency.ColumnType = FControls.GridColumnType.Amount;
                colAAdIDInvoiceCurrency.ReadOnly = true;
                colAAdIDInvoiceCurrency.Name = "mAAdIDInvoiceCurrency";
                colAAdIDInvoiceCurrency.ShowTotal = false;
                colAAdIDInvoiceCurrency.Precision = DecimalPrecisionVal.GetDecimalPrescison();
                // The bill-currency companion of the advance amount follows the same SelectedIndex
                // == 0 rule, adding 90 to the width when shown.
                if (cboAdjustBills.SelectedIndex == 0)
                {
                    colAAdIDInvoiceCurrency.Hidden = true;
                }
                else
                {
                    dWidth = dWidth + 90;
                }
                fgAdjustment.AddColumnToGrid(colAAdIDInvoiceCurrency);

                // This advance local amount is always hidden but carries its own group header and
                // total.
                FControls.GridColumnDetails colAAdIDLocalCurrency = new FControls.GridColumnDetails();
                colAAdIDLocalCurrency.DataType = FControls.ColumnDataType.Number;
                colAAdIDLocalCurrency.HeaderText = GlobalPref.GetResourceValueResx("colLocalCurrency");
                colAAdIDLocalCurrency.DataPropertyname = "mAAdIDLocalCurrency";
                colAAdIDLocalCurrency.Width = 150;
                colAAdIDLocalCurrency.ColumnType = FControls.GridColumnType.Amount;
                colAAdIDLocalCurrency.ReadOnly = true;
                colAAdIDLocalCurrency.Name = "mAAdIDLocalCurrency";
                colAAdIDLocalCurrency.ShowTotal = true;
                colAAdIDLocalCurrency.Precision = DecimalPrecisionVal.GetDecimalPrescison();
                colAAdIDLocalCurrency.Hidden = true;
                colAAdIDLocalCurrency.GroupHeader = GlobalPref.GetResourceValueResx("colAdvanceAdjustment");
                fgAdjustment.AddColumnToGrid(colAAdIDLocalCurrency);

                // CheckedChanged fills this with (invoice-date rate − transaction-date rate) ×
                // invoice-currency amount.
                FControls.GridColumnDetails colExchangeDifference = new FControls.GridColumnDetails();
                colExchangeDifference.DataType = FControls.ColumnDataType.Number;
                colExchangeDifference.HeaderText = GlobalPref.GetResourceValueResx("colExchangeDifference");
                colExchangeDifference.DataPropertyname = "mExchangeDifference";
                colExchangeDifference.Width = 90;
                colExchangeDifference.ColumnType = FControls.GridColumnType.Amount;
                colExchangeDifference.ReadOnly = true;
                colExchangeDifference.Name = "mExchangeDifference";
                colExchangeDifference.ShowTotal = true;
                colExchangeDifference.Precision = DecimalPrecisionVal.GetDecimalPrescison();
                colExchangeDifference.Hidden = true;
                fgAdjustment.AddColumnToGrid(colExchangeDifference);

                // This is the same difference taken with the local conversion rates, written only
                // when local currency is in use.
                FControls.GridColumnDetails colLocalExchangeDiff = new FControls.GridColumnDetails();
                colLocalExchangeDiff.DataType = FControls.ColumnDataType.Number;
                colLocalExchangeDiff.HeaderText = GlobalPref.GetResourceValueResx("colLocalExchangeDifference");
                colLocalExchangeDiff.DataPropertyname = "mLocalExchangeDiff";
                colLocalExchangeDiff.Width = 90;
                colLocalExchangeDiff.ColumnType = FControls.GridColumnType.Amount;
                colLocalExchangeDiff.ReadOnly = true;
                colLocalExchangeDiff.Name = "mLocalExchangeDiff";
                colLocalExchangeDiff.ShowTotal = true;
                colLocalExchangeDiff.Hidden = true;
                colLocalExchangeDiff.Precision = DecimalPrecisionVal.GetDecimalPrescison();
                fgAdjustment.AddColumnToGrid(colLocalExchangeDiff);

                // The narration cell is an editable TextBox. It appears, and its 200 are counted,
                // only when m_bEnterNarration is set.
                FControls.GridColumnDetails colNarration = new FControls.GridColumnDetails();
                colNarration.DataType = FControls.ColumnDataType.String;
                colNarration.HeaderText = GlobalPref.GetResourceValueResx("colNarration");
                colNarration.DataPropertyname = "sNarration";
                colNarration.Width = 200;
                colNarration.ColumnType = FControls.GridColumnType.TextBox;
                colNarration.Name = "sNarration";

                if (!m_bEnterNarration)
                {
                    colNarration.Hidden = true;
                }
                else
                {
                    dWidth = dWidth + 200;
                }

                fgAdjustment.AddColumnToGrid(colNarration);

                // The year id is hidden and bound to iYearId, so it travels with each row without
                // adding width.
                FControls.GridColumnDetails colYearId = new FControls.GridColumnDetails();
                colYearId.Hidden = true;
                colYearId.DataType = FControls.ColumnDataType.Decimal;
                colYearId.HeaderText = GlobalPref.GetResourceValueResx("colYearId");
                colYearId.DataPropertyname = "iYearId";
                colYearId.Name = "iRefType";
                colYearId.Hidden = true;
                fgAdjustment.AddColumnToGrid(colYearId);                

                // The row header shows serial numbers, giving each pending bill a visible
                // position.
                fgAdjustment.RowHeaderVisible = true;
                fgAdjustment.ShowSerialNumber = true;

                // Removing each handler before adding it keeps exactly one subscription per event,
                // even when this method runs more than once. Removing a handler that was never
                // added does nothing.
                fgAdjustment.CellLeave -= new FControls.FGrid.CellLeaveEventHandler(fgAdjustment_CellLeave);
                fgAdjustment.CellLeave += new FControls.FGrid.CellLeaveEventHandler(fgAdjustment_CellLeave);

                fgAdjustment.CheckedChanged -= new FControls.FGrid.CheckedChangedEventHandler(fgAdjustment_CheckedChanged);
                fgAdjustment.CheckedChanged += new FControls.FGrid.CheckedChangedEventHandler(fgAdjustment_CheckedChanged);

                fgAdjustment.GotFocus -= new RoutedEventHandler(fgAdjustment_GotFocus);
                fgAdjustment.GotFocus += new RoutedEventHandler(fgAdjustment_GotFocus);

                fgAdjustment.DoubleClick -= new FControls.FGrid.DoubleClickEventHandler(fgAdjustment_DoubleClick);
                fgAdjustment.DoubleClick += new FControls.FGrid.DoubleClickEventHandler(fgAdjustment_DoubleClick);

                // Rows come only from the pending-bills list, so the user cannot insert blank
                // rows.
                fgAdjustment.AllowUserToAddRows = false;

                // When the list is empty, an empty array is still bound so the grid shows no stale
                // rows. Select-all is hidden and the grid is disabled because there is nothing to
                // tick.
                if (m_lstPendingBills != null && m_lstPendingBills.Count == 0)
                {
                   
                    fgAdjustment.DataSource = m_lstPendingBills.ToArray();
                    fgAdjustment.DataBind();
                    btnSelectAll.Visibility = Visibility.Hidden;
                    fgAdjustment.IsEnabled = false;
                }
                else
                {
                    // With rows present, the grid is enabled, select-all is offered, and focus
                    // lands on the first row's document number.
                    fgAdjustment.DataSource = m_lstPendingBills.ToArray();
                    fgAdjustment.DataBind();
                    btnSelectAll.Visibility = Visibility.Visible;
                    fgAdjustment.IsEnabled = true;
                    fgAdjustment.FocusCell(0, 7);
                }
                // Totals are refreshed after binding so the ShowTotal columns reflect the freshly
                // bound rows.
                fgAdjustment.RefreshTotals();
                fgAdjustment.AlternateRowsBackColor = Brushes.Beige;               

                // Worked example: with SelectedIndex 0, bill currency hidden and narration off,
                // dWidth is 105+40+100+70+90+100+720+100 = 1325. On a 1280-wide work area the
                // window is capped to 1280.
                dWidth = System.Windows.SystemParameters.WorkArea.Width > dWidth ? dWidth : System.Windows.SystemParameters.WorkArea.Width;

                // The window is centered on the primary screen using the new width and its current
                // Height.
                Width = dWidth;
                Left = (SystemParameters.PrimaryScreenWidth - Width) / 2;
                Top = (SystemParameters.PrimaryScreenHeight - Height) / 2;
                    
                    // Forcing a new arrange pass lays the grid out again inside the resized
                    // window.
                    fgAdjustment.InvalidateArrange();

            }
            catch (Exception ex)
            {
                // Only the exception message is shown. The caller gets no signal that the build
                // failed.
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
            // The clicked row and column are stored in the shared fields that GotFocus and
            // CheckedChanged also write.
            m_iPickAmountControl = fgAdjustment.CurrentRowIndex;
            m_iColIndex = fgAdjustment.CurrentColumnIndex;
            // iBodyId is read from the hidden column of the clicked row. A null cell converts to
            // 0, while non-numeric text throws FormatException.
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
            // Focusing the grid records the current row and column in the same fields the
            // double-click handler sets.
            m_iPickAmountControl = fgAdjustment.CurrentRowIndex;
            m_iColIndex = fgAdjustment.CurrentColumnIndex;
        }

        /// <summary>
        /// Pick amount on voucher adjust 
        /// </summary>
        private void AdjustOnFIFO()
        {
            // The data source is the array bound in CreateAdjustmentGridColumnsNew, so that method
            // must have run first. OfType keeps only BillAdjustment items.
            BillAdjustment[] pendingBills = ((IEnumerable<BillAdjustment>)fgAdjustment.DataSource).OfType<BillAdjustment>().ToArray();

            // Rows are ticked top to bottom in array order, so earlier rows reach PickAdjustments
            // first. The order of m_lstPendingBills is the only order applied.
            for (int iIndex = 0; iIndex < pendingBills.Length; iIndex++)
            {
                // The box is set to ticked, and CheckedChanged is then called directly to pick the
                // amount. CheckedChanged may clear the tick again if nothing is picked.
                fgAdjustment.SetCellText(iIndex, "colSelect", 1);
                CheckedChanged("colSelect", iIndex, true);
            }
            // PickNewRef runs once, after every row has been processed.
            PickNewRef();
        }

        /// <summary>
        /// Select all or Un-Select all 
        /// </summary>
        private void btnSelectAll_Click(object sender, RoutedEventArgs e)
        {
            // This reads the same bound array as AdjustOnFIFO, so the grid must already be built.
            BillAdjustment[] pendingBills = ((IEnumerable<BillAdjustment>)fgAdjustment.DataSource).OfType<BillAdjustment>().ToArray();

            for (int iIndex = 0; iIndex < pendingBills.Length; iIndex++)
            {
                // btnSelectAll.Tag holds the mode: 0 (or null, which converts to 0) selects every
                // row, and 1 clears every row. Tag is read on each pass but only changed after the
                // loop, so all rows get the same action.
                if (Convert.ToInt16(btnSelectAll.Tag) == 0)
                {
                    fgAdjustment.SetCellText(iIndex, "colSelect", 1);
                    CheckedChanged("colSelect", iIndex, true);
                }
                else
                {
                    // Unticking goes through CheckedChanged, which zeroes the row's adjustment
                    // amount and recomputes the totals.
                    fgAdjustment.SetCellText(iIndex, "colSelect", 0);
                    CheckedChanged("colSelect", iIndex, false);
                }
            }
            // The caption is computed from the old Tag before Tag flips below. Swapping these two
            // lines would invert the caption.
            btnSelectAll.Content = Convert.ToInt16(btnSelectAll.Tag) == 0 ? "Un-Select All" : "Select All";
            // The mode flips from 0 to 1 or from 1 to 0, so the next click does the opposite
            // action.
            btnSelectAll.Tag = Convert.ToInt16(btnSelectAll.Tag) == 1 ? 0 : 1;
        }

        /// <summary>
        /// Grid checkbox events are forwarded to the shared CheckedChanged, so user ticks take the
        /// same path as select-all and FIFO.
        /// </summary>
        private void fgAdjustment_CheckedChanged(object sender, FControls.FGrid.CheckedChangedEventArgs e)
        {
            CheckedChanged(e.ColumnName, e.RowIndex, e.Checked);
        }

        /// <summary>
        /// Recomputes one row after a checkbox change, then refreshes the adjusted and remaining
        /// totals and the OK button. Changes in columns other than colSelect are ignored.
        /// </summary>
        private void CheckedChanged(string ColumnName, int RowIndex, bool Checked)
        {

            if (ColumnName == "colSelect")
            {
                
                // The row is stored before PickAdjustments runs, so the shared field points at
                // this row during that call.
                m_iPickAmountControl = RowIndex;
                if (Checked == true)
                {
                    PickAdjustments();
                    decimal dPickAdjAmt = 0;
                    // Index 0 reads the ordinary adjustment amount, and any other index reads the
                    // advance-adjustment amount, matching which base column the builder shows.
                    if (cboAdjustBills.SelectedIndex == 0)
                    {
                        dPickAdjAmt = Convert.ToDecimal(fgAdjustment.GetText(RowIndex, "mAAIDBaseCurrency"));
                    }
                    else
                    {
                        dPickAdjAmt = Convert.ToDecimal(fgAdjustment.GetText(RowIndex, "mAAdIDBaseCurrency"));
                    }
                    // A tick survives only when a positive amount was picked. A row with nothing
                    // to pick is unticked again.
                    if (dPickAdjAmt > 0)
                    { fgAdjustment.SetCellText(RowIndex, "colSelect", 1); }
                    else
                    { fgAdjustment.SetCellText(RowIndex, "colSelect", 0); }
                }
                else
                {
                    // Unticking zeroes the row's adjustment amount, so the calculations below
                    // yield zero invoice, local and exchange values for it.
                    fgAdjustment.SetCellText(RowIndex, "mAAIDBaseCurrency", 0m);
                    fgAdjustment.SetCellText(RowIndex, "colSelect", 0);
                }
                //mAAIDBaseCurrency/mBAIDConversionRate(mAAIDInvoiceCurrency)
                decimal dAATD = Convert.ToDecimal(fgAdjustment.GetText(RowIndex, "mAAIDBaseCurrency")) / (Convert.ToDecimal(fgAdjustment.GetText(RowIndex, "mBAIDConversionRate") == null ? "1" : fgAdjustment.GetText(RowIndex, "mBAIDConversionRate")));

                // dAATD above is the base amount divided by the invoice-date rate, with a null
                // rate treated as 1. For example, 500 / 50 = 10. A rate of 0 makes decimal
                // division throw DivideByZeroException. A negative result returns here, before any
                // cell, total or button is updated.
                if (dAATD < 0)
                {
                    return;
                }
                
                // The invoice-currency amount stored here is reused by the local-amount and
                // exchange-difference steps below.
                fgAdjustment.SetCellText(RowIndex, "mAAIDInvoiceCurrency", dAATD);

                if (bUseLocalCurrency && m_iFATagId > 0)
                {
                    // The local amount is the invoice amount times the invoice-date local rate,
                    // with null treated as 1. For example, 10 × 3 = 30.
                    decimal dAALocal = Convert.ToDecimal(fgAdjustment.GetText(RowIndex, "mAAIDInvoiceCurrency")) * (Convert.ToDecimal(fgAdjustment.GetText(RowIndex, "mBAIDLocalConversionRate") == null ? "1" : fgAdjustment.GetText(RowIndex, "mBAIDLocalConversionRate")));
                    fgAdjustment.SetCellText(RowIndex, "mAAIDLocalCurrency", dAALocal);
                }

                // Here null rates convert to 0, not 1. For example, rates 50 and 48 with invoice
                // amount 10 give (50 − 48) × 10 = 20, while a missing transaction-date rate gives
                // 50 × 10 = 500.
                decimal dExchangediff = (Convert.ToDecimal(fgAdjustment.GetText(RowIndex, "mBAIDConversionRate")) - Convert.ToDecimal(fgAdjustment.GetText(RowIndex, "mBATDConversionRate"))) * Convert.ToDecimal(fgAdjustment.GetText(RowIndex, "mAAIDInvoiceCurrency"));
                fgAdjustment.SetCellText(RowIndex, "mExchangeDifference", dExchangediff);

                if (bUseLocalCurrency && m_iFATagId > 0)
                {
                    // This uses the same formula with the local rates and is written only under
                    // the same local-currency condition as the local amount.
                    decimal dLocalExchangediff = (Convert.ToDecimal(fgAdjustment.GetText(RowIndex, "mBAIDLocalConversionRate")) - Convert.ToDecimal(fgAdjustment.GetText(RowIndex, "mBATDLocalConversionRate"))) * Convert.ToDecimal(fgAdjustment.GetText(RowIndex, "mAAIDInvoiceCurrency"));
                    fgAdjustment.SetCellText(RowIndex, "mLocalExchangeDiff", dLocalExchangediff);
                }

                // RefreshTotals runs before GetTotal reads the column total on the next line.
                CalculateAdjustmentAmount();
                fgAdjustment.RefreshTotals();

                // The adjusted amount is the grid total of mAAIDBaseCurrency plus the
                // new-reference and on-account boxes, with empty boxes counted as 0. For example,
                // 600 + 300 + 0 = 900.
                txtblkAmountadjusted.Text = Convert.ToString(Convert.ToDecimal(fgAdjustment.GetTotal("mAAIDBaseCurrency")) + Convert.ToDecimal(txtNewref.Text == string.Empty ? "0" : txtNewref.Text) + Convert.ToDecimal(txtOnAccount.Text == string.Empty ? "0" : txtOnAccount.Text));
                // The remaining amount is the amount to adjust minus the adjusted amount. For
                // example, 1000 − 900 = 100.
                txtblkAmounttobeadjust.Text = Convert.ToString(Convert.ToDecimal(tbAmountToAdjustInBaseCurrencyValue.Text) - Convert.ToDecimal(txtblkAmountadjusted.Text));

                
                
                // For a positive amount to adjust, OK is enabled only when nothing remains. For
                // example, a remaining 100 keeps OK disabled and a remaining 0 enables it.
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
                    // For an amount to adjust of zero or less, the rule is reversed: OK is enabled
                    // only when the remaining amount is non-zero. For example, 0 − 0 = 0 keeps OK
                    // disabled.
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
