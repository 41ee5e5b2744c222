/*
 * Handlers for a popup grid that matches pending bills against an amount to adjust, keeping the
 * m_lstPendingBills list, the fgAdjustment grid cells and the running-total labels in step.
 * Ticking or clearing a bill's select cell, whether by the user, the Select All button or the FIFO
 * routine, goes through CheckedChanged. CheckedChanged either picks an adjustment for the bill or
 * zeroes every adjusted amount on it, then calls AssignAdjustmentValues. That method rebuilds the
 * adjusted and remaining totals in base and transaction currency and decides whether OK is
 * enabled. Bulk operations raise bSelectAllClicked and detach the GotFocus handler first, so
 * per-row cell writes are skipped and the grid is rebound once from the list afterwards.
 * Cell-leave handlers copy typed amounts back into the list and check tag-wise breakup entries
 * against the new-reference amount.
 */
using System;
using System.Linq;

namespace Focus.Transactions.UI {
    
    
    /// <summary>
    /// wndAdjustmentByBill
    /// </summary>
    public partial class wndAdjustmentByBill : FControls.FPopupWindow, System.Windows.Markup.IComponentConnector {

        /// <summary>
        /// Remembers the cell the user double-clicked. m_iPickAmountControl is the row that
        /// CheckedChanged writes zeroed amounts into.
        /// </summary>
        private void fgAdjustment_DoubleClick(object sender, FControls.FGrid.DoubleClickEventArgs e) {
            this.m_iPickAmountControl = this.fgAdjustment.CurrentRowIndex;
            this.m_iColIndex = this.fgAdjustment.CurrentColumnIndex;
        }

        /// <summary>
        /// Does the same as the double-click handler whenever the grid gains focus. The bulk
        /// routines detach this handler so a focus change cannot move m_iPickAmountControl while
        /// they set it row by row.
        /// </summary>
        private void fgAdjustment_GotFocus(object sender, System.Windows.RoutedEventArgs e) {
            this.m_iPickAmountControl = this.fgAdjustment.CurrentRowIndex;
            this.m_iColIndex = this.fgAdjustment.CurrentColumnIndex;
        }

