/*
 * Splits a base-currency amount to adjust across the pending-bill grid, a new reference box and an
 * on-account box, and keeps the adjusted and remaining totals and the OK button in step. The field
 * m_iPickAmountControl records the pick target: -1 for the new reference box, -2 for the
 * on-account box, otherwise the grid row last entered. PickAmount, called from the pick button and
 * Alt+P, dispatches on that field. The new reference and on-account paths recompute adjusted (grid
 * mAAIDBaseCurrency total plus new reference plus on account) and remaining (amount to adjust
 * minus adjusted), and enable OK only when remaining is zero or the amount to adjust is zero.
 * AdjustFIFO spreads tag-wise breakup amounts over the pending bills, then calls PickNewRef to
 * place the rest.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.ComponentModel;

using Focus.Transactions.DataStructs;
using Focus.Common.DataStructs;

namespace Focus.Transactions.UI
{
    /// <summary> 
    /// Bill Adjustment Window
    /// </summary> 
    public partial class wndBillAdjustment : FControls.FPopupWindow
    {
        /// <summary>
        /// Fills the on-account box with what the amount to adjust leaves after the grid total and
        /// the new reference. Example: amount 1000, grid 600, new reference 300 gives on account
        /// 100, adjusted 1000, remaining 0, so OK is enabled.
        /// </summary>
        private void PickOnAccount()
        {
            try
            {
                // The difference is rounded before the sign test. When it is negative, the
                // on-account box keeps its old value, and the shortfall shows up as a nonzero
                // remaining amount that disables OK. Example: amount 1000, grid 800, new reference
                // 300 gives -100, so nothing is written.
                if (Convert.ToDecimal(DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal(Convert.ToDecimal(tbAmountToAdjustInBaseCurrencyValue.Text) - Convert.ToDecimal(fgAdjustment.GetTotal("mAAIDBaseCurrency")) - Convert.ToDecimal(txtNewref.Text == string.Empty ? "0" : txtNewref.Text))) >= 0)
                {
                    txtOnAccount.Text = DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal(Convert.ToDecimal(tbAmountToAdjustInBaseCurrencyValue.Text) - Convert.ToDecimal(fgAdjustment.GetTotal("mAAIDBaseCurrency")) - Convert.ToDecimal(txtNewref.Text == string.Empty ? "0" : txtNewref.Text));
                }
                // Empty boxes count as zero. This text block is written first because the next
                // line reads the remaining amount back from it.
                txtblkAmountadjusted.Text = DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal(Convert.ToDecimal(fgAdjustment.GetTotal("mAAIDBaseCurrency")) + Convert.ToDecimal(txtNewref.Text == string.Empty ? "0" : txtNewref.Text) + Convert.ToDecimal(txtOnAccount.Text == string.Empty ? "0" : txtOnAccount.Text));
                txtblkAmounttobeadjust.Text = DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal(Convert.ToDecimal(tbAmountToAdjustInBaseCurrencyValue.Text) - Convert.ToDecimal(txtblkAmountadjusted.Text));
                // With a zero amount to adjust, OK is enabled whatever the remaining amount is.
                if (Convert.ToDecimal(tbAmountToAdjustInBaseCurrencyValue.Text) != 0)
                {
                    if (Convert.ToDecimal(txtblkAmounttobeadjust.Text) == 0)
                    {
                        btnOk.IsEnabled = true;
                    }
                    else
                    {
                        btnOk.IsEnabled = false;
                    }
                }
                else
                {
                    btnOk.IsEnabled = true;
                }

            }
            catch (Exception ex)
            {
                // Conversion errors from non-numeric box text end up here and are shown as a
                // message.
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// New Reference Pick Amount 
        /// </summary>
        private void PickNewRef()
        {
            try
            {
                // The new reference is only filled in automatically when the amount to adjust is
                // not negative. Otherwise only the totals and the OK state are refreshed.
                if (Convert.ToDecimal(tbAmountToAdjustInBaseCurrencyValue.Text) >= 0)
                {
                    // Room for the new reference is the amount less the grid total and on account.
                    // It is written only when the rounded value is not negative. Example: amount
                    // 500, grid 200, on account 50 gives new reference 250.
                    if (Convert.ToDecimal(DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal(Convert.ToDecimal(tbAmountToAdjustInBaseCurrencyValue.Text) - Convert.ToDecimal(fgAdjustment.GetTotal("mAAIDBaseCurrency")) - Convert.ToDecimal(txtOnAccount.Text == string.Empty ? "0" : txtOnAccount.Text))) >= 0)
                    {
                        txtNewref.Text = DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal(Convert.ToDecimal(tbAmountToAdjustInBaseCurrencyValue.Text) - Convert.ToDecimal(fgAdjustment.GetTotal("mAAIDBaseCurrency")) - Convert.ToDecimal(txtOnAccount.Text == string.Empty ? "0" : txtOnAccount.Text));
                    }
                }
                txtblkAmountadjusted.Text = DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal(Convert.ToDecimal(fgAdjustment.GetTotal("mAAIDBaseCurrency")) + Convert.ToDecimal(txtNewref.Text == string.Empty ? "0" : txtNewref.Text) + Convert.ToDecimal(txtOnAccount.Text == string.Empty ? "0" : txtOnAccount.Text));
                txtblkAmounttobeadjust.Text = DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal(Convert.ToDecimal(tbAmountToAdjustInBaseCurrencyValue.Text) - Convert.ToDecimal(txtblkAmountadjusted.Text));

                // When cboAdjustBills has index 1 selected, the advance total is checked against
                // the new reference just set.
                if (this.cboAdjustBills.SelectedIndex == 1)
                {
                    this.AdvanceAdjustments();
                }

                if (Convert.ToDecimal(tbAmountToAdjustInBaseCurrencyValue.Text) != 0)
                {
                    if (Convert.ToDecimal(txtblkAmounttobeadjust.Text) == 0)
                    {
                        btnOk.IsEnabled = true;

                        // Instalments are recalculated only for a New reference type, and only
                        // once the adjustment balances or the amount to adjust is zero.
                        if (m_objReferenceType == ReferenceType.New)
                            CalculeteInstalments();
                    }
                    else
                    {
                        btnOk.IsEnabled = false;
                    }
                }
                else
                {
                    btnOk.IsEnabled = true;

                    if (m_objReferenceType == ReferenceType.New)
                        CalculeteInstalments();
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// Pick Adjustments Amount From The RGrid
        /// </summary>
        private void PickAdjustments()
        {

            // The bill's mBAIDInvoiceCurrency value caps what is written into the target column.
            // Here m_iPickAmountControl is a grid row, because PickAmount routes -1 and -2
            // elsewhere.
            decimal mAmount = Convert.ToDecimal((fgAdjustment.GetText(m_iPickAmountControl, "mBAIDInvoiceCurrency")));
            decimal mExsistingAmount = 0;

            // With index 1 selected, the advance column is filled. Its room is the new reference,
            // less tbNewRefAmountAdjValue, less the advances already entered in the grid.
            if (cboAdjustBills.SelectedIndex == 1)
            {
                decimal mTotal = Convert.ToDecimal(fgAdjustment.GetTotal("mAAdIDBaseCurrency"));
                m_iColIndex = fgAdjustment.GetColumnIndex("mAAdIDBaseCurrency");
                // When advances already reach or exceed the available new reference amount,
                // the advance column is targeted but the cell keeps its existing value.
                if (mTotal <= Convert.ToDecimal(txtNewref.Text == string.Empty ? "0" : txtNewref.Text) - Convert.ToDecimal(tbNewRefAmountAdjValue.Text))
                {
                    mExsistingAmount = Convert.ToDecimal(fgAdjustment.GetText(m_iPickAmountControl, m_iColIndex));

                    // Example: new reference 500, tbNewRefAmountAdjValue 100, advances 150 leaves
                    // room 250. A bill of 400 gets 250; a bill of 200 gets 200. When the room is
                    // exactly zero, the cell is not written.
                    if (Convert.ToDecimal((Convert.ToDecimal(txtNewref.Text == string.Empty ? "0" : txtNewref.Text)) - Convert.ToDecimal(tbNewRefAmountAdjValue.Text) - mTotal) <= mAmount)
                    {
                        if (Convert.ToDecimal(txtNewref.Text) - Convert.ToDecimal(tbNewRefAmountAdjValue.Text) - mTotal > 0)
                            fgAdjustment.SetCellText(m_iPickAmountControl, m_iColIndex, Convert.ToDecimal(txtNewref.Text) - Convert.ToDecimal(tbNewRefAmountAdjValue.Text) - mTotal, true);
                    }
                    else
                        fgAdjustment.SetCellText(m_iPickAmountControl, m_iColIndex, mAmount, true);
                }
                else if (mAmount >= 0)
                {
                    fgAdjustment.SetCellText(m_iPickAmountControl, m_iColIndex, Convert.ToDecimal(fgAdjustment.GetText(m_iPickAmountControl, m_iColIndex)), true);
                }
            }
            else
            {
                // The non-advance path targets mAAIDBaseCurrency. The cell is capped at the
                // remaining amount plus what the cell already holds, so picking the same row again
                // does not count its own amount twice.
                if (Convert.ToDecimal(tbAmountToAdjustInBaseCurrencyValue.Text) != 0)
                {
                    m_iColIndex = fgAdjustment.GetColumnIndex("mAAIDBaseCurrency");
                    mExsistingAmount = Convert.ToDecimal(fgAdjustment.GetText(m_iPickAmountControl, m_iColIndex));
                    if (Convert.ToDecimal(txtblkAmounttobeadjust.Text) + mExsistingAmount <= mAmount)
                    {
                        // Example: remaining 100, cell holds 50, bill 300. Then 150 ≤ 300, so the
                        // cell becomes 150 and remaining drops to zero.
                        mAmount = Convert.ToDecimal(txtblkAmounttobeadjust.Text) + mExsistingAmount;
                        // If the remaining amount is so negative that the cap falls below zero,
                        // the cell is left unchanged.
                        if (mAmount >= 0)
                        {
                            fgAdjustment.SetCellText(m_iPickAmountControl, m_iColIndex, mAmount, true);
                        }
                    }
                    else if (mAmount >= 0)
                    {
                        fgAdjustment.SetCellText(m_iPickAmountControl, m_iColIndex, mAmount, true);
                    }
                }
                else if (mAmount >= 0)
                {
                    // On this branch m_iColIndex is not reassigned, so the write goes to the
                    // column set by fgAdjustment_CellEnter or by an earlier pick.
                    fgAdjustment.SetCellText(m_iPickAmountControl, m_iColIndex, mAmount, true);
                }

            }
            // The column name is looked up from the index, so CalculateAmountToBeAdjust receives
            // the target column name, row and index together.
            string mColName = fgAdjustment.Columns[m_iColIndex].Name;
            CalculateAmountToBeAdjust(mColName, m_iPickAmountControl, m_iColIndex);
        }
        private void AdvanceAdjustments()
        {
            // do not allow to adjust advances more than Amount to Adjust
            try
            {
                // The total of advances may not exceed the new reference amount. If it does, the
                // user is warned and the mAAdIDBaseCurrency column is cleared on every row.
                if (Convert.ToDecimal(fgAdjustment.GetTotal("mAAdIDBaseCurrency")) > Convert.ToDecimal(txtNewref.Text == string.Empty ? "0" : txtNewref.Text))
                {
                    FControls.FMessageBox.Show(GlobalPref.GetResourceValueResx("msgTotalAdvanceAdjustmentAmountCannotBeMoreThanNewReferenceAmount"), base.Title, System.Windows.MessageBoxButton.OK, MessageBoxImage.Hand);
                    // Every row's advance is reset to 0, not only the excess, so the user must
                    // enter the advances again.
                    for (int mrowIndex = 0; mrowIndex < fgAdjustment.GridRows; mrowIndex++)
                    {
                        fgAdjustment.SetCellText(mrowIndex, "mAAdIDBaseCurrency", 0);
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// Department Selected ID Changed
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="o"></param>
        private void optDepartment_SelectedIDChanged(object sender, FControls.OptionArgs o)
        {
            try
            {
                // Every instalment row is tagged with the selected department ID. The array is
                // then rebound so the grid shows the change.
                for (int i = 0; i < m_arrInstallments.Length; i++)
                {
                    m_arrInstallments[i].iTag = optDepartment.SelectedID;
                }
                fgInstallment.DataSource = m_arrInstallments;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        private void fgAdjustment_CellEnter(object Sndr, FControls.FGrid.CellEnterEventArgs e)
        {
            try
            {
                // Negative row indexes are ignored, and the pick target stays as it was.
                if (e.RowIndex < 0)
                    return;
                // Storing the row and column lets a later pick, from the button or Alt+P, write
                // into this cell.
                m_iPickAmountControl = e.RowIndex;
                m_iColIndex = e.ColumnIndex;

                if (e.ColumnName == "mAAIDBaseCurrency")
                {
                    // The length check guards rows beyond m_lstPendingBills. Rows with iRefType 1
                    // are locked on the base column. Other rows are unlocked only when they
                    // already hold a positive amount; otherwise ReadOnly keeps the value the grid
                    // supplied.
                    if (m_lstPendingBills.Count > e.RowIndex)
                    {
                        if (m_lstPendingBills[e.RowIndex].iRefType == 1)
                        {
                            e.ReadOnly = true;
                        }
                        else if (Convert.ToDecimal(fgAdjustment.GetText(e.RowIndex, "mAAIDBaseCurrency")) > 0)
                            e.ReadOnly = false;
                    }
                }
                if (e.ColumnName == "mAAdIDBaseCurrency")
                {

                    // The advance column is unlocked only on rows that already hold a positive
                    // advance.
                    if (Convert.ToDecimal(fgAdjustment.GetText(e.RowIndex, "mAAdIDBaseCurrency")) > 0)
                        e.ReadOnly = false;
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }


        /// <summary> 
        /// New Reference Text Box Lost Focus 
        /// </summary> 
        private void NewRefLostFocus()
        {

            try
            {

                // A blank box becomes "0" so the decimal conversions below do not throw.
                if (txtNewref.Text.Trim().Length == 0)
                {
                    txtNewref.Text = "0";
                }

                // txtNewref.Tag acts as a lower bound. A smaller entry triggers a warning and is
                // reset to the Tag value, formatted.
                if (Convert.ToDecimal(txtNewref.Tag) > Convert.ToDecimal(txtNewref.Text))
                {
                    FControls.FMessageBox.Show(GlobalPref.GetResourceValueResx("msgTotalAdjustmentAmountCannotBeLessThanAlreadyAdjustmentAmount"), base.Title, System.Windows.MessageBoxButton.OK, MessageBoxImage.Hand);
                    txtNewref.Text = DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal(Convert.ToDecimal(txtNewref.Tag));
                }

                // Sets the pick target to the new reference box for later picks.
                m_iPickAmountControl = -1;
                if (Convert.ToDecimal(tbAmountToAdjustInBaseCurrencyValue.Text) != 0)
                {
                    // If the new reference overdraws the amount, it is cleared and refilled by
                    // PickNewRef, with no message. Example: amount 1000, grid 700, on account 0,
                    // new reference 500 gives -200, so it is set to 0 and then refilled to 300.
                    if (Convert.ToDecimal(tbAmountToAdjustInBaseCurrencyValue.Text) - Convert.ToDecimal(fgAdjustment.GetTotal("mAAIDBaseCurrency")) - Convert.ToDecimal(txtOnAccount.Text == string.Empty ? "0" : txtOnAccount.Text) - Convert.ToDecimal(txtNewref.Text) < 0)
                    {
                        txtNewref.Text = "0";
                        PickNewRef();
                    }
                }
                if (this.cboAdjustBills.SelectedIndex == 1)
                {
                    this.AdvanceAdjustments();
                }

                // Totals are recomputed because the new reference may have changed above.
                txtblkAmountadjusted.Text = DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal(Convert.ToDecimal(fgAdjustment.GetTotal("mAAIDBaseCurrency")) + Convert.ToDecimal(txtNewref.Text == string.Empty ? "0" : txtNewref.Text) + Convert.ToDecimal(txtOnAccount.Text == string.Empty ? "0" : txtOnAccount.Text));
                txtblkAmounttobeadjust.Text = DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal(Convert.ToDecimal(tbAmountToAdjustInBaseCurrencyValue.Text) - Convert.ToDecimal(txtblkAmountadjusted.Text));

                if (Convert.ToDecimal(tbAmountToAdjustInBaseCurrencyValue.Text) != 0)
                {
                    if (Convert.ToDecimal(txtblkAmounttobeadjust.Text) != 0)
                    {
                        btnOk.IsEnabled = false;
                    }
                    else
                    {
                        btnOk.IsEnabled = true;

                        // Unlike PickNewRef, instalments are not recalculated here when the amount
                        // to adjust is zero.
                        if (m_objReferenceType == ReferenceType.New)
                            CalculeteInstalments();
                    }
                }
                else
                {
                    btnOk.IsEnabled = true;
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }
        /// <summary>
        /// Thin handler that delegates to NewRefLostFocus.
        /// </summary>
        private void txtNewref_LostFocus(object sender, RoutedEventArgs e)
        {
            NewRefLostFocus();
        }

        /// <summary>
        /// On Account Text Box Lost Focus
        /// </summary>
        private void OnAccountLostFocus()
        {
            try
            {
                // A blank box becomes "0" so the conversions below succeed. txtOnAccount.Tag is a
                // lower bound, handled like the new reference Tag.
                if (txtOnAccount.Text.Trim().Length == 0)
                {
                    txtOnAccount.Text = "0";
                }

                if (Convert.ToDecimal(txtOnAccount.Tag) > Convert.ToDecimal(txtOnAccount.Text))
                {
                    FControls.FMessageBox.Show(GlobalPref.GetResourceValueResx("msgTotalAdjustmentAmountCannotBeLessThanAlreadyAdjustmentAmount"), base.Title, System.Windows.MessageBoxButton.OK, MessageBoxImage.Hand);
                    txtOnAccount.Text = DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal(Convert.ToDecimal(txtOnAccount.Tag));
                }

                // Sets the pick target to the on-account box for later picks.
                m_iPickAmountControl = -2;
                if (Convert.ToDecimal(tbAmountToAdjustInBaseCurrencyValue.Text) != 0)
                {
                    // An overdraw shows a warning, resets on account to 0 and refills it with
                    // PickOnAccount. Example: amount 1000, grid 600, new reference 300, on account
                    // 200 gives -100, so on account becomes 100.
                    if (Convert.ToDecimal(tbAmountToAdjustInBaseCurrencyValue.Text) - Convert.ToDecimal(fgAdjustment.GetTotal("mAAIDBaseCurrency")) - Convert.ToDecimal(txtNewref.Text == string.Empty ? "0" : txtNewref.Text) - Convert.ToDecimal(txtOnAccount.Text) < 0)
                    {
                        FControls.FMessageBox.Show(GlobalPref.GetResourceValueResx("msgTotalAdjustmentAmountCannotBeGreaterThanAvailableAdjustmentAmount"), base.Title, System.Windows.MessageBoxButton.OK, MessageBoxImage.Hand);
                        txtOnAccount.Text = "0";
                        PickOnAccount();
                    }
                }

                txtblkAmountadjusted.Text = DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal(Convert.ToDecimal(fgAdjustment.GetTotal("mAAIDBaseCurrency")) + Convert.ToDecimal(txtNewref.Text == string.Empty ? "0" : txtNewref.Text) + Convert.ToDecimal(txtOnAccount.Text == string.Empty ? "0" : txtOnAccount.Text));
                txtblkAmounttobeadjust.Text = DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal(Convert.ToDecimal(tbAmountToAdjustInBaseCurrencyValue.Text) - Convert.ToDecimal(txtblkAmountadjusted.Text));

                // Unlike the new reference path, this path never recalculates instalments.
                if (Convert.ToDecimal(tbAmountToAdjustInBaseCurrencyValue.Text) != 0)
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
                    btnOk.IsEnabled = true;
                }

            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }
        private void txtOnAccount_LostFocus(object sender, RoutedEventArgs e)
        {
            OnAccountLostFocus();
        }

        /// <summary>
        /// cmbRecFrequency Lost Focus
        /// </summary> 
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void cmbRecFrequency_LostFocus(object sender, RoutedEventArgs e)
        {
            // Instalments are recalculated every time the frequency combo loses focus, whether or
            // not its value changed.
            CalculeteInstalments();
        }

        /// <summary>
        /// CboShowBills Lost Focus Event
        /// </summary> 
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void cboShowBills_LostFocus(object sender, RoutedEventArgs e)
        {
            // The screen data is refreshed on every focus loss. cboAdjustBills, by contrast,
            // refreshes only when its index changes.
            RefreshScreenData();
        }


        /// <summary> 
        /// Adjust with Old bills First
        /// </summary> 
        private void btnAdjustFIFO_Click(object sender, RoutedEventArgs e)
        {
            AdjustOnFIFO();
        }
        private void AdjustFIFO()
        {
            try
            {
                // For a Reference type, the breakup is reread from its grid so the user's edits
                // are used. Otherwise the earlier m_arrBreakupByTag is kept.
                if (m_objReferenceType == ReferenceType.Reference)
                {
                    m_arrBreakupByTag = ((object[])fgTagWiseBreakUp.DataSource).OfType<BillAdjustment>().ToArray();
                }
                // With no bills bound, only the new reference is filled in.
                if (fgAdjustment.DataSource == null)
                {
                    PickNewRef();
                    return;
                }

                m_arrPendingBills = ((object[])fgAdjustment.DataSource).OfType<BillAdjustment>().ToArray();
                decimal mAmount;
                int mTag = 0;
                // Each tag's absolute base amount is spent over bills of the same tag, in grid
                // order, and each bill the amount covers is adjusted in full. Example: tag amount
                // 1000, bills 400, 500, 300 gives 400, 500, then 100 when the amount to adjust is
                // positive.
                for (int i = 0; i < m_arrBreakupByTag.Length; i++)
                {
                    mTag = m_arrBreakupByTag[i].iTag;
                    mAmount = Math.Abs(m_arrBreakupByTag[i].mBATDBaseCurrency);
                    for (int j = 0; j < m_arrPendingBills.Length; j++)
                    {
                        if (mTag == m_arrPendingBills[j].iTag)
                        {
                            // Once mAmount reaches 0, later bills of that tag get 0 when the
                            // amount to adjust is positive. When it is not positive, an uncovered
                            // bill is adjusted in full.
                            if (mAmount >= m_arrPendingBills[j].mBATDBaseCurrency)
                            {
                                m_arrPendingBills[j].mAAIDBaseCurrency = m_arrPendingBills[j].mBATDBaseCurrency;
                                // Invoice amount is the base amount divided by
                                // mBAIDConversionRate; local amount is the invoice amount times
                                // the local rate. Example: base 400, rate 4 gives 100; local rate
                                // 2 gives 200.
                                m_arrPendingBills[j].mAAIDInvoiceCurrency = m_arrPendingBills[j].mBATDBaseCurrency / m_arrPendingBills[j].mBAIDConversionRate;
                                m_arrPendingBills[j].mAAIDLocalCurrency = m_arrPendingBills[j].mAAIDInvoiceCurrency * m_arrPendingBills[j].mBAIDLocalConversionRate;
                                mAmount = mAmount - m_arrPendingBills[j].mBATDBaseCurrency;
                            }
                            else if (Convert.ToDecimal(tbAmountToAdjustInBaseCurrencyValue.Text) > 0)
                            {
                                m_arrPendingBills[j].mAAIDBaseCurrency = mAmount;
                                m_arrPendingBills[j].mAAIDInvoiceCurrency = mAmount / m_arrPendingBills[j].mBAIDConversionRate;
                                m_arrPendingBills[j].mAAIDLocalCurrency = m_arrPendingBills[j].mAAIDInvoiceCurrency * m_arrPendingBills[j].mBAIDLocalConversionRate;
                                mAmount = 0;
                            }
                            else
                            {
                                m_arrPendingBills[j].mAAIDBaseCurrency = m_arrPendingBills[j].mBATDBaseCurrency;
                                m_arrPendingBills[j].mAAIDInvoiceCurrency = m_arrPendingBills[j].mBATDBaseCurrency / m_arrPendingBills[j].mBAIDConversionRate;
                                m_arrPendingBills[j].mAAIDLocalCurrency = m_arrPendingBills[j].mAAIDInvoiceCurrency * m_arrPendingBills[j].mBAIDLocalConversionRate;
                                mAmount = 0;
                            }
                        }
                        // This runs for every bill on each tag pass, matching or not. It is
                        // (mBAIDConversionRate - mBATDConversionRate) × adjusted invoice amount.
                        // Example: (4 - 3.8) × 100 = 20.
                        decimal mExchDiff = (Convert.ToDecimal(m_arrPendingBills[j].mBAIDConversionRate) - Convert.ToDecimal(m_arrPendingBills[j].mBATDConversionRate)) * Convert.ToDecimal(m_arrPendingBills[j].mAAIDInvoiceCurrency);
                        m_arrPendingBills[j].mExchangeDifference = mExchDiff;
                        // The local exchange difference is computed only when local currency is in
                        // use and m_iFATagId is positive.
                        if (bUseLocalCurrency && m_iFATagId > 0)
                        {
                            decimal mLocalExchDiff = (Convert.ToDecimal(m_arrPendingBills[j].mBAIDLocalConversionRate) - Convert.ToDecimal(m_arrPendingBills[j].mBATDLocalConversionRate)) * Convert.ToDecimal(m_arrPendingBills[j].mAAIDInvoiceCurrency);
                            m_arrPendingBills[j].mLocalExchangeDiff = mLocalExchDiff;
                        }
                    }
                    // When amount is left after all bills of a tag, the breakup row records the
                    // tag's base amount minus that leftover as adjusted.
                    if (mAmount > 0)
                    {
                        m_arrBreakupByTag[i].mAAdIDBaseCurrency = Math.Abs(m_arrBreakupByTag[i].mBATDBaseCurrency) - mAmount;
                        m_arrBreakupByTag[i].mAAdIDInvoiceCurrency = m_arrBreakupByTag[i].mAAdIDBaseCurrency / m_arrBreakupByTag[i].mBAIDConversionRate;
                    }
                }
                // Both grids are rebound and totals refreshed before PickNewRef. PickNewRef reads
                // the grid total to place the remainder and set the OK state.
                fgTagWiseBreakUp.DataSource = m_arrBreakupByTag;
                fgAdjustment.DataSource = m_arrPendingBills;
                fgAdjustment.RefreshTotals();
                PickNewRef();

            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }



        /// <summary> 
        /// tabBillAdj SelectionChanged event
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param> 
        private void tabBillAdj_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                // SelectionChanged is a routed event that also bubbles up from selectors inside
                // the tabs, so only events raised by the TabControl itself are handled.
                if (!(e.OriginalSource is TabControl))
                    return;
                string name = ((tabBillAdj.SelectedItem as TabItem).Name);
                if (name == "tbAdjustment")
                {
                    // On entering the adjustment tab, the breakup grid rows are captured when the
                    // first row has a nonzero iCode. On any other tab, the grid is rebound from
                    // the saved array.
                    if (fgTagWiseBreakUp.DataSource != null && ((object[])fgTagWiseBreakUp.DataSource).OfType<BillAdjustment>().ToArray()[0].iCode != 0)
                    {
                        m_arrBreakupByTag = ((object[])fgTagWiseBreakUp.DataSource).OfType<BillAdjustment>().ToArray();
                    }

                }
                else
                {
                    fgTagWiseBreakUp.DataSource = m_arrBreakupByTag;
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }

        }

        private void cboAdjustBills_LostFocus(object sender, RoutedEventArgs e)
        {
            // iAdjustBillsPreviousIndex holds the last handled index, so data is refreshed only
            // when the selection actually changed.
            if (iAdjustBillsPreviousIndex != cboAdjustBills.SelectedIndex)
            {
                iAdjustBillsPreviousIndex = cboAdjustBills.SelectedIndex;
                RefreshScreenData();
            }
        }

        private void btnPickAmount_Click(object sender, RoutedEventArgs e)
        {
            PickAmount();
        }

        /// <summary>
        /// -1 means the new reference box, -2 the on-account box, and any other value a grid row.
        /// </summary>
        private void PickAmount()
        {
            if (m_iPickAmountControl == -1)
                PickNewRef();
            else if (m_iPickAmountControl == -2)
                PickOnAccount();
            else
                PickAdjustments();
        }

        private void Grid_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // While Alt is held, WPF reports Key.System and puts the real key in SystemKey, so the
            // key is normalised here. Modifiers must equal Alt exactly, so Alt+Shift+P does
            // nothing.
            Key key = (e.Key == System.Windows.Input.Key.System ? e.SystemKey : e.Key);

            if (e.Key == System.Windows.Input.Key.Escape)
            {

                // Escape closes the window with a false dialog result and marks the key handled.
                this.DialogResult = false;
                this.Close();
                e.Handled = true;
            }
            else if (System.Windows.Input.Keyboard.Modifiers == ModifierKeys.Alt && key == Key.P)
            {
                this.PickAmount();
            }
            else if (System.Windows.Input.Keyboard.Modifiers == ModifierKeys.Alt && key == Key.F)
            {
                this.AdjustFIFO();
            }
            else if (System.Windows.Input.Keyboard.Modifiers == ModifierKeys.Alt && key == Key.O)
            {
                // Alt+O runs OK only when the button is enabled, which keeps the same balance rule
                // as clicking it.
                if (btnOk.IsEnabled)
                    OK();
            }
                
        }

        private void txtNewref_GotFocus(object sender, RoutedEventArgs e)
        {
            // Setting the target on focus lets a pick fill this box before it loses focus.
            if (txtNewref.Text.Trim() == string.Empty)
            {
                txtNewref.Text = "0";
            }
            m_iPickAmountControl = -1;
        }

        private void txtOnAccount_GotFocus(object sender, RoutedEventArgs e)
        {
            // Same as the new reference box, with -2 marking the on-account box as the pick
            // target.
            if (txtOnAccount.Text.Trim() == string.Empty)
            {
                txtOnAccount.Text = "0";
            }
            m_iPickAmountControl = -2;
        }

        private void tbNewRefAmountAdjValue_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // A new popup is built on every click. It lists each entry of arrAdjustedVouchers with
            // its voucher number and adjusted amount, and StaysOpen false closes it when the user
            // clicks outside.
            Popup popup = new Popup();
            popup.PopupAnimation = System.Windows.Controls.Primitives.PopupAnimation.Fade;
            popup.Placement = System.Windows.Controls.Primitives.PlacementMode.Bottom;
            popup.PlacementTarget = tbNewRefAmountAdj;
            popup.StaysOpen = false;
            popup.AllowsTransparency = true;
            popup.Width = 500;
            popup.Height = 200;
            ScrollViewer sv = new System.Windows.Controls.ScrollViewer();
            sv.VerticalScrollBarVisibility = ScrollBarVisibility.Auto;
            FControls.RGrid grid = new FControls.RGrid();
            grid.Columns.Add(new FControls.ColumnDetails() { HeaderText = "Voucher No", Width = 200 });
            grid.Columns.Add(new FControls.ColumnDetails() { HeaderText = "Adjusted Amount", Width = 200 });
            for (int i=0; i< arrAdjustedVouchers.Length; i++)
            {
                grid.AddRows(1);
                grid.SetCellText(i, 0, arrAdjustedVouchers[i].VoucherNo);
                grid.SetCellText(i, 1, arrAdjustedVouchers[i].AdjustedAmount.ToString());
            }
            sv.Content = grid;
            popup.Child = sv;
            popup.IsOpen = true;
        }
    }
}
