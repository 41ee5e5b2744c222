/*
 * Builds the adjustment grid of this popup window. It clears fgAdjustment, appends a fixed
 * sequence of GridColumnDetails columns, binds the pending bill list, and then sizes and centres
 * the window to fit the visible columns. Which columns are visible depends on state read here:
 * bMaintainInInvoiceCurrency chooses between invoice-currency and default-currency columns,
 * cboAdjustBills.Tag chooses the mAAID or the mAAdID adjustment set, m_bEnterNarration controls
 * narration, m_RemoveDiscountColumn controls the discount and PT columns, and the bill numbers in
 * m_lstPendingBills control the bill number column. After binding, the handlers are re-attached,
 * totals are refreshed and GetColumnIndex runs against the final column set. m_lstPendingBills,
 * m_objBillFilter, m_TransactionCurrency and the precision fields must be set before the call, or
 * the resulting exception is shown in a message box instead of being thrown.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

using System.ComponentModel;            // for BackgroundWorker


using Focus.TranSettings.DataStructs;
using Focus.Transactions.DataStructs;
using FControls;
using Focus.Masters.DataStructs;
using Focus.Masters.BusinessObjects;
using Focus.RD.DataStructs;
using Focus.Common.DataStructs;
using Focus.Export;
namespace Focus.Transactions.UI
{
    /// <summary>
    /// Interaction logic for wndAdjustmentByBill.xaml
    /// </summary>
    public partial class wndAdjustmentByBill : FControls.FPopupWindow
    {
        #region Methods
        /// <summary>
        /// Create grid columns and set it to the grid
        /// </summary>
        private void CreateAdjustmentGridColumnsNew()
        {
            // Every step below sits inside one try block. An exception at any point, such as from
            // a resource lookup, a null filter or the currency cast, skips all the remaining
            // columns, the handler wiring, the binding and the sizing. The grid is left with
            // whatever columns were added up to that point.
            try
            {
                // This method rebuilds every column from scratch, so it can run again for a new
                // bill list without leaving stale columns behind. The columns are added in a fixed
                // order, and that order matters: the focus call near the end uses a column index,
                // and GetColumnIndex runs only after the last column is added.
                double dPopUpWidth = 350;
                // Nothing else removes columns. Without this, a second run would append a second
                // full set of columns after the first, and the hidden flags and widths of the old
                // set would still count when the window width is summed.
                fgAdjustment.Columns.Clear();

                // Every column follows the same pattern: a new GridColumnDetails gets its data
                // type, binding, name, width and flags, and AddColumnToGrid appends it. The order
                // of these blocks is therefore the left-to-right order of the grid's columns.
                GridColumnDetails objCheckBoxSelect = new GridColumnDetails();
                // This is one of two check-state columns in the grid. The other, colSavedRecord
                // near the end, is always hidden, so this is the only tick box the user sees.
                objCheckBoxSelect.DataType = ColumnDataType.CheckStateColumn;
                objCheckBoxSelect.ColumnType = GridColumnType.Checkbox;
                // The select check column is the only editable selection control. Its width is
                // part of the visible total used to size the window.
                objCheckBoxSelect.HeaderText = GlobalPref.GetResourceValueResx("colSelect");
                // The column binds to the Select member of each bound bill, so a ticked row can be
                // read back from the bill data rather than from the grid.
                objCheckBoxSelect.DataPropertyname = "Select";
                objCheckBoxSelect.Name = "colSelect";
                objCheckBoxSelect.Hidden = false;
                // The select column never sets Hidden to true, so its 40 always counts in the
                // visible-width sum that sizes the window.
                objCheckBoxSelect.Width = 40;
                fgAdjustment.AddColumnToGrid(objCheckBoxSelect);
                dPopUpWidth += 40;

                // iCode through iAPTag are hidden numeric values bound by the same names. None of
                // them sets a width, and because they are hidden none of them adds to the window
                // width, but each bound row still carries them.
                GridColumnDetails objColumnCode = new GridColumnDetails();
                objColumnCode.DataType = ColumnDataType.NumericColumn;
                objColumnCode.HeaderText = GlobalPref.GetResourceValueResx("colCode");
                objColumnCode.DataPropertyname = "iCode";
                objColumnCode.Name = "iCode";
                objColumnCode.Hidden = true;
                fgAdjustment.AddColumnToGrid(objColumnCode);

                // The header comes from colRefID, but the Name and the binding are both iBodyId,
                // so any lookup of this column by name has to use iBodyId.
                GridColumnDetails objColumRefID = new GridColumnDetails();
                objColumRefID.DataType = ColumnDataType.NumericColumn;
                objColumRefID.HeaderText = GlobalPref.GetResourceValueResx("colRefID");
                objColumRefID.DataPropertyname = "iBodyId";
                objColumRefID.Name = "iBodyId";
                objColumRefID.Hidden = true;
                fgAdjustment.AddColumnToGrid(objColumRefID);

                // Unlike the neighbouring ID columns, iRef is typed as a DoubleColumn rather than
                // a NumericColumn. Anything that reads this cell should expect that data type.
                GridColumnDetails objColumRefNo = new GridColumnDetails();
                objColumRefNo.DataType = ColumnDataType.DoubleColumn;
                objColumRefNo.HeaderText = GlobalPref.GetResourceValueResx("colRef");
                objColumRefNo.DataPropertyname = "iRef";
                objColumRefNo.Name = "iRef";
                objColumRefNo.Hidden = true;
                fgAdjustment.AddColumnToGrid(objColumRefNo);

                GridColumnDetails objColumRefType = new GridColumnDetails();
                objColumRefType.DataType = ColumnDataType.IntegerColumn;
                objColumRefType.HeaderText = GlobalPref.GetResourceValueResx("colRefType");
                objColumRefType.DataPropertyname = "iRefType";
                objColumRefType.Name = "iRefType";
                objColumRefType.Hidden = true;
                fgAdjustment.AddColumnToGrid(objColumRefType);

                // iARTag and iAPTag form a pair of hidden numeric columns, each bound to the
                // member of the same name. They are configured identically apart from their names.
                GridColumnDetails objColumARTag = new GridColumnDetails();
                objColumARTag.DataType = ColumnDataType.NumericColumn;
                objColumARTag.HeaderText = GlobalPref.GetResourceValueResx("colARTag");
                objColumARTag.DataPropertyname = "iARTag";
                objColumARTag.Name = "iARTag";
                objColumARTag.Hidden = true;
                objColumARTag.DataType = ColumnDataType.NumericColumn;
                fgAdjustment.AddColumnToGrid(objColumARTag);

                GridColumnDetails objColumAPTag = new GridColumnDetails();
                objColumAPTag.DataType = ColumnDataType.NumericColumn;
                objColumAPTag.HeaderText = GlobalPref.GetResourceValueResx("colAPTag");
                objColumAPTag.DataPropertyname = "iAPTag";
                objColumAPTag.Name = "iAPTag";
                objColumAPTag.Hidden = true;
                objColumAPTag.DataType = ColumnDataType.NumericColumn;
                fgAdjustment.AddColumnToGrid(objColumAPTag);

                // sReference is the first visible text column after the check box. ReadOnly keeps
                // it display-only, and Sort lets the user reorder the bill rows by document
                // number.
                GridColumnDetails objDocNo = new GridColumnDetails();
                objDocNo.HeaderText = GlobalPref.GetResourceValueResx("colDocumentNo");
                objDocNo.DataPropertyname = "sReference";
                objDocNo.Name = "sReference";
                objDocNo.DataType = ColumnDataType.TextColumn;
                objDocNo.Width = 120;
                objDocNo.ReadOnly = true;
                objDocNo.Sort = true;
                fgAdjustment.AddColumnToGrid(objDocNo);
                dPopUpWidth += 120;
                // The flag starts as true, so the bill number column stays hidden unless the scan
                // below finds at least one bill with a bill number.
                bool bIsNotUsingBillNumber = true;

                //If any one of the Bill Nos for the opening balance bills are entered then Enable the Bill NO. Column
                if (m_lstPendingBills.Count > 0)
                {
                    // The loop does not stop at the first match. It scans every row, and a single
                    // non-empty sBillNo shows the column for all rows. For example, three bills
                    // whose numbers are empty, empty and filled leave the flag false. A null
                    // m_lstPendingBills throws on the Count check just above, and the catch shows
                    // the message before any later column is added.
                    for (int iRows = 0; iRows < m_lstPendingBills.Count; iRows++)
                    {
                        if (m_lstPendingBills[iRows].sBillNo != "")
                        {
                            bIsNotUsingBillNumber = false;
                        }
                    }
                }

                // Only the Hidden flag of the bill number column varies. Its width of 100 counts
                // toward the window only when the scan above has cleared the flag.
                GridColumnDetails objBillNo = new GridColumnDetails();
                objBillNo.HeaderText = GlobalPref.GetResourceValueResx("colBillNo");
                objBillNo.DataPropertyname = "sBillNo";
                objBillNo.Name = "sBillNo";
                objBillNo.DataType = ColumnDataType.TextColumn;
                objBillNo.Width = 100;
                objBillNo.ReadOnly = true;
                objBillNo.Sort = true;
                objBillNo.Hidden = bIsNotUsingBillNumber;
                fgAdjustment.AddColumnToGrid(objBillNo);
                dPopUpWidth += 100;

                // Both date columns pair the DateTime column type with a NumericColumn data type.
                // Both are read-only and sortable, and both are always visible, so their widths of
                // 85 and 65 always count toward the window.
                GridColumnDetails objDocDate = new GridColumnDetails();
                objDocDate.HeaderText = GlobalPref.GetResourceValueResx("colDocDate");
                objDocDate.DataPropertyname = "dDocDate";
                objDocDate.Name = "dDocDate";
                objDocDate.ColumnType = GridColumnType.DateTime;
                objDocDate.DataType = ColumnDataType.NumericColumn;
                objDocDate.ReadOnly = true;
                objDocDate.Width = 85;
                objDocDate.Sort = true;
                fgAdjustment.AddColumnToGrid(objDocDate);
                dPopUpWidth += 85;

                // The due date column is narrower than the document date column, 65 against 85.
                // Apart from the width and the bound member, the two are configured the same.
                GridColumnDetails objDueDate = new GridColumnDetails();
                objDueDate.HeaderText = GlobalPref.GetResourceValueResx("colDueDate");
                objDueDate.DataPropertyname = "dDueDate";
                objDueDate.Name = "dDueDate";
                objDueDate.ColumnType = GridColumnType.DateTime;
                objDueDate.DataType = ColumnDataType.NumericColumn;
                objDueDate.ReadOnly = true;
                objDueDate.Width = 65;
                objDueDate.Sort = true;
                fgAdjustment.AddColumnToGrid(objDueDate);
                dPopUpWidth += 65;

                // The header comes from the against-reference tag name instead of a resource
                // string. The column is hidden and only carries iTag.
                GridColumnDetails objColumnTag = new GridColumnDetails();
                // m_strAgainstRefTagName is used as the header as it stands, with no resource
                // lookup. A different tag name changes only the caption, not the binding or the
                // Name.
                objColumnTag.HeaderText = m_strAgainstRefTagName;
                objColumnTag.DataPropertyname = "iTag";
                objColumnTag.DataType = ColumnDataType.NumericColumn;
                objColumnTag.Name = "iTag";
                objColumnTag.Width = 90;
                objColumnTag.Hidden = true;
                objColumnTag.ReadOnly = true;
                fgAdjustment.AddColumnToGrid(objColumnTag);

                // iAccount and iProduct are hidden, read-only bound IDs. Only iProduct also sets
                // Customizable to false.
                GridColumnDetails objColumnAccount = new GridColumnDetails();
                objColumnAccount.HeaderText = GlobalPref.GetResourceValueResx("colAccount");
                objColumnAccount.DataPropertyname = "iAccount";
                objColumnAccount.DataType = ColumnDataType.NumericColumn;
                objColumnAccount.Name = "iAccount";
                objColumnAccount.Width = 90;
                objColumnAccount.Hidden = true;
                objColumnAccount.ReadOnly = true;
                fgAdjustment.AddColumnToGrid(objColumnAccount);

                GridColumnDetails objColumnProduct = new GridColumnDetails();
                objColumnProduct.HeaderText = GlobalPref.GetResourceValueResx("colProduct");
                objColumnProduct.DataPropertyname = "iProduct";
                objColumnProduct.DataType = ColumnDataType.NumericColumn;
                objColumnProduct.Name = "iProduct";
                objColumnProduct.Width = 90;
                objColumnProduct.ReadOnly = true;
                objColumnProduct.Hidden = true;
                objColumnProduct.Customizable = false;
                fgAdjustment.AddColumnToGrid(objColumnProduct);

                // The currency ID and the currency symbol columns share the colCurrency header.
                // Only sSymbol is visible, while iCurrencyId is hidden but bound, so each row
                // carries both the ID and the symbol.
                GridColumnDetails objColumnCurrencyId = new GridColumnDetails();
                objColumnCurrencyId.ColumnType = GridColumnType.TextBox;
                objColumnCurrencyId.DataPropertyname = "iCurrencyId";
                objColumnCurrencyId.DataType = ColumnDataType.NumericColumn;
                objColumnCurrencyId.Hidden = true;
                objColumnCurrencyId.HeaderText = GlobalPref.GetResourceValueResx("colCurrency");
                objColumnCurrencyId.Name = "iCurrencyId";
                objColumnCurrencyId.ReadOnly = true;
                objColumnCurrencyId.Width = 30;
                fgAdjustment.AddColumnToGrid(objColumnCurrencyId);

                GridColumnDetails objCurrency = new GridColumnDetails();
                objCurrency.HeaderText = GlobalPref.GetResourceValueResx("colCurrency");
                objCurrency.DataPropertyname = "sSymbol";
                objCurrency.Name = "sSymbol";
                objCurrency.DataType = ColumnDataType.TextColumn;
                objCurrency.Width = 40;
                objCurrency.ReadOnly = true;
                objCurrency.Sort = true;
                fgAdjustment.AddColumnToGrid(objCurrency);
                dPopUpWidth += 40;

                // iRoundingType, iNoOfDecimals and dGeneralRoundOff carry each bill's rounding
                // settings as hidden values. None of them sets a header text or a width.
                GridColumnDetails objColumnRoundingType = new GridColumnDetails();
                objColumnRoundingType.DataType = ColumnDataType.IntegerColumn;
                objColumnRoundingType.DataPropertyname = "iRoundingType";
                objColumnRoundingType.Name = "iRoundingType";
                objColumnRoundingType.Hidden = true;
                fgAdjustment.AddColumnToGrid(objColumnRoundingType);

                GridColumnDetails objColumnNoOfDecimals = new GridColumnDetails();
                objColumnNoOfDecimals.DataType = ColumnDataType.IntegerColumn;
                objColumnNoOfDecimals.DataPropertyname = "iNoOfDecimals";
                objColumnNoOfDecimals.Name = "iNoOfDecimals";
                objColumnNoOfDecimals.Hidden = true;
                fgAdjustment.AddColumnToGrid(objColumnNoOfDecimals);

                GridColumnDetails objColumnGeneralRoundOff = new GridColumnDetails();
                objColumnGeneralRoundOff.DataType = ColumnDataType.DecimalColumn;
                objColumnGeneralRoundOff.DataPropertyname = "dGeneralRoundOff";
                objColumnGeneralRoundOff.Name = "dGeneralRoundOff";
                objColumnGeneralRoundOff.Hidden = true;
                // Base-currency amounts use the shared decimal precision setting. Conversion rates
                // use 10 decimals, and local-currency amounts use m_iLocalPrecision.
                objColumnGeneralRoundOff.Precision = DecimalPrecisionVal.GetDecimalPrescison();
                fgAdjustment.AddColumnToGrid(objColumnGeneralRoundOff);

                #region ADJ_COLS
                // This region holds the amount columns. Their names share the prefixes mBATD,
                // mBAID, mAAID and mAAdID, mostly in conversion-rate, base or invoice, and
                // local-currency variants. They are bound under those exact names, so any rename
                // has to match the bill data members.
                GridColumnDetails objColumnBATDConversionRate = new GridColumnDetails();
                objColumnBATDConversionRate.DataType = ColumnDataType.DecimalColumn;
                objColumnBATDConversionRate.HeaderText = GlobalPref.GetResourceValueResx("colConvRate");
                objColumnBATDConversionRate.DataPropertyname = "mBATDConversionRate";
                objColumnBATDConversionRate.Width = 90;
                objColumnBATDConversionRate.ColumnType = GridColumnType.NumericTextBox;
                objColumnBATDConversionRate.ReadOnly = true;
                objColumnBATDConversionRate.Name = "mBATDConversionRate";
                // Conversion rates keep 10 decimals, so rounding the rate does not change the
                // amounts derived from it.
                objColumnBATDConversionRate.Precision = 10;
                objColumnBATDConversionRate.Hidden = true;
                fgAdjustment.AddColumnToGrid(objColumnBATDConversionRate);

                // ShowTotal marks this column for the totals that RefreshTotals recomputes after
                // binding. Its values are rounded to m_iPrecision, not to the shared setting.
                GridColumnDetails objColumnOriginalAmountTC = new GridColumnDetails();
                objColumnOriginalAmountTC.DataType = ColumnDataType.DecimalColumn;
                objColumnOriginalAmountTC.HeaderText = GlobalPref.GetResourceValueResx("colOriginalAmt");
                objColumnOriginalAmountTC.DataPropertyname = "OriginalAmountTC";
                objColumnOriginalAmountTC.Width = 80;
                objColumnOriginalAmountTC.ColumnType = GridColumnType.NumericTextBox;
                objColumnOriginalAmountTC.ReadOnly = true;
                objColumnOriginalAmountTC.Name = "OriginalAmountTC";
                objColumnOriginalAmountTC.ShowTotal = true;
                // The original and balance amounts each come as a pair: one column in the
                // transaction or invoice currency (precision m_iPrecision) and one in the default
                // currency (the decimal precision setting). bMaintainInInvoiceCurrency picks which
                // column of each pair is visible.
                objColumnOriginalAmountTC.Hidden = !bMaintainInInvoiceCurrency;
                objColumnOriginalAmountTC.Precision = m_iPrecision;
                objColumnOriginalAmountTC.ColumnAlignment = Common.DataStructs.ColumnAlignment.AlignRight;
                dPopUpWidth = dPopUpWidth + Convert.ToInt16(bMaintainInInvoiceCurrency) == 0 ? 0 : 35;
                fgAdjustment.AddColumnToGrid(objColumnOriginalAmountTC);

                // objColumnZ is the default-currency partner of OriginalAmountTC. Its Hidden value
                // is the exact opposite of the one set above, so exactly one original-amount
                // column is visible in either mode.
                GridColumnDetails objColumnZ = new GridColumnDetails();
                objColumnZ.DataType = ColumnDataType.DecimalColumn;
                // The default currency symbol is added to the header to tell this column apart
                // from the invoice-currency one, which shares the same caption.
                objColumnZ.HeaderText = GlobalPref.GetResourceValueResx("colOriginalAmt") + " (" + m_objBillFilter.DefaultCurrency.Symbol + ")";
                objColumnZ.DataPropertyname = "OriginalAmount";
                objColumnZ.Width = 90;
                objColumnZ.ColumnType = GridColumnType.NumericTextBox;
                objColumnZ.ReadOnly = true;
                objColumnZ.Name = "OriginalAmount";
                objColumnZ.ShowTotal = true;
                objColumnZ.Hidden = bMaintainInInvoiceCurrency;
                objColumnZ.ColumnAlignment = Common.DataStructs.ColumnAlignment.AlignRight;
                objColumnZ.Precision = DecimalPrecisionVal.GetDecimalPrescison();
                fgAdjustment.AddColumnToGrid(objColumnZ);
                dPopUpWidth += 90;

                // mBATDBillCurrency is the invoice-currency balance column. It never sets
                // ShowTotal, so, unlike the default-currency balance columns, it takes no part in
                // the totals.
                GridColumnDetails objColumnBATDBillCurrency = new GridColumnDetails();
                objColumnBATDBillCurrency.DataType = ColumnDataType.DecimalColumn;
                objColumnBATDBillCurrency.HeaderText = GlobalPref.GetResourceValueResx("colBalanceAmount");
                objColumnBATDBillCurrency.DataPropertyname = "mBATDBillCurrency";
                objColumnBATDBillCurrency.Width = 100;
                objColumnBATDBillCurrency.ColumnType = GridColumnType.NumericTextBox;
                objColumnBATDBillCurrency.ReadOnly = true;
                objColumnBATDBillCurrency.Name = "mBATDBillCurrency";
                objColumnBATDBillCurrency.Precision = m_iPrecision;
                objColumnBATDBillCurrency.Hidden = !bMaintainInInvoiceCurrency;
                objColumnBATDBillCurrency.ColumnAlignment = Common.DataStructs.ColumnAlignment.AlignRight;
                dPopUpWidth = dPopUpWidth + Convert.ToInt16(bMaintainInInvoiceCurrency) == 0 ? 0 : 100;
                fgAdjustment.AddColumnToGrid(objColumnBATDBillCurrency);

                // mBATDBaseCurrency is hidden in every mode. It is still bound and marked
                // ShowTotal, so each row carries the value even though it is never displayed.
                GridColumnDetails objColumnBATDBaseCurrency = new GridColumnDetails();
                objColumnBATDBaseCurrency.DataType = ColumnDataType.DecimalColumn;
                objColumnBATDBaseCurrency.HeaderText = GlobalPref.GetResourceValueResx("colBalanceAmount") + " (" + m_objBillFilter.DefaultCurrency.Symbol + ")";
                objColumnBATDBaseCurrency.DataPropertyname = "mBATDBaseCurrency";
                objColumnBATDBaseCurrency.Width = 100;
                objColumnBATDBaseCurrency.ColumnType = GridColumnType.NumericTextBox;
                objColumnBATDBaseCurrency.DataType = ColumnDataType.DecimalColumn;
                objColumnBATDBaseCurrency.ReadOnly = true;
                objColumnBATDBaseCurrency.Name = "mBATDBaseCurrency";
                objColumnBATDBaseCurrency.ShowTotal = true;
                objColumnBATDBaseCurrency.Hidden = true;
                objColumnBATDBaseCurrency.ColumnAlignment = Common.DataStructs.ColumnAlignment.AlignRight;
                objColumnBATDBaseCurrency.Precision = DecimalPrecisionVal.GetDecimalPrescison();
                fgAdjustment.AddColumnToGrid(objColumnBATDBaseCurrency);

                // This column has no DataPropertyname or Name and is always hidden. It only takes
                // up a position in the column order.
                GridColumnDetails objColumnLocal = new GridColumnDetails();
                objColumnLocal.ColumnType = GridColumnType.NumericTextBox;
                objColumnLocal.Hidden = true;
                objColumnLocal.DataType = ColumnDataType.NumericColumn;
                objColumnLocal.HeaderText = GlobalPref.GetResourceValueResx("colLocalCurrency");
                objColumnLocal.Width = 120;
                fgAdjustment.AddColumnToGrid(objColumnLocal);

                // The BATD local conversion rate and local amount columns are always hidden. They
                // are bound so that each row keeps its local-currency figures next to the
                // displayed ones.
                GridColumnDetails objColumnBATDLocalConversionRate = new GridColumnDetails();
                objColumnBATDLocalConversionRate.DataType = ColumnDataType.DecimalColumn;
                objColumnBATDLocalConversionRate.HeaderText = GlobalPref.GetResourceValueResx("colConvRate");
                objColumnBATDLocalConversionRate.DataPropertyname = "mBATDLocalConversionRate";
                objColumnBATDLocalConversionRate.Width = 150;
                objColumnBATDLocalConversionRate.ColumnType = GridColumnType.NumericTextBox;
                objColumnBATDLocalConversionRate.ReadOnly = true;
                objColumnBATDLocalConversionRate.Name = "mBATDLocalConversionRate";
                objColumnBATDLocalConversionRate.Hidden = true;
                objColumnBATDLocalConversionRate.Precision = 10;//LOCAL
                objColumnBATDLocalConversionRate.ColumnAlignment = Common.DataStructs.ColumnAlignment.AlignRight;
                fgAdjustment.AddColumnToGrid(objColumnBATDLocalConversionRate);

                GridColumnDetails objColumnBATDLocalCurrency = new GridColumnDetails();
                objColumnBATDLocalCurrency.DataType = ColumnDataType.DecimalColumn;
                objColumnBATDLocalCurrency.HeaderText = GlobalPref.GetResourceValueResx("colLocalCurrency");
                objColumnBATDLocalCurrency.DataPropertyname = "mBATDLocalCurrency";
                objColumnBATDLocalCurrency.Width = 150;
                objColumnBATDLocalCurrency.ColumnType = GridColumnType.NumericTextBox;
                objColumnBATDLocalCurrency.ReadOnly = true;
                objColumnBATDLocalCurrency.Name = "mBATDLocalCurrency";
                objColumnBATDLocalCurrency.ShowTotal = true;
                objColumnBATDLocalCurrency.Hidden = true;
                objColumnBATDLocalCurrency.ColumnAlignment = Common.DataStructs.ColumnAlignment.AlignRight;
                // Local-currency amounts use their own precision, m_iLocalPrecision, which is
                // separate from the invoice and base precisions.
                objColumnBATDLocalCurrency.Precision = m_iLocalPrecision;
                fgAdjustment.AddColumnToGrid(objColumnBATDLocalCurrency);

                GridColumnDetails objColumnBAIDConversionRate = new GridColumnDetails();
                objColumnBAIDConversionRate.DataType = ColumnDataType.DecimalColumn;
                objColumnBAIDConversionRate.HeaderText = GlobalPref.GetResourceValueResx("colConvRate");
                objColumnBAIDConversionRate.DataPropertyname = "mBAIDConversionRate";
                objColumnBAIDConversionRate.Width = 90;
                objColumnBAIDConversionRate.ColumnType = GridColumnType.NumericTextBox;
                objColumnBAIDConversionRate.ReadOnly = true;
                objColumnBAIDConversionRate.Name = "mBAIDConversionRate";
                objColumnBAIDConversionRate.Precision = 10;
                objColumnBAIDConversionRate.Hidden = true;
                objColumnBAIDConversionRate.ColumnAlignment = Common.DataStructs.ColumnAlignment.AlignRight;
                fgAdjustment.AddColumnToGrid(objColumnBAIDConversionRate);

                GridColumnDetails objColumnBAIDInvoiceCurrency = new GridColumnDetails();
                objColumnBAIDInvoiceCurrency.DataType = ColumnDataType.DecimalColumn;
                objColumnBAIDInvoiceCurrency.HeaderText = GlobalPref.GetResourceValueResx("colBalanceAmount") + " (" + m_objBillFilter.DefaultCurrency.Symbol + ")";

                objColumnBAIDInvoiceCurrency.DataPropertyname = "mBAIDInvoiceCurrency";
                objColumnBAIDInvoiceCurrency.Width = 115;
                objColumnBAIDInvoiceCurrency.ColumnType = GridColumnType.NumericTextBox;
                objColumnBAIDInvoiceCurrency.ReadOnly = true;
                objColumnBAIDInvoiceCurrency.ShowTotal = true;
                objColumnBAIDInvoiceCurrency.Name = "mBAIDInvoiceCurrency";
                objColumnBAIDInvoiceCurrency.Precision = DecimalPrecisionVal.GetDecimalPrescison(); // decimal precision for all amount related columns.
                // This is the default-currency balance column shown when amounts are not kept in
                // invoice currency. It can be sorted, unlike the invoice-currency balance column.
                objColumnBAIDInvoiceCurrency.Hidden = bMaintainInInvoiceCurrency;
                objColumnBAIDInvoiceCurrency.ColumnAlignment = Common.DataStructs.ColumnAlignment.AlignRight;
                objColumnBAIDInvoiceCurrency.Sort = true;
                dPopUpWidth = dPopUpWidth + Convert.ToInt16(bMaintainInInvoiceCurrency) == 0 ? 115 : 0;
                fgAdjustment.AddColumnToGrid(objColumnBAIDInvoiceCurrency);

                // The BAID local rate and local amount columns mirror the BATD local pair: both
                // are always hidden, the rate uses 10 decimals and the amount uses
                // m_iLocalPrecision.
                GridColumnDetails objColumnBAIDLocalConversionRate = new GridColumnDetails();
                objColumnBAIDLocalConversionRate.DataType = ColumnDataType.DecimalColumn;
                objColumnBAIDLocalConversionRate.HeaderText = GlobalPref.GetResourceValueResx("colConvRate");
                objColumnBAIDLocalConversionRate.DataPropertyname = "mBAIDLocalConversionRate";
                objColumnBAIDLocalConversionRate.Width = 150;
                objColumnBAIDLocalConversionRate.ColumnType = GridColumnType.NumericTextBox;
                objColumnBAIDLocalConversionRate.ReadOnly = true;
                objColumnBAIDLocalConversionRate.Name = "mBAIDLocalConversionRate";
                objColumnBAIDLocalConversionRate.ColumnAlignment = Common.DataStructs.ColumnAlignment.AlignRight;
                objColumnBAIDLocalConversionRate.Hidden = true;
                objColumnBAIDLocalConversionRate.Precision = 10;
                fgAdjustment.AddColumnToGrid(objColumnBAIDLocalConversionRate);

                GridColumnDetails objColumnBAIDLocalCurrency = new GridColumnDetails();
                objColumnBAIDLocalCurrency.DataType = ColumnDataType.DecimalColumn;
                objColumnBAIDLocalCurrency.HeaderText = GlobalPref.GetResourceValueResx("colLocalCurrency");
                objColumnBAIDLocalCurrency.DataPropertyname = "mBAIDLocalCurrency";
                objColumnBAIDLocalCurrency.Width = 150;
                objColumnBAIDLocalCurrency.ColumnType = GridColumnType.NumericTextBox;
                objColumnBAIDLocalCurrency.ReadOnly = true;
                objColumnBAIDLocalCurrency.Name = "mBAIDLocalCurrency";
                objColumnBAIDLocalCurrency.ShowTotal = true;
                objColumnBAIDLocalCurrency.Hidden = true;
                objColumnBAIDLocalCurrency.ColumnAlignment = Common.DataStructs.ColumnAlignment.AlignRight;
                objColumnBAIDLocalCurrency.Precision = m_iLocalPrecision;
                fgAdjustment.AddColumnToGrid(objColumnBAIDLocalCurrency);

                // The adjustment amount columns below are the only numeric columns that can be
                // edited. Which one is editable depends on bMaintainInInvoiceCurrency, and which
                // set is visible depends on cboAdjustBills.Tag.
                GridColumnDetails objColumnAAIDBaseCurrency = new GridColumnDetails();
                objColumnAAIDBaseCurrency.DataType = ColumnDataType.DecimalColumn;

                // The currency symbol is added to the header unless only the base currency is used
                // and amounts are not kept in invoice currency. In that case the plain caption is
                // used.
                if (!m_bBaseCurrencyOnly || bMaintainInInvoiceCurrency)
                {
                    // For example, when m_bBaseCurrencyOnly is false, the symbol is always added.
                    // When it is true, the symbol is added only in invoice-currency mode, where
                    // this column is hidden anyway, so a visible header then has no symbol.
                    objColumnAAIDBaseCurrency.HeaderText = GlobalPref.GetResourceValueResx("colAdjustmentAmount") + " (" + m_objBillFilter.DefaultCurrency.Symbol + ")";
                }
                else
                {
                    objColumnAAIDBaseCurrency.HeaderText = GlobalPref.GetResourceValueResx("colAdjustmentAmount");
                }

                objColumnAAIDBaseCurrency.DataPropertyname = "mAAIDBaseCurrency";
                objColumnAAIDBaseCurrency.Width = 110;
                objColumnAAIDBaseCurrency.ColumnType = GridColumnType.NumericTextBox;
                // For SI documents, we'll be allowing to edit the adjustment amount
                objColumnAAIDBaseCurrency.ReadOnly = bMaintainInInvoiceCurrency;
                objColumnAAIDBaseCurrency.ShowTotal = true;
                // In invoice-currency mode this base column is both read-only and hidden, which
                // leaves mAAIDInvoiceCurrency below as the only editable adjustment amount for
                // this set.
                objColumnAAIDBaseCurrency.Hidden = bMaintainInInvoiceCurrency;
                objColumnAAIDBaseCurrency.Precision = DecimalPrecisionVal.GetDecimalPrescison();
                objColumnAAIDBaseCurrency.ColumnAlignment = Common.DataStructs.ColumnAlignment.AlignRight;
                objColumnAAIDBaseCurrency.Name = "mAAIDBaseCurrency";
                // Convert.ToInt16 turns a null Tag into 0, so a combo without a tag is treated as
                // the payment case. When the tag is 1 (receipt), the mAAID adjustment columns are
                // hidden and the mAAdID columns further down are shown. A tag of 0 does the
                // reverse.
                if (Convert.ToInt16(cboAdjustBills.Tag) == 1) //adding receipt
                {
                    // This overrides the mode-based Hidden value set above, so for a receipt this
                    // column stays hidden whatever bMaintainInInvoiceCurrency is.
                    objColumnAAIDBaseCurrency.Hidden = true;
                }
                else
                {
                    dPopUpWidth = dPopUpWidth + Convert.ToInt16(bMaintainInInvoiceCurrency) == 1 ? 0 : 100;
                }
                fgAdjustment.AddColumnToGrid(objColumnAAIDBaseCurrency);

                GridColumnDetails objColumnAAIDInvoiceCurrency = new GridColumnDetails();
                objColumnAAIDInvoiceCurrency.DataType = ColumnDataType.DecimalColumn;
                // This invoice-currency column is the editable partner in invoice-currency mode.
                // Its ReadOnly and Hidden flags both equal !bMaintainInInvoiceCurrency, and
                // ShowTotal is false, so it never adds to the totals.
                objColumnAAIDInvoiceCurrency.HeaderText = GlobalPref.GetResourceValueResx("colAdjustmentAmount");
                objColumnAAIDInvoiceCurrency.DataPropertyname = "mAAIDInvoiceCurrency";
                objColumnAAIDInvoiceCurrency.Width = 90;
                objColumnAAIDInvoiceCurrency.ColumnType = GridColumnType.NumericTextBox;
                // For SI documents, we'll be allowing to edit the adjustment amount
                objColumnAAIDInvoiceCurrency.ReadOnly = !bMaintainInInvoiceCurrency;
                objColumnAAIDInvoiceCurrency.ShowTotal = false;
                objColumnAAIDInvoiceCurrency.Name = "mAAIDInvoiceCurrency";
                objColumnAAIDInvoiceCurrency.Precision = m_iPrecision;
                objColumnAAIDInvoiceCurrency.Hidden = !bMaintainInInvoiceCurrency;
                objColumnAAIDInvoiceCurrency.ColumnAlignment = Common.DataStructs.ColumnAlignment.AlignRight;

                if (Convert.ToInt16(cboAdjustBills.Tag) == 1) //adding receipt
                {
                    // As with the base column, a Tag of 1 hides this column in both modes, after
                    // the mode-based value has been set.
                    objColumnAAIDInvoiceCurrency.Hidden = true;
                }
                fgAdjustment.AddColumnToGrid(objColumnAAIDInvoiceCurrency);
                dPopUpWidth = dPopUpWidth + Convert.ToInt16(bMaintainInInvoiceCurrency) == 0 ? 0 : 90;

                // The AAID local-currency amount is always hidden and read-only. It is marked
                // ShowTotal and rounded to m_iLocalPrecision, like the other local amount columns.
                GridColumnDetails objColumnAAIDLocalCurrency = new GridColumnDetails();
                objColumnAAIDLocalCurrency.DataType = ColumnDataType.DecimalColumn;
                objColumnAAIDLocalCurrency.HeaderText = GlobalPref.GetResourceValueResx("colLocalCurrency");
                objColumnAAIDLocalCurrency.DataPropertyname = "mAAIDLocalCurrency";
                objColumnAAIDLocalCurrency.Width = 150;
                objColumnAAIDLocalCurrency.ColumnType = GridColumnType.NumericTextBox;
                objColumnAAIDLocalCurrency.ReadOnly = true;
                objColumnAAIDLocalCurrency.Name = "mAAIDLocalCurrency";
                objColumnAAIDLocalCurrency.ShowTotal = true;
                objColumnAAIDLocalCurrency.Hidden = true;
                objColumnAAIDLocalCurrency.Precision = m_iLocalPrecision;
                objColumnAAIDLocalCurrency.ColumnAlignment = Common.DataStructs.ColumnAlignment.AlignRight;
                fgAdjustment.AddColumnToGrid(objColumnAAIDLocalCurrency);

                // mAAdIDBaseCurrency has the same width, precision, ReadOnly and Hidden rules as
                // mAAIDBaseCurrency, except that its header always carries the symbol. The two
                // sets differ only in which Tag value hides them.
                GridColumnDetails objColumnAAdIDBaseCurrency = new GridColumnDetails();
                objColumnAAdIDBaseCurrency.DataType = ColumnDataType.DecimalColumn;
                objColumnAAdIDBaseCurrency.HeaderText = GlobalPref.GetResourceValueResx("colAdjustmentAmount") + " (" + m_objBillFilter.DefaultCurrency.Symbol + ")";
                objColumnAAdIDBaseCurrency.DataPropertyname = "mAAdIDBaseCurrency";
                objColumnAAdIDBaseCurrency.Width = 110;
                objColumnAAdIDBaseCurrency.ColumnType = GridColumnType.NumericTextBox;
                // For SI documents, we'll be allowing to edit the adjustment amount
                objColumnAAdIDBaseCurrency.ReadOnly = bMaintainInInvoiceCurrency;
                objColumnAAdIDBaseCurrency.ShowTotal = true;
                objColumnAAdIDBaseCurrency.Precision = DecimalPrecisionVal.GetDecimalPrescison();
                objColumnAAdIDBaseCurrency.Hidden = bMaintainInInvoiceCurrency;
                objColumnAAdIDBaseCurrency.Name = "mAAdIDBaseCurrency";
                objColumnAAdIDBaseCurrency.ColumnAlignment = Common.DataStructs.ColumnAlignment.AlignRight;
                // This mirrors the receipt check above. For a payment (tag 0), the mAAdID base and
                // invoice adjustment columns are hidden, so only one set of adjustment columns is
                // ever visible for tags 0 and 1.
                if (Convert.ToInt16(cboAdjustBills.Tag) == 0) //adding payment
                {
                    // For example, with Tag 0 and bMaintainInInvoiceCurrency false,
                    // mAAIDBaseCurrency stays visible and editable while this column is hidden;
                    // with Tag 1 the two swap roles. A Tag value other than 0 or 1 hides neither
                    // set through these checks, so both follow only the mode.
                    objColumnAAdIDBaseCurrency.Hidden = true;
                }
                else
                {
                    dPopUpWidth += 100;
                }
                fgAdjustment.AddColumnToGrid(objColumnAAdIDBaseCurrency);

                GridColumnDetails objColumnAAdIDInvoiceCurrency = new GridColumnDetails();
                objColumnAAdIDInvoiceCurrency.DataType = ColumnDataType.DecimalColumn;

                // This receipt-side invoice-currency column mirrors mAAIDInvoiceCurrency: it is
                // editable and visible only in invoice-currency mode, has no total, and is hidden
                // outright when Tag is 0.
                objColumnAAdIDInvoiceCurrency.HeaderText = GlobalPref.GetResourceValueResx("colAdjustmentAmount");
                objColumnAAdIDInvoiceCurrency.DataPropertyname = "mAAdIDInvoiceCurrency";
                objColumnAAdIDInvoiceCurrency.Width = 110;
                objColumnAAdIDInvoiceCurrency.ColumnType = GridColumnType.NumericTextBox;
                // For SI documents, we'll be allowing to edit the adjustment amount
                objColumnAAdIDInvoiceCurrency.ReadOnly = !bMaintainInInvoiceCurrency;
                objColumnAAdIDInvoiceCurrency.Name = "mAAdIDInvoiceCurrency";
                objColumnAAdIDInvoiceCurrency.ShowTotal = false;
                objColumnAAdIDInvoiceCurrency.Precision = m_iPrecision;
                objColumnAAdIDInvoiceCurrency.Hidden = !bMaintainInInvoiceCurrency;

                objColumnAAdIDInvoiceCurrency.ColumnAlignment = Common.DataStructs.ColumnAlignment.AlignRight;
                if (Convert.ToInt16(cboAdjustBills.Tag) == 0) //adding payment
                {
                    objColumnAAdIDInvoiceCurrency.Hidden = true;
                }
                fgAdjustment.AddColumnToGrid(objColumnAAdIDInvoiceCurrency);

                // This is the local-currency amount of the mAAdID set. Like its mAAID counterpart,
                // it is always hidden and read-only, and it is rounded to m_iLocalPrecision.
                GridColumnDetails objColumnAAdIDLocalCurrency = new GridColumnDetails();
                objColumnAAdIDLocalCurrency.DataType = ColumnDataType.DecimalColumn;

                objColumnAAdIDLocalCurrency.HeaderText = GlobalPref.GetResourceValueResx("colLocalCurrency");
                objColumnAAdIDLocalCurrency.DataPropertyname = "mAAdIDLocalCurrency";
                objColumnAAdIDLocalCurrency.Width = 150;
                objColumnAAdIDLocalCurrency.ColumnType = GridColumnType.NumericTextBox;
                objColumnAAdIDLocalCurrency.ReadOnly = true;
                objColumnAAdIDLocalCurrency.Name = "mAAdIDLocalCurrency";
                objColumnAAdIDLocalCurrency.ShowTotal = true;
                objColumnAAdIDLocalCurrency.Precision = m_iLocalPrecision;
                objColumnAAdIDLocalCurrency.Hidden = true;
                objColumnAAdIDLocalCurrency.ColumnAlignment = Common.DataStructs.ColumnAlignment.AlignRight;
                fgAdjustment.AddColumnToGrid(objColumnAAdIDLocalCurrency);

                // mNativeCurrency is the only amount column in this region that is visible
                // whatever the mode or Tag. Its decimals follow the transaction currency rather
                // than m_iPrecision or the shared setting, so its width always counts toward the
                // window.
                GridColumnDetails objClmnNativeCurrency = new GridColumnDetails();
                objClmnNativeCurrency.DataType = ColumnDataType.DecimalColumn;

                objClmnNativeCurrency.HeaderText = GlobalPref.GetResourceValueResx("colmNativeCurrency");
                objClmnNativeCurrency.DataPropertyname = "mNativeCurrency";
                objClmnNativeCurrency.Width = 90;
                objClmnNativeCurrency.ColumnType = GridColumnType.NumericTextBox;
                objClmnNativeCurrency.ReadOnly = true;
                objClmnNativeCurrency.ShowTotal = true;
                objClmnNativeCurrency.Name = "mNativeCurrency";
                // The precision comes from the transaction currency's number of decimals. This
                // cast requires m_TransactionCurrency to be a DefaultCurrency; any other type
                // throws, and the catch below reports the error.
                objClmnNativeCurrency.Precision = ((DefaultCurrency)m_TransactionCurrency).NoofDecimals;
                objClmnNativeCurrency.Hidden = false;
                objClmnNativeCurrency.ColumnAlignment = Common.DataStructs.ColumnAlignment.AlignRight;
                fgAdjustment.AddColumnToGrid(objClmnNativeCurrency);

                // The exchange difference and the local exchange difference columns are always
                // hidden, but both are bound, marked ShowTotal and rounded with the shared decimal
                // precision.
                GridColumnDetails objClmnExchangeDifference = new GridColumnDetails();
                objClmnExchangeDifference.DataType = ColumnDataType.DecimalColumn;

                objClmnExchangeDifference.HeaderText = GlobalPref.GetResourceValueResx("colExchangeDifference");
                objClmnExchangeDifference.DataPropertyname = "mExchangeDifference";
                objClmnExchangeDifference.Width = 90;
                objClmnExchangeDifference.ColumnType = GridColumnType.NumericTextBox;
                objClmnExchangeDifference.ReadOnly = true;
                objClmnExchangeDifference.Name = "mExchangeDifference";
                objClmnExchangeDifference.ShowTotal = true;
                objClmnExchangeDifference.Precision = DecimalPrecisionVal.GetDecimalPrescison();
                objClmnExchangeDifference.Hidden = true;
                objClmnExchangeDifference.ColumnAlignment = Common.DataStructs.ColumnAlignment.AlignRight;
                fgAdjustment.AddColumnToGrid(objClmnExchangeDifference);

                GridColumnDetails objClmnLocalExcDiff = new GridColumnDetails();
                objClmnLocalExcDiff.DataType = ColumnDataType.DecimalColumn;
                objClmnLocalExcDiff.HeaderText = GlobalPref.GetResourceValueResx("colLocalExchangeDifference");
                objClmnLocalExcDiff.DataPropertyname = "mLocalExchangeDiff";
                objClmnLocalExcDiff.Width = 90;
                objClmnLocalExcDiff.ColumnType = GridColumnType.NumericTextBox;
                objClmnLocalExcDiff.ReadOnly = true;
                objClmnLocalExcDiff.Name = "mLocalExchangeDiff";
                objClmnLocalExcDiff.ShowTotal = true;
                objClmnLocalExcDiff.Hidden = true;
                objClmnLocalExcDiff.Precision = DecimalPrecisionVal.GetDecimalPrescison();
                objClmnLocalExcDiff.ColumnAlignment = Common.DataStructs.ColumnAlignment.AlignRight;
                fgAdjustment.AddColumnToGrid(objClmnLocalExcDiff);



                // Narration never sets ReadOnly, unlike the document number and bill number text
                // columns. It is the one text column meant for entry, and it is shown only under
                // the condition below.
                GridColumnDetails objColumnNarration = new GridColumnDetails();
                objColumnNarration.DataType = ColumnDataType.TextColumn;
                objColumnNarration.HeaderText = GlobalPref.GetResourceValueResx("colNarration");
                objColumnNarration.DataPropertyname = "sNarration";
                objColumnNarration.Width = 150;
                objColumnNarration.ColumnType = GridColumnType.TextBox;
                objColumnNarration.Name = "sNarration";
                // The narration column is visible only when narration entry is enabled. Otherwise
                // it stays in the grid but hidden, so it does not add to the width.
                if (!m_bEnterNarration)
                {
                    objColumnNarration.Hidden = true;
                }
                else
                {
                    dPopUpWidth += 150;
                }
                fgAdjustment.AddColumnToGrid(objColumnNarration);

                GridColumnDetails objColumnYearId = new GridColumnDetails();
                objColumnYearId.Hidden = true;
                objColumnYearId.DataType = ColumnDataType.IntegerColumn;
                objColumnYearId.HeaderText = GlobalPref.GetResourceValueResx("colYearId");
                objColumnYearId.DataPropertyname = "iYearId";
                objColumnYearId.Name = "iRefType";
                objColumnYearId.Hidden = true;
                fgAdjustment.AddColumnToGrid(objColumnYearId);

                GridColumnDetails objClmnDiscountPer = new GridColumnDetails();
                objClmnDiscountPer.DataType = ColumnDataType.DecimalColumn;

                objClmnDiscountPer.HeaderText = GlobalPref.GetResourceValueResx("colExchangeDifference");
                objClmnDiscountPer.DataPropertyname = "dDiscountPercentage";
                objClmnDiscountPer.Width = 90;
                objClmnDiscountPer.ColumnType = GridColumnType.NumericTextBox;
                objClmnDiscountPer.ReadOnly = true;
                objClmnDiscountPer.Name = "dDiscountPercentage";
                objClmnDiscountPer.ShowTotal = true;
                objClmnDiscountPer.Precision = DecimalPrecisionVal.GetDecimalPrescison();
                objClmnDiscountPer.Hidden = true;
                objClmnDiscountPer.ColumnAlignment = Common.DataStructs.ColumnAlignment.AlignRight;
                fgAdjustment.AddColumnToGrid(objClmnDiscountPer);

                //dActualDiscountAmount
                GridColumnDetails objClmnActDiscountAmount = new GridColumnDetails();
                // The discount, previous-adjusted and PT columns use literal header text rather
                // than resource keys, so their captions do not change with the loaded resource
                // language.
                objClmnActDiscountAmount.DataType = ColumnDataType.DecimalColumn;

                objClmnActDiscountAmount.HeaderText = "Eligible Discount";
                objClmnActDiscountAmount.DataPropertyname = "dActualDiscountAmount";
                objClmnActDiscountAmount.Width = 90;
                objClmnActDiscountAmount.ColumnType = GridColumnType.NumericTextBox;
                objClmnActDiscountAmount.ReadOnly = true;
                objClmnActDiscountAmount.Name = "dActualDiscountAmount";
                objClmnActDiscountAmount.ShowTotal = true;
                objClmnActDiscountAmount.Precision = DecimalPrecisionVal.GetDecimalPrescison();
                // The discount and PT amount columns come in pairs. The base column can be shown
                // only outside invoice-currency mode and the TC column only inside it. Within the
                // allowed mode, m_RemoveDiscountColumn decides whether the column is hidden.
                objClmnActDiscountAmount.Hidden = !bMaintainInInvoiceCurrency ? m_RemoveDiscountColumn : true;
                objClmnActDiscountAmount.ColumnAlignment = Common.DataStructs.ColumnAlignment.AlignRight;
                fgAdjustment.AddColumnToGrid(objClmnActDiscountAmount);

                GridColumnDetails objClmnActDiscountAmountTC = new GridColumnDetails();
                objClmnActDiscountAmountTC.DataType = ColumnDataType.DecimalColumn;

                objClmnActDiscountAmountTC.HeaderText = "Eligible Discount";
                objClmnActDiscountAmountTC.DataPropertyname = "dActualDiscountAmountTC";
                objClmnActDiscountAmountTC.Width = 90;
                objClmnActDiscountAmountTC.ColumnType = GridColumnType.NumericTextBox;
                objClmnActDiscountAmountTC.ReadOnly = true;
                objClmnActDiscountAmountTC.Name = "dActualDiscountAmountTC";
                objClmnActDiscountAmountTC.ShowTotal = true;
                objClmnActDiscountAmountTC.Precision = m_iPrecision;
                // This is the TC side of the eligible discount pair. It can be visible only when
                // bMaintainInInvoiceCurrency is set, and m_RemoveDiscountColumn still decides.
                objClmnActDiscountAmountTC.Hidden = bMaintainInInvoiceCurrency ? m_RemoveDiscountColumn : true;
                objClmnActDiscountAmountTC.ColumnAlignment = Common.DataStructs.ColumnAlignment.AlignRight;
                fgAdjustment.AddColumnToGrid(objClmnActDiscountAmountTC);


                GridColumnDetails objClmntAmount = new GridColumnDetails();
                objClmntAmount.DataType = ColumnDataType.DecimalColumn;

                objClmntAmount.HeaderText = "Actual Discount";
                objClmntAmount.DataPropertyname = "dDiscountAmount";
                objClmntAmount.Width = 90;
                objClmntAmount.ColumnType = GridColumnType.NumericTextBox;
                objClmntAmount.ReadOnly = true;
                objClmntAmount.Name = "dDiscountAmount";
                objClmntAmount.ShowTotal = true;
                objClmntAmount.Precision = DecimalPrecisionVal.GetDecimalPrescison();
                // For example, with bMaintainInInvoiceCurrency false and m_RemoveDiscountColumn
                // false, dDiscountAmount is shown and dDiscountAmountTC is hidden. With
                // m_RemoveDiscountColumn true, both are hidden. In invoice-currency mode, the TC
                // column takes over the same rule.
                objClmntAmount.Hidden = !bMaintainInInvoiceCurrency ? m_RemoveDiscountColumn : true;
                objClmntAmount.Sort = true;
                objClmntAmount.ColumnAlignment = Common.DataStructs.ColumnAlignment.AlignRight;
                fgAdjustment.AddColumnToGrid(objClmntAmount);

                GridColumnDetails objClmntAmountTC = new GridColumnDetails();
                objClmntAmountTC.DataType = ColumnDataType.DecimalColumn;

                objClmntAmountTC.HeaderText = "Actual Discount";
                objClmntAmountTC.DataPropertyname = "dDiscountAmountTC";
                objClmntAmountTC.Width = 90;
                objClmntAmountTC.ColumnType = GridColumnType.NumericTextBox;
                objClmntAmountTC.ReadOnly = true;
                objClmntAmountTC.Name = "dDiscountAmountTC";
                objClmntAmountTC.ShowTotal = true;
                objClmntAmountTC.Precision = m_iPrecision;
                objClmntAmountTC.Hidden = bMaintainInInvoiceCurrency ? m_RemoveDiscountColumn : true;
                objClmntAmountTC.Sort = true;
                objClmntAmountTC.ColumnAlignment = Common.DataStructs.ColumnAlignment.AlignRight;
                fgAdjustment.AddColumnToGrid(objClmntAmountTC);


                // iPayAccountId is a hidden numeric ID whose header is its own property name.
                // Precision 0 keeps it whole, and it is also marked for totals and sorting.
                GridColumnDetails objColUserPayAccId = new GridColumnDetails();
                objColUserPayAccId.DataType = ColumnDataType.NumericColumn;
                objColUserPayAccId.HeaderText = "iPayAccountId";
                objColUserPayAccId.DataPropertyname = "iPayAccountId";
                objColUserPayAccId.Width = 90;
                objColUserPayAccId.ColumnType = GridColumnType.NumericTextBox;
                objColUserPayAccId.ReadOnly = true;
                objColUserPayAccId.Name = "iPayAccountId";

                objColUserPayAccId.ShowTotal = true;
                objColUserPayAccId.Precision = 0;
                objColUserPayAccId.Hidden = true;
                objColUserPayAccId.Sort = true;
                fgAdjustment.AddColumnToGrid(objColUserPayAccId);

                // The previous-adjusted columns are read-only and have ShowTotal false, unlike the
                // discount and PT columns around them, so they add nothing to the totals row.
                GridColumnDetails objClmntPreviousAdjustedAmount = new GridColumnDetails();
                objClmntPreviousAdjustedAmount.DataType = ColumnDataType.DecimalColumn;

                objClmntPreviousAdjustedAmount.HeaderText = "Previous Adjusted Amount";
                objClmntPreviousAdjustedAmount.DataPropertyname = "dPreviousAdjustedAmount";
                objClmntPreviousAdjustedAmount.Width = 90;
                objClmntPreviousAdjustedAmount.ColumnType = GridColumnType.NumericTextBox;
                objClmntPreviousAdjustedAmount.ReadOnly = true;
                objClmntPreviousAdjustedAmount.Name = "dPreviousAdjustedAmount";
                objClmntPreviousAdjustedAmount.ShowTotal = false;
                objClmntPreviousAdjustedAmount.Precision = DecimalPrecisionVal.GetDecimalPrescison();
                // Previous adjusted amounts follow the same mode split, but m_RemoveDiscountColumn
                // does not affect them. Exactly one of the two columns is always visible.
                objClmntPreviousAdjustedAmount.Hidden = bMaintainInInvoiceCurrency;
                objClmntPreviousAdjustedAmount.Sort = true;
                objClmntPreviousAdjustedAmount.ColumnAlignment = Common.DataStructs.ColumnAlignment.AlignRight;
                fgAdjustment.AddColumnToGrid(objClmntPreviousAdjustedAmount);

                GridColumnDetails objClmntPreviousAdjustedAmountTC = new GridColumnDetails();
                objClmntPreviousAdjustedAmountTC.DataType = ColumnDataType.DecimalColumn;

                objClmntPreviousAdjustedAmountTC.HeaderText = "Previous Adjusted Amount";
                objClmntPreviousAdjustedAmountTC.DataPropertyname = "dPreviousAdjustedAmountTC";
                objClmntPreviousAdjustedAmountTC.Width = 90;
                objClmntPreviousAdjustedAmountTC.ColumnType = GridColumnType.NumericTextBox;
                objClmntPreviousAdjustedAmountTC.ReadOnly = true;
                objClmntPreviousAdjustedAmountTC.Name = "dPreviousAdjustedAmountTC";
                objClmntPreviousAdjustedAmountTC.ShowTotal = false;
                objClmntPreviousAdjustedAmountTC.Precision = m_iPrecision;
                objClmntPreviousAdjustedAmountTC.Hidden = !bMaintainInInvoiceCurrency;
                objClmntPreviousAdjustedAmountTC.Sort = true;
                objClmntPreviousAdjustedAmountTC.ColumnAlignment = Common.DataStructs.ColumnAlignment.AlignRight;
                fgAdjustment.AddColumnToGrid(objClmntPreviousAdjustedAmountTC);

                // This is a hidden check column bound to SavedRecord. It stays in the data so rows
                // that were already saved can be told apart without showing the flag.
                GridColumnDetails objColumnHidden = new GridColumnDetails();
                objColumnHidden.DataType = ColumnDataType.CheckStateColumn;
                objColumnHidden.ColumnType = GridColumnType.Checkbox;
                objColumnHidden.HeaderText = "SavedRecord";
                objColumnHidden.DataPropertyname = "SavedRecord";
                objColumnHidden.Name = "colSavedRecord";
                objColumnHidden.Hidden = true;
                objColumnHidden.Width = 40;
                fgAdjustment.AddColumnToGrid(objColumnHidden);

                // The PT amount columns follow the same base/TC split as the discount columns, so
                // m_RemoveDiscountColumn hides them too. Only the base column sets Sort.
                GridColumnDetails objClmntPTOnAmt = new GridColumnDetails();
                objClmntPTOnAmt.DataType = ColumnDataType.DecimalColumn;

                objClmntPTOnAmt.HeaderText = "PT Amount";
                objClmntPTOnAmt.DataPropertyname = "mApplyPTOnAmt";
                objClmntPTOnAmt.Width = 90;
                objClmntPTOnAmt.ColumnType = GridColumnType.NumericTextBox;
                objClmntPTOnAmt.ReadOnly = true;
                objClmntPTOnAmt.Name = "mApplyPTOnAmt";
                objClmntPTOnAmt.ShowTotal = true;
                objClmntPTOnAmt.Precision = DecimalPrecisionVal.GetDecimalPrescison();
                objClmntPTOnAmt.Hidden = !bMaintainInInvoiceCurrency ? m_RemoveDiscountColumn : true;
                objClmntPTOnAmt.Sort = true;
                objClmntPTOnAmt.ColumnAlignment = Common.DataStructs.ColumnAlignment.AlignRight;
                fgAdjustment.AddColumnToGrid(objClmntPTOnAmt);

                GridColumnDetails objClmntPTOnAmtTC = new GridColumnDetails();
                objClmntPTOnAmtTC.DataType = ColumnDataType.DecimalColumn;

                objClmntPTOnAmtTC.HeaderText = "PT Amount";
                objClmntPTOnAmtTC.DataPropertyname = "mApplyPTOnAmtTC";
                objClmntPTOnAmtTC.Width = 90;
                objClmntPTOnAmtTC.ColumnType = GridColumnType.NumericTextBox;
                objClmntPTOnAmtTC.ReadOnly = true;
                objClmntPTOnAmtTC.Name = "mApplyPTOnAmtTC";
                objClmntPTOnAmtTC.ShowTotal = true;
                objClmntPTOnAmtTC.Precision = m_iPrecision;
                objClmntPTOnAmtTC.Hidden = bMaintainInInvoiceCurrency ? m_RemoveDiscountColumn : true;
                objClmntPTOnAmtTC.ColumnAlignment = Common.DataStructs.ColumnAlignment.AlignRight;
                fgAdjustment.AddColumnToGrid(objClmntPTOnAmtTC);


                // The native exchange rate column is always hidden and keeps 10 decimals, like the
                // other rate columns. It closes the amount region and is the last column added.
                GridColumnDetails objClmnNativeExchangeRate = new GridColumnDetails();
                objClmnNativeExchangeRate.DataType = ColumnDataType.DecimalColumn;

                objClmnNativeExchangeRate.HeaderText = GlobalPref.GetResourceValueResx("NativeExchangeRate");
                objClmnNativeExchangeRate.DataPropertyname = "mNativeExchangeRate";
                objClmnNativeExchangeRate.Width = 90;
                objClmnNativeExchangeRate.ColumnType = GridColumnType.NumericTextBox;
                objClmnNativeExchangeRate.ReadOnly = true;
                objClmnNativeExchangeRate.Name = "mNativeExchangeRate";
                objClmnNativeExchangeRate.Precision = 10;
                objClmnNativeExchangeRate.Hidden = true;
                objClmnNativeExchangeRate.ColumnAlignment = Common.DataStructs.ColumnAlignment.AlignRight;
                fgAdjustment.AddColumnToGrid(objClmnNativeExchangeRate);
                #endregion
                // Row headers with serial numbers number the bill rows in the order in which they
                // are bound.
                fgAdjustment.RowHeaderVisible = true;
                fgAdjustment.ShowSerialNumber = true;

                // Each handler is removed before it is added, so running this method again does
                // not attach the same handler twice.
                fgAdjustment.CellLeave -= new FControls.FGrid.CellLeaveEventHandler(fgAdjustment_CellLeave);
                fgAdjustment.CellLeave += new FControls.FGrid.CellLeaveEventHandler(fgAdjustment_CellLeave);

                fgAdjustment.CheckedChanged -= new FControls.FGrid.CheckedChangedEventHandler(fgAdjustment_CheckedChanged);
                fgAdjustment.CheckedChanged += new FControls.FGrid.CheckedChangedEventHandler(fgAdjustment_CheckedChanged);


                // GotFocus is a WPF routed event, so it uses RoutedEventHandler, while the other
                // three use the grid's own delegate types. It is paired with a removal in the same
                // way as the others.
                fgAdjustment.GotFocus -= new System.Windows.RoutedEventHandler(fgAdjustment_GotFocus);
                fgAdjustment.GotFocus += new System.Windows.RoutedEventHandler(fgAdjustment_GotFocus);

                fgAdjustment.DoubleClick -= new FControls.FGrid.DoubleClickEventHandler(fgAdjustment_DoubleClick);
                fgAdjustment.DoubleClick += new FControls.FGrid.DoubleClickEventHandler(fgAdjustment_DoubleClick);

                // Rows come only from the pending bill list. Users cannot add rows or insert them.
                fgAdjustment.AllowUserToAddRows = false;

                // The window width is worked out here from the columns that are visible, starting
                // from 460, so the running totals added to dPopUpWidth above have no effect on the
                // final size. For example, visible columns whose widths add up to 900 give a width
                // of 1360 before the work-area limit is applied.
                dPopUpWidth = 460;
                // Only non-hidden columns add to the width. For example, with the mode off, Tag 0,
                // no bill numbers, narration off and m_RemoveDiscountColumn true, the visible
                // widths set above are 40, 120, 85, 65, 40, 90, 115, 110, 90 and 90. These sum to
                // 845, which gives 1305.
                for (int iCol = 0; iCol < fgAdjustment.Columns.Count; iCol++)
                {
                    if (!fgAdjustment.Columns[iCol].Hidden)
                    {
                        dPopUpWidth += fgAdjustment.Columns[iCol].Width;
                    }
                }
                // An empty list still gets bound, so the grid shows no rows instead of stale ones.
                // The grid and search are disabled because there is nothing to select.
                if (m_lstPendingBills != null && m_lstPendingBills.Count == 0)
                {
                    fgAdjustment.DataSource = m_lstPendingBills.ToArray();
                    fgAdjustment.DataBind();
                    // Collapsed rather than Hidden, so the Select All button also gives up its
                    // layout space when there are no bills.
                    btnSelectAll.Visibility = Visibility.Collapsed;
                    fgAdjustment.IsEnabled = false;    //Check if no bills then disable update            
                    btnSearch.IsEnabled = false;
                }
                else
                {
                    // A null list never reaches this branch, because the Count check near the top
                    // has already thrown for it. ToArray hands the grid a new array, so adding
                    // bills to m_lstPendingBills or removing them later changes the rows only
                    // after the grid is bound again.
                    fgAdjustment.DataSource = m_lstPendingBills.ToArray();
                    fgAdjustment.DataBind();
                    // These are set back to visible and enabled here because an earlier run with
                    // an empty list may have collapsed the button and disabled the grid and the
                    // search.
                    btnSelectAll.Visibility = Visibility.Visible;
                    fgAdjustment.IsEnabled = true;
                    btnSearch.IsEnabled = true;
                    // Index 7 is sReference, the document number column, counting from zero in the
                    // order columns are added here. Select is 0, iCode through iAPTag are 1 to 6,
                    // and sReference is 7. If a column is inserted before sReference, focus lands
                    // on a different column.
                    fgAdjustment.FocusCell(0, 7);
                }

                // The totals are refreshed after binding, so the ShowTotal columns reflect the
                // newly bound rows.
                fgAdjustment.RefreshTotals();

                // The width is capped at the width of the work area, so the popup never grows past
                // the usable screen. For example, a needed width of 1360 on a work area 1280 wide
                // becomes 1280. On a primary screen 1920 wide, the window is then centred with
                // Left = (1920 - 1280) / 2 = 320.
                dPopUpWidth = SystemParameters.WorkArea.Width > dPopUpWidth ? dPopUpWidth : SystemParameters.WorkArea.Width;
                this.Width = dPopUpWidth;
                // Only the width is computed here, so Top uses the window's current Height. For
                // example, a window 700 high on a primary screen 1080 high gets Top = (1080 - 700)
                // / 2 = 190.
                this.Left = (SystemParameters.PrimaryScreenWidth - this.Width) / 2;
                this.Top = (SystemParameters.PrimaryScreenHeight - this.Height) / 2;

                // The inner grid is kept 20 narrower than the window. The adjustment grid follows
                // the tab width and is then re-arranged to apply the new size.
                this.grdMain.Width = this.Width - 20;
                // The tab's Width is read as it stands at this moment. If it was never set, the
                // WPF value is NaN, and assigning NaN leaves the grid with automatic width.
                fgAdjustment.Width = this.tabBillAdj.Width;
                // InvalidateArrange queues another arrange pass so the new widths take effect. It
                // does not request a new measure pass.
                fgAdjustment.InvalidateArrange();

                fgAdjustment.DonotAllowToInsertRow = true;

                // This runs last, once all columns are in place, so it sees the final column set.
                GetColumnIndex();
            }
            catch (Exception ex)
            {
                // Only the message text is shown, and nothing is re-thrown, so the caller carries
                // on with a grid that may hold only some of its columns, no bound rows and the
                // previous window size.
                MessageBox.Show(ex.Message);
            }
        }
        #endregion
    }
}