        /// <summary>
        /// Clears every current pick, then ticks bills from the top of the list down until the
        /// remaining amount is used up, and then sends any leftover to a new reference or
        /// on-account. Bulk mode suppresses the per-row cell writes and label refreshes in
        /// CheckedChanged.
        /// </summary>
        private void AdjustOnFIFO() {
            this.bSelectAllClicked = true;
            if ((this.fgAdjustment.DataSource != null)) {
                this.fgAdjustment.GotFocus -= new System.Windows.RoutedEventHandler(this.fgAdjustment_GotFocus);
                // First pass: the sum is tested before each row, so clearing stops as soon as no
                // bill holds a base-currency adjustment. With nothing picked yet, the loop exits
                // on its first test.
                for (int i = 0; (i < this.m_lstPendingBills.Count); i++) {
                    if ((this.m_lstPendingBills.Sum(p => p.mAAIDBaseCurrency) == 0)) {
                        break;
                    }
                    this.CheckedChanged("colSelect", i, false, true);
                }
                // Rebinding from the list makes the grid show the amounts that CheckedChanged
                // zeroed in the list only, since bulk mode skipped the cell writes.
                this.fgAdjustment.DataSource = this.m_lstPendingBills.ToArray();
                this.fgAdjustment.DataBind();
                this.fgAdjustment.UpdateLayout();
                this.fgAdjustment.InvalidateVisual();
                this.fgAdjustment.RefreshTotals();
                // Second pass, in list order: each row is ticked with bAutoAdjust set until the
                // remaining label reads zero against a nonzero target. For example, with a target
                // of 1000 and bills of 600 and 500, the second tick brings the remaining amount to
                // zero, so the loop stops before the third row. If the target is zero, the break
                // never fires and every row is ticked.
                for (int i = 0; (i < this.m_lstPendingBills.Count); i++) {
                    if (((Convert.ToDecimal(this.txtblkAmounttobeadjust.Text) == 0) && (Convert.ToDecimal(this.tbAmountToAdjustInBaseCurrencyValue.Text) != 0))) {
                        break;
                    }
                    this.CheckedChanged("colSelect", i, true, true);
                }
                this.fgAdjustment.GotFocus += new System.Windows.RoutedEventHandler(this.fgAdjustment_GotFocus);
                this.fgAdjustment.DataSource = this.m_lstPendingBills.ToArray();
                this.fgAdjustment.DataBind();
                this.fgAdjustment.UpdateLayout();
                this.fgAdjustment.InvalidateVisual();
                this.fgAdjustment.RefreshTotals();
            }
            //  And pick newref or on-account automatic
            if ((this.bMaintainInInvoiceCurrency == false)) {
                if ((this.txtNewref.IsEnabled == true)) {
                    this.PickNewRef();
                }
                else {
                    this.PickOnAccount();
                }
            }
            else if ((this.txtNewrefTranCurr.IsEnabled == true)) {
                this.PickNewRef();
            }
            else {
                this.PickOnAccount();
            }
            // Tag 0 means the button will select. The caption is set from the old tag, and then
            // the tag flips between 0 and 1. Any other tag value becomes 1.
            this.btnSelectAll.Content = ((Convert.ToInt16(this.btnSelectAll.Tag) == 0) ? "Un-Select All" : "Select All");
            this.btnSelectAll.Tag = ((Convert.ToInt16(this.btnSelectAll.Tag) == 1) ? 0 : 1);
            this.fgAdjustment.GotFocus += new System.Windows.RoutedEventHandler(this.fgAdjustment_GotFocus);
            this.bSelectAllClicked = false;
            this.fgAdjustment.FocusCell(0, 7);
            this.fgAdjustment.InvalidateArrange();
        }

        /// <summary>
        /// Toggles all picks. With Tag 0 it ticks rows in list order until the remaining amount
        /// reaches zero against a nonzero target. Otherwise it clears rows in order until the
        /// remaining amount equals the full target, meaning nothing is adjusted any more.
        /// </summary>
        private void btnSelectAll_Click(object sender, System.Windows.RoutedEventArgs e) {
            this.bSelectAllClicked = true;
            this.fgAdjustment.GotFocus -= new System.Windows.RoutedEventHandler(this.fgAdjustment_GotFocus);
            for (int i = 0; (i < this.m_lstPendingBills.Count); i++) {
                if ((Convert.ToInt16(this.btnSelectAll.Tag) == 0)) {
                    // Checked before each tick, so the row that uses up the amount is the last one
                    // ticked.
                    if (((Convert.ToDecimal(this.txtblkAmounttobeadjust.Text) == 0) 
                                && (Convert.ToDecimal(this.tbAmountToAdjustInBaseCurrencyValue.Text) != 0))) {
                        break;
                    }
                    this.CheckedChanged("colSelect", i, true, true);
                }
                else {
                    // For example, with a target of 1000 and rows picked for 400 and 600, the
                    // remaining amount is 0 before the first clear and 400 before the second. It
                    // reaches 1000 only after both are cleared, so the loop then stops.
                    if ((Convert.ToDecimal(this.txtblkAmounttobeadjust.Text) == Convert.ToDecimal(this.tbAmountToAdjustInBaseCurrencyValue.Text))) {
                        break;
                    }
                    this.CheckedChanged("colSelect", i, false, true);
                }
            }
            // A single rebind after the loop replaces the per-row cell updates that bulk mode
            // skipped in CheckedChanged.
            this.fgAdjustment.DataSource = this.m_lstPendingBills.ToArray();
            this.fgAdjustment.DataBind();
            this.fgAdjustment.UpdateLayout();
            this.fgAdjustment.InvalidateVisual();
            this.fgAdjustment.RefreshTotals();
            if ((Convert.ToInt16(this.btnSelectAll.Tag) != 0)) {
                this.fgAdjustment.DataSource = this.m_lstPendingBills.ToArray();
            }
            this.fgAdjustment.RefreshTotals();
            this.btnSelectAll.Content = ((Convert.ToInt16(this.btnSelectAll.Tag) == 0) ? "Un-Select All" : "Select All");
            this.btnSelectAll.Tag = ((Convert.ToInt16(this.btnSelectAll.Tag) == 1) ? 0 : 1);
            this.fgAdjustment.GotFocus += new System.Windows.RoutedEventHandler(this.fgAdjustment_GotFocus);
            this.bSelectAllClicked = false;
            this.fgAdjustment.FocusCell(0, 7);
            this.fgAdjustment.InvalidateArrange();
        }

