      /*
       * Handles focus, key and click events on the bill-adjustment popup, keeping each amount
       * field's base-currency and transaction-currency boxes in step through the bill filter's
       * exchange rate. Leaving an On Account box converts its value into the partner box and then
       * runs a shared check. That check rejects an amount below what is already adjusted, or above
       * what is left to adjust. The shared field m_iPickAmountControl records which area last had
       * focus, so the Pick command (button or Alt+P) fills the new reference, the on-account
       * amount or the bill grid. Other handlers rebuild the already-adjusted reference grids,
       * delete misc references and fetch account, product, tag and currency lookups from the
       * server in one request.
       */
      using FControls;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using Focus.Common.DataStructs;
using Focus.Transactions.DataStructs;
using Focus.Common;

namespace Focus.Transactions.UI
{
	/// <summary>
	/// Interaction logic for wndAdjustmentByBill.xaml
	/// </summary>
	public partial class wndAdjustmentByBill : FPopupWindow
	{
		#region Events
		/// <summary>
		/// Normalises the base-currency on-account entry and derives the transaction-currency value
		/// by dividing by the filter rate, rounded with the transaction currency's round-off,
		/// rounding type and decimal count. For example, 1000 at a rate of 50 gives 20.
		/// </summary>
		private void txtOnAccount_LostFocus(object sender, RoutedEventArgs e)
		{
            // A blank entry becomes 0 in both boxes so later decimal conversions in
            // OnAccountLostFocus have a number to parse.
            if (((TextBox)txtOnAccount).Text.Trim().Length == 0)
            {
                ((TextBox)txtOnAccount).Text = "0";
                ((TextBox)txtOnAccountTranCurr).Text = "0";
            }
            else
            {
                // For a new-reference adjustment, a positive new-reference amount and a positive
                // on-account amount cannot both be entered.
                if (m_objReferenceType == ReferenceType.NewRef &&
                    ((TextBox)txtOnAccount).Text.Trim().Length > 0 && Convert.ToDecimal(((TextBox)txtOnAccount).Text) > 0 && LIB.ConvertToDecimal(((TextBox)txtNewref).Text) > 0)
                {
                    MessageBox.Show("When Breakup By tag is enabled use can enter either in New Referene or On Account no both");
                    ((TextBox)txtOnAccount).Text = "0";
                    ((TextBox)txtOnAccountTranCurr).Text = "0";
                    // Returning here skips OnAccountLostFocus, because both on-account boxes have
                    // just been reset to 0.
                    return;
                }
            ((TextBox)txtOnAccountTranCurr).Text = DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal(Convert.ToDecimal(((TextBox)txtOnAccount).Text) / m_objBillFilter.dRate, (double)m_TransactionCurrency.GeneralRoundOff, (RoundingType)(int)m_TransactionCurrency.RoundingType, m_TransactionCurrency.NoofDecimals);
            }

            // Runs the shared limit checks once both currency boxes hold matching values.
            OnAccountLostFocus();
		}

