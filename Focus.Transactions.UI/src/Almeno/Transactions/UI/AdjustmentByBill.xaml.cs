/*
 * Handles cell edits in a popup window's installment grid and builds the columns of its tag-wise
 * breakup grid. When an installment cell loses focus, the handler rounds the edited amounts and
 * checks the installment total against what is left of the new reference after adjustments. It
 * then converts between base and bill currency using the conversion-rate text boxes, derives the
 * native and local amounts, rebinds the grid to m_arrInstallments and refreshes the balance label.
 * Because the grid is rebound from the array, every amount is written to both the grid and the
 * array. The column builder sets product-column visibility from the breakup rows, rebuilds every
 * column from scratch and binds m_arrBreakupByTag last.
 */
using System;
using System.Windows;
using System.Linq;
using FControls;
using Focus.Common.DataStructs;
using Focus.Transactions.DataStructs;
using System.Windows.Media;

namespace Focus.Transactions.UI
{
    public partial class wndAdjustmentByBill : FPopupWindow
    {

        #region -	Events	-

        /// <summary>
        /// Runs when a cell in fgInstallment loses focus. Only edits to the base-currency or
        /// bill-currency amount columns are validated and converted. For every column, the row's
        /// native and local amounts are then recomputed from its bill amount, the grid is rebound
        /// and the remaining transaction-currency balance is shown in lblBalanceInstallmentAmount.
        /// </summary>
        private void fgInstallment_CellLeave(object Sndr, FGrid.CellLeaveEventArgs e)
        {
            // Any failure ends in the catch below, which shows the message and stops the update
            // partway. Convert.ToDecimal throws FormatException on non-numeric text, and decimal
            // division throws DivideByZeroException when the conversion rate is zero. Cells and
            // array entries already written before the throw keep their new values.
            try
            {
                // The base-currency balance left for installments is the new reference amount
                // minus the adjustment grid's base total. For example, 1000 minus 400 leaves 600.
                // Empty text is read as 0, so the balance becomes the negative of the adjustment
                // total, and any positive installment total then exceeds it.
                decimal balAmt = Convert.ToDecimal(txtNewref.Text == string.Empty ? "0" : txtNewref.Text) - Convert.ToDecimal(fgAdjustment.GetTotal("mAAdIDBaseCurrency"));
                // The same balance in transaction currency, taken from the invoice-currency
                // adjustment total. It is compared only when the bill-currency column was edited.
                decimal balAmtFC = Convert.ToDecimal(txtNewrefTranCurr.Text == string.Empty ? "0" : txtNewrefTranCurr.Text) - Convert.ToDecimal(fgAdjustment.GetTotal("mAAdIDInvoiceCurrency"));
                // Both amounts of the edited row are rounded in place before any check, so the
                // column totals compared below work on the rounded figures rather than on what was
                // typed.
                fgInstallment.SetCellText(e.RowIndex, "mBATDBaseCurrency", Convert.ToDecimal(DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal(Convert.ToDecimal(fgInstallment.GetText(e.RowIndex, "mBATDBaseCurrency")))));
                fgInstallment.SetCellText(e.RowIndex, "mBATDBillCurrency", Convert.ToDecimal(DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal(Convert.ToDecimal(fgInstallment.GetText(e.RowIndex, "mBATDBillCurrency")))));

                // The array is updated alongside the grid because the grid is rebound from
                // m_arrInstallments at the end. A value set only in the grid would be overwritten
                // by the stale array value on rebind.
                m_arrInstallments[e.RowIndex].mBATDBaseCurrency = Convert.ToDecimal(DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal(Convert.ToDecimal(fgInstallment.GetText(e.RowIndex, "mBATDBaseCurrency"))));
                m_arrInstallments[e.RowIndex].mBATDBillCurrency = Convert.ToDecimal(DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal(Convert.ToDecimal(fgInstallment.GetText(e.RowIndex, "mBATDBillCurrency"))));

                // Base-currency edit. The new installment total is tested first; only if it fits
                // is the row's value compared with what has already been adjusted against it.
                if (e.ColumnName == "mBATDBaseCurrency")
                {
                    // The grid total already includes the edited row. For example, with 600
                    // available, other rows at 500 and this row at 150, the total is 650, which
                    // exceeds 600, so the edit is refused.
                    if (Convert.ToDecimal(fgInstallment.GetTotal("mBATDBaseCurrency")) > balAmt)
                    {
                        // Over the balance, the message depends on the row. If its amount is also
                        // below the already adjusted amount, that rule is reported instead of the
                        // balance rule.
                        if (Convert.ToDecimal(fgInstallment.GetText(e.RowIndex, "mBATDBaseCurrency")) < Convert.ToDecimal(fgInstallment.GetText(e.RowIndex, "dPreviousAdjustedAmount")))
                        {
                            FMessageBox.Show(GlobalPref.GetResourceValueResx("msgInstallmentsAmountCannotBeLessThanAlreadyAdjustedAmount"), Title, MessageBoxButton.OK, MessageBoxImage.Error);
                            // The base amount is restored from this row's mAAdIDBaseCurrency cell,
                            // and the array gets the same value. The bill amount is left as it
                            // was.
                            fgInstallment.SetCellText(e.RowIndex, "mBATDBaseCurrency", fgInstallment.GetText(e.RowIndex, "mAAdIDBaseCurrency"));
                            m_arrInstallments[e.RowIndex].mBATDBaseCurrency = Convert.ToDecimal(fgInstallment.GetText(e.RowIndex, "mAAdIDBaseCurrency"));
                        }
                        else
                        {
                            // The installment would exceed the available balance, so the edited
                            // cell and its paired bill amount are both set to zero, in the grid
                            // and in the array.
                            FMessageBox.Show(GlobalPref.GetResourceValueResx("msgInstallmentsAmountCannotBeGreaterThanAvailableBalanceOfNewReferenceAmount"), Title, MessageBoxButton.OK, MessageBoxImage.Error);
                            fgInstallment.SetCellText(e.RowIndex, e.ColumnIndex, 0, true);
                            fgInstallment.SetCellText(e.RowIndex, "mBATDBillCurrency", 0);
                            m_arrInstallments[e.RowIndex].mBATDBaseCurrency = Convert.ToDecimal(0);
                            m_arrInstallments[e.RowIndex].mBATDBillCurrency = Convert.ToDecimal(0);
                        }
                    }
                    else if (Convert.ToDecimal(fgInstallment.GetText(e.RowIndex, "mBATDBaseCurrency")) >= Convert.ToDecimal(fgInstallment.GetText(e.RowIndex, "dPreviousAdjustedAmount")))
                    {
                        // The total fits and the row is not below its already adjusted amount, so
                        // the bill amount is derived as base divided by the conversion rate. It is
                        // rounded with the transaction currency's round-off, rounding type and
                        // decimals. For example, base 500 at rate 4 gives a bill amount of 125.
                        fgInstallment.SetCellText(e.RowIndex, "mBATDBillCurrency", Convert.ToDecimal(DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal((Convert.ToDecimal(fgInstallment[e.RowIndex, e.ColumnIndex]) / Convert.ToDecimal(tbConversionRateValue.Text)), m_TransactionCurrency.GeneralRoundOff, m_TransactionCurrency.RoundingType, m_TransactionCurrency.NoofDecimals)));
                        // The array gets the same quotient, recomputed rather than read back from
                        // the cell.
                        m_arrInstallments[e.RowIndex].mBATDBillCurrency = Convert.ToDecimal(DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal((Convert.ToDecimal(fgInstallment[e.RowIndex, e.ColumnIndex]) / Convert.ToDecimal(tbConversionRateValue.Text)), m_TransactionCurrency.GeneralRoundOff, m_TransactionCurrency.RoundingType, m_TransactionCurrency.NoofDecimals));
                    }
                    else
                    {
                        // The total fits but the row dropped below its already adjusted amount, so
                        // both amounts snap back to the previously adjusted base and
                        // transaction-currency figures. An installment therefore cannot be reduced
                        // below what has already been adjusted against it.
                        fgInstallment.SetCellText(e.RowIndex, "mBATDBaseCurrency", Convert.ToDecimal(DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal(Convert.ToDecimal(fgInstallment.GetText(e.RowIndex, "dPreviousAdjustedAmount")))));
                        fgInstallment.SetCellText(e.RowIndex, "mBATDBillCurrency", Convert.ToDecimal(DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal(Convert.ToDecimal(fgInstallment.GetText(e.RowIndex, "dPreviousAdjustedAmountTC")))));
                        m_arrInstallments[e.RowIndex].mBATDBaseCurrency = Convert.ToDecimal(DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal(Convert.ToDecimal(fgInstallment.GetText(e.RowIndex, "dPreviousAdjustedAmount"))));
                        m_arrInstallments[e.RowIndex].mBATDBillCurrency = Convert.ToDecimal(DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal(Convert.ToDecimal(fgInstallment.GetText(e.RowIndex, "dPreviousAdjustedAmountTC"))));
                    }
                }
                else if (e.ColumnName == "mBATDBillCurrency")
                {
                    // Bill-currency edit, the mirror of the base branch. It compares the bill
                    // total with the transaction-currency balance, and the row with
                    // dPreviousAdjustedAmountTC.
                    if (Convert.ToDecimal(fgInstallment.GetTotal("mBATDBillCurrency")) > balAmtFC)
                    {
                        if (Convert.ToDecimal(fgInstallment.GetText(e.RowIndex, "mBATDBillCurrency")) < Convert.ToDecimal(fgInstallment.GetText(e.RowIndex, "dPreviousAdjustedAmountTC")))
                        {
                            FMessageBox.Show(GlobalPref.GetResourceValueResx("msgInstallmentsAmountCannotBeLessThanAlreadyAdjustedAmount"), Title, MessageBoxButton.OK, MessageBoxImage.Error);
                            // The bill amount is restored from this row's mAAdIDInvoiceCurrency
                            // cell. The base amount is untouched here.
                            fgInstallment.SetCellText(e.RowIndex, "mBATDBillCurrency", fgInstallment.GetText(e.RowIndex, "mAAdIDInvoiceCurrency"));
                            m_arrInstallments[e.RowIndex].mBATDBillCurrency = Convert.ToDecimal(fgInstallment.GetText(e.RowIndex, "mAAdIDInvoiceCurrency"));
                        }
                        else
                        {
                            // Over the balance, the edited bill cell and its paired base amount
                            // are both zeroed in the grid and the array.
                            FMessageBox.Show(GlobalPref.GetResourceValueResx("msgInstallmentsAmountCannotBeGreaterThanAvailableBalanceOfNewReferenceAmount"), Title, MessageBoxButton.OK, MessageBoxImage.Error);
                            fgInstallment.SetCellText(e.RowIndex, e.ColumnIndex, 0, true);
                            fgInstallment.SetCellText(e.RowIndex, "mBATDBaseCurrency", 0);
                            m_arrInstallments[e.RowIndex].mBATDBaseCurrency = Convert.ToDecimal(0);
                            m_arrInstallments[e.RowIndex].mBATDBillCurrency = Convert.ToDecimal(0);
                        }
                    }
                    else if (Convert.ToDecimal(fgInstallment.GetText(e.RowIndex, "mBATDBillCurrency")) >= Convert.ToDecimal(fgInstallment.GetText(e.RowIndex, "dPreviousAdjustedAmountTC")))
                    {
                        // The base amount is derived as bill times the conversion rate. For
                        // example, bill 125 at rate 4 gives base 500. This call passes no currency
                        // round-off arguments, unlike the division in the base branch, so it
                        // rounds with the helper's own settings.
                        fgInstallment.SetCellText(e.RowIndex, "mBATDBaseCurrency", Convert.ToDecimal(DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal((Convert.ToDecimal(fgInstallment[e.RowIndex, e.ColumnIndex]) * Convert.ToDecimal(tbConversionRateValue.Text)))));
                        m_arrInstallments[e.RowIndex].mBATDBaseCurrency = Convert.ToDecimal(DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal((Convert.ToDecimal(fgInstallment[e.RowIndex, e.ColumnIndex]) * Convert.ToDecimal(tbConversionRateValue.Text))));
                    }
                    else
                    {
                        // Below the already adjusted amount, both amounts snap back to the
                        // previous adjusted figures, as in the base branch.
                        fgInstallment.SetCellText(e.RowIndex, "mBATDBaseCurrency", Convert.ToDecimal(DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal(Convert.ToDecimal(fgInstallment.GetText(e.RowIndex, "dPreviousAdjustedAmount")))));
                        fgInstallment.SetCellText(e.RowIndex, "mBATDBillCurrency", Convert.ToDecimal(DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal(Convert.ToDecimal(fgInstallment.GetText(e.RowIndex, "dPreviousAdjustedAmountTC")))));
                        m_arrInstallments[e.RowIndex].mBATDBaseCurrency = Convert.ToDecimal(DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal(Convert.ToDecimal(fgInstallment.GetText(e.RowIndex, "dPreviousAdjustedAmount"))));
                        m_arrInstallments[e.RowIndex].mBATDBillCurrency = Convert.ToDecimal(DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal(Convert.ToDecimal(fgInstallment.GetText(e.RowIndex, "dPreviousAdjustedAmountTC"))));
                    }
                }

                // Runs after whichever branch was taken, including edits to other columns, so the
                // native amount always ends up equal to the row's final bill amount.
                fgInstallment.SetCellText(e.RowIndex, "mNativeCurrency", Convert.ToDecimal(fgInstallment.GetText(e.RowIndex, "mBATDBillCurrency")));
                // The local amount is bill times the local conversion rate, rounded with the local
                // currency's settings. For example, bill 125 at local rate 3.5 gives 437.5 before
                // rounding to the local currency's decimals.
                fgInstallment.SetCellText(e.RowIndex, "mBATDLocalCurrency", Convert.ToDecimal(DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal(Convert.ToDecimal(fgInstallment.GetText(e.RowIndex, "mBATDBillCurrency")) * Convert.ToDecimal(tbLocalConversionRateValue.Text), m_LocalCurrency.GeneralRoundOff, m_LocalCurrency.RoundingType, m_LocalCurrency.NoofDecimals)));

                // The same derived values are stored in the array so the rebind below keeps them.
                m_arrInstallments[e.RowIndex].mNativeCurrency = Convert.ToDecimal(fgInstallment.GetText(e.RowIndex, "mBATDBillCurrency"));
                m_arrInstallments[e.RowIndex].mBATDLocalCurrency = Convert.ToDecimal(DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal(Convert.ToDecimal(fgInstallment.GetText(e.RowIndex, "mBATDBillCurrency")) * Convert.ToDecimal(tbLocalConversionRateValue.Text), m_LocalCurrency.GeneralRoundOff, m_LocalCurrency.RoundingType, m_LocalCurrency.NoofDecimals));

                // Rebinding pushes every array value into the grid, including fields set only on
                // the array. This is why each change above was mirrored.
                fgInstallment.DataSource = m_arrInstallments;
                fgInstallment.DataBind();

                // The label shows the transaction-currency new reference minus the bill-currency
                // sum over all installments. For example, 1000 minus 650 shows 350. It uses the
                // array sum, not the grid total.
                lblBalanceInstallmentAmount.Content = (Convert.ToDecimal(txtNewrefTranCurr.Text) - Convert.ToDecimal(m_arrInstallments.Sum(p => p.mBATDBillCurrency))).ToString();
            }
            catch (Exception ex)
            {
                // Any error is shown as its raw exception message, and the handler returns without
                // rethrowing.
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// Rebuilds every column of fgTagWiseBreakUp in display order, then binds
        /// m_arrBreakupByTag. Each column's visibility depends on the new-reference flags, the
        /// currency mode and the local-currency setting, so these must already be set when this
        /// runs. A null m_arrBreakupByTag throws at the Length read in the loop.
        /// </summary>
        private void CreateTagWiseBreakupGridColumns()
        {
            // Tracks whether any breakup row carries a product. An empty array leaves this false.
            bool bIsProductTag = false;
            // Every row is scanned with no early exit, but the result is only whether at least one
            // iProduct is above zero.
            for (int iCount = 0; iCount < m_arrBreakupByTag.Length; iCount++)
            {
                if (m_arrBreakupByTag[iCount].iProduct > 0)
                {
                    bIsProductTag = true;
                }
            }
            // The product flag can only be cleared here, never set. If it was true and no row has
            // a product, it becomes false and the product column below stays hidden. If it was
            // false, it stays false.
            if (m_bProductNewRef)
            {
                m_bProductNewRef = bIsProductTag;
            }
            #region "Set Columns"

            // Clearing first lets this method run more than once without stacking duplicate
            // columns.
            fgTagWiseBreakUp.Columns.Clear();
            // The first seven columns are hidden key fields that travel with each row without
            // being shown. Each DataPropertyname matches a field of the breakup rows, as iProduct
            // does in the loop above.
            GridColumnDetails grdTagWiseBreakUpCol = new GridColumnDetails();
            grdTagWiseBreakUpCol.Hidden = true;
            grdTagWiseBreakUpCol.DataType = ColumnDataType.NumericType;
            grdTagWiseBreakUpCol.HeaderText = GlobalPref.GetResourceValueResx("colCode");
            grdTagWiseBreakUpCol.DataPropertyname = "iCode";
            grdTagWiseBreakUpCol.Name = "iCode";
            grdTagWiseBreakUpCol.Hidden = true;
            fgTagWiseBreakUp.AddColumnToGrid(grdTagWiseBreakUpCol);

            // Hidden numeric body id column.
            GridColumnDetails grdTagWiseBreakUpColBodyId = new GridColumnDetails();
            grdTagWiseBreakUpColBodyId.Hidden = true;
            grdTagWiseBreakUpColBodyId.DataType = ColumnDataType.NumericType;
            grdTagWiseBreakUpColBodyId.HeaderText = GlobalPref.GetResourceValueResx("colRefID");
            grdTagWiseBreakUpColBodyId.DataPropertyname = "iBodyId";
            grdTagWiseBreakUpColBodyId.Name = "iBodyId";
            grdTagWiseBreakUpColBodyId.Hidden = true;
            fgTagWiseBreakUp.AddColumnToGrid(grdTagWiseBreakUpColBodyId);

            // Hidden reference column, typed as a string.
            GridColumnDetails grdTagWiseBreakUpColRef = new GridColumnDetails();
            grdTagWiseBreakUpColRef.Hidden = true;
            grdTagWiseBreakUpColRef.DataType = ColumnDataType.String;
            grdTagWiseBreakUpColRef.HeaderText = GlobalPref.GetResourceValueResx("colRef");
            grdTagWiseBreakUpColRef.DataPropertyname = "iRef";
            grdTagWiseBreakUpColRef.Name = "iRef";
            grdTagWiseBreakUpColRef.Hidden = true;
            fgTagWiseBreakUp.AddColumnToGrid(grdTagWiseBreakUpColRef);

            // Hidden reference-type column, typed as an integer.
            GridColumnDetails grdTagWiseBreakUpColRefType = new GridColumnDetails();
            grdTagWiseBreakUpColRefType.Hidden = true;
            grdTagWiseBreakUpColRefType.DataType = ColumnDataType.IntegerType;
            grdTagWiseBreakUpColRefType.HeaderText = GlobalPref.GetResourceValueResx("colRefType");
            grdTagWiseBreakUpColRefType.DataPropertyname = "iRefType";
            grdTagWiseBreakUpColRefType.Name = "iRefType";
            grdTagWiseBreakUpColRefType.Hidden = true;
            fgTagWiseBreakUp.AddColumnToGrid(grdTagWiseBreakUpColRefType);

            // Hidden currency id column.
            GridColumnDetails grdTagWiseBreakUpColCurrencyId = new GridColumnDetails();
            grdTagWiseBreakUpColCurrencyId.Hidden = true;
            grdTagWiseBreakUpColCurrencyId.DataType = ColumnDataType.NumericType;
            grdTagWiseBreakUpColCurrencyId.HeaderText = GlobalPref.GetResourceValueResx("colCurrency");
            grdTagWiseBreakUpColCurrencyId.DataPropertyname = "iCurrencyId";
            grdTagWiseBreakUpColCurrencyId.Name = "iCurrencyId";
            grdTagWiseBreakUpColCurrencyId.Hidden = true;
            fgTagWiseBreakUp.AddColumnToGrid(grdTagWiseBreakUpColCurrencyId);

            // Hidden numeric column bound to iARTag.
            GridColumnDetails grdTagWiseBreakUpColARTag = new GridColumnDetails();
            grdTagWiseBreakUpColARTag.Hidden = true;
            grdTagWiseBreakUpColARTag.DataType = ColumnDataType.NumericType;
            grdTagWiseBreakUpColARTag.HeaderText = GlobalPref.GetResourceValueResx("colAPTag");
            grdTagWiseBreakUpColARTag.DataPropertyname = "iARTag";
            grdTagWiseBreakUpColARTag.Name = "iARTag";
            grdTagWiseBreakUpColARTag.Hidden = true;
            grdTagWiseBreakUpColARTag.DataType = ColumnDataType.NumericType;
            fgTagWiseBreakUp.AddColumnToGrid(grdTagWiseBreakUpColARTag);

            // Hidden numeric column bound to iAPTag.
            GridColumnDetails grdTagWiseBreakUpColAPTag = new GridColumnDetails();
            grdTagWiseBreakUpColAPTag.Hidden = true;
            grdTagWiseBreakUpColAPTag.DataType = ColumnDataType.NumericType;
            grdTagWiseBreakUpColAPTag.HeaderText = GlobalPref.GetResourceValueResx("colCode");
            grdTagWiseBreakUpColAPTag.DataPropertyname = "iAPTag";
            grdTagWiseBreakUpColAPTag.Name = "iAPTag";
            grdTagWiseBreakUpColAPTag.Hidden = true;
            grdTagWiseBreakUpColAPTag.DataType = ColumnDataType.NumericType;
            fgTagWiseBreakUp.AddColumnToGrid(grdTagWiseBreakUpColAPTag);

            // Document number column, read-only and hidden, 150 wide.
            GridColumnDetails grdTagWiseBreakUpColDocNo = new GridColumnDetails();
            grdTagWiseBreakUpColDocNo.HeaderText = GlobalPref.GetResourceValueResx("colDocumentNo");
            grdTagWiseBreakUpColDocNo.DataPropertyname = "sReference";
            grdTagWiseBreakUpColDocNo.Name = "sReference";
            grdTagWiseBreakUpColDocNo.Width = 150;
            grdTagWiseBreakUpColDocNo.ReadOnly = true;
            grdTagWiseBreakUpColDocNo.Hidden = true;
            fgTagWiseBreakUp.AddColumnToGrid(grdTagWiseBreakUpColDocNo);

            // Read-only date column for the due date. No Hidden value is set for it here.
            GridColumnDetails grdTagWiseBreakUpColDueDate = new GridColumnDetails();
            grdTagWiseBreakUpColDueDate.HeaderText = GlobalPref.GetResourceValueResx("colDueDate");
            grdTagWiseBreakUpColDueDate.DataPropertyname = "dDueDate";
            grdTagWiseBreakUpColDueDate.DataType = ColumnDataType.NumericType;
            grdTagWiseBreakUpColDueDate.Name = "dDueDate";
            grdTagWiseBreakUpColDueDate.ColumnType = GridColumnType.Date;
            grdTagWiseBreakUpColDueDate.ReadOnly = true;
            grdTagWiseBreakUpColDueDate.Width = 150;
            fgTagWiseBreakUp.AddColumnToGrid(grdTagWiseBreakUpColDueDate);

            // The header text comes from m_strAgainstRefTagName rather than the resource file. The
            // column is hidden and read-only.
            GridColumnDetails grdTagWiseBreakUpColTag1 = new GridColumnDetails();
            grdTagWiseBreakUpColTag1.HeaderText = m_strAgainstRefTagName;
            grdTagWiseBreakUpColTag1.DataPropertyname = "iTag";
            grdTagWiseBreakUpColTag1.DataType = ColumnDataType.NumericType;
            grdTagWiseBreakUpColTag1.Name = "iTag";
            grdTagWiseBreakUpColTag1.Width = 90;
            grdTagWiseBreakUpColTag1.Hidden = true;
            grdTagWiseBreakUpColTag1.ReadOnly = true;
            fgTagWiseBreakUp.AddColumnToGrid(grdTagWiseBreakUpColTag1);
            // Read-only account combo that shows sName and stores iMasterId. It is hidden unless
            // m_bAccountNewRef is set, and Customizable is false.
            GridColumnDetails grdTagWiseBreakUpColAccount = new GridColumnDetails();
            grdTagWiseBreakUpColAccount.HeaderText = GlobalPref.GetResourceValueResx("colAccount");
            grdTagWiseBreakUpColAccount.ColumnType = GridColumnType.ComboBox;
            grdTagWiseBreakUpColAccount.DisplayColumn = "sName";
            grdTagWiseBreakUpColAccount.PrimaryColumn = "iMasterId";
            grdTagWiseBreakUpColAccount.DataPropertyname = "iAccount";
            grdTagWiseBreakUpColAccount.OptType = OptionControlType.AllMasters;
            grdTagWiseBreakUpColAccount.DataType = ColumnDataType.NumericType;
            grdTagWiseBreakUpColAccount.MasterTypeId = 1;
            grdTagWiseBreakUpColAccount.Name = "iAccount";
            grdTagWiseBreakUpColAccount.Width = 150;
            grdTagWiseBreakUpColAccount.ReadOnly = true;
            if (m_bAccountNewRef == false)
            {
                grdTagWiseBreakUpColAccount.Hidden = true;
            }
            grdTagWiseBreakUpColAccount.Customizable = false;
            fgTagWiseBreakUp.AddColumnToGrid(grdTagWiseBreakUpColAccount);
            // Read-only product combo built like the account column. Its visibility uses the
            // product flag after the adjustment above, so it shows only when the flag was already
            // true and at least one row has a product.
            GridColumnDetails grdTagWiseBreakUpColProduct = new GridColumnDetails();
            grdTagWiseBreakUpColProduct.HeaderText = GlobalPref.GetResourceValueResx("colProduct");
            grdTagWiseBreakUpColProduct.ColumnType = GridColumnType.ComboBox;
            grdTagWiseBreakUpColProduct.DisplayColumn = "sName";
            grdTagWiseBreakUpColProduct.PrimaryColumn = "iMasterId";
            grdTagWiseBreakUpColProduct.DataPropertyname = "iProduct";
            grdTagWiseBreakUpColProduct.OptType = OptionControlType.AllMasters;
            grdTagWiseBreakUpColProduct.DataType = ColumnDataType.NumericType;
            grdTagWiseBreakUpColProduct.MasterTypeId = 2;
            grdTagWiseBreakUpColProduct.Name = "iProduct";
            grdTagWiseBreakUpColProduct.Width = 150;
            grdTagWiseBreakUpColProduct.ReadOnly = true;
            if (m_bProductNewRef == false)
            {
                grdTagWiseBreakUpColProduct.Hidden = true;
            }
            grdTagWiseBreakUpColProduct.Customizable = false;
            fgTagWiseBreakUp.AddColumnToGrid(grdTagWiseBreakUpColProduct);

            // The conversion-rate column uses a fixed precision of 10 decimals, unlike the amount
            // columns, which take their precision from currency settings.
            GridColumnDetails grdTagWiseBreakUpColConvRate = new GridColumnDetails();
            grdTagWiseBreakUpColConvRate.DataType = ColumnDataType.MultiLineText;
            grdTagWiseBreakUpColConvRate.HeaderText = GlobalPref.GetResourceValueResx("colConvRate");
            grdTagWiseBreakUpColConvRate.DataPropertyname = "mBATDConversionRate";
            grdTagWiseBreakUpColConvRate.Width = 150;
            grdTagWiseBreakUpColConvRate.ColumnType = GridColumnType.AlphaNumericTextBox;
            grdTagWiseBreakUpColConvRate.ReadOnly = true;
            grdTagWiseBreakUpColConvRate.Name = "mBATDConversionRate";
            grdTagWiseBreakUpColConvRate.Hidden = true;
            grdTagWiseBreakUpColConvRate.Precision = 10;
            grdTagWiseBreakUpColConvRate.Hidden = true;
            fgTagWiseBreakUp.AddColumnToGrid(grdTagWiseBreakUpColConvRate);

            // Bill-currency amount column, read-only and right-aligned, with precision
            // m_iPrecision. Its visibility is decided just below.
            GridColumnDetails grdTagWiseBreakUpColBillCurrency = new GridColumnDetails();
            grdTagWiseBreakUpColBillCurrency.DataType = ColumnDataType.MultiLineText;
            grdTagWiseBreakUpColBillCurrency.HeaderText = GlobalPref.GetResourceValueResx("colBillCurrency");
            grdTagWiseBreakUpColBillCurrency.DataPropertyname = "mBATDBillCurrency";
            grdTagWiseBreakUpColBillCurrency.Width = 140;
            grdTagWiseBreakUpColBillCurrency.ColumnType = GridColumnType.AlphaNumericTextBox;
            grdTagWiseBreakUpColBillCurrency.ReadOnly = true;
            grdTagWiseBreakUpColBillCurrency.Name = "mBATDBillCurrency";
            grdTagWiseBreakUpColBillCurrency.Hidden = true;
            grdTagWiseBreakUpColBillCurrency.ColumnAlignment = ColumnAlignment.Right;
            grdTagWiseBreakUpColBillCurrency.Precision = m_iPrecision;

            // The column is visible unless the window is base-currency-only and amounts are not
            // maintained in invoice currency. In that single combination it is hidden.
            if (m_bBaseCurrencyOnly == false || bMaintainInInvoiceCurrency)
            {
                grdTagWiseBreakUpColBillCurrency.Hidden = false;
            }
            else
            {
                grdTagWiseBreakUpColBillCurrency.Hidden = true;
            }
            fgTagWiseBreakUp.AddColumnToGrid(grdTagWiseBreakUpColBillCurrency);

            // The base-currency amount is always visible and shows a column total. Its precision
            // comes from the general decimal setting rather than m_iPrecision.
            GridColumnDetails grdTagWiseBreakUpColBaseCurrency = new GridColumnDetails();
            grdTagWiseBreakUpColBaseCurrency.DataType = ColumnDataType.MultiLineText;
            grdTagWiseBreakUpColBaseCurrency.HeaderText = GlobalPref.GetResourceValueResx("colBaseCurrency");
            grdTagWiseBreakUpColBaseCurrency.DataPropertyname = "mBATDBaseCurrency";
            grdTagWiseBreakUpColBaseCurrency.ColumnAlignment = ColumnAlignment.Right;
            grdTagWiseBreakUpColBaseCurrency.Width = 140;
            grdTagWiseBreakUpColBaseCurrency.ColumnType = GridColumnType.AlphaNumericTextBox;
            grdTagWiseBreakUpColBaseCurrency.ReadOnly = true;
            grdTagWiseBreakUpColBaseCurrency.Name = "mBATDBaseCurrency";
            grdTagWiseBreakUpColBaseCurrency.ShowTotal = true;
            grdTagWiseBreakUpColBaseCurrency.Hidden = false;
            grdTagWiseBreakUpColBaseCurrency.ColumnAlignment = ColumnAlignment.Right;
            grdTagWiseBreakUpColBaseCurrency.Precision = DecimalPrecisionVal.GetDecimalPrescison();

            fgTagWiseBreakUp.AddColumnToGrid(grdTagWiseBreakUpColBaseCurrency);

            // Hidden read-only combo for the local currency. It looks up vCore_CurrencyExchange by
            // iCurrencyId and displays sCurrencyCode.
            GridColumnDetails GridColLocCurrency = new GridColumnDetails();
            GridColLocCurrency.ColumnType = GridColumnType.ComboBox;
            GridColLocCurrency.OptType = OptionControlType.ReadOnlyCombo;
            GridColLocCurrency.DataType = ColumnDataType.NumericType;
            GridColLocCurrency.HeaderText = GlobalPref.GetResourceValueResx("colCurrency");
            GridColLocCurrency.DataPropertyname = "iLocalCurrencyId";
            GridColLocCurrency.Name = "iLocalCurrencyId";
            GridColLocCurrency.Hidden = true;
            GridColLocCurrency.TableView = "vCore_CurrencyExchange";
            GridColLocCurrency.PrimaryColumn = "iCurrencyId";
            GridColLocCurrency.DisplayColumn = "sCurrencyCode";
            GridColLocCurrency.Width = 50;
            GridColLocCurrency.GroupHeader = "Bill Amount Transaction Date";
            fgTagWiseBreakUp.AddColumnToGrid(GridColLocCurrency);

            // Hidden local conversion rate, also fixed at 10 decimals.
            GridColumnDetails grdTagWiseBreakUpColLocConvRate = new GridColumnDetails();
            grdTagWiseBreakUpColLocConvRate.DataType = ColumnDataType.MultiLineText;
            grdTagWiseBreakUpColLocConvRate.HeaderText = GlobalPref.GetResourceValueResx("colConvRate");
            grdTagWiseBreakUpColLocConvRate.DataPropertyname = "mBATDLocalConversionRate";
            grdTagWiseBreakUpColLocConvRate.Width = 150;
            grdTagWiseBreakUpColLocConvRate.ColumnType = GridColumnType.AlphaNumericTextBox;
            grdTagWiseBreakUpColLocConvRate.ReadOnly = true;
            grdTagWiseBreakUpColLocConvRate.Name = "mBATDLocalConversionRate";
            grdTagWiseBreakUpColLocConvRate.Hidden = true;
            grdTagWiseBreakUpColLocConvRate.Precision = 10;
            fgTagWiseBreakUp.AddColumnToGrid(grdTagWiseBreakUpColLocConvRate);

            // Local-currency amount column, read-only with a total. It uses the same local decimal
            // count that the installment handler above rounds local amounts to.
            GridColumnDetails grdTagWiseBreakUpColLocalCurrency = new GridColumnDetails();
            grdTagWiseBreakUpColLocalCurrency.DataType = ColumnDataType.MultiLineText;
            grdTagWiseBreakUpColLocalCurrency.HeaderText = GlobalPref.GetResourceValueResx("colLocalCurrency");
            grdTagWiseBreakUpColLocalCurrency.DataPropertyname = "mBATDLocalCurrency";
            grdTagWiseBreakUpColLocalCurrency.Width = 140;
            grdTagWiseBreakUpColLocalCurrency.ColumnType = GridColumnType.AlphaNumericTextBox;
            grdTagWiseBreakUpColLocalCurrency.ReadOnly = true;
            grdTagWiseBreakUpColLocalCurrency.Name = "mBATDLocalCurrency";
            grdTagWiseBreakUpColLocalCurrency.ShowTotal = true;
            grdTagWiseBreakUpColLocalCurrency.ColumnAlignment = ColumnAlignment.Right;
            // The local amount shows only when local currency is in use and m_iFATagId is
            // positive. Otherwise it is hidden.
            if (bUseLocalCurrency && m_iFATagId > 0)
            {
                grdTagWiseBreakUpColLocalCurrency.Hidden = false;
            }
            else
            {
                grdTagWiseBreakUpColLocalCurrency.Hidden = true;
            }
            grdTagWiseBreakUpColLocalCurrency.Precision = m_LocalCurrency.NoofDecimals;

            fgTagWiseBreakUp.AddColumnToGrid(grdTagWiseBreakUpColLocalCurrency);

            // Hidden invoice conversion rate, 10 decimals.
            GridColumnDetails grdTagWiseBreakUpColInvConvRate = new GridColumnDetails();
            grdTagWiseBreakUpColInvConvRate.DataType = ColumnDataType.MultiLineText;
            grdTagWiseBreakUpColInvConvRate.HeaderText = GlobalPref.GetResourceValueResx("colConvRate");
            grdTagWiseBreakUpColInvConvRate.DataPropertyname = "mBAIDConversionRate";
            grdTagWiseBreakUpColInvConvRate.Width = 150;
            grdTagWiseBreakUpColInvConvRate.ColumnType = GridColumnType.AlphaNumericTextBox;
            grdTagWiseBreakUpColInvConvRate.ReadOnly = true;
            grdTagWiseBreakUpColInvConvRate.Name = "mBAIDConversionRate";
            grdTagWiseBreakUpColInvConvRate.Hidden = true;
            grdTagWiseBreakUpColInvConvRate.Precision = 10;
            fgTagWiseBreakUp.AddColumnToGrid(grdTagWiseBreakUpColInvConvRate);

            // Hidden invoice-currency amount with a total, at precision m_iPrecision.
            GridColumnDetails grdTagWiseBreakUpColInvoiceCurrency = new GridColumnDetails();
            grdTagWiseBreakUpColInvoiceCurrency.DataType = ColumnDataType.MultiLineText;
            grdTagWiseBreakUpColInvoiceCurrency.HeaderText = GlobalPref.GetResourceValueResx("colInvoiceCurrency");
            grdTagWiseBreakUpColInvoiceCurrency.DataPropertyname = "mBAIDInvoiceCurrency";
            grdTagWiseBreakUpColInvoiceCurrency.Width = 150;
            grdTagWiseBreakUpColInvoiceCurrency.ColumnType = GridColumnType.AlphaNumericTextBox;
            grdTagWiseBreakUpColInvoiceCurrency.ReadOnly = true;
            grdTagWiseBreakUpColInvoiceCurrency.ShowTotal = true;
            grdTagWiseBreakUpColInvoiceCurrency.Name = "mBAIDInvoiceCurrency";
            grdTagWiseBreakUpColInvoiceCurrency.Hidden = true;
            grdTagWiseBreakUpColInvoiceCurrency.Precision = m_iPrecision;
            fgTagWiseBreakUp.AddColumnToGrid(grdTagWiseBreakUpColInvoiceCurrency);

            // Hidden column with no header text. It is not read-only and shows a total, at base
            // precision.
            GridColumnDetails grdTagWiseBreakUpColInvAdjustmentAmount = new GridColumnDetails();
            grdTagWiseBreakUpColInvAdjustmentAmount.DataType = ColumnDataType.MultiLineText;
            grdTagWiseBreakUpColInvAdjustmentAmount.DataPropertyname = "mAAIDBaseCurrency";
            grdTagWiseBreakUpColInvAdjustmentAmount.Width = 150;
            grdTagWiseBreakUpColInvAdjustmentAmount.ColumnType = GridColumnType.AlphaNumericTextBox;
            grdTagWiseBreakUpColInvAdjustmentAmount.ReadOnly = false;
            grdTagWiseBreakUpColInvAdjustmentAmount.ShowTotal = true;
            grdTagWiseBreakUpColInvAdjustmentAmount.Name = "mAAIDBaseCurrency";
            grdTagWiseBreakUpColInvAdjustmentAmount.Hidden = true;
            grdTagWiseBreakUpColInvAdjustmentAmount.Precision = DecimalPrecisionVal.GetDecimalPrescison();
            fgTagWiseBreakUp.AddColumnToGrid(grdTagWiseBreakUpColInvAdjustmentAmount);

            // Hidden read-only invoice-currency counterpart of the column above, at precision
            // m_iPrecision, with no total.
            GridColumnDetails grdTagWiseBreakUpColInvTCAdjustmentAmount = new GridColumnDetails();
            grdTagWiseBreakUpColInvTCAdjustmentAmount.DataType = ColumnDataType.MultiLineText;
            grdTagWiseBreakUpColInvTCAdjustmentAmount.HeaderText = GlobalPref.GetResourceValueResx("colInvoiceCurrency");
            grdTagWiseBreakUpColInvTCAdjustmentAmount.DataPropertyname = "mAAIDInvoiceCurrency";
            grdTagWiseBreakUpColInvTCAdjustmentAmount.Width = 150;
            grdTagWiseBreakUpColInvTCAdjustmentAmount.ColumnType = GridColumnType.AlphaNumericTextBox;
            grdTagWiseBreakUpColInvTCAdjustmentAmount.ReadOnly = true;
            grdTagWiseBreakUpColInvTCAdjustmentAmount.ShowTotal = false;
            grdTagWiseBreakUpColInvTCAdjustmentAmount.Name = "mAAIDInvoiceCurrency";
            grdTagWiseBreakUpColInvTCAdjustmentAmount.Hidden = true;
            grdTagWiseBreakUpColInvTCAdjustmentAmount.Precision = m_iPrecision;
            fgTagWiseBreakUp.AddColumnToGrid(grdTagWiseBreakUpColInvTCAdjustmentAmount);

            // Hidden column bound to mAAdIDBaseCurrency, not read-only, with no total and no
            // header text.
            GridColumnDetails grdTagWiseBreakUpColAdjustmentAmount = new GridColumnDetails();
            grdTagWiseBreakUpColAdjustmentAmount.DataType = ColumnDataType.MultiLineText;
            grdTagWiseBreakUpColAdjustmentAmount.DataPropertyname = "mAAdIDBaseCurrency";
            grdTagWiseBreakUpColAdjustmentAmount.Width = 150;
            grdTagWiseBreakUpColAdjustmentAmount.ColumnType = GridColumnType.AlphaNumericTextBox;
            grdTagWiseBreakUpColAdjustmentAmount.ReadOnly = false;
            grdTagWiseBreakUpColAdjustmentAmount.ShowTotal = false;
            grdTagWiseBreakUpColAdjustmentAmount.Name = "mAAdIDBaseCurrency";
            grdTagWiseBreakUpColAdjustmentAmount.Hidden = true;
            grdTagWiseBreakUpColAdjustmentAmount.Precision = DecimalPrecisionVal.GetDecimalPrescison();
            fgTagWiseBreakUp.AddColumnToGrid(grdTagWiseBreakUpColAdjustmentAmount);

            // Hidden read-only invoice-currency counterpart bound to mAAdIDInvoiceCurrency, at
            // precision m_iPrecision.
            GridColumnDetails grdTagWiseBreakUpColTCAdjustmentAmount = new GridColumnDetails();
            grdTagWiseBreakUpColTCAdjustmentAmount.DataType = ColumnDataType.MultiLineText;
            grdTagWiseBreakUpColTCAdjustmentAmount.HeaderText = GlobalPref.GetResourceValueResx("colInvoiceCurrency");
            grdTagWiseBreakUpColTCAdjustmentAmount.DataPropertyname = "mAAdIDInvoiceCurrency";
            grdTagWiseBreakUpColTCAdjustmentAmount.Width = 150;
            grdTagWiseBreakUpColTCAdjustmentAmount.ColumnType = GridColumnType.AlphaNumericTextBox;
            grdTagWiseBreakUpColTCAdjustmentAmount.ReadOnly = true;
            grdTagWiseBreakUpColTCAdjustmentAmount.Name = "mAAdIDInvoiceCurrency";
            grdTagWiseBreakUpColTCAdjustmentAmount.ShowTotal = false;
            grdTagWiseBreakUpColTCAdjustmentAmount.Hidden = true;
            grdTagWiseBreakUpColTCAdjustmentAmount.Precision = m_iPrecision;
            fgTagWiseBreakUp.AddColumnToGrid(grdTagWiseBreakUpColTCAdjustmentAmount);

            // Hidden read-only exchange difference at base precision, with no total.
            GridColumnDetails grdTagWiseBreakUpColExchangeDiff = new GridColumnDetails();
            grdTagWiseBreakUpColExchangeDiff.DataType = ColumnDataType.MultiLineText;

            grdTagWiseBreakUpColExchangeDiff.HeaderText = GlobalPref.GetResourceValueResx("colExchangeDifference");
            grdTagWiseBreakUpColExchangeDiff.DataPropertyname = "mExchangeDifference";
            grdTagWiseBreakUpColExchangeDiff.Width = 150;
            grdTagWiseBreakUpColExchangeDiff.ColumnType = GridColumnType.AlphaNumericTextBox;
            grdTagWiseBreakUpColExchangeDiff.ReadOnly = true;
            grdTagWiseBreakUpColExchangeDiff.Name = "mExchangeDifference";
            grdTagWiseBreakUpColExchangeDiff.ShowTotal = false;
            grdTagWiseBreakUpColExchangeDiff.Hidden = true;
            grdTagWiseBreakUpColExchangeDiff.Precision = DecimalPrecisionVal.GetDecimalPrescison();
            fgTagWiseBreakUp.AddColumnToGrid(grdTagWiseBreakUpColExchangeDiff);

            // Hidden narration column shown as a narration button, 250 wide.
            GridColumnDetails grdTagWiseBreakUpColNarration = new GridColumnDetails();
            grdTagWiseBreakUpColNarration.DataType = ColumnDataType.MultiLineText;
            grdTagWiseBreakUpColNarration.HeaderText = GlobalPref.GetResourceValueResx("colNarration");
            grdTagWiseBreakUpColNarration.DataPropertyname = "sNarration";
            grdTagWiseBreakUpColNarration.Width = 250;
            grdTagWiseBreakUpColNarration.ColumnType = GridColumnType.NarrationButton;
            grdTagWiseBreakUpColNarration.Name = "sNarration";
            grdTagWiseBreakUpColNarration.Hidden = true;

            fgTagWiseBreakUp.AddColumnToGrid(grdTagWiseBreakUpColNarration);

            // Hidden integer column bound to iYearId.
            GridColumnDetails grdTagWiseBreakUpColYearId = new GridColumnDetails();
            grdTagWiseBreakUpColYearId.Hidden = true;
            grdTagWiseBreakUpColYearId.DataType = ColumnDataType.IntegerType;
            grdTagWiseBreakUpColYearId.HeaderText = GlobalPref.GetResourceValueResx("colYearId");
            grdTagWiseBreakUpColYearId.DataPropertyname = "iYearId";
            grdTagWiseBreakUpColYearId.Name = "iRefType";
            grdTagWiseBreakUpColYearId.Hidden = true;
            fgTagWiseBreakUp.AddColumnToGrid(grdTagWiseBreakUpColYearId);

            // Hidden read-only original amount with a total, at base precision.
            GridColumnDetails grdTagWiseBreakUpColOriginalAmt = new GridColumnDetails();
            grdTagWiseBreakUpColOriginalAmt.DataType = ColumnDataType.MultiLineText;
            grdTagWiseBreakUpColOriginalAmt.HeaderText = GlobalPref.GetResourceValueResx("colOriginalAmt");
            grdTagWiseBreakUpColOriginalAmt.DataPropertyname = "OriginalAmount";
            grdTagWiseBreakUpColOriginalAmt.Width = 150;
            grdTagWiseBreakUpColOriginalAmt.ColumnType = GridColumnType.AlphaNumericTextBox;
            grdTagWiseBreakUpColOriginalAmt.ReadOnly = true;
            grdTagWiseBreakUpColOriginalAmt.Name = "OriginalAmount";
            grdTagWiseBreakUpColOriginalAmt.ShowTotal = true;
            grdTagWiseBreakUpColOriginalAmt.Hidden = true;
            grdTagWiseBreakUpColOriginalAmt.Precision = DecimalPrecisionVal.GetDecimalPrescison(); ;
            fgTagWiseBreakUp.AddColumnToGrid(grdTagWiseBreakUpColOriginalAmt);

            // Row headers with serial numbers number the breakup rows in the grid.
            fgTagWiseBreakUp.RowHeaderVisible = true;
            fgTagWiseBreakUp.ShowSerialNumber = true;


            // The data source is assigned only after every column exists, so each row field is
            // bound to a column as the grid fills. Alternate rows are then shaded beige.
            fgTagWiseBreakUp.DataSource = m_arrBreakupByTag;
            fgTagWiseBreakUp.AlternateRowsBackColor = Brushes.Beige;
            #endregion


        }
        #endregion
    }
}