        /// <summary>
        /// User-driven ticks pass no bAutoAdjust flag, so PickAdjustments gets false. The grid is
        /// then redrawn to show the changed cells.
        /// </summary>
        private void fgAdjustment_CheckedChanged(object sender, FControls.FGrid.CheckedChangedEventArgs e) {
            this.CheckedChanged(e.ColumnName, e.RowIndex, e.Checked);
            this.fgAdjustment.UpdateLayout();
            this.fgAdjustment.InvalidateVisual();
        }

        /// <summary>
        /// Only the colSelect column is handled; any other column name returns without effect. The
        /// Select flag is stored in the list before any amounts change. On a tick the amount to
        /// adjust is chosen by PickAdjustments. On a clear, every adjusted, native, discount and
        /// exchange-difference amount of the row goes to zero.
        /// </summary>
        private void CheckedChanged(string ColumnName, int RowIndex, bool Checked, bool bAutoAdjust = false) {
            if ((ColumnName == "colSelect")) {
                // Also points m_iPickAmountControl at this row, so the SetCellText calls below
                // write to the row being changed rather than to the last focused cell.
                this.m_iPickAmountControl = RowIndex;
                this.m_lstPendingBills[RowIndex].Select = Checked;
                if ((Checked == true)) {
                    this.PickAdjustments(bAutoAdjust);
                }
                else {
                    // cboAdjustBills.Tag 0 selects the mAAID column set; any other value selects
                    // the mAAdID set. Only the set in use is zeroed, and the other keeps its
                    // values.
                    if ((Convert.ToInt16(this.cboAdjustBills.Tag) == 0)) {
                        // In bulk mode the grid cells are not written here; the caller rebinds the
                        // grid from the list afterwards.
                        if ((this.bSelectAllClicked == false)) {
                            this.fgAdjustment.SetCellText(this.m_iPickAmountControl, this.m_mAAIDBaseCurrencyIndex, 0m, true);
                            this.fgAdjustment.SetCellText(this.m_iPickAmountControl, this.m_mAAIDInvoiceCurrencyIndex, 0m, true);
                            this.fgAdjustment.SetCellText(this.m_iPickAmountControl, this.m_mAAIDLocalCurrencyIndex, 0m, true);
                        }
                        this.m_lstPendingBills[RowIndex].mAAIDBaseCurrency = 0;
                        this.m_lstPendingBills[RowIndex].mAAIDInvoiceCurrency = 0;
                        this.m_lstPendingBills[RowIndex].mAAIDLocalCurrency = 0;
                    }
                    else {
                        if ((this.bSelectAllClicked == false)) {
                            this.fgAdjustment.SetCellText(this.m_iPickAmountControl, this.m_mAAdIDBaseCurrencyIndex, 0m, true);
                            this.fgAdjustment.SetCellText(this.m_iPickAmountControl, this.m_mAAdIDInvoiceCurrencyIndex, 0m, true);
                            this.fgAdjustment.SetCellText(this.m_iPickAmountControl, this.m_mAAdIDLocalCurrencyIndex, 0m, true);
                        }
                        this.m_lstPendingBills[RowIndex].mAAdIDBaseCurrency = 0;
                        this.m_lstPendingBills[RowIndex].mAAdIDInvoiceCurrency = 0;
                        this.m_lstPendingBills[RowIndex].mAAdIDLocalCurrency = 0;
                    }
                    this.m_lstPendingBills[RowIndex].mNativeCurrency = 0;
                    this.m_lstPendingBills[RowIndex].dDiscountAmount = 0;
                    this.m_lstPendingBills[RowIndex].dDiscountAmountTC = 0;
                    this.m_lstPendingBills[RowIndex].mLocalExchangeDiff = 0;
                    this.m_lstPendingBills[RowIndex].mExchangeDifference = 0;
                    this.m_lstPendingBills[RowIndex].Select = false;
                    if ((this.bSelectAllClicked == false)) {
                        this.fgAdjustment.SetCellText(this.m_iPickAmountControl, this.m_mNativeCurrencyIndex, 0m, true);
                        this.fgAdjustment.SetCellText(this.m_iPickAmountControl, this.m_dDiscountAmountIndex, 0m, true);
                        this.fgAdjustment.SetCellText(this.m_iPickAmountControl, this.m_dDiscountAmountTCIndex, 0m, true);
                        this.fgAdjustment.SetCellText(this.m_iPickAmountControl, this.m_mLocalExchangeDiffIndex, 0m, true);
                        this.fgAdjustment.SetCellText(this.m_iPickAmountControl, this.m_mExchangeDifferenceIndex, 0m, true);
                    }
                    // Totals, captions and line details refresh only for a single user change;
                    // bulk callers call RefreshTotals once at the end.
                    if ((this.bSelectAllClicked == false)) {
                        this.fgAdjustment.RefreshTotals();
                        this.AssignLableCaptions();
                        this.DisplayLineInfo(this.m_lstPendingBills[RowIndex]);
                    }
                }
               // Runs after both a tick and a clear, so the labels and the OK button always follow
               // the latest change to the list.
               this.AssignAdjustmentValues();
            }
        }
        