        /// <summary>
        /// Mirror of txtOnAccount_LostFocus for the transaction-currency box: the base value is
        /// obtained by multiplying by the rate instead of dividing.
        /// </summary>
        private void txtOnAccountTranCurr_LostFocus(object sender, RoutedEventArgs e)
		{
            if (((TextBox)txtOnAccountTranCurr).Text.Trim().Length == 0)
            {
                ((TextBox)txtOnAccount).Text = "0";
                ((TextBox)txtOnAccountTranCurr).Text = "0";
            }
            else
            {
                // Applies the same new-reference and on-account exclusivity rule, comparing
                // against the transaction-currency new-reference box.
                if (m_objReferenceType == ReferenceType.NewRef &&
                ((TextBox)txtOnAccountTranCurr).Text.Trim().Length > 0 && Convert.ToDecimal(((TextBox)txtOnAccountTranCurr).Text) > 0 && LIB.ConvertToDecimal(((TextBox)txtNewrefTranCurr).Text) > 0)
                {
                    MessageBox.Show("When Breakup By tag is enabled use can enter either in New Referene or On Account no both");
                    ((TextBox)txtOnAccount).Text = "0";
                    ((TextBox)txtOnAccountTranCurr).Text = "0";
                    return;
                }
                // When the whole transaction-currency amount to adjust is entered, the displayed
                // base total is copied as it stands. Recomputing it as amount times rate could
                // round to a slightly different base figure than the total it must match.
                if (Convert.ToDecimal(((TextBox)txtOnAccountTranCurr).Text) == Convert.ToDecimal(tbAmtToAdjInTransCurrencyValue.Text))
                {
                    ((TextBox)txtOnAccount).Text = tbAmountToAdjustInBaseCurrencyValue.Text;
                }
                else
                {
                    ((TextBox)txtOnAccount).Text = DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal(Convert.ToDecimal(((TextBox)txtOnAccountTranCurr).Text) * m_objBillFilter.dRate);
                }
            }
            // Reached on both branches, including the blank case that set both boxes to 0.
            OnAccountLostFocus();

		}
        /// <summary>
        /// Shared validation after either on-account box loses focus. It runs in base currency
        /// unless bMaintainInInvoiceCurrency is set, in which case it runs in transaction currency.
        /// Any exception, such as unparsable text, is shown in a message box rather than
        /// propagated.
        /// </summary>
        private void OnAccountLostFocus()
        {
            try
            {
                // Each on-account box's Tag holds the amount already adjusted, which acts as a
                // floor. Going below it restores both boxes from their Tags.
                if (!(bMaintainInInvoiceCurrency))
                {
                    // For example, with a Tag of 300 and an entry of 250, the message is shown and
                    // both boxes revert to the Tag values.
                    if (Convert.ToDecimal(((TextBox)txtOnAccount).Tag) > Convert.ToDecimal(((TextBox)txtOnAccount).Text))
                    {
                        FMessageBox.Show(GlobalPref.GetResourceValueResx("msgTotalAdjustmentAmountCannotBeLessThanAlreadyAdjustmentAmount"), Title, MessageBoxButton.OK, MessageBoxImage.Hand);
                        ((TextBox)txtOnAccount).Text = DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal(Convert.ToDecimal(((TextBox)txtOnAccount).Tag));
                        ((TextBox)txtOnAccountTranCurr).Text = DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal(Convert.ToDecimal(((TextBox)txtOnAccountTranCurr).Tag), (double)m_TransactionCurrency.GeneralRoundOff, (RoundingType)(int)m_TransactionCurrency.RoundingType, m_TransactionCurrency.NoofDecimals);
                    }
                }
                else
                {
                    // Same floor check in transaction currency, used when amounts are kept in the
                    // invoice currency.
                    if (Convert.ToDecimal(((TextBox)txtOnAccountTranCurr).Tag) > Convert.ToDecimal(((TextBox)txtOnAccountTranCurr).Text))
                    {
                        FMessageBox.Show(GlobalPref.GetResourceValueResx("msgTotalAdjustmentAmountCannotBeLessThanAlreadyAdjustmentAmount"), Title, MessageBoxButton.OK, MessageBoxImage.Hand);
                        ((TextBox)txtOnAccount).Text = DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal(Convert.ToDecimal(((TextBox)txtOnAccount).Tag));
                        ((TextBox)txtOnAccountTranCurr).Text = DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal(Convert.ToDecimal(((TextBox)txtOnAccountTranCurr).Tag), (double)m_TransactionCurrency.GeneralRoundOff, (RoundingType)(int)m_TransactionCurrency.RoundingType, m_TransactionCurrency.NoofDecimals);
                    }
                }
                // Marks on-account as the current pick target, so a later PickAmount call refills
                // this field.
                m_iPickAmountControl = -2;

                // Upper-limit check: the amount left after subtracting the other allocations must
                // not go negative. It is skipped when the amount to adjust is 0.
                if (!(bMaintainInInvoiceCurrency))
                {
                    if (Convert.ToDecimal(tbAmountToAdjustInBaseCurrencyValue.Text) != 0)
                    {
                        // A cboAdjustBills Tag of 0 means the grid's adjusted bills also count
                        // against the total. Any other value leaves the grid total out of the sum.
                        if (Convert.ToInt16(cboAdjustBills.Tag) == 0)
                        {
                            // For example, with 1000 to adjust, 600 in the grid, 100 new reference
                            // and 400 on account, the remainder is -100, so on-account is cleared
                            // and refilled.
                            if (Convert.ToDecimal(tbAmountToAdjustInBaseCurrencyValue.Text) - Convert.ToDecimal(fgAdjustment.GetTotal("mAAIDBaseCurrency")) - Convert.ToDecimal(((TextBox)txtNewref).Text == string.Empty ? "0" : ((TextBox)txtNewref).Text) - Convert.ToDecimal(((TextBox)txtOnAccount).Text) < 0)
                            {
                                FMessageBox.Show(GlobalPref.GetResourceValueResx("msgTotalAdjustmentAmountCannotBeGreaterThanAvailableAdjustmentAmount"), Title, MessageBoxButton.OK, MessageBoxImage.Hand);
                                ((TextBox)txtOnAccount).Text = "0";
                                ((TextBox)txtOnAccountTranCurr).Text = "0";
                                // After zeroing, PickOnAccount is called so the field can be
                                // refilled, presumably with whatever remains available.
                                PickOnAccount();
                            }
                        }
                        else
                        {
                            // Same remainder check without the grid total, for the non-zero
                            // cboAdjustBills mode.
                            if (Convert.ToDecimal(tbAmountToAdjustInBaseCurrencyValue.Text) - Convert.ToDecimal(((TextBox)txtNewref).Text == string.Empty ? "0" : ((TextBox)txtNewref).Text) - Convert.ToDecimal(((TextBox)txtOnAccount).Text) < 0)
                            {
                                FMessageBox.Show(GlobalPref.GetResourceValueResx("msgTotalAdjustmentAmountCannotBeGreaterThanAvailableAdjustmentAmount"), Title, MessageBoxButton.OK, MessageBoxImage.Hand);
                                ((TextBox)txtOnAccount).Text = "0";
                                ((TextBox)txtOnAccountTranCurr).Text = "0";
                                PickOnAccount();
                            }
                        }
                    }
                }
                else if (Convert.ToDecimal(tbAmtToAdjInTransCurrencyValue.Text) != 0)
                {
                    // Transaction-currency version of the same check, using the grid's
                    // mNativeCurrency total instead of mAAIDBaseCurrency.
                    if (Convert.ToInt16(cboAdjustBills.Tag) == 0)
                    {
                        if (Convert.ToDecimal(tbAmtToAdjInTransCurrencyValue.Text) - Convert.ToDecimal(fgAdjustment.GetTotal("mNativeCurrency")) - Convert.ToDecimal(((TextBox)txtNewrefTranCurr).Text == string.Empty ? "0" : ((TextBox)txtNewrefTranCurr).Text) - Convert.ToDecimal(((TextBox)txtOnAccountTranCurr).Text) < 0)
                        {
                            FMessageBox.Show(GlobalPref.GetResourceValueResx("msgTotalAdjustmentAmountCannotBeGreaterThanAvailableAdjustmentAmount"), Title, MessageBoxButton.OK, MessageBoxImage.Hand);
                            ((TextBox)txtOnAccount).Text = "0";
                            ((TextBox)txtOnAccountTranCurr).Text = "0";
                            PickOnAccount();
                        }
                    }
                    else
                    {
                        if (Convert.ToDecimal(tbAmtToAdjInTransCurrencyValue.Text) - Convert.ToDecimal(((TextBox)txtNewrefTranCurr).Text == string.Empty ? "0" : ((TextBox)txtNewrefTranCurr).Text) - Convert.ToDecimal(((TextBox)txtOnAccountTranCurr).Text) < 0)
                        {
                            FMessageBox.Show(GlobalPref.GetResourceValueResx("msgTotalAdjustmentAmountCannotBeGreaterThanAvailableAdjustmentAmount"), Title, MessageBoxButton.OK, MessageBoxImage.Hand);
                            ((TextBox)txtOnAccount).Text = "0";
                            ((TextBox)txtOnAccountTranCurr).Text = "0";
                            PickOnAccount();
                        }
                    }
                }
                // Pushes the validated field values into the adjustment state. This runs whether
                // or not a limit was hit.
                AssignAdjustmentValues();

            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

		/// <summary>
		/// Instalments are recalculated whenever the recurrence frequency combo loses focus, even
		/// if its value did not change.
		/// </summary>
		private void cmbRecFrequency_LostFocus(object sender, RoutedEventArgs e)
		{
			CalculeteInstalments();
		}

		/// <summary>
		/// Any loss of focus on the show-bills selector reloads the screen data.
		/// </summary>
		private void cboShowBills_LostFocus(object sender, RoutedEventArgs e)
		{
			RefreshScreenData();
		}
		
		private void btnAdjustFIFO_Click(object sender, RoutedEventArgs e)
		{
			AdjustOnFIFO();
		}

        /// <summary>
        /// SelectionChanged is a bubbling routed event, so selection changes from combo boxes or
        /// grids inside the tabs also arrive here. The OriginalSource test keeps only real tab
        /// switches.
        /// </summary>
        private void tabBillAdj_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                if (e.OriginalSource is TabControl)
                {
                    // Moving to the adjustment tab saves the tag-wise breakup grid rows into
                    // m_arrBreakupByTag. This happens only if the grid has data and its first row
                    // has a non-zero iCode.
                    if ((tabBillAdj.SelectedItem as TabItem).Name == "tbAdjustment")
                    {
                        if ((object[])fgTagWiseBreakUp.DataSource != null && System.Linq.Enumerable.ToArray(System.Linq.Enumerable.OfType<BillAdjustment>((IEnumerable)(object[])fgTagWiseBreakUp.DataSource))[0].iCode != 0)
                        {
                            m_arrBreakupByTag = System.Linq.Enumerable.ToArray(System.Linq.Enumerable.OfType<BillAdjustment>((IEnumerable)(object[])fgTagWiseBreakUp.DataSource));
                        }
                    }
                    else
                    {
                        // Moving to any other tab rebinds the breakup grid to the saved array, so
                        // edits survive tab switches.
                        fgTagWiseBreakUp.DataSource = (object[])m_arrBreakupByTag;
                    }
                }
            }
            catch (Exception ex) { MessageBox.Show(ex.Message); }
        }
        /// <summary>
        /// Refreshes only when the adjust-bills selection actually changed.
        /// iAdjustBillsPreviousIndex remembers the last value handled, so refocusing without a
        /// change does not reload.
        /// </summary>
        private void cboAdjustBills_LostFocus(object sender, RoutedEventArgs e)
        {
            if (iAdjustBillsPreviousIndex != Convert.ToInt16(cboAdjustBills.Tag))
            {
                iAdjustBillsPreviousIndex = Convert.ToInt16(cboAdjustBills.Tag);
                RefreshScreenData();
            }

        }

