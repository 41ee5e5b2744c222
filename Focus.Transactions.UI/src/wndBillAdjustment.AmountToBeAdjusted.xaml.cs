/*
 * Handles edits in the bill adjustment popup's adjustment grid and tag breakup grid, and builds
 * the installment grid's columns. When a cell in the adjustment grid is left,
 * CalculateAmountToBeAdjust checks the typed base amount against the new-reference amount. For
 * ReferenceType.IL references it also reconciles the amount with the tag breakup through
 * CheckAdjustmentAmountWithBreakupAmount. It then derives invoice, local and exchange-difference
 * cells from the conversion rates and recomputes the adjusted and remaining totals that enable or
 * disable OK. Leaving a breakup cell checks that amount against the already-adjusted amount and
 * the new-reference total. State is shared through the grids, the text boxes and
 * m_arrBreakupByTag, and each handler shows any exception's message.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Focus.Common;
using Focus.Common.DataStructs;
using Focus.Transactions.DataStructs;

namespace Focus.Transactions.UI
{
    /// <summary>
    /// Interaction logic for wndBillAdjustment.xaml
    /// </summary>
    public partial class wndBillAdjustment : FControls.FPopupWindow
    {
        /// <summary>
        /// Validates a base-currency breakup amount when the user leaves a cell in the tag breakup
        /// grid; edits to other columns pass through untouched. Two rules apply in order: the row's
        /// amount may not fall below what is already adjusted against it, and the column total may
        /// not exceed the new-reference amount.
        /// </summary>
        private void fgTagWiseBreakUp_CellLeave(object Sndr, FControls.FGrid.CellLeaveEventArgs e)
        {
            try
            {
                // An empty new-reference box counts as zero, so with nothing entered any positive
                // breakup total fails the second check below.
                decimal decNewRefAmount = Convert.ToDecimal((txtNewref.Text == string.Empty) ? "0" : txtNewref.Text);
                if (e.ColumnName == "mBATDBaseCurrency")
                {
                    // Example: a breakup of 200 against an already-adjusted 250 fails; the cell is
                    // put back to 250 and the method returns, so the total check below is skipped
                    // for that edit.
                    if (Convert.ToDecimal(fgTagWiseBreakUp.GetText(e.RowIndex, "mBATDBaseCurrency"))
                        < Convert.ToDecimal(fgTagWiseBreakUp.GetText(e.RowIndex, "mAAIDBaseCurrency")))
                    {
                        FControls.FMessageBox.Show(GlobalPref.GetResourceValueResx("msgBreakupByTagAmountCannotBeLessThanAlreadyAdjustedAmount"), this.Title, MessageBoxButton.OK, MessageBoxImage.Hand);
                        // Restores the already-adjusted amount, the lowest value this row accepts.
                        fgTagWiseBreakUp.SetCellText(e.RowIndex, "mBATDBaseCurrency", fgTagWiseBreakUp.GetText(e.RowIndex, "mAAIDBaseCurrency"));
                        return;
                    }
                    // Compares the whole column total, not just this row, so raising one row can
                    // be rejected because of amounts in other rows. Example: new reference 1000,
                    // other rows 700 and this row 400 give 1100 > 1000, so this cell is reset to
                    // 0.
                    if (Convert.ToDecimal(fgTagWiseBreakUp.GetTotal("mBATDBaseCurrency")) > decNewRefAmount)
                    {
                        FControls.FMessageBox.Show(GlobalPref.GetResourceValueResx("msgBreakupByTagAmountCannotBeGreaterThanAvailableBalanceOfNewReferenceAmount"), this.Title, MessageBoxButton.OK, MessageBoxImage.Hand);
                        fgTagWiseBreakUp.SetCellText(e.RowIndex, e.ColumnIndex, 0, true);
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }
        /// <summary>
        /// Forwards a left cell in the adjustment grid to CalculateAmountToBeAdjust, which does all
        /// validation and recalculation.
        /// </summary>
        void fgAdjustment_CellLeave(object Sndr, FControls.FGrid.CellLeaveEventArgs e)
        {
            // A negative row index means no data row was left, so there is nothing to recalculate.
            if (e.RowIndex < 0)
                return;
            CalculateAmountToBeAdjust(e.ColumnName, e.RowIndex, e.ColumnIndex);
        }

        /// <summary>
        /// Re-validates and recalculates after an edit in the adjustment grid. Only the two
        /// base-amount columns, mAAIDBaseCurrency and mAAdIDBaseCurrency, trigger checks and
        /// derived cells; for any column the summary totals and the OK button state are refreshed
        /// at the end. It works on grid cells in place, so each step reads values written by the
        /// step before it.
        /// </summary>
        private void CalculateAmountToBeAdjust(string ColumnName, int RowIndex, int ColumnIndex)
        {
            try
            {
                // Blank or whitespace-only boxes are written back as "0" because Convert.ToDecimal
                // throws on an empty string, and both boxes are parsed again further down.
                if (txtNewref.Text.Trim().Length == 0)
                    txtNewref.Text = "0";
                if (txtOnAccount.Text.Trim().Length == 0)
                    txtOnAccount.Text = "0";
                if (ColumnName == "mAAIDBaseCurrency")
                {
                    // The bill adjustment total may not exceed the new-reference amount plus the
                    // breakup total. Example: new reference 100, breakup total 400 and adjustments
                    // totalling 550 give 550 > 500, so the edited cell is zeroed.
                    if (Convert.ToDecimal(fgAdjustment.GetTotal("mAAIDBaseCurrency")) > Convert.ToDecimal(txtNewref.Text) + Convert.ToDecimal(fgAdjustment.GetTotal("mBATDBaseCurrency")))
                    {
                        FControls.FMessageBox.Show(GlobalPref.GetResourceValueResx("msgTotalAdjustmentAmountCannotBeGreaterThanAvailableAdjustmentAmount"), this.Title, MessageBoxButton.OK, MessageBoxImage.Hand);
                        // Zeroing the edited cell removes it from the totals recomputed at the end
                        // of the method.
                        fgAdjustment.SetCellText(RowIndex, ColumnIndex, 0, true);
                        // In multi-currency mode, or when invoice currency is maintained, the base
                        // and invoice amounts are also cleared explicitly.
                        if (!m_bBaseCurrencyOnly || bMaintainInInvoiceCurrency==true)
                        {
                            fgAdjustment.SetCellText(RowIndex, "mAAIDBaseCurrency", 0);
                            fgAdjustment.SetCellText(RowIndex, "mAAIDInvoiceCurrency", 0);

                        }
                    }
                    else
                    {
                        // Derived invoice, exchange-difference and local cells are only written
                        // when amounts are not kept in base currency alone or when the invoice
                        // currency is maintained.
                        if (!m_bBaseCurrencyOnly || bMaintainInInvoiceCurrency == true)
                        {
                            // Only for ReferenceType.IL references is the amount also reconciled
                            // with the tag breakup grid; that call rewrites the breakup rows
                            // whether it passes or fails.
                            if (m_objReferenceType == ReferenceType.IL)
                            {
                                if (CheckAdjustmentAmountWithBreakupAmount(RowIndex) == false)
                                {
                                    FControls.FMessageBox.Show(GlobalPref.GetResourceValueResx("msgTotalAdjustmentAmountCannotBeGreaterThanAvailableAdjustmentAmount"), this.Title, MessageBoxButton.OK, MessageBoxImage.Hand);
                                    // Zeroing the base cell before the conversions below makes
                                    // this row's invoice amount and exchange difference come out
                                    // as 0 too.
                                    fgAdjustment.SetCellText(RowIndex, "mAAIDBaseCurrency", 0);
                                }
                            }
                            // The invoice amount is the base amount divided by the row's
                            // mBAIDConversionRate, with 1 used when that cell is null. Example:
                            // base 500 at rate 50 gives 10. A zero rate throws
                            // DivideByZeroException, which the catch at the end shows, and the
                            // summary totals are then not refreshed.
                            Decimal decInvoiceCurrencyAmount = Convert.ToDecimal(this.fgAdjustment.GetText(RowIndex, "mAAIDBaseCurrency")) / Convert.ToDecimal(this.fgAdjustment.GetText(RowIndex, "mBAIDConversionRate") == null ? 1 : fgAdjustment.GetText(RowIndex, "mBAIDConversionRate"));
                            this.fgAdjustment.SetCellText(RowIndex, "mAAIDInvoiceCurrency", decInvoiceCurrencyAmount);

                            // Reads the invoice amount back from the cell just written, so it must
                            // follow the line above. Difference = (mBAIDConversionRate −
                            // mBATDConversionRate) × invoice amount; example: rates 50 and 48 with
                            // invoice 10 give 20.
                            decimal decExchangeDifference = (Convert.ToDecimal(this.fgAdjustment.GetText(RowIndex, "mBAIDConversionRate")) - Convert.ToDecimal(this.fgAdjustment.GetText(RowIndex, "mBATDConversionRate")))
                                                            * Convert.ToDecimal(this.fgAdjustment.GetText(RowIndex, "mAAIDInvoiceCurrency"));
                            this.fgAdjustment.SetCellText(RowIndex, "mExchangeDifference", decExchangeDifference);

                            // Local-currency cells are filled only when local currency is in use
                            // and m_iFATagId is positive; otherwise they keep whatever they held.
                            if (this.bUseLocalCurrency && m_iFATagId > 0)
                            {
                                // Local amount = invoice amount × mBAIDLocalConversionRate, with 1
                                // substituted for a null rate; example: invoice 10 at local rate 3
                                // gives 30.
                                decimal decLocalCurrencyAmount = Convert.ToDecimal(this.fgAdjustment.GetText(RowIndex, "mAAIDInvoiceCurrency"))
                                   * Convert.ToDecimal(this.fgAdjustment.GetText(RowIndex, "mBAIDLocalConversionRate") == null ? 1 : fgAdjustment.GetText(RowIndex, "mBAIDLocalConversionRate"));
                                this.fgAdjustment.SetCellText(RowIndex, "mAAIDLocalCurrency", decLocalCurrencyAmount);

                                // Same rate-gap formula as the base exchange difference, on the
                                // local rates: (mBAIDLocalConversionRate −
                                // mBATDLocalConversionRate) × invoice amount, e.g. (3 − 2.5) × 10
                                // = 5.
                                decimal decLocalExchangeDifference = (Convert.ToDecimal(this.fgAdjustment.GetText(RowIndex, "mBAIDLocalConversionRate"))
                                                               - Convert.ToDecimal(this.fgAdjustment.GetText(RowIndex, "mBATDLocalConversionRate")))
                                                               * Convert.ToDecimal(this.fgAdjustment.GetText(RowIndex, "mAAIDInvoiceCurrency"));
                                this.fgAdjustment.SetCellText(RowIndex, "mLocalExchangeDiff", decLocalExchangeDifference);
                                
                                

                            }
                        }
                    }
                }
                else if (ColumnName == "mAAdIDBaseCurrency")
                {
                    // Advance amounts are checked only against the new-reference amount, with no
                    // breakup total added. Example: new reference 300 and an advance total of 350
                    // fail, and the edited cell is zeroed.
                    if (Convert.ToDecimal(fgAdjustment.GetTotal("mAAdIDBaseCurrency")) > Convert.ToDecimal(txtNewref.Text))
                    {
                        FControls.FMessageBox.Show(GlobalPref.GetResourceValueResx("msgTotalAdvanceAdjustmentAmountCannotBeMoreThanNewReferenceAmount"), this.Title, MessageBoxButton.OK, MessageBoxImage.Hand);
                        fgAdjustment.SetCellText(RowIndex, ColumnIndex, 0, true);
                        // As in the bill branch, the advance base and invoice cells are also
                        // cleared explicitly when currencies are tracked beyond base.
                        if (!m_bBaseCurrencyOnly || bMaintainInInvoiceCurrency==true)
                        {

                            fgAdjustment.SetCellText(RowIndex, "mAAdIDBaseCurrency", 0);
                            fgAdjustment.SetCellText(RowIndex, "mAAdIDInvoiceCurrency", 0);

                        }
                    }
                    else 
                    {
                        if (!m_bBaseCurrencyOnly || bMaintainInInvoiceCurrency == true)
                        {
                            // Same tag reconciliation as the bill branch;
                            // CheckAdjustmentAmountWithBreakupAmount counts bill and advance
                            // amounts together per tag, so either column can push a tag over its
                            // breakup.
                            if (m_objReferenceType == ReferenceType.IL)
                            {
                                if (CheckAdjustmentAmountWithBreakupAmount(RowIndex) == false)
                                {
                                    FControls.FMessageBox.Show(GlobalPref.GetResourceValueResx("msgTotalAdvanceAdjustmentAmountCannotBeMoreThanNewReferenceAmount"), this.Title, MessageBoxButton.OK, MessageBoxImage.Hand);
                                    // The edited column is cleared by index along with its invoice
                                    // amount, so the conversions below recompute from zero.
                                    fgAdjustment.SetCellText(RowIndex, ColumnIndex, 0, true);
                                    fgAdjustment.SetCellText(RowIndex, "mAAdIDInvoiceCurrency", 0);
                                }
                            }
                            // Same conversions as the bill branch, written to the advance invoice
                            // and local columns. Both branches write the shared
                            // mExchangeDifference and mLocalExchangeDiff cells, so the column
                            // edited last sets them for the row.
                            Decimal decInvoiceCurrencyAmount = Convert.ToDecimal(this.fgAdjustment.GetText(RowIndex, "mAAdIDBaseCurrency")) / Convert.ToDecimal(this.fgAdjustment.GetText(RowIndex, "mBAIDConversionRate") == null ? 1 : fgAdjustment.GetText(RowIndex, "mBAIDConversionRate"));
                            this.fgAdjustment.SetCellText(RowIndex, "mAAdIDInvoiceCurrency", decInvoiceCurrencyAmount);

                            Decimal decExchangeDifference = (Convert.ToDecimal(this.fgAdjustment.GetText(RowIndex, "mBAIDConversionRate")) - Convert.ToDecimal(this.fgAdjustment.GetText(RowIndex, "mBATDConversionRate")))
                                                            * Convert.ToDecimal(this.fgAdjustment.GetText(RowIndex, "mAAdIDInvoiceCurrency"));
                            this.fgAdjustment.SetCellText(RowIndex, "mExchangeDifference", decExchangeDifference);

                            if (this.bUseLocalCurrency && m_iFATagId > 0)
                            {
                                decimal decLocalCurrencyAmount = Convert.ToDecimal(this.fgAdjustment.GetText(RowIndex, "mAAdIDInvoiceCurrency"))
                                   * Convert.ToDecimal(this.fgAdjustment.GetText(RowIndex, "mBAIDLocalConversionRate") == null ? 1 : fgAdjustment.GetText(RowIndex, "mBAIDLocalConversionRate"));
                                this.fgAdjustment.SetCellText(RowIndex, "mAAdIDLocalCurrency", decLocalCurrencyAmount);

                                decimal decLocalExchangeDifference = (Convert.ToDecimal(this.fgAdjustment.GetText(RowIndex, "mBAIDLocalConversionRate"))
                                                               - Convert.ToDecimal(this.fgAdjustment.GetText(RowIndex, "mBATDLocalConversionRate")))
                                                               * Convert.ToDecimal(this.fgAdjustment.GetText(RowIndex, "mAAdIDInvoiceCurrency"));
                                this.fgAdjustment.SetCellText(RowIndex, "mLocalExchangeDiff", decLocalExchangeDifference);
                            }
                            
                        }
                    }
                }
                // Runs after every cell write above and before the totals are read into the
                // summary text blocks below.
                fgAdjustment.RefreshTotals();
                // Adjusted amount = bill adjustment total + new reference + on account; advance
                // totals in mAAdIDBaseCurrency are not part of it. Example: 600 + 300 + 100 =
                // 1000.
                txtblkAmountadjusted.Text = Convert.ToString(Convert.ToDecimal(fgAdjustment.GetTotal("mAAIDBaseCurrency"))
                                          + ((Convert.ToDecimal( txtNewref.Text== string.Empty ? "0": txtNewref.Text))
                                          + ((Convert.ToDecimal(txtOnAccount.Text == string.Empty ? "0" : txtOnAccount.Text)))));
                // Remaining amount is the amount to adjust minus the adjusted amount, read back
                // from the text block just written; example: 1000 − 1000 = 0.
                txtblkAmounttobeadjust.Text = Convert.ToString(Convert.ToDecimal(tbAmountToAdjustInBaseCurrencyValue.Text)
                                            - ((Convert.ToDecimal(txtblkAmountadjusted.Text))));
                // For a positive amount to adjust, OK is enabled only when the remainder is
                // exactly zero; for zero or a negative amount the rule is reversed and OK is
                // enabled only when some remainder is left.
                if (Convert.ToDecimal(tbAmountToAdjustInBaseCurrencyValue.Text) > 0)
                {
                    // Example: amount 1000 with remainder 0 enables OK, while a remainder of 50
                    // disables it.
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
                    // Example: amount 0 with an adjusted 100 leaves −100, which enables OK; a
                    // remainder of 0 disables it.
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
            catch (Exception e)
            {
                MessageBox.Show(e.Message);
            }

        }

        /// <summary>
        /// Reconciles the edited adjustment row with the tag breakup grid and reports whether the
        /// row's tag stays within its breakup amount. It sums breakup base amounts and adjustment
        /// amounts (bill plus advance) for that tag. It writes the adjusted total into the first
        /// breakup row with the tag, rebinds the breakup grid and returns the result. Any exception
        /// is shown and then treated as a pass.
        /// </summary>
        private bool CheckAdjustmentAmountWithBreakupAmount(int iRowIndex)
        {
            try
            {
                // An amount to adjust of zero skips the reconciliation, so the breakup rows are
                // left unchanged.
                if (Convert.ToDecimal(tbAmountToAdjustInBaseCurrencyValue.Text) == 0)
                {
                    return true;
                }
                // Snapshots both grids' data as BillAdjustment arrays; OfType drops any item of
                // another type. m_arrBreakupByTag is replaced here, so after this call it holds
                // the breakup grid's current rows.
                m_arrBreakupByTag = fgTagWiseBreakUp.DataSource.OfType<Focus.Transactions.DataStructs.BillAdjustment>().ToArray();
                Focus.Transactions.DataStructs.BillAdjustment[] arrAdjustment = fgAdjustment.DataSource.OfType<Focus.Transactions.DataStructs.BillAdjustment>().ToArray();
                // The grid row index is used directly as the array index; an index past the end
                // throws, and the catch turns that into a message and a true result.
                int iTag = arrAdjustment[iRowIndex].iTag;
                // new decimal() is zero; both running sums start there.
                decimal decBreakupTagAmount = new decimal();
                decimal decAdjustmentAmount = new decimal();

                for (int i = 0; i < m_arrBreakupByTag.Length; i++)
                {
                    if (m_arrBreakupByTag[i].iTag == iTag)
                    {
                        decBreakupTagAmount = decBreakupTagAmount + m_arrBreakupByTag[i].mBATDBaseCurrency;
                    }
                }
                // Counts every adjustment row with this tag, including the edited one, with both
                // bill and advance amounts. Example: tag 5 with rows of 300 and 250 gives 550.
                for (int i = 0; i < arrAdjustment.Length; i++)
                {
                    if (arrAdjustment[i].iTag == iTag)
                    {
                        decAdjustmentAmount = decAdjustmentAmount + arrAdjustment[i].mAAIDBaseCurrency + arrAdjustment[i].mAAdIDBaseCurrency;
                    }
                }

                // Equality passes, so a tag may be used up exactly. Example: a breakup of 550
                // against 550 passes; 500 against 550 fails.
                if (decBreakupTagAmount >= decAdjustmentAmount)
                {
                    for (int i = 0; i < m_arrBreakupByTag.Length; i++)
                    {
                        if (m_arrBreakupByTag[i].iTag == iTag)
                        {
                            // Here invoice = base × mBATDConversionRate and local = invoice ×
                            // mBATDLocalConversionRate; example: 300 at rate 2 gives 600, and at
                            // local rate 1.5 gives 900.
                            m_arrBreakupByTag[i].mAAIDBaseCurrency = decAdjustmentAmount;
                            m_arrBreakupByTag[i].mAAIDInvoiceCurrency = decAdjustmentAmount * m_arrBreakupByTag[i].mBATDConversionRate;
                            m_arrBreakupByTag[i].mAAIDLocalCurrency = m_arrBreakupByTag[i].mAAIDInvoiceCurrency * m_arrBreakupByTag[i].mBATDLocalConversionRate;
                            // Only the first breakup row carrying the tag receives the total;
                            // later rows with the same tag keep their old values.
                            break;
                        }
                    }
                    // Reassigning the data source pushes the edited array back into the breakup
                    // grid.
                    fgTagWiseBreakUp.DataSource = m_arrBreakupByTag;
                    return true;
                }
                else
                {
                    // On failure the sum is rebuilt without the edited row, because the caller
                    // then zeroes that row. Example: tag 5 with rows 300 and 250 (edited) against
                    // a breakup of 500 records 300 on the breakup row.
                    decAdjustmentAmount = new decimal();
                    for (int i = 0; i < arrAdjustment.Length; i++)
                    {
                        if (arrAdjustment[i].iTag == iTag && iRowIndex != i)
                        {
                            decAdjustmentAmount = decAdjustmentAmount + arrAdjustment[i].mAAIDBaseCurrency + arrAdjustment[i].mAAdIDBaseCurrency;
                        }
                    }
                    for (int i = 0; i < m_arrBreakupByTag.Length; i++)
                    {
                        if (m_arrBreakupByTag[i].iTag == iTag)
                        {
                            // Invoice and local amounts are derived the same way as in the passing
                            // branch, but from the reduced total.
                            m_arrBreakupByTag[i].mAAIDBaseCurrency = decAdjustmentAmount;
                            m_arrBreakupByTag[i].mAAIDInvoiceCurrency = decAdjustmentAmount * m_arrBreakupByTag[i].mBATDConversionRate;
                            m_arrBreakupByTag[i].mAAIDLocalCurrency = m_arrBreakupByTag[i].mAAIDInvoiceCurrency * m_arrBreakupByTag[i].mBATDLocalConversionRate;
                            break;
                        }
                    }                    
                    fgTagWiseBreakUp.DataSource = m_arrBreakupByTag;
                    // False makes the caller show the over-limit message and clear the edited
                    // amount.
                    return false;
                }
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message);
            }
            // Reached only after an exception; the check counts as passed, so the caller goes on
            // with its conversions.
            return true;
        }

        /// <summary>
        /// Rebuilds the installment grid: clears its columns, adds them in display order, hooks the
        /// cell-leave handler and binds m_arrInstallments. Each column's DataPropertyname names the
        /// installment property it shows. The currency-rate and bill-currency columns appear when
        /// amounts are not in base currency alone or the invoice currency is maintained. The local
        /// amount appears when local currency is used with a positive m_iFATagId, and the account
        /// and product columns only when their new-reference flags are set.
        /// </summary>
        private void CreateInstallmentGridColumns()
        {
            try
            {
                // Clearing first means a repeated call rebuilds the column set instead of
                // appending duplicate columns.
                fgInstallment.Columns.Clear();
                
                // The key and reference columns are hidden; they carry identifiers through the
                // grid without showing them.
                FControls.GridColumnDetails iCodeColumn = new FControls.GridColumnDetails();
                iCodeColumn.Hidden = true;
                iCodeColumn.DataType = FControls.ColumnDataType.Integer;
                iCodeColumn.HeaderText = GlobalPref.GetResourceValueResx("colCode");
                iCodeColumn.DataPropertyname = "iCode";
                iCodeColumn.Name = "iCode";
                iCodeColumn.Hidden = true;
                fgInstallment.AddColumnToGrid(iCodeColumn);

                FControls.GridColumnDetails iBodyIdColumn = new FControls.GridColumnDetails();
                iBodyIdColumn.Hidden = true;
                iBodyIdColumn.DataType = FControls.ColumnDataType.Integer;
                iBodyIdColumn.HeaderText = GlobalPref.GetResourceValueResx("colRefID");
                iBodyIdColumn.DataPropertyname = "iBodyId";
                iBodyIdColumn.Name = "iBodyId";
                iBodyIdColumn.Hidden = true;
                fgInstallment.AddColumnToGrid(iBodyIdColumn);

                FControls.GridColumnDetails iRefColumn = new FControls.GridColumnDetails();
                iRefColumn.Hidden = true;
                iRefColumn.DataType = FControls.ColumnDataType.Long;
                iRefColumn.HeaderText = GlobalPref.GetResourceValueResx("colRef");
                iRefColumn.DataPropertyname = "iRef";
                iRefColumn.Name = "iRef";
                iRefColumn.Hidden = true;
                fgInstallment.AddColumnToGrid(iRefColumn);

                FControls.GridColumnDetails iRefTypeColumn = new FControls.GridColumnDetails();
                iRefTypeColumn.Hidden = true;
                iRefTypeColumn.DataType = FControls.ColumnDataType.Short;
                iRefTypeColumn.HeaderText = GlobalPref.GetResourceValueResx("colRefType");
                iRefTypeColumn.DataPropertyname = "iRefType";
                iRefTypeColumn.Name = "iRefType";
                iRefTypeColumn.Hidden = true;
                fgInstallment.AddColumnToGrid(iRefTypeColumn);

                FControls.GridColumnDetails iCurrencyIdColumn = new FControls.GridColumnDetails();
                iCurrencyIdColumn.Hidden = true;
                iCurrencyIdColumn.DataType = FControls.ColumnDataType.Integer;
                iCurrencyIdColumn.HeaderText = GlobalPref.GetResourceValueResx("colCurrency");
                iCurrencyIdColumn.DataPropertyname = "iCurrencyId";
                iCurrencyIdColumn.Name = "iCurrencyId";
                iCurrencyIdColumn.Hidden = true;
                fgInstallment.AddColumnToGrid(iCurrencyIdColumn);

                FControls.GridColumnDetails iARTagColumn = new FControls.GridColumnDetails();
                iARTagColumn.Hidden = true;
                iARTagColumn.DataType = FControls.ColumnDataType.Integer;
                iARTagColumn.HeaderText = GlobalPref.GetResourceValueResx("colARTag");
                iARTagColumn.DataPropertyname = "iARTag";
                iARTagColumn.Name = "iARTag";
                iARTagColumn.Hidden = true;
                iARTagColumn.DataType = FControls.ColumnDataType.Integer;
                fgInstallment.AddColumnToGrid(iARTagColumn);

                FControls.GridColumnDetails iAPTagColumn = new FControls.GridColumnDetails();
                iAPTagColumn.Hidden = true;
                iAPTagColumn.DataType = FControls.ColumnDataType.Integer;
                iAPTagColumn.HeaderText = GlobalPref.GetResourceValueResx("colAPTag");
                iAPTagColumn.DataPropertyname = "iAPTag";
                iAPTagColumn.Name = "iAPTag";
                iAPTagColumn.Hidden = true;
                iAPTagColumn.DataType = FControls.ColumnDataType.Integer;
                fgInstallment.AddColumnToGrid(iAPTagColumn);

                FControls.GridColumnDetails sReferenceColumn = new FControls.GridColumnDetails();
                sReferenceColumn.HeaderText = GlobalPref.GetResourceValueResx("colDocumentNo");
                sReferenceColumn.DataPropertyname = "sReference";
                sReferenceColumn.Name = "sReference";
                sReferenceColumn.Width = 150;
                sReferenceColumn.ReadOnly = true;
                sReferenceColumn.Hidden = true;
                sReferenceColumn.DataType = FControls.ColumnDataType.Integer;
                fgInstallment.AddColumnToGrid(sReferenceColumn);

                // Due date is one of the editable columns and uses the grid's RDate column type.
                FControls.GridColumnDetails dDueDateColumn = new FControls.GridColumnDetails();
                dDueDateColumn.HeaderText = GlobalPref.GetResourceValueResx("colDueDate");
                dDueDateColumn.DataPropertyname = "dDueDate";
                dDueDateColumn.Name = "dDueDate";
                dDueDateColumn.ColumnType = FControls.GridColumnType.RDate;
                dDueDateColumn.DataType = FControls.ColumnDataType.Integer;
                dDueDateColumn.ReadOnly = false;
                dDueDateColumn.Width = 150;
                fgInstallment.AddColumnToGrid(dDueDateColumn);
                
                // The tag column takes its header and master type from the new-reference tag
                // settings and displays sName for the stored iMasterId; it is hidden and
                // read-only.
                FControls.GridColumnDetails iTagColumn = new FControls.GridColumnDetails();
                iTagColumn.HeaderText = m_strNewRefTagName;
                iTagColumn.ColumnType = FControls.GridColumnType.NVOptBox;
                iTagColumn.DisplayColumn = "sName";
                iTagColumn.PrimaryColumn = "iMasterId";
                iTagColumn.DataPropertyname = "iTag";
                iTagColumn.OptType = OptionControlType.Masters;
                iTagColumn.DataType = FControls.ColumnDataType.Integer;
                iTagColumn.MasterTypeId = m_iNewRefMasterTypeId;
                iTagColumn.Name = "iTag";
                iTagColumn.Width = 150;
                iTagColumn.ReadOnly = true;
                iTagColumn.Hidden = true;
                fgInstallment.AddColumnToGrid(iTagColumn);

                // The account and product pickers show the master's sName for the stored
                // iMasterId; each is hidden unless its new-reference flag is set, and Customizable
                // is off.
                FControls.GridColumnDetails iAccountColumn = new FControls.GridColumnDetails();
                iAccountColumn.HeaderText = GlobalPref.GetResourceValueResx("colAccount");
                iAccountColumn.ColumnType = FControls.GridColumnType.NVOptBox;
                iAccountColumn.DisplayColumn = "sName";
                iAccountColumn.PrimaryColumn = "iMasterId";
                iAccountColumn.DataPropertyname = "iAccount";
                iAccountColumn.OptType = OptionControlType.Masters;
                iAccountColumn.DataType = FControls.ColumnDataType.Integer;
                iAccountColumn.MasterTypeId = 1;
                iAccountColumn.Name = "iAccount";
                iAccountColumn.Width = 150;
                iAccountColumn.ReadOnly = true;
                if (!m_bAccountNewRef)
                {
                    iAccountColumn.Hidden = true;
                }
                iAccountColumn.Customizable = false;
                fgInstallment.AddColumnToGrid(iAccountColumn);

                FControls.GridColumnDetails iProductColumn = new FControls.GridColumnDetails();
                iProductColumn.HeaderText = GlobalPref.GetResourceValueResx("colProduct");
                iProductColumn.ColumnType = FControls.GridColumnType.NVOptBox;
                iProductColumn.DisplayColumn = "sName";
                iProductColumn.PrimaryColumn = "iMasterId";
                iProductColumn.DataPropertyname = "iProduct";
                iProductColumn.OptType = OptionControlType.Masters;
                iProductColumn.DataType = FControls.ColumnDataType.Integer;
                iProductColumn.MasterTypeId = 2;
                iProductColumn.Name = "iProduct";
                iProductColumn.Width = 150;
                iProductColumn.ReadOnly = true;
                if (!m_bProductNewRef)
                {
                    iProductColumn.Hidden = true;
                }
                iProductColumn.Customizable = false;
                fgInstallment.AddColumnToGrid(iProductColumn);
                
                // The transaction conversion rate uses 10 decimal places rather than the amount
                // precision from DecimalPrecisionVal.
                FControls.GridColumnDetails mConvRateTransdColumn = new FControls.GridColumnDetails();
                mConvRateTransdColumn.DataType = FControls.ColumnDataType.Float;
                mConvRateTransdColumn.HeaderText = GlobalPref.GetResourceValueResx("colConvRate");
                mConvRateTransdColumn.DataPropertyname = "mBATDConversionRate";
                mConvRateTransdColumn.Width = 150;
                mConvRateTransdColumn.ColumnType = FControls.GridColumnType.MoneyTextBox;
                mConvRateTransdColumn.ReadOnly = true;
                mConvRateTransdColumn.Name = "mBATDConversionRate";
                mConvRateTransdColumn.Hidden = true;
                mConvRateTransdColumn.Precision = 10;
                if (!m_bBaseCurrencyOnly || bMaintainInInvoiceCurrency == true)
                {
                    mConvRateTransdColumn.Hidden = false;
                    mConvRateTransdColumn.GroupHeader = GlobalPref.GetResourceValueResx("colInstallmentAmount");
                }
                fgInstallment.AddColumnToGrid(mConvRateTransdColumn);
                FControls.GridColumnDetails mBillCurrencyColumn = new FControls.GridColumnDetails();
                mBillCurrencyColumn.DataType = FControls.ColumnDataType.Float;
                mBillCurrencyColumn.HeaderText = GlobalPref.GetResourceValueResx("colBillCurrency");
                mBillCurrencyColumn.DataPropertyname = "mBATDBillCurrency";
                mBillCurrencyColumn.Width = 150;
                mBillCurrencyColumn.ColumnType = FControls.GridColumnType.MoneyTextBox;
                mBillCurrencyColumn.ShowTotal = true;
                mBillCurrencyColumn.ReadOnly = true;
                mBillCurrencyColumn.Name = "mBATDBillCurrency";
                mBillCurrencyColumn.Hidden = true;
                mBillCurrencyColumn.Precision = DecimalPrecisionVal.GetDecimalPrescison();
                if (!m_bBaseCurrencyOnly || bMaintainInInvoiceCurrency == true)
                {
                    mBillCurrencyColumn.Hidden = false;
                    mBillCurrencyColumn.GroupHeader = GlobalPref.GetResourceValueResx("colInstallmentAmount");
                }
                fgInstallment.AddColumnToGrid(mBillCurrencyColumn);
                // Base currency is always shown and left editable, with a total. It joins the
                // installment-amount group header only when the currency flags would also show the
                // rate and bill-currency columns.
                FControls.GridColumnDetails mBaseCurrencyColumn = new FControls.GridColumnDetails();
                mBaseCurrencyColumn.DataType = FControls.ColumnDataType.Float;
                mBaseCurrencyColumn.HeaderText = GlobalPref.GetResourceValueResx("colBaseCurrency");
                mBaseCurrencyColumn.DataPropertyname = "mBATDBaseCurrency";
                mBaseCurrencyColumn.Width = 150;
                mBaseCurrencyColumn.ColumnType = FControls.GridColumnType.MoneyTextBox;
                mBaseCurrencyColumn.ReadOnly = false;
                mBaseCurrencyColumn.Name = "mBATDBaseCurrency";
                mBaseCurrencyColumn.Hidden = false;
                mBaseCurrencyColumn.ShowTotal = true;
                mBaseCurrencyColumn.Precision = DecimalPrecisionVal.GetDecimalPrescison();
                if (!m_bBaseCurrencyOnly || bMaintainInInvoiceCurrency == true)
                {
                    mBaseCurrencyColumn.GroupHeader = GlobalPref.GetResourceValueResx("colInstallmentAmount");
                }
                fgInstallment.AddColumnToGrid(mBaseCurrencyColumn);

                // Local currency id is a hidden picker over vCore_CurrencyExchange that stores
                // iCurrencyId and shows sCurrencyCode.
                FControls.GridColumnDetails iLocalCurrencyColumn = new FControls.GridColumnDetails();
                iLocalCurrencyColumn.ColumnType = FControls.GridColumnType.NVOptBox;
                iLocalCurrencyColumn.OptType = OptionControlType.Core;
                iLocalCurrencyColumn.DataType = FControls.ColumnDataType.Integer;
                iLocalCurrencyColumn.HeaderText = GlobalPref.GetResourceValueResx("colCurrency");
                iLocalCurrencyColumn.DataPropertyname = "iLocalCurrencyId";
                iLocalCurrencyColumn.Name = "iLocalCurrencyId";
                iLocalCurrencyColumn.Hidden = true;
                iLocalCurrencyColumn.TableView = "vCore_CurrencyExchange";
                iLocalCurrencyColumn.PrimaryColumn = "iCurrencyId";
                iLocalCurrencyColumn.DisplayColumn = "sCurrencyCode";
                iLocalCurrencyColumn.Width = 50;
                iLocalCurrencyColumn.GroupHeader = GlobalPref.GetResourceValueResx("colInstallmentAmount");
                fgInstallment.AddColumnToGrid(iLocalCurrencyColumn);
                FControls.GridColumnDetails mLocalConvRateTransdColumn = new FControls.GridColumnDetails();
                mLocalConvRateTransdColumn.DataType = FControls.ColumnDataType.Float;
                mLocalConvRateTransdColumn.HeaderText = GlobalPref.GetResourceValueResx("colConvRate");
                mLocalConvRateTransdColumn.DataPropertyname = "mBATDLocalConversionRate";
                mLocalConvRateTransdColumn.Width = 150;
                mLocalConvRateTransdColumn.ColumnType = FControls.GridColumnType.MoneyTextBox;
                mLocalConvRateTransdColumn.ReadOnly = true;
                mLocalConvRateTransdColumn.Name = "mBATDLocalConversionRate";
                mLocalConvRateTransdColumn.Hidden = true;
                mLocalConvRateTransdColumn.Precision = 10;
                // Unlike the other rate columns, only the base-currency-only flag decides this
                // group header; the column stays hidden either way.
                if (!m_bBaseCurrencyOnly)
                {
                    mLocalConvRateTransdColumn.GroupHeader = GlobalPref.GetResourceValueResx("colInstallmentAmount");
                }
                fgInstallment.AddColumnToGrid(mLocalConvRateTransdColumn);
                FControls.GridColumnDetails mBATDLocalCurrencyColumn = new FControls.GridColumnDetails();
                mBATDLocalCurrencyColumn.DataType = FControls.ColumnDataType.Float;
                mBATDLocalCurrencyColumn.HeaderText = GlobalPref.GetResourceValueResx("colLocalCurrency");
                mBATDLocalCurrencyColumn.DataPropertyname = "mBATDLocalCurrency";
                mBATDLocalCurrencyColumn.Width = 150;
                mBATDLocalCurrencyColumn.ColumnType = FControls.GridColumnType.MoneyTextBox;
                mBATDLocalCurrencyColumn.ReadOnly = true;
                mBATDLocalCurrencyColumn.Name = "mBATDLocalCurrency";
                mBATDLocalCurrencyColumn.ShowTotal = true;
                // The local amount column follows the same condition under which
                // CalculateAmountToBeAdjust fills local-currency cells.
                if (bUseLocalCurrency && m_iFATagId > 0)
                {
                    mBATDLocalCurrencyColumn.Hidden = false;
                }
                else
                {
                    mBATDLocalCurrencyColumn.Hidden = true;
                }
                mBATDLocalCurrencyColumn.Precision = DecimalPrecisionVal.GetDecimalPrescison();
                mBATDLocalCurrencyColumn.GroupHeader = GlobalPref.GetResourceValueResx("colInstallmentAmount");
                fgInstallment.AddColumnToGrid(mBATDLocalCurrencyColumn);
                FControls.GridColumnDetails mConvRateColumn = new FControls.GridColumnDetails();
                mConvRateColumn.DataType = FControls.ColumnDataType.Float;
                mConvRateColumn.HeaderText = GlobalPref.GetResourceValueResx("colConvRate");
                mConvRateColumn.DataPropertyname = "mBAIDConversionRate";
                mConvRateColumn.Width = 150;
                mConvRateColumn.ColumnType = FControls.GridColumnType.MoneyTextBox;
                mConvRateColumn.ReadOnly = true;
                mConvRateColumn.Name = "mBAIDConversionRate";
                mConvRateColumn.Hidden = true;
                mConvRateColumn.Precision = 10;
                fgInstallment.AddColumnToGrid(mConvRateColumn);
                FControls.GridColumnDetails mInvoiceCurrencyColumn = new FControls.GridColumnDetails();
                mInvoiceCurrencyColumn.DataType = FControls.ColumnDataType.Float;
                mInvoiceCurrencyColumn.HeaderText = GlobalPref.GetResourceValueResx("colInvoiceCurrency");
                mInvoiceCurrencyColumn.DataPropertyname = "mBAIDInvoiceCurrency";
                mInvoiceCurrencyColumn.Width = 150;
                mInvoiceCurrencyColumn.ColumnType = FControls.GridColumnType.MoneyTextBox;
                mInvoiceCurrencyColumn.ReadOnly = true;
                mInvoiceCurrencyColumn.ShowTotal = true;
                mInvoiceCurrencyColumn.Name = "mBAIDInvoiceCurrency";
                mInvoiceCurrencyColumn.Hidden = true;
                mInvoiceCurrencyColumn.Precision = DecimalPrecisionVal.GetDecimalPrescison();
                fgInstallment.AddColumnToGrid(mInvoiceCurrencyColumn);

                // The adjustment, exchange-difference, narration, year and original-amount columns
                // are all added hidden, so the grid carries those installment properties without
                // displaying them.
                FControls.GridColumnDetails mAAIDBaseCurrencyColumn = new FControls.GridColumnDetails();
                mAAIDBaseCurrencyColumn.DataType = FControls.ColumnDataType.Float;
                mAAIDBaseCurrencyColumn.DataPropertyname = "mAAIDBaseCurrency";
                mAAIDBaseCurrencyColumn.Width = 150;
                mAAIDBaseCurrencyColumn.ColumnType = FControls.GridColumnType.MoneyTextBox;
                mAAIDBaseCurrencyColumn.ReadOnly = false;
                mAAIDBaseCurrencyColumn.ShowTotal = true;
                mAAIDBaseCurrencyColumn.Name = "mAAIDBaseCurrency";
                mAAIDBaseCurrencyColumn.Hidden = true;
                mAAIDBaseCurrencyColumn.Precision = DecimalPrecisionVal.GetDecimalPrescison();
                fgInstallment.AddColumnToGrid(mAAIDBaseCurrencyColumn);
                FControls.GridColumnDetails mAAIDInvoiceCurrencyColumn = new FControls.GridColumnDetails();
                mAAIDInvoiceCurrencyColumn.DataType = FControls.ColumnDataType.Float;
                mAAIDInvoiceCurrencyColumn.HeaderText = GlobalPref.GetResourceValueResx("colInvoiceCurrency");
                mAAIDInvoiceCurrencyColumn.DataPropertyname = "mAAIDInvoiceCurrency";
                mAAIDInvoiceCurrencyColumn.Width = 150;
                mAAIDInvoiceCurrencyColumn.ColumnType = FControls.GridColumnType.MoneyTextBox;
                mAAIDInvoiceCurrencyColumn.ReadOnly = true;
                mAAIDInvoiceCurrencyColumn.ShowTotal = false;
                mAAIDInvoiceCurrencyColumn.Name = "mAAIDInvoiceCurrency";
                mAAIDInvoiceCurrencyColumn.Precision = DecimalPrecisionVal.GetDecimalPrescison();
                mAAIDInvoiceCurrencyColumn.Hidden = true;
                fgInstallment.AddColumnToGrid(mAAIDInvoiceCurrencyColumn);
                FControls.GridColumnDetails mAAdIDBaseCurrencyColumn = new FControls.GridColumnDetails();
                mAAdIDBaseCurrencyColumn.DataType = FControls.ColumnDataType.Float;
                mAAdIDBaseCurrencyColumn.DataPropertyname = "mAAdIDBaseCurrency";
                mAAdIDBaseCurrencyColumn.Width = 150;
                mAAdIDBaseCurrencyColumn.ColumnType = FControls.GridColumnType.MoneyTextBox;
                mAAdIDBaseCurrencyColumn.ReadOnly = false;
                mAAdIDBaseCurrencyColumn.ShowTotal = false;
                mAAdIDBaseCurrencyColumn.Precision = DecimalPrecisionVal.GetDecimalPrescison();
                mAAdIDBaseCurrencyColumn.Name = "mAAdIDBaseCurrency";
                mAAdIDBaseCurrencyColumn.Hidden = true;
                fgInstallment.AddColumnToGrid(mAAdIDBaseCurrencyColumn);
                FControls.GridColumnDetails mAAdIDInvoiceCurrencyColumn = new FControls.GridColumnDetails();
                mAAdIDInvoiceCurrencyColumn.DataType = FControls.ColumnDataType.Float;
                mAAdIDInvoiceCurrencyColumn.HeaderText = GlobalPref.GetResourceValueResx("colInvoiceCurrency");
                mAAdIDInvoiceCurrencyColumn.DataPropertyname = "mAAdIDInvoiceCurrency";
                mAAdIDInvoiceCurrencyColumn.Width = 150;
                mAAdIDInvoiceCurrencyColumn.ColumnType = FControls.GridColumnType.MoneyTextBox;
                mAAdIDInvoiceCurrencyColumn.ReadOnly = true;
                mAAdIDInvoiceCurrencyColumn.Name = "mAAdIDInvoiceCurrency";
                mAAdIDInvoiceCurrencyColumn.ShowTotal = false;
                mAAdIDInvoiceCurrencyColumn.Hidden = true;
                mAAdIDInvoiceCurrencyColumn.Precision = DecimalPrecisionVal.GetDecimalPrescison();
                fgInstallment.AddColumnToGrid(mAAdIDInvoiceCurrencyColumn);

                FControls.GridColumnDetails mExchangeDifferenceColumn = new FControls.GridColumnDetails();
                mExchangeDifferenceColumn.DataType = FControls.ColumnDataType.Float;
                mExchangeDifferenceColumn.HeaderText = GlobalPref.GetResourceValueResx("colExchangeDifference");
                mExchangeDifferenceColumn.DataPropertyname = "mExchangeDifference";
                mExchangeDifferenceColumn.Width = 150;
                mExchangeDifferenceColumn.ColumnType = FControls.GridColumnType.MoneyTextBox;
                mExchangeDifferenceColumn.ReadOnly = true;
                mExchangeDifferenceColumn.Name = "mExchangeDifference";
                mExchangeDifferenceColumn.ShowTotal = false;
                mExchangeDifferenceColumn.Hidden = true;
                mExchangeDifferenceColumn.Precision = DecimalPrecisionVal.GetDecimalPrescison();
                fgInstallment.AddColumnToGrid(mExchangeDifferenceColumn);
                FControls.GridColumnDetails sNarrationColumn = new FControls.GridColumnDetails();
                sNarrationColumn.DataType = FControls.ColumnDataType.Float;
                sNarrationColumn.HeaderText = GlobalPref.GetResourceValueResx("colNarration");
                sNarrationColumn.DataPropertyname = "sNarration";
                sNarrationColumn.Width = 250;
                sNarrationColumn.ColumnType = FControls.GridColumnType.TextBox;
                sNarrationColumn.Name = "sNarration";
                sNarrationColumn.Hidden = true;
                fgInstallment.AddColumnToGrid(sNarrationColumn);

                FControls.GridColumnDetails iRefTypeColumn1 = new FControls.GridColumnDetails();
                iRefTypeColumn1.Hidden = true;
                iRefTypeColumn1.DataType = FControls.ColumnDataType.Short;
                iRefTypeColumn1.HeaderText = GlobalPref.GetResourceValueResx("colYearId");
                iRefTypeColumn1.DataPropertyname = "iYearId";
                iRefTypeColumn1.Name = "iRefType";
                iRefTypeColumn1.Hidden = true;
                fgInstallment.AddColumnToGrid(iRefTypeColumn1);
                FControls.GridColumnDetails mOriginalamntColumn = new FControls.GridColumnDetails();
                mOriginalamntColumn.DataType = FControls.ColumnDataType.Float;
                mOriginalamntColumn.HeaderText = "OriginalAmount";
                mOriginalamntColumn.DataPropertyname = "OriginalAmount";
                mOriginalamntColumn.Width = 150;
                mOriginalamntColumn.ColumnType = FControls.GridColumnType.MoneyTextBox;
                mOriginalamntColumn.ReadOnly = true;
                mOriginalamntColumn.Name = "OriginalAmount";
                mOriginalamntColumn.ShowTotal = true;
                mOriginalamntColumn.Hidden = true;
                mOriginalamntColumn.Precision = DecimalPrecisionVal.GetDecimalPrescison();
                fgInstallment.AddColumnToGrid(mOriginalamntColumn);

                // The += adds a further subscription each time this method runs.
                fgInstallment.CellLeave += new FControls.FGrid.CellLeaveEventHandler(fgInstallment_CellLeave);
                fgInstallment.RowHeaderVisible = true;
                fgInstallment.ShowSerialNumber = true;
                // Binding comes last, so the data is laid out against the columns just added.
                fgInstallment.DataSource = m_arrInstallments;
                fgInstallment.AlternateRowsBackColor = System.Windows.Media.Brushes.Beige;
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message);
            }
        }
    }
}