        /// <summary>
        /// Recomputes the adjusted and remaining labels from the list plus the new-reference,
        /// on-account and m_dMisAdjAmount figures. It then sets which currency's labels are visible
        /// and whether OK is enabled. The remaining amounts are read back by the selection loops to
        /// decide when to stop.
        /// </summary>
        private void AssignAdjustmentValues() {
            // Only mAAIDBaseCurrency and mNativeCurrency are summed, whatever cboAdjustBills.Tag
            // holds. Empty new-reference or on-account boxes count as zero.
            decimal Adjusted = this.m_lstPendingBills.Sum(p => p.mAAIDBaseCurrency);
            decimal nAdjusted = this.m_lstPendingBills.Sum(p => p.mNativeCurrency);
            this.txtblkAmountadjusted.Text = 
                        DecimalPrecisionVal.
                        GetDecimalStringValueWithNoOfDecimal(Adjusted + 
                                                (string.IsNullOrEmpty(this.txtNewref.Text) ? 0 : Convert.ToDecimal(this.txtNewref.Text)) +
                                                 (string.IsNullOrEmpty(this.txtOnAccount.Text) ? 0 : Convert.ToDecimal(this.txtOnAccount.Text)) +
                                                 this.m_dMisAdjAmount);
            // Remaining = target − adjusted. For example, a target of 1000 with 700 picked and a
            // 100 new reference leaves 200. Both values are parsed back from label text, so the
            // label formats must stay decimal-parsable.
            this.txtblkAmounttobeadjust.Text =
                DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal(Convert.ToDecimal(this.tbAmountToAdjustInBaseCurrencyValue.Text) 
                                                 - Convert.ToDecimal(this.txtblkAmountadjusted.Text));
            if ((Convert.ToInt16(this.cboAdjustBills.Tag) == 0)) {
                // In invoice-currency mode the transaction-currency total adds the native bill
                // amounts to the transaction-currency new-reference and on-account boxes. It is
                // rounded with the transaction currency's round-off, rounding type and decimal
                // count.
                if ((this.bMaintainInInvoiceCurrency == true)) {
                    this.txtblkAmountadjustedTranCurr.Text =
                        DecimalPrecisionVal.
                        GetDecimalStringValueWithNoOfDecimal(nAdjusted +
                                                (string.IsNullOrEmpty(this.txtNewrefTranCurr.Text) ? 0 : Convert.ToDecimal(this.txtNewrefTranCurr.Text)) +
                                                 (string.IsNullOrEmpty(this.txtOnAccountTranCurr.Text) ? 0 : Convert.ToDecimal(this.txtOnAccountTranCurr.Text)) +
                                                 this.m_dMisAdjAmountTranCurr, 
                                                 (double)this.m_TransactionCurrency.GeneralRoundOff,
                                                 (Focus.Common.DataStructs.RoundingType)this.m_TransactionCurrency.RoundingType,
                                                 this.m_TransactionCurrency.NoofDecimals);
                    this.txtblkAmountadjusted.Text =
                        DecimalPrecisionVal.
                        GetDecimalStringValueWithNoOfDecimal(Adjusted + 
                                                (string.IsNullOrEmpty(this.txtNewref.Text) ? 0 : Convert.ToDecimal(this.txtNewref.Text)) +
                                                 (string.IsNullOrEmpty(this.txtOnAccount.Text) ? 0 : Convert.ToDecimal(this.txtOnAccount.Text)) +
                                                 this.m_dMisAdjAmount);
                }
                else {
                    // Otherwise the base-currency total is converted by dividing by the filter's
                    // dRate. For example, 1100 at a rate of 50 gives 22 before rounding. A dRate
                    // of zero makes the decimal division throw DivideByZeroException.
                    this.txtblkAmountadjustedTranCurr.Text =
                        DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal(((Adjusted +
                                                 (string.IsNullOrEmpty(this.txtNewref.Text) ? 0 : Convert.ToDecimal(this.txtNewref.Text)) +
                                                 (string.IsNullOrEmpty(this.txtOnAccount.Text) ? 0 : Convert.ToDecimal(this.txtOnAccount.Text)) +
                                                 this.m_dMisAdjAmount) / this.m_objBillFilter.dRate), 
                                                 (double)this.m_TransactionCurrency.GeneralRoundOff,
                                                 (Focus.Common.DataStructs.RoundingType)this.m_TransactionCurrency.RoundingType,
                                                 this.m_TransactionCurrency.NoofDecimals);
                    this.txtblkAmountadjusted.Text =
                        DecimalPrecisionVal.
                        GetDecimalStringValueWithNoOfDecimal(Adjusted + 
                                                (string.IsNullOrEmpty(this.txtNewref.Text) ? 0 : Convert.ToDecimal(this.txtNewref.Text)) +
                                                 (string.IsNullOrEmpty(this.txtOnAccount.Text) ? 0 : Convert.ToDecimal(this.txtOnAccount.Text)) +
                                                 this.m_dMisAdjAmount);
                }
            }
            else {
                if ((this.bMaintainInInvoiceCurrency == true)) {
                    this.txtblkAmountadjustedTranCurr.Text =
                        DecimalPrecisionVal.
                        GetDecimalStringValueWithNoOfDecimal(nAdjusted +
                                                (string.IsNullOrEmpty(this.txtNewrefTranCurr.Text) ? 0 : Convert.ToDecimal(this.txtNewrefTranCurr.Text)) +
                                                 (string.IsNullOrEmpty(this.txtOnAccountTranCurr.Text) ? 0 : Convert.ToDecimal(this.txtOnAccountTranCurr.Text)) +
                                                 this.m_dMisAdjAmountTranCurr,
                                                 (double)this.m_TransactionCurrency.GeneralRoundOff,
                                                 (Focus.Common.DataStructs.RoundingType)this.m_TransactionCurrency.RoundingType,
                                                 this.m_TransactionCurrency.NoofDecimals);
                    this.txtblkAmountadjusted.Text =
                        DecimalPrecisionVal.
                        GetDecimalStringValueWithNoOfDecimal(Adjusted + 
                                                (string.IsNullOrEmpty(this.txtNewref.Text) ? 0 : Convert.ToDecimal(this.txtNewref.Text)) +
                                                 (string.IsNullOrEmpty(this.txtOnAccount.Text) ? 0 : Convert.ToDecimal(this.txtOnAccount.Text)) +
                                                 this.m_dMisAdjAmount);
                }
                else {
                    this.txtblkAmountadjustedTranCurr.Text =
                        DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal(((Adjusted +
                                                 (string.IsNullOrEmpty(this.txtNewref.Text) ? 0 : Convert.ToDecimal(this.txtNewref.Text)) +
                                                 (string.IsNullOrEmpty(this.txtOnAccount.Text) ? 0 : Convert.ToDecimal(this.txtOnAccount.Text)) +
                                                 this.m_dMisAdjAmount) / this.m_objBillFilter.dRate), 
                                                 (double)this.m_TransactionCurrency.GeneralRoundOff,
                                                 (Focus.Common.DataStructs.RoundingType)this.m_TransactionCurrency.RoundingType,
                                                 this.m_TransactionCurrency.NoofDecimals);
                    this.txtblkAmountadjusted.Text =
                        DecimalPrecisionVal.
                        GetDecimalStringValueWithNoOfDecimal(Adjusted + 
                                                (string.IsNullOrEmpty(this.txtNewref.Text) ? 0 : Convert.ToDecimal(this.txtNewref.Text)) +
                                                 (string.IsNullOrEmpty(this.txtOnAccount.Text) ? 0 : Convert.ToDecimal(this.txtOnAccount.Text)) +
                                                 this.m_dMisAdjAmount);
                }
            }
            // Remaining in transaction currency = transaction-currency target −
            // transaction-currency adjusted. Because it reads the label just written, it must run
            // after the branches above.
            this.txtblkAmounttobeadjustTranCurr.Text =
                DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal((
                    Convert.ToDecimal(this.tbAmtToAdjInTransCurrencyValue.Text) 
                                 - Convert.ToDecimal(this.txtblkAmountadjustedTranCurr.Text)), 
                                 (double)this.m_TransactionCurrency.GeneralRoundOff,
                                 (Focus.Common.DataStructs.RoundingType)this.m_TransactionCurrency.RoundingType,
                                 this.m_TransactionCurrency.NoofDecimals);
            // New-reference balance = new-reference amount − the absolute amount already adjusted
            // against it. For example, 500 and −200 give 300. The transaction-currency version
            // below uses that currency's rounding.
            this.tbNewRefBalAmountValue.Text = DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal((string.IsNullOrEmpty(this.txtNewref.Text) ? 0 : Convert.ToDecimal(this.txtNewref.Text)) - Math.Abs(Convert.ToDecimal(this.tbNewRefAmountAdjValue.Text)));
            this.tbNewRefBalAmountValueTranCurr.Text = DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal((string.IsNullOrEmpty(this.txtNewrefTranCurr.Text) ? 0 : Convert.ToDecimal(this.txtNewrefTranCurr.Text)) - Math.Abs(Convert.ToDecimal(this.tbNewRefAmountAdjValueTranCurr.Text)), (double)this.m_TransactionCurrency.GeneralRoundOff, (Focus.Common.DataStructs.RoundingType)this.m_TransactionCurrency.RoundingType, this.m_TransactionCurrency.NoofDecimals);
            // Only one currency's pair of labels stays visible. In base mode, a positive target
            // enables OK only when nothing remains and the new-reference amount is not below the
            // figure held in txtNewref.Tag. A null tag converts to zero and skips that check.
            if ((this.bMaintainInInvoiceCurrency == false)) {
                this.txtblkAmountadjustedTranCurr.Visibility = System.Windows.Visibility.Collapsed;
                this.txtblkAmounttobeadjustTranCurr.Visibility = System.Windows.Visibility.Collapsed;
                if ((Convert.ToDecimal(this.tbAmountToAdjustInBaseCurrencyValue.Text) > 0)) {
                    if ((Convert.ToDecimal(this.txtblkAmounttobeadjust.Text) != 0)) {
                        this.btnOk.IsEnabled = false;
                    }
                    else if (((Convert.ToDecimal(this.txtNewref.Tag) != 0) 
                                && (Convert.ToDecimal(this.txtNewref.Tag) > (string.IsNullOrEmpty(this.txtNewref.Text) ? 0 : Convert.ToDecimal(this.txtNewref.Text))))) {
                        this.btnOk.IsEnabled = false;
                    }
                    else {
                        this.btnOk.IsEnabled = true;
                    }
                }
                else {
                    if ((Convert.ToDecimal(this.txtblkAmounttobeadjust.Text) != 0)) {
                        this.btnOk.IsEnabled = true;
                    }
                    else if ((this.m_bBeforeAmount == true)) {
                        this.btnOk.IsEnabled = true;
                    }
                    else {
                        this.btnOk.IsEnabled = false;
                    }
                }
            }
            else {
                // Invoice-currency mode applies the same rules to the transaction-currency
                // remaining amount, with no new-reference tag check.
                this.txtblkAmountadjusted.Visibility = System.Windows.Visibility.Collapsed;
                this.txtblkAmounttobeadjust.Visibility = System.Windows.Visibility.Collapsed;
                if ((Convert.ToDecimal(this.tbAmtToAdjInTransCurrencyValue.Text) > 0)) {
                    if ((Convert.ToDecimal(this.txtblkAmounttobeadjustTranCurr.Text) != 0)) {
                        this.btnOk.IsEnabled = false;
                    }
                    else {
                        this.btnOk.IsEnabled = true;
                    }
                }
                else {
                    if ((Convert.ToDecimal(this.txtblkAmounttobeadjustTranCurr.Text) != 0)) {
                        this.btnOk.IsEnabled = true;
                    }
                    else if ((this.m_bBeforeAmount == true)) {
                        this.btnOk.IsEnabled = true;
                    }
                    else {
                        this.btnOk.IsEnabled = false;
                    }
                }
            }
        }