        private void btnPickAmount_Click(object sender, RoutedEventArgs e)
        {
            PickAmount();
        }

        /// <summary>
        /// Dispatches on m_iPickAmountControl: -1 fills the new reference, -2 fills the on-account
        /// amount, and any other value picks amounts into the bill grid.
        /// </summary>
        private void PickAmount()
        {
            if (m_iPickAmountControl == -1)
            {
                PickNewRef();
            }
            else if (m_iPickAmountControl == -2)
            {
                PickOnAccount();
            }
            else
            {
                // Picks amounts into m_lstPendingBills, then rebinds and redraws the grid so the
                // new rows and totals appear at once.
                PickAdjustments(false);
                fgAdjustment.DataSource = m_lstPendingBills.ToArray();
                fgAdjustment.RefreshTotals();
                fgAdjustment.DataBind();
                fgAdjustment.UpdateLayout();
                fgAdjustment.InvalidateVisual();
            }

            // Runs for every branch, so the adjustment state always reflects what was just picked.
            AssignAdjustmentValues();
        }
		#endregion

		#region Method

        /// <summary>
        /// Keyboard shortcuts for the window: Esc closes it, Alt+O confirms, Alt+P picks and Alt+F
        /// adjusts by FIFO.
        /// </summary>
        private void Grid_PreviewKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {

            Key k;
            // While Alt is held, WPF reports Key.System and puts the real key in SystemKey. k
            // resolves this so the Alt combinations can be matched.
            if (e.Key == Key.System)
            {
                k = e.SystemKey;
            }
            else
            {
                k = e.Key;
            }

            // Escape is tested against e.Key directly and closes the dialog with a false result.
            if (e.Key == Key.Escape)
            {
                DialogResult = false;
                this.Close();
                e.Handled = true;
            }
            else if (System.Windows.Input.Keyboard.Modifiers == ModifierKeys.Alt && k == Key.O)
            {
                // Alt+O only confirms when the OK button is enabled and saving is not hidden,
                // matching what a mouse click would allow. The Alt tests require Alt alone, so Alt
                // with Shift or Ctrl is ignored.
                if (btnOk.IsEnabled && !m_bHideSave)
                {
                    OK();
                }

            }
            else if (System.Windows.Input.Keyboard.Modifiers == ModifierKeys.Alt && k == Key.P)
            {
                PickAmount();

            }
            else if (System.Windows.Input.Keyboard.Modifiers == ModifierKeys.Alt && k == Key.F)
            {
                AdjustOnFIFO();
            }

        }

        /// <summary>
        /// Syncs the partner new-reference box on entry. It converts base to transaction currency
        /// (absolute value, rounded by currency settings) or the reverse, depending on the currency
        /// mode.
        /// </summary>
        private void txtNewref_GotFocus(object sender, RoutedEventArgs e)
        {
            if (!(bMaintainInInvoiceCurrency))
            {
                if (((TextBox)txtNewref).Text.Trim().Length == 0)
                {
                    ((TextBox)txtNewref).Text = "0";
                    ((TextBox)txtNewrefTranCurr).Text = "0";
                }
                else
                {
                    ((TextBox)txtNewrefTranCurr).Text = DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal(Math.Abs(Convert.ToDecimal(((TextBox)txtNewref).Text) / m_objBillFilter.dRate), (double)m_TransactionCurrency.GeneralRoundOff, (RoundingType)(int)m_TransactionCurrency.RoundingType, m_TransactionCurrency.NoofDecimals);
                }
            }
            else
            {
                if (((TextBox)txtNewrefTranCurr).Text.Trim().Length == 0)
                {
                    ((TextBox)txtNewref).Text = "0";
                    ((TextBox)txtNewrefTranCurr).Text = "0";
                }
                else
                {
                    ((TextBox)txtNewref).Text = DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal(Convert.ToDecimal(((TextBox)txtNewrefTranCurr).Text) * m_objBillFilter.dRate);
                }
            }

            // Makes new reference the pick target and shows the vouchers already adjusted against
            // it in place of grdAdjDisplay.
            m_iPickAmountControl = -1;
            NewRefAdjustments();
            grdAdjDisplay.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Same sync for the on-account boxes on entry, without the absolute value. It then makes
        /// on-account the pick target.
        /// </summary>
        private void txtOnAccount_GotFocus(object sender, RoutedEventArgs e)
        {
            if (!(bMaintainInInvoiceCurrency))
            {
                if (((TextBox)txtOnAccount).Text.Trim().Length == 0)
                {
                    ((TextBox)txtOnAccount).Text = "0";
                    ((TextBox)txtOnAccountTranCurr).Text = "0";
                }
                else
                {
                    ((TextBox)txtOnAccountTranCurr).Text = DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal(Convert.ToDecimal(((TextBox)txtOnAccount).Text) / m_objBillFilter.dRate, (double)m_TransactionCurrency.GeneralRoundOff, (RoundingType)(int)m_TransactionCurrency.RoundingType, m_TransactionCurrency.NoofDecimals);
                }
            }
            else
            {
                if (((TextBox)txtOnAccountTranCurr).Text.Trim().Length == 0)
                {
                    ((TextBox)txtOnAccount).Text = "0";
                    ((TextBox)txtOnAccountTranCurr).Text = "0";
                }
                else
                {
                    ((TextBox)txtOnAccount).Text = DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal(Convert.ToDecimal(((TextBox)txtOnAccountTranCurr).Text) * m_objBillFilter.dRate);
                }
            }

            m_iPickAmountControl = -2;
        }

        /// <summary>
        /// Always derives the base value from the transaction-currency box, whatever the currency
        /// mode.
        /// </summary>
        private void txtOnAccountTranCurr_GotFocus(object sender, RoutedEventArgs e)
        {
            if (((TextBox)txtOnAccountTranCurr).Text.Trim().Length == 0)
            {
                ((TextBox)txtOnAccount).Text = "0";
                ((TextBox)txtOnAccountTranCurr).Text = "0";
            }
            else
            {
                ((TextBox)txtOnAccount).Text = DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal(Convert.ToDecimal(((TextBox)txtOnAccountTranCurr).Text) * m_objBillFilter.dRate);
            }

            m_iPickAmountControl = -2;
        }

        private void tbNewRefAmountAdjValue_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            NewRefAdjustments();
        }