        /// <summary>
        /// Validates a base-currency tag breakup amount when the user leaves its cell. A value
        /// below the amount already adjusted is put back to that adjusted amount. A value that
        /// pushes the column total above the new-reference amount is set to zero. Any parse or grid
        /// exception is shown in a message box instead of propagating.
        /// </summary>
        private void fgTagWiseBreakUp_CellLeave(object Sndr, FControls.FGrid.CellLeaveEventArgs e) {
            try {
                // An empty new-reference box is read as 0, so any positive breakup total then
                // fails the second check.
                decimal NewRef = Convert.ToDecimal(this.txtNewref.Text == string.Empty ? "0" : this.txtNewref.Text);
                if (e.ColumnName == "mBATDBaseCurrency") {
                    // The already-adjusted check runs first. A too-low entry is restored without
                    // testing the column total.
                    if (Convert.ToDecimal(this.fgTagWiseBreakUp.GetText(e.RowIndex, "mBATDBaseCurrency"))
                                        < Convert.ToDecimal(this.fgTagWiseBreakUp.GetText(e.RowIndex, "mAAIDBaseCurrency")))
                    {
                        
                        FControls.FMessageBox.Show((GlobalPref.GetResourceValueResx(@"msgBreakupByTagAmountCannotBeLessThanAlreadyAdjustedAmount"))
                                , this.Title ,System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
                        this.fgTagWiseBreakUp.SetCellText(e.RowIndex, "mBATDBaseCurrency", this.fgTagWiseBreakUp.GetText(e.RowIndex, "mAAIDBaseCurrency"));
                    }
                    else if (Convert.ToDecimal(this.fgTagWiseBreakUp.GetTotal("mBATDBaseCurrency")) > NewRef) {
                        FControls.FMessageBox.Show((GlobalPref.GetResourceValueResx(@"msgBreakupByTagAmountCannotBeGreaterThanAvailableBalanceOfNewReferenceAmount")), this.Title, System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
                        this.fgTagWiseBreakUp.SetCellText(e.RowIndex, e.ColumnIndex, 0, true);
                    }
                }
            }
            catch (Exception ex) {
                System.Windows.MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// Copies an edited amount cell from the grid back into the list, and then lets
        /// CalculateAmountToBeAdjust recompute from the column and row.
        /// </summary>
        private void fgAdjustment_CellLeave(object Sndr, FControls.FGrid.CellLeaveEventArgs e) {
            // A negative row index means no data row, so nothing is copied or recalculated.
            if ((e.RowIndex < 0)) {
                return;
            }
            // Rows past the end of the list are not written back, but the recalculation below
            // still runs for them.
            if ((this.m_lstPendingBills.Count > e.RowIndex)) {
                // Base-currency columns are stored exactly as typed.
                if ((e.ColumnName == "mAAIDBaseCurrency")) {
                    this.m_lstPendingBills[e.RowIndex].mAAIDBaseCurrency = Convert.ToDecimal(this.fgAdjustment.GetText(e.RowIndex, "mAAIDBaseCurrency"));
                }
                else if ((e.ColumnName == "mAAIDInvoiceCurrency")) {
                    // Invoice-currency entries are rounded with the bill's own round-off, rounding
                    // type and decimal count, and the rounded value is written back to the cell.
                    // For example, with two decimals a typed 10.456 is stored and shown to two
                    // places, and iRoundingType decides the direction.
                    this.m_lstPendingBills[e.RowIndex].mAAIDInvoiceCurrency = Convert.ToDecimal(DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal(Convert.ToDecimal(this.fgAdjustment.GetText(e.RowIndex, "mAAIDInvoiceCurrency")), (double)this.m_lstPendingBills[e.RowIndex].dGeneralRoundOff,(Focus.Common.DataStructs.RoundingType)this.m_lstPendingBills[e.RowIndex].iRoundingType,this.m_lstPendingBills[e.RowIndex].iNoOfDecimals));
                    this.fgAdjustment.SetCellText(e.RowIndex, "mAAIDInvoiceCurrency", this.m_lstPendingBills[e.RowIndex].mAAIDInvoiceCurrency);
                }
                else if ((e.ColumnName == "mAAdIDBaseCurrency")) {
                    this.m_lstPendingBills[e.RowIndex].mAAdIDBaseCurrency = Convert.ToDecimal(this.fgAdjustment.GetText(e.RowIndex, "mAAdIDBaseCurrency"));
                }
                else if ((e.ColumnName == "mAAdIDInvoiceCurrency")) {
                    this.m_lstPendingBills[e.RowIndex].mAAdIDInvoiceCurrency = Convert.ToDecimal(DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal(Convert.ToDecimal(this.fgAdjustment.GetText(e.RowIndex, "mAAdIDInvoiceCurrency")), (double)this.m_lstPendingBills[e.RowIndex].dGeneralRoundOff,(Focus.Common.DataStructs.RoundingType)this.m_lstPendingBills[e.RowIndex].iRoundingType,this.m_lstPendingBills[e.RowIndex].iNoOfDecimals));
                    this.fgAdjustment.SetCellText(e.RowIndex, "mAAdIDInvoiceCurrency", this.m_lstPendingBills[e.RowIndex].mAAdIDInvoiceCurrency);
                }
            }
            // Runs for every column leaving edit, including ones not copied above.
            this.CalculateAmountToBeAdjust(e.ColumnName, e.RowIndex, e.ColumnIndex);
        }
    }
}