        /// <summary>
        /// Rebuilds the already-adjusted voucher grid from arrAdjustedVouchers. It clears the grid
        /// and re-adds the four columns on every call, so repeated calls do not pile up columns.
        /// </summary>
        private void NewRefAdjustments()
        {
            grdAdjustedGrid.Clear();
            grdAdjustedGrid.Height = 120;
            grdAdjustedGrid.Columns.Add(new ColumnDetails() { HeaderText = "Vou No", Width = 50 });
            grdAdjustedGrid.Columns.Add(new ColumnDetails() { HeaderText = "Amount", Width = 70 });
            grdAdjustedGrid.Columns.Add(new ColumnDetails() { HeaderText = "Base Amount", Width = 85 });
            grdAdjustedGrid.Columns.Add(new ColumnDetails() { HeaderText = "Exchange Diff" });
            // With no vouchers the grid is left empty, and the panel visibility is not changed.
            if (arrAdjustedVouchers == null || arrAdjustedVouchers.Length == 0)
            {
                grdAdjustedGrid.RefreshGrid();
                grdAdjustedGrid.ShowTotal = true;
                return;
            }
            // Grid row i corresponds directly to arrAdjustedVouchers[i].
            for (int i = 0; i < arrAdjustedVouchers.Length; i++)
            {
                grdAdjustedGrid.AddRows(1);

                grdAdjustedGrid.SetCellText(i, 0, arrAdjustedVouchers[i].VoucherNo);
                grdAdjustedGrid.SetCellText(i, 1, arrAdjustedVouchers[i].Amount.ToString());
                grdAdjustedGrid.SetCellText(i, 2, arrAdjustedVouchers[i].AdjustedAmount.ToString());
                grdAdjustedGrid.SetCellText(i, 3, arrAdjustedVouchers[i].ExchangeDiff.ToString());
            }

            grdAdjustedGrid.RefreshGrid();
            grdAdjustedGrid.ShowTotal = true;
            // Shows the voucher panel and hides the misc-reference panel. These two panels take
            // turns with MisRefAdjustments.
            grdAlreadyAdj.Visibility = Visibility.Visible;
            grdMiscAlreadyAdj.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Rebuilds the misc-reference grid with due date, invoice-currency amount and base amount
        /// for the current-row references of type 5.
        /// </summary>
        private void MisRefAdjustments()
        {
            grdMisAdjustedGrid.Clear();
            grdMisAdjustedGrid.Height = 120;
            grdMisAdjustedGrid.Columns.Add(new ColumnDetails() { HeaderText = GlobalPref.GetResourceValueResx("colDueDate"), Width = 50, DataType = MasterDataType.fpDateTimePicker });
            grdMisAdjustedGrid.Columns.Add(new ColumnDetails() { HeaderText = GlobalPref.GetResourceValueResx("Amount"), Width = 70 });
            grdMisAdjustedGrid.Columns.Add(new ColumnDetails() { HeaderText = GlobalPref.GetResourceValueResx("lblBaseAmount"), Width = 85 });
            if (m_arrAdjustedReferences == null || m_arrAdjustedReferences.Length == 0)
            {
                grdMisAdjustedGrid.RefreshGrid();
                grdMisAdjustedGrid.ShowTotal = true;
                return;
            }
            // Date.IntToDate turns the integer due date stored on each reference into the
            // displayed date.
            Date objdate = new Date();
            int iRow = 0;
            for (int i = 0; i < m_arrAdjustedReferences.Length; i++)
            {

                // Only current-row misc references (iRefType 5) are shown; the grid row index
                // counts only the rows added, so rows stay contiguous even when earlier entries
                // were skipped.
                if (m_arrAdjustedReferences[i].CurrentRow && m_arrAdjustedReferences[i].iRefType == 5)
                {
                    grdMisAdjustedGrid.AddRows(1);
                    grdMisAdjustedGrid.SetCellText(iRow, 0, objdate.IntToDate(m_arrAdjustedReferences[i].dDueDate));
                    grdMisAdjustedGrid.SetCellText(iRow, 1, m_arrAdjustedReferences[i].mAAIDInvoiceCurrency.ToString());
                    grdMisAdjustedGrid.SetCellText(iRow, 2, m_arrAdjustedReferences[i].mAAIDBaseCurrency.ToString());
                    iRow++;
                }

            }

            grdMisAdjustedGrid.RefreshGrid();
            // The handler is removed before it is added, so repeated rebuilds leave exactly one
            // subscription and Delete is not handled twice.
            grdMisAdjustedGrid.KeyDown -= new KeyEventHandler(this.GrdMisAdjustedGrid_KeyDown);
            
            grdMisAdjustedGrid.KeyDown += new KeyEventHandler(this.GrdMisAdjustedGrid_KeyDown);
            grdMisAdjustedGrid.ShowTotal = true;
            grdAlreadyAdj.Visibility = Visibility.Collapsed;
            grdMiscAlreadyAdj.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Deletes the selected misc reference after confirmation, then recomputes the misc totals
        /// and their display.
        /// </summary>
        private void GrdMisAdjustedGrid_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Delete)
            {
                if (FMessageBox.Show("Are you sure, you want to delete this reference", "Delete Reference", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.No)
                    return;
                // The grid row index counts only type-5 current-row entries, in the same order
                // MisRefAdjustments added them. The loop below finds the matching entry by
                // counting those entries.
                int index = grdMisAdjustedGrid.CurrentRowIndex;
                grdMisAdjustedGrid.DeleteRow(index);
                int iMisCount = -1;
                List<BillAdjustment> lstNewPendingBills = new List<BillAdjustment>();
                lstNewPendingBills = m_arrAdjustedReferences.ToList<BillAdjustment>();
                for (int i = 0; i < lstNewPendingBills.Count; i++)
                {
                    if (lstNewPendingBills[i].iRefType == 5 && lstNewPendingBills[i].CurrentRow)
                    {
                        // For example, with references of types [5, 1, 5] and row 1 selected,
                        // iMisCount reaches 1 at list position 2, which is the entry removed.
                        ++iMisCount;
                        if (iMisCount == index)
                        {
                            lstNewPendingBills.RemoveAt(i);
                            m_arrAdjustedReferences = lstNewPendingBills.ToArray<BillAdjustment>();
                            break;
                        }
                    }
                }

                // Totals are rebuilt from zero over the remaining type-5 current-row entries, in
                // both base and transaction currency.
                m_dMisAdjAmount = 0;

                m_dMisAdjAmountTranCurr = 0;
                for (int i = 0; i < lstNewPendingBills.Count; i++)
                {
                    if (lstNewPendingBills[i].iRefType == 5 && lstNewPendingBills[i].CurrentRow && lstNewPendingBills[i].CurrentRow)
                    {
                        m_dMisAdjAmount = m_dMisAdjAmount + lstNewPendingBills[i].mAAIDBaseCurrency;
                        m_dMisAdjAmountTranCurr = m_dMisAdjAmountTranCurr + lstNewPendingBills[i].mAAIDInvoiceCurrency;
                    }

                }

                // In base-currency mode the base total is shown and the transaction-currency label
                // is hidden. In invoice-currency mode it is the other way round. A zero total
                // hides the whole border.
                if (!(bMaintainInInvoiceCurrency))
                {
                    if (m_dMisAdjAmount != 0)
                    {
                        brdMisAdjBrd.Visibility = Visibility.Visible;
                        tbAgainstRefAmountAdjValueTranCurr.Visibility = Visibility.Collapsed;
                        tbAgainstRefAmountAdjValue.Text = DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal(Math.Abs(m_dMisAdjAmount));
                    }
                    else
                    {
                        brdMisAdjBrd.Visibility = Visibility.Collapsed;
                    }
                }
                else if (m_dMisAdjAmountTranCurr != 0)
                {
                    brdMisAdjBrd.Visibility = Visibility.Visible;
                    tbAgainstRefAmountAdjValue.Visibility = Visibility.Collapsed;
                    tbAgainstRefAmountAdjValueTranCurr.Text = DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal(Math.Abs(m_dMisAdjAmountTranCurr), (double)m_TransactionCurrency.GeneralRoundOff, (RoundingType)(int)m_TransactionCurrency.RoundingType, m_TransactionCurrency.NoofDecimals);
                }
                else
                {
                    brdMisAdjBrd.Visibility = Visibility.Collapsed;
                }
                // Propagates the changed misc total into the overall adjustment values.
                AssignAdjustmentValues();
            }
        }

        /// <summary>
        /// Gathers the distinct accounts, products, tags and currencies used by the pending bills
        /// and fetches their lookup data in a single server call.
        /// </summary>
        private void PreFetchData()
        {
            List<IdNamePair> lstDetail = new List<IdNamePair>();
            List<IdNamePair> lstReturn = new List<IdNamePair>();
            List<int> mAccountId = new List<int>();
            List<int> mproducts = new List<int>();

            List<int> iTags = new List<int>();
            List<int> iCurrencyIDs = new List<int>();

            // With no pending bills the call is skipped, and the existing lookup lists are left as
            // they were.
            if (m_lstPendingBills.Count == 0) return;

            // Each id list keeps only distinct values. For example, two bills for account 7 in
            // currencies 1 and 2 with local currency 1 give accounts [7] and currencies [1, 2].
            for (int i = 0; i < m_lstPendingBills.Count; i++)
            {
                if (!mAccountId.Contains(m_lstPendingBills[i].iAccount))
                    mAccountId.Add(m_lstPendingBills[i].iAccount);

                if (!mproducts.Contains(m_lstPendingBills[i].iProduct))
                    mproducts.Add(m_lstPendingBills[i].iProduct);

                if (!iTags.Contains(m_lstPendingBills[i].iTag))
                    iTags.Add(m_lstPendingBills[i].iTag);

                //picking up currencies

                if (!iCurrencyIDs.Contains(m_lstPendingBills[i].iCurrencyId))
                    iCurrencyIDs.Add(m_lstPendingBills[i].iCurrencyId);

                // Local currencies go into the same list as bill currencies, so both can be looked
                // up in lstCurrencys.
                if (!iCurrencyIDs.Contains(m_lstPendingBills[i].iLocalCurrencyId))
                    iCurrencyIDs.Add(m_lstPendingBills[i].iLocalCurrencyId);
            }

            // The ids 0 to 3 label each request list. The reply is matched back to lstAccount,
            // lstProducts, lstTags and lstCurrencys by the same ids.
            lstDetail.Add(new IdNamePair(0, mAccountId));
            lstDetail.Add(new IdNamePair(1, mproducts));
            lstDetail.Add(new IdNamePair(2, iTags));
            lstDetail.Add(new IdNamePair(3, iCurrencyIDs));
            // The server call also receives m_iAgainstRefMasterTypeId. ReturnData is cast to a
            // list of IdNamePair, each holding its lookup list in Tag.
            lstReturn = (List<IdNamePair>)GlobalPref.CallServeRequest(new object[] { TransMethods.PreFetchData, lstDetail, m_iAgainstRefMasterTypeId }).ReturnData;
            // Reply entries with any other id are ignored, and any lookup the reply omits keeps
            // its earlier value.
            for (int i = 0; i < lstReturn.Count; i++)
            {
                if (lstReturn[i].ID == 0)
                {
                    lstAccount = (List<IdNamePair>)lstReturn[i].Tag;
                }
                else if (lstReturn[i].ID == 1)
                {
                    lstProducts = (List<IdNamePair>)lstReturn[i].Tag;
                }
                else if (lstReturn[i].ID == 2)
                {
                    lstTags = (List<IdNamePair>)lstReturn[i].Tag;
                }

                //picking up currencies
                else if (lstReturn[i].ID == 3)
                {
                    lstCurrencys = (List<IdNamePair>)lstReturn[i].Tag;
                }
            }
        }
		#endregion
	}
}
