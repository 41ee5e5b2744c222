/*
 * Recalculates one row of the bill-adjustment grid fgAdjustment after an amount cell is edited,
 * and writes each result both to the grid and to the matching entry of m_lstPendingBills so the
 * two stay in step. An edit in an invoice-currency column is first converted to base currency,
 * then the column name is switched so the base-currency validation and conversion run on it.
 * Amounts move between bill currency, base currency, the transaction currency held in the
 * mNativeCurrency column and, where enabled, local currency, using per-bill and transaction
 * round-off settings. Amounts over their limits raise a message and zero the row; totals are
 * refreshed and AssignAdjustmentValues runs at the end.
 */
using System;
using System.Drawing.Drawing2D;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Automation.Provider;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Markup;
using System.Windows.Media.Animation;
using System.Windows.Media.Effects;
using Focus.Common;
using Focus.Common.DataStructs;
using Focus.Common.UI;
using Focus.CoreMasters.DataStructs;
using Focus.Export;
using FControls;
using Focus.MRP.DataStructs;
using Focus.Pos.BusinessObjects;
using Focus.Printing.UI;
using Focus.RD.DataStructs;
using Focus.Security.DataStructs;
using Focus.TranSettings.DataStructs;
using Focus.Transactions.DataStructs;
using Transitionals;

namespace Focus.Transactions.UI
{
    /// <summary>
    /// Interaction logic for wndAdjustmentByBill.xaml
    /// </summary>
    public partial class wndAdjustmentByBill : FPopupWindow, System.Windows.Markup.IComponentConnector
    {
        /// <summary>
        /// ColumnName picks the branch, and RowIndex indexes both the grid and m_lstPendingBills,
        /// so the two must share row order. ColumnIndex is not read in the body. Several per-row
        /// limit checks and resets read grid row m_iPickAmountControl while the list updates use
        /// RowIndex, so those checks apply to whichever row m_iPickAmountControl holds.
        /// </summary>
        private void CalculateAmountToBeAdjust(string ColumnName, int RowIndex, int ColumnIndex)
        {
            try
            {
                // Blank header boxes are set to "0" first because later steps pass their Text to
                // Convert.ToDecimal, which throws FormatException on an empty string. txtNewref,
                // for example, feeds both the bill and the advance total checks further down.
                if (txtNewref.Text.Trim().Length == 0)
                {
                    txtNewref.Text = "0";
                }
                if (txtOnAccount.Text.Trim().Length == 0)
                {
                    txtOnAccount.Text = "0";
                }
                if (txtNewrefTranCurr.Text.Trim().Length == 0)
                {
                    txtNewrefTranCurr.Text = "0";
                }
                if (txtOnAccount.Text.Trim().Length == 0)
                {
                    txtOnAccount.Text = "0";
                }
                if (txtOnAccountTranCurr.Text.Trim().Length == 0)
                {
                    txtOnAccountTranCurr.Text = "0";
                }

                // The early exit applies only when RowIndex lies inside m_lstPendingBills. For
                // each of the four editable amount columns, if m_dCurrCellValue equals the value
                // the list already holds for that column, nothing is recalculated:
                // AssignAdjustmentValues runs and the method returns. Later steps index
                // m_lstPendingBills[RowIndex] without this guard, so an index past the list end
                // raises ArgumentOutOfRangeException, which the catch reports.
                if (m_lstPendingBills.Count > RowIndex)
                {
                    // Example: the list holds 250 in mAAIDBaseCurrency and m_dCurrCellValue is
                    // 250, so the method returns with no grid or list writes.
                    if (ColumnName == "mAAIDBaseCurrency")
                    {
                        if (m_dCurrCellValue == m_lstPendingBills[RowIndex].mAAIDBaseCurrency)
                        {
                            AssignAdjustmentValues();
                            return;
                        }
                    }
                    if (ColumnName == "mAAIDInvoiceCurrency")
                    {
                        if (m_dCurrCellValue == m_lstPendingBills[RowIndex].mAAIDInvoiceCurrency)
                        {
                            AssignAdjustmentValues();
                            return;
                        }
                    }
                    if (ColumnName == "mAAdIDBaseCurrency")
                    {
                        if (m_dCurrCellValue == m_lstPendingBills[RowIndex].mAAdIDBaseCurrency)
                        {
                            AssignAdjustmentValues();
                            return;
                        }
                    }
                    if (ColumnName == "mAAdIDInvoiceCurrency")
                    {
                        if (m_dCurrCellValue == m_lstPendingBills[RowIndex].mAAdIDInvoiceCurrency)
                        {
                            AssignAdjustmentValues();
                            return;
                        }
                    }
                }
                // Invoice-currency edit of a bill adjustment. The formula used depends on whether
                // the header amount to be adjusted (txtblkAmounttobeadjust) is nonzero and on
                // bDirectConversion. After this block ColumnName becomes mAAIDBaseCurrency, so the
                // amount entered here is then validated by the base-currency branch below.
                if (ColumnName == "mAAIDInvoiceCurrency")
                {
                    if (Convert.ToDecimal(txtblkAmounttobeadjust.Text) != 0)
                    {
                        // Direct conversion goes through the transaction currency. The entered
                        // amount is formatted with the bill's own round-off settings and
                        // multiplied by the row's mNativeExchangeRate, then formatted with
                        // m_TransactionCurrency settings to give the native amount. Base is native
                        // times m_objBillFilter.dRate. Example, leaving rounding aside: 100 × 0.5
                        // = 50 native, and 50 × 2 = 100 base. This path writes grid cells only,
                        // not list amounts.
                        if (bDirectConversion)
                        {
                            decimal dNativeFEDirect = 0;
                            dNativeFEDirect = m_lstPendingBills[RowIndex].mNativeExchangeRate;
                            decimal dNativeCurrency = Convert.ToDecimal(DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal((Convert.ToDecimal(DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal(Convert.ToDecimal(fgAdjustment.GetText(RowIndex, "mAAIDInvoiceCurrency")), m_lstPendingBills[RowIndex].dGeneralRoundOff, (Common.DataStructs.RoundingType)m_lstPendingBills[RowIndex].iRoundingType, m_lstPendingBills[RowIndex].iNoOfDecimals)) * dNativeFEDirect), m_TransactionCurrency.GeneralRoundOff, (Common.DataStructs.RoundingType)m_TransactionCurrency.RoundingType, m_TransactionCurrency.NoofDecimals));
                            decimal dResultValue = dNativeCurrency * m_objBillFilter.dRate;
                            fgAdjustment.SetCellText(RowIndex, "mAAIDBaseCurrency", dResultValue);
                            fgAdjustment.SetCellText(RowIndex, "mNativeCurrency", dNativeCurrency);
                            // A row whose converted base amount is zero is unticked in the grid
                            // and marked unselected in the list.
                            if (dResultValue == 0)
                            {
                                fgAdjustment.SetCellText(RowIndex, "colSelect", 0);
                                this.m_lstPendingBills[RowIndex].Select = false;
                            }
                        }
                        else
                        {
                            // Otherwise base is the entered amount times the row's
                            // mBAIDConversionRate cell, where a null cell counts as a rate of 1,
                            // passed through the overload that takes 4. Example: 200 × 1.25 = 250
                            // base.
                            decimal dResultValue = Convert.ToDecimal(DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal((Convert.ToDecimal(fgAdjustment.GetText(RowIndex, "mAAIDInvoiceCurrency")) * (fgAdjustment.GetText(RowIndex, "mBAIDConversionRate") == null ? 1 : Convert.ToDecimal(fgAdjustment.GetText(RowIndex, "mBAIDConversionRate")))), 4));
                            fgAdjustment.SetCellText(RowIndex, "mAAIDBaseCurrency", dResultValue);
                            // Native amount: when the computed base equals the header amount to be
                            // adjusted, the header's transaction-currency text is copied as is, so
                            // a row that takes the whole header amount carries the header's own
                            // figure. Otherwise base is divided by dRate. Example: header 250 and
                            // base 250 gives txtblkAmounttobeadjustTranCurr, while base 240 with
                            // dRate 2 gives 120. A zero dRate throws DivideByZeroException, which
                            // the catch reports.
                            decimal dNativeCurrency = Convert.ToDecimal(DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal(((Convert.ToDecimal(txtblkAmounttobeadjust.Text) == dResultValue) ? Convert.ToDecimal(txtblkAmounttobeadjustTranCurr.Text) : dResultValue / m_objBillFilter.dRate), m_TransactionCurrency.GeneralRoundOff, (Common.DataStructs.RoundingType)m_TransactionCurrency.RoundingType, m_TransactionCurrency.NoofDecimals));
                            this.m_lstPendingBills[RowIndex].mAAIDBaseCurrency = Convert.ToDecimal(DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal(dResultValue));
                            fgAdjustment.SetCellText(RowIndex, "mNativeCurrency", dNativeCurrency);
                            this.m_lstPendingBills[RowIndex].mNativeCurrency = Convert.ToDecimal(DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal(dNativeCurrency, m_TransactionCurrency.GeneralRoundOff, (Common.DataStructs.RoundingType)m_TransactionCurrency.RoundingType, m_TransactionCurrency.NoofDecimals));

                            if (dResultValue == 0)
                            {
                                fgAdjustment.SetCellText(RowIndex, "colSelect", 0);
                                this.m_lstPendingBills[RowIndex].Select = false;
                            }
                        }
                    }
                    else
                    {
                        // With no header amount to adjust, the entered invoice amount is accepted
                        // only up to the row's mBATDBillCurrency, and an equal amount is allowed.
                        // Example: with 500 available, 500 passes, while 501 shows the message and
                        // clears the row's three amount cells and its selection in both grid and
                        // list.
                        if (m_lstPendingBills[RowIndex].mBATDBillCurrency >= Convert.ToDecimal(fgAdjustment.GetText(RowIndex, "mAAIDInvoiceCurrency")))
                        {
                            // Direct conversion here only recomputes the base value to decide
                            // whether to untick the row; no amounts are written back.
                            if (bDirectConversion)
                            {
                                decimal dNativeFEDirect = 0;
                                dNativeFEDirect = m_lstPendingBills[RowIndex].mNativeExchangeRate;
                                if ((Convert.ToDecimal(DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal((Convert.ToDecimal(DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal(Convert.ToDecimal(fgAdjustment.GetText(RowIndex, "mAAIDInvoiceCurrency")), m_lstPendingBills[RowIndex].dGeneralRoundOff, (Common.DataStructs.RoundingType)m_lstPendingBills[RowIndex].iRoundingType, m_lstPendingBills[RowIndex].iNoOfDecimals)) * dNativeFEDirect), m_TransactionCurrency.GeneralRoundOff, (Common.DataStructs.RoundingType)m_TransactionCurrency.RoundingType, m_TransactionCurrency.NoofDecimals)) * this.m_objBillFilter.dRate) == 0)
                                {
                                    fgAdjustment.SetCellText(RowIndex, "colSelect", 0);
                                    this.m_lstPendingBills[RowIndex].Select = false;
                                }
                            }
                            else
                            {
                                // Same base formula as the nonzero-header path, but native is
                                // always base ÷ dRate because there is no header amount to match
                                // against.
                                decimal dNewBaseCurrency = Convert.ToDecimal(DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal((Convert.ToDecimal(fgAdjustment.GetText(RowIndex, "mAAIDInvoiceCurrency")) * (fgAdjustment.GetText(RowIndex, "mBAIDConversionRate") == null ? 1 : Convert.ToDecimal(fgAdjustment.GetText(RowIndex, "mBAIDConversionRate")))), 4));
                                fgAdjustment.SetCellText(RowIndex, "mAAIDBaseCurrency", dNewBaseCurrency);
                                fgAdjustment.SetCellText(RowIndex, "mNativeCurrency", Convert.ToDecimal(DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal(dNewBaseCurrency / this.m_objBillFilter.dRate, m_TransactionCurrency.GeneralRoundOff, (Common.DataStructs.RoundingType)m_TransactionCurrency.RoundingType, m_TransactionCurrency.NoofDecimals)));
                                this.m_lstPendingBills[RowIndex].mAAIDBaseCurrency = Convert.ToDecimal(DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal(dNewBaseCurrency));
                                this.m_lstPendingBills[RowIndex].mNativeCurrency = Convert.ToDecimal(DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal((dNewBaseCurrency / this.m_objBillFilter.dRate), m_TransactionCurrency.GeneralRoundOff, (Common.DataStructs.RoundingType)m_TransactionCurrency.RoundingType, m_TransactionCurrency.NoofDecimals));
                            }
                        }
                        else
                        {
                            FMessageBox.Show(GlobalPref.GetResourceValueResx("Adjustment Amount Cannot Be Greater Than Available Adjustment Amount"), this.Title, MessageBoxButton.OK, MessageBoxImage.Hand);
                            fgAdjustment.SetCellText(RowIndex, "mAAIDBaseCurrency", 0);
                            fgAdjustment.SetCellText(RowIndex, "mNativeCurrency", 0);
                            fgAdjustment.SetCellText(RowIndex, "mAAIDInvoiceCurrency", 0);
                            fgAdjustment.SetCellText(RowIndex, "colSelect", 0);
                            this.m_lstPendingBills[RowIndex].mAAIDBaseCurrency = 0;
                            this.m_lstPendingBills[RowIndex].mNativeCurrency = 0;
                            this.m_lstPendingBills[RowIndex].mAAIDInvoiceCurrency = 0;
                            this.m_lstPendingBills[RowIndex].Select = false;
                        }
                    }
                    // Renaming the column routes this edit into the mAAIDBaseCurrency branch
                    // below, which runs the availability checks and the discount and
                    // exchange-difference steps. The totals step near the end also tests
                    // ColumnName.
                    ColumnName = "mAAIDBaseCurrency";
                }
                else if (ColumnName == "mAAdIDInvoiceCurrency")
                {
                    // Advance adjustment entered in invoice currency, converted to base by
                    // multiplying by mBAIDConversionRate (a null cell counts as 1) with no
                    // formatting at this point. Example: 80 × 1.5 = 120.
                    decimal dRFBase = Convert.ToDecimal(fgAdjustment.GetText(RowIndex, "mAAdIDInvoiceCurrency")) * (fgAdjustment.GetText(RowIndex, "mBAIDConversionRate") == null ? 1 : Convert.ToDecimal(fgAdjustment.GetText(RowIndex, "mBAIDConversionRate")));
                    // For an advance edit in invoice currency, the row's advance base value is set
                    // to the converted amount, and its native and invoice values are cleared, in
                    // both grid and list before the base-column branch below runs. That branch
                    // therefore works from the converted base amount.
                    fgAdjustment.SetCellText(RowIndex, "mAAdIDBaseCurrency", dRFBase);
                    fgAdjustment.SetCellText(RowIndex, "mNativeCurrency", 0);
                    fgAdjustment.SetCellText(RowIndex, "mAAdIDInvoiceCurrency", 0);
                    ColumnName = "mAAdIDBaseCurrency";

                    m_lstPendingBills[RowIndex].mAAdIDBaseCurrency = dRFBase;
                    m_lstPendingBills[RowIndex].mNativeCurrency = 0;
                    m_lstPendingBills[RowIndex].mAAdIDInvoiceCurrency = 0;
                }
                // Bill adjustment in base currency, either typed directly or reached from the
                // invoice-currency edit above. The order is the per-row availability check, then
                // the total check, then conversion, discount, exchange difference and local
                // currency.
                if (ColumnName == "mAAIDBaseCurrency")
                {
                    // The per-row limit depends on bMaintainInInvoiceCurrency. In invoice terms
                    // the adjusted invoice amount is compared with mBATDBillCurrency; otherwise
                    // the adjusted base amount is compared with mBAIDInvoiceCurrency. On failure
                    // the grid cells of row m_iPickAmountControl and the list entry at RowIndex
                    // are zeroed and totals refreshed, and processing continues with the zeroed
                    // values.
                    if (bMaintainInInvoiceCurrency)
                    {
                        if (Convert.ToDecimal(fgAdjustment.GetText(m_iPickAmountControl, "mAAIDInvoiceCurrency")) > Convert.ToDecimal(fgAdjustment.GetText(m_iPickAmountControl, "mBATDBillCurrency")))
                        {
                            FMessageBox.Show(GlobalPref.GetResourceValueResx("Adjustment Amount Cannot Be Greater Than Available Adjustment Amount"), this.Title, MessageBoxButton.OK, MessageBoxImage.Hand);
                            fgAdjustment.SetCellText(m_iPickAmountControl, "mAAIDBaseCurrency", 0);
                            fgAdjustment.SetCellText(m_iPickAmountControl, "mAAIDInvoiceCurrency", 0);
                            fgAdjustment.SetCellText(m_iPickAmountControl, "mAAIDLocalCurrency", 0);
                            fgAdjustment.SetCellText(m_iPickAmountControl, "mLocalExchangeDiff", 0);
                            fgAdjustment.SetCellText(m_iPickAmountControl, "mExchangeDifference", 0);
                            fgAdjustment.SetCellText(m_iPickAmountControl, "colSelect", 0);
                            fgAdjustment.SetCellText(m_iPickAmountControl, "dDiscountAmount", 0);
                            fgAdjustment.SetCellText(m_iPickAmountControl, "dDiscountAmountTC", 0);
                            fgAdjustment.SetCellText(RowIndex, "mNativeCurrency", 0);

                            m_lstPendingBills[RowIndex].mAAIDBaseCurrency = 0;
                            m_lstPendingBills[RowIndex].mAAIDInvoiceCurrency = 0;
                            m_lstPendingBills[RowIndex].mAAIDLocalCurrency = 0;
                            m_lstPendingBills[RowIndex].mLocalExchangeDiff = 0;
                            m_lstPendingBills[RowIndex].mExchangeDifference = 0;
                            m_lstPendingBills[RowIndex].Select = false;
                            m_lstPendingBills[RowIndex].dDiscountAmount = 0;
                            m_lstPendingBills[RowIndex].dDiscountAmountTC = 0;
                            m_lstPendingBills[RowIndex].mNativeCurrency = 0;
                            // Totals are refreshed before the GetTotal reads in the total check
                            // just below.
                            fgAdjustment.RefreshTotals();
                        }
                    }
                    else
                    {
                        if (Convert.ToDecimal(fgAdjustment.GetText(m_iPickAmountControl, "mAAIDBaseCurrency")) > Convert.ToDecimal(fgAdjustment.GetText(m_iPickAmountControl, "mBAIDInvoiceCurrency")))
                        {
                            FMessageBox.Show(GlobalPref.GetResourceValueResx("Adjustment Amount Cannot Be Greater Than Available Adjustment Amount"), this.Title, MessageBoxButton.OK, MessageBoxImage.Hand);
                            fgAdjustment.SetCellText(m_iPickAmountControl, "mAAIDBaseCurrency", 0);
                            fgAdjustment.SetCellText(m_iPickAmountControl, "mAAIDInvoiceCurrency", 0);
                            fgAdjustment.SetCellText(m_iPickAmountControl, "mAAIDLocalCurrency", 0);
                            fgAdjustment.SetCellText(m_iPickAmountControl, "mLocalExchangeDiff", 0);
                            fgAdjustment.SetCellText(m_iPickAmountControl, "mExchangeDifference", 0);
                            fgAdjustment.SetCellText(m_iPickAmountControl, "colSelect", 0);
                            fgAdjustment.SetCellText(m_iPickAmountControl, "dDiscountAmount", 0);
                            fgAdjustment.SetCellText(m_iPickAmountControl, "dDiscountAmountTC", 0);
                            fgAdjustment.SetCellText(RowIndex, "mNativeCurrency", 0);

                            m_lstPendingBills[RowIndex].mAAIDBaseCurrency = 0;
                            m_lstPendingBills[RowIndex].mAAIDInvoiceCurrency = 0;
                            m_lstPendingBills[RowIndex].mAAIDLocalCurrency = 0;
                            m_lstPendingBills[RowIndex].mLocalExchangeDiff = 0;
                            m_lstPendingBills[RowIndex].mExchangeDifference = 0;
                            m_lstPendingBills[RowIndex].Select = false;
                            m_lstPendingBills[RowIndex].dDiscountAmount = 0;
                            m_lstPendingBills[RowIndex].dDiscountAmountTC = 0;
                            m_lstPendingBills[RowIndex].mNativeCurrency = 0;
                            fgAdjustment.RefreshTotals();
                        }
                    }

                    // The total check is skipped entirely when the header base amount is 0.
                    // Otherwise the grid total of mAAIDBaseCurrency may exceed neither txtNewref
                    // plus the total of mBAIDInvoiceCurrency nor the header base amount. Example:
                    // header 500, other rows 300, this row 250 gives a total of 550 > 500, so the
                    // row is zeroed. Rows that pass go on to conversion only when
                    // !m_bBaseCurrencyOnly or bMaintainInInvoiceCurrency; otherwise the simpler
                    // base-only path runs.
                    if ((Convert.ToDecimal(fgAdjustment.GetTotal("mAAIDBaseCurrency")) > Convert.ToDecimal(txtNewref.Text) + Convert.ToDecimal(fgAdjustment.GetTotal("mBAIDInvoiceCurrency")) || Convert.ToDecimal(fgAdjustment.GetTotal("mAAIDBaseCurrency")) > Convert.ToDecimal(tbAmountToAdjustInBaseCurrencyValue.Text)) && Convert.ToDecimal(tbAmountToAdjustInBaseCurrencyValue.Text) != 0)
                    {
                        FMessageBox.Show(GlobalPref.GetResourceValueResx("msgTotalAdjustmentAmountCannotBeGreaterThanAvailableAdjustmentAmount"), this.Title, MessageBoxButton.OK, MessageBoxImage.Hand);
                        // Every amount, discount and exchange cell of the row is reset and the row
                        // unticked, then the list entry is cleared to match.
                        fgAdjustment.SetCellText(RowIndex, ColumnName, 0);
                        fgAdjustment.SetCellText(RowIndex, "mAAIDInvoiceCurrency", 0);
                        fgAdjustment.SetCellText(RowIndex, "mAAIDBaseCurrency", 0);
                        fgAdjustment.SetCellText(RowIndex, "mAAIDLocalCurrency", 0);
                        fgAdjustment.SetCellText(RowIndex, "mLocalExchangeDiff", 0);
                        fgAdjustment.SetCellText(RowIndex, "mExchangeDifference", 0);
                        fgAdjustment.SetCellText(RowIndex, "colSelect", 0);
                        fgAdjustment.SetCellText(RowIndex, "dDiscountAmount", 0);
                        fgAdjustment.SetCellText(RowIndex, "dDiscountAmountTC", 0);
                        fgAdjustment.SetCellText(RowIndex, "mNativeCurrency", 0);
                        fgAdjustment.SetCellText(RowIndex, "colSelect", 0);
                        m_lstPendingBills[RowIndex].mAAIDBaseCurrency = 0;
                        m_lstPendingBills[RowIndex].mAAIDInvoiceCurrency = 0;
                        m_lstPendingBills[RowIndex].mAAIDLocalCurrency = 0;
                        m_lstPendingBills[RowIndex].mLocalExchangeDiff = 0;
                        m_lstPendingBills[RowIndex].mExchangeDifference = 0;
                        m_lstPendingBills[RowIndex].Select = false;
                        m_lstPendingBills[RowIndex].dDiscountAmount = 0;
                        m_lstPendingBills[RowIndex].dDiscountAmountTC = 0;
                        m_lstPendingBills[RowIndex].mNativeCurrency = 0;
                    }
                    else if (!m_bBaseCurrencyOnly || bMaintainInInvoiceCurrency)
                    {
                        // For an advance reference,
                        // CheckAdjustmentAmountWithBreakupAmount(RowIndex) returning false shows
                        // the total-limit message and zeroes the row in grid and list. Execution
                        // then carries on into the conversion steps, which work from the zeroed
                        // cells.
                        if (this.m_objReferenceType == ReferenceType.Advance && !CheckAdjustmentAmountWithBreakupAmount(RowIndex))
                        {
                            FMessageBox.Show(GlobalPref.GetResourceValueResx("msgTotalAdjustmentAmountCannotBeGreaterThanAvailableAdjustmentAmount"), this.Title, MessageBoxButton.OK, MessageBoxImage.Hand);
                            fgAdjustment.SetCellText(RowIndex, "mAAIDBaseCurrency", 0);
                            fgAdjustment.SetCellText(m_iPickAmountControl, "dDiscountAmount", 0);
                            fgAdjustment.SetCellText(m_iPickAmountControl, "dDiscountAmountTC", 0);
                            fgAdjustment.SetCellText(RowIndex, "mAAIDInvoiceCurrency", 0);
                            fgAdjustment.SetCellText(RowIndex, "mAAIDLocalCurrency", 0);
                            fgAdjustment.SetCellText(RowIndex, "mLocalExchangeDiff", 0);
                            fgAdjustment.SetCellText(RowIndex, "mExchangeDifference", 0);
                            fgAdjustment.SetCellText(RowIndex, "mNativeCurrency", 0);
                            fgAdjustment.SetCellText(RowIndex, "colSelect", 0);
                            fgAdjustment.SetCellText(RowIndex, "dDiscountAmount", 0);
                            fgAdjustment.SetCellText(RowIndex, "dDiscountAmountTC", 0);
                            m_lstPendingBills[RowIndex].mAAIDBaseCurrency = 0;
                            m_lstPendingBills[RowIndex].mAAIDInvoiceCurrency = 0;
                            m_lstPendingBills[RowIndex].mAAIDLocalCurrency = 0;
                            m_lstPendingBills[RowIndex].mLocalExchangeDiff = 0;
                            m_lstPendingBills[RowIndex].mExchangeDifference = 0;
                            m_lstPendingBills[RowIndex].Select = false;
                            m_lstPendingBills[RowIndex].dDiscountAmount = 0;
                            m_lstPendingBills[RowIndex].dDiscountAmountTC = 0;
                            m_lstPendingBills[RowIndex].mNativeCurrency = 0;
                        }

                        // dResultValue carries the bill-currency amount into the discount step
                        // below, and dResult is reused later for the exchange difference.
                        decimal dResultValue = 0;
                        decimal dExchangeRate;
                        decimal dResult;
                        // In invoice terms the conversion depends on the row's currency. It takes
                        // one of three paths: the same currency as the filter, direct conversion,
                        // or conversion at the row's rate.
                        if (bMaintainInInvoiceCurrency)
                        {
                            // iCurrencyId is read from grid row m_iPickAmountControl. When it
                            // equals the filter's currency, the invoice amount is also the native
                            // amount, and base is invoice × mBAIDConversionRate. Example: 100 at
                            // rate 3 gives base 300 and native 100.
                            int iCurrencyId = Convert.ToInt32(fgAdjustment.GetText(m_iPickAmountControl, "iCurrencyId"));
                            if (m_objBillFilter.iCurrencyId == iCurrencyId)
                            {
                                dResultValue = Convert.ToDecimal(fgAdjustment.GetText(RowIndex, "mAAIDInvoiceCurrency"));
                                fgAdjustment.SetCellText(RowIndex, "mAAIDBaseCurrency", Convert.ToDecimal(DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal(dResultValue * (fgAdjustment.GetText(RowIndex, "mBAIDConversionRate") == null ? 1 : Convert.ToDecimal(fgAdjustment.GetText(RowIndex, "mBAIDConversionRate"))))));
                                dResultValue = Convert.ToDecimal(fgAdjustment.GetText(RowIndex, "mAAIDInvoiceCurrency"));
                                fgAdjustment.SetCellText(RowIndex, "mNativeCurrency", dResultValue);
                                // The base cell is parsed back from the grid for the list, so grid
                                // and list hold the same formatted base value.
                                this.m_lstPendingBills[RowIndex].mAAIDBaseCurrency = Convert.ToDecimal(fgAdjustment.GetText(RowIndex, "mAAIDBaseCurrency"));
                                this.m_lstPendingBills[RowIndex].mNativeCurrency = Convert.ToDecimal(DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal(dResultValue, m_TransactionCurrency.GeneralRoundOff, (Common.DataStructs.RoundingType)m_TransactionCurrency.RoundingType, m_TransactionCurrency.NoofDecimals));
                            }
                            else if (bDirectConversion)
                            {
                                // Direct conversion: the invoice amount is formatted with the
                                // bill's settings and written back to the grid. Native is that
                                // amount × mNativeExchangeRate, formatted with transaction
                                // settings, and base is native × dRate. Example: 100 × 0.8 = 80
                                // native, and 80 × 1.25 = 100 base. A zero base unticks the row.
                                dExchangeRate = 0;
                                dExchangeRate = m_lstPendingBills[RowIndex].mNativeExchangeRate;
                                decimal dAdjustmentAmountInBillCurrency = Convert.ToDecimal(DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal(Convert.ToDecimal(fgAdjustment.GetText(RowIndex, "mAAIDInvoiceCurrency")), m_lstPendingBills[RowIndex].dGeneralRoundOff, (Common.DataStructs.RoundingType)m_lstPendingBills[RowIndex].iRoundingType, m_lstPendingBills[RowIndex].iNoOfDecimals));
                                decimal dNativeCurrency = Convert.ToDecimal(DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal(dAdjustmentAmountInBillCurrency * dExchangeRate, m_TransactionCurrency.GeneralRoundOff, (Common.DataStructs.RoundingType)m_TransactionCurrency.RoundingType, m_TransactionCurrency.NoofDecimals));
                                dResult = dNativeCurrency * m_objBillFilter.dRate;
                                if (dResult == 0)
                                {
                                    fgAdjustment.SetCellText(RowIndex, "colSelect", 0);
                                    this.m_lstPendingBills[RowIndex].Select = false;
                                }
                                fgAdjustment.SetCellText(RowIndex, "mAAIDInvoiceCurrency", dAdjustmentAmountInBillCurrency);
                                fgAdjustment.SetCellText(RowIndex, "mAAIDBaseCurrency", dResult);
                                fgAdjustment.SetCellText(RowIndex, "mNativeCurrency", dNativeCurrency);
                                this.m_lstPendingBills[RowIndex].mAAIDBaseCurrency = Convert.ToDecimal(fgAdjustment.GetText(RowIndex, "mAAIDBaseCurrency"));
                                this.m_lstPendingBills[RowIndex].mNativeCurrency = Convert.ToDecimal(DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal(dNativeCurrency, m_TransactionCurrency.GeneralRoundOff, (Common.DataStructs.RoundingType)m_TransactionCurrency.RoundingType, m_TransactionCurrency.NoofDecimals));
                            }
                            else
                            {
                                // Rate conversion: the invoice amount is formatted with the bill's
                                // settings, and base is that amount × mBAIDConversionRate (a null
                                // cell counts as 1) with no further formatting. Native is derived
                                // from base as in the invoice-currency edit, copying the header
                                // transaction-currency amount when base equals the header amount
                                // to adjust.
                                dResultValue = Convert.ToDecimal(DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal(Convert.ToDecimal(fgAdjustment.GetText(RowIndex, "mAAIDInvoiceCurrency")), (double)m_lstPendingBills[RowIndex].dGeneralRoundOff, (Common.DataStructs.RoundingType)m_lstPendingBills[RowIndex].iRoundingType, m_lstPendingBills[RowIndex].iNoOfDecimals));
                                fgAdjustment.SetCellText(RowIndex, "mAAIDInvoiceCurrency", dResultValue);
                                fgAdjustment.SetCellText(RowIndex, "mAAIDBaseCurrency", (dResultValue * (fgAdjustment.GetText(RowIndex, "mBAIDConversionRate") == null ? 1 : Convert.ToDecimal(fgAdjustment.GetText(RowIndex, "mBAIDConversionRate")))));
                                // dNewBaseCurrency is read back from the grid, so native is
                                // derived from the value the grid actually stored.
                                decimal dNewBaseCurrency = Convert.ToDecimal(fgAdjustment.GetText(RowIndex, "mAAIDBaseCurrency"));
                                decimal dNativeCurrency = Convert.ToDecimal(DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal(((Convert.ToDecimal(txtblkAmounttobeadjust.Text) == dNewBaseCurrency) ? Convert.ToDecimal(txtblkAmounttobeadjustTranCurr.Text) : dNewBaseCurrency / m_objBillFilter.dRate), m_TransactionCurrency.GeneralRoundOff, (Common.DataStructs.RoundingType)m_TransactionCurrency.RoundingType, m_TransactionCurrency.NoofDecimals));
                                fgAdjustment.SetCellText(RowIndex, "mNativeCurrency", dNativeCurrency);
                                this.m_lstPendingBills[RowIndex].mAAIDBaseCurrency = Convert.ToDecimal(fgAdjustment.GetText(RowIndex, "mAAIDBaseCurrency"));
                                this.m_lstPendingBills[RowIndex].mNativeCurrency = Convert.ToDecimal(DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal(dNativeCurrency, m_TransactionCurrency.GeneralRoundOff, (Common.DataStructs.RoundingType)m_TransactionCurrency.RoundingType, m_TransactionCurrency.NoofDecimals));
                            }
                        }
                        else
                        {
                            // Base terms: the invoice amount is base ÷ mBAIDConversionRate (a null
                            // cell counts as 1), formatted with the bill's settings, and native is
                            // base ÷ dRate with transaction settings. Example: base 300 at rate
                            // 1.5 gives invoice 200, and dRate 3 gives native 100. A rate cell
                            // holding 0 throws DivideByZeroException, which the catch reports.
                            dResultValue = Convert.ToDecimal(DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal(Convert.ToDecimal(fgAdjustment.GetText(RowIndex, "mAAIDBaseCurrency")) / (fgAdjustment.GetText(RowIndex, "mBAIDConversionRate") == null ? 1 : Convert.ToDecimal(fgAdjustment.GetText(RowIndex, "mBAIDConversionRate"))), (double)m_lstPendingBills[RowIndex].dGeneralRoundOff, (Common.DataStructs.RoundingType)m_lstPendingBills[RowIndex].iRoundingType, m_lstPendingBills[RowIndex].iNoOfDecimals));
                            fgAdjustment.SetCellText(RowIndex, "mAAIDInvoiceCurrency", dResultValue);
                            fgAdjustment.SetCellText(RowIndex, "mNativeCurrency", Convert.ToDecimal(DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal(Convert.ToDecimal(fgAdjustment.GetText(RowIndex, "mAAIDBaseCurrency")) / m_objBillFilter.dRate, m_TransactionCurrency.GeneralRoundOff, (Common.DataStructs.RoundingType)m_TransactionCurrency.RoundingType, m_TransactionCurrency.NoofDecimals)));
                            this.m_lstPendingBills[RowIndex].mAAIDInvoiceCurrency = Convert.ToDecimal(DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal(dResultValue, m_lstPendingBills[RowIndex].dGeneralRoundOff, (Common.DataStructs.RoundingType)m_lstPendingBills[RowIndex].iRoundingType, m_lstPendingBills[RowIndex].iNoOfDecimals));
                            this.m_lstPendingBills[RowIndex].mNativeCurrency = Convert.ToDecimal(fgAdjustment.GetText(RowIndex, "mNativeCurrency"));
                        }
                        // A discount applies only when the bill carries a discount percentage.
                        // mBAIDInvoiceCurrency is the pending amount, which is compared with the
                        // adjusted amount held in dResultValue.
                        decimal dPendingAmount = Convert.ToDecimal(fgAdjustment.GetText(RowIndex, "mBAIDInvoiceCurrency"));
                        if (m_lstPendingBills[RowIndex].dDiscountPercentage > 0)
                        {
                            // Without partial-payment discount, the full dActualDiscountAmount is
                            // granted only when the adjustment clears the whole pending amount. A
                            // partial adjustment leaves the discount fields as they were.
                            if (!bApplyDiscountForPartialPayment)
                            {
                                if (dPendingAmount == Convert.ToDecimal(DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal(dResultValue)))
                                {
                                    this.m_lstPendingBills[RowIndex].dDiscountAmount = Convert.ToDecimal(DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal(this.m_lstPendingBills[RowIndex].dActualDiscountAmount));
                                    this.m_lstPendingBills[RowIndex].dDiscountAmountTC = Convert.ToDecimal(DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal(this.m_lstPendingBills[RowIndex].dActualDiscountAmountTC, this.m_lstPendingBills[RowIndex].dGeneralRoundOff, (Common.DataStructs.RoundingType)this.m_lstPendingBills[RowIndex].iRoundingType, this.m_lstPendingBills[RowIndex].iNoOfDecimals));
                                    fgAdjustment.SetCellText(RowIndex, m_dDiscountAmountIndex, m_lstPendingBills[RowIndex].dActualDiscountAmount, false);
                                    fgAdjustment.SetCellText(RowIndex, m_dDiscountAmountTCIndex, m_lstPendingBills[RowIndex].dActualDiscountAmountTC, false);
                                }
                            }
                            else
                            {
                                // With partial-payment discount, the discount is scaled to the
                                // share being paid. The base discount is adjusted base × actual
                                // discount ÷ mBATDBaseCurrency, and the TC discount uses the
                                // invoice amount over mBATDBillCurrency. Example: an actual
                                // discount of 20 on a 1000 bill with 250 paid gives 5. A zero bill
                                // total throws DivideByZeroException.
                                m_lstPendingBills[RowIndex].dDiscountAmount = Convert.ToDecimal(DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal(m_lstPendingBills[RowIndex].mAAIDBaseCurrency * m_lstPendingBills[RowIndex].dActualDiscountAmount / Convert.ToDecimal(m_lstPendingBills[RowIndex].mBATDBaseCurrency)));
                                m_lstPendingBills[RowIndex].dDiscountAmountTC = Convert.ToDecimal(DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal(m_lstPendingBills[RowIndex].mAAIDInvoiceCurrency * m_lstPendingBills[RowIndex].dActualDiscountAmountTC / Convert.ToDecimal(m_lstPendingBills[RowIndex].mBATDBillCurrency)));
                                fgAdjustment.SetCellText(RowIndex, m_dDiscountAmountIndex, m_lstPendingBills[RowIndex].dDiscountAmount, false);
                                fgAdjustment.SetCellText(RowIndex, m_dDiscountAmountTCIndex, m_lstPendingBills[RowIndex].dDiscountAmountTC, false);
                            }
                        }
                        else
                        {
                            // No discount percentage forces both discount fields to 0 in list and
                            // grid, so a discount from an earlier edit does not linger.
                            m_lstPendingBills[RowIndex].dDiscountAmount = 0;
                            m_lstPendingBills[RowIndex].dDiscountAmountTC = 0;
                            fgAdjustment.SetCellText(RowIndex, m_dDiscountAmountIndex, 0, false);
                            fgAdjustment.SetCellText(RowIndex, m_dDiscountAmountTCIndex, 0, false);
                        }

                        // The exchange difference is computed only in invoice terms. In base terms
                        // dResult stays 0, and a zero difference is written.
                        dResult = 0;
                        if (bMaintainInInvoiceCurrency)
                        {
                            // Full settlement in invoice terms: when the adjusted base equals the
                            // pending amount, the leftover is previous adjusted + adjusted base −
                            // OriginalAmount + discount. Its absolute value is added to the
                            // adjusted base and dResult is reset, so the gap goes into the
                            // adjustment instead of an exchange difference. Example: previous 0,
                            // adjusted 98, original 100 and discount 0 give −2, so base becomes
                            // 100 and the difference 0.
                            if (Convert.ToDecimal(fgAdjustment.GetText(RowIndex, "mAAIDBaseCurrency")) == Convert.ToDecimal(fgAdjustment.GetText(RowIndex, "mBAIDInvoiceCurrency")))
                            {
                                dResult = Convert.ToDecimal(fgAdjustment.GetText(RowIndex, "dPreviousAdjustedAmount")) + Convert.ToDecimal(fgAdjustment.GetText(RowIndex, "mAAIDBaseCurrency")) - Convert.ToDecimal(fgAdjustment.GetText(RowIndex, "OriginalAmount")) + Convert.ToDecimal(fgAdjustment.GetText(RowIndex, "dDiscountAmount"));
                                decimal dAdjBaseAmt = Convert.ToDecimal(fgAdjustment.GetText(RowIndex, "mAAIDBaseCurrency"));
                                dAdjBaseAmt = dAdjBaseAmt + Math.Abs(dResult);
                                fgAdjustment.SetCellText(RowIndex, "mAAIDBaseCurrency", dAdjBaseAmt);
                                this.m_lstPendingBills[RowIndex].mAAIDBaseCurrency = Convert.ToDecimal(fgAdjustment.GetText(RowIndex, "mAAIDBaseCurrency"));
                                dResult = 0;
                            }
                            else if (bDirectConversion)
                            {
                                // Direct conversion: the difference is native × dRate, formatted
                                // with transaction settings, less invoice × mBAIDConversionRate.
                                // Both amounts come from list entry m_iPickAmountControl, and the
                                // rate from grid row RowIndex.
                                decimal dNativeFEDirect = 0;
                                dNativeFEDirect = m_lstPendingBills[m_iPickAmountControl].mAAIDInvoiceCurrency * Convert.ToDecimal(fgAdjustment.GetText(RowIndex, "mBAIDConversionRate"));
                                dResult = Convert.ToDecimal(DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal((m_lstPendingBills[m_iPickAmountControl].mNativeCurrency * m_objBillFilter.dRate), m_TransactionCurrency.GeneralRoundOff, (Common.DataStructs.RoundingType)m_TransactionCurrency.RoundingType, m_TransactionCurrency.NoofDecimals)) - dNativeFEDirect;
                            }
                            else
                            {
                                // Otherwise the difference is the gap between the current rate
                                // mBAIDConversionRate and the bill rate mBATDConversionRate, times
                                // the invoice amount. Example: (1.10 − 1.05) × 1000 = 50.
                                dResult = (Convert.ToDecimal(fgAdjustment.GetText(RowIndex, "mBAIDConversionRate")) - Convert.ToDecimal(fgAdjustment.GetText(RowIndex, "mBATDConversionRate"))) * Convert.ToDecimal(fgAdjustment.GetText(RowIndex, "mAAIDInvoiceCurrency"));
                            }
                        }
                        // The sign follows m_bPositiveAmount: the difference is stored as is when
                        // it is true and negated when it is false, so 50 becomes −50.
                        fgAdjustment.SetCellText(RowIndex, "mExchangeDifference", dResult * (m_bPositiveAmount ? 1 : -1));
                        this.m_lstPendingBills[RowIndex].mExchangeDifference = Convert.ToDecimal(DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal(dResult * (m_bPositiveAmount ? 1 : -1)));

                        // Local currency is filled only when bUseLocalCurrency is set and
                        // m_iFATagId is positive. The local amount is invoice ×
                        // mBAIDLocalConversionRate (a null cell counts as 1), formatted with the
                        // row's local settings. The local difference is (mBAIDLocalConversionRate
                        // − mBATDLocalConversionRate) × invoice, signed like the main difference.
                        // Example: (0.52 − 0.50) × 1000 = 20.
                        if (bUseLocalCurrency && m_iFATagId > 0)
                        {
                            decimal dAdjLocalCurrency = Convert.ToDecimal(fgAdjustment.GetText(RowIndex, "mAAIDInvoiceCurrency")) * (fgAdjustment.GetText(RowIndex, "mBAIDLocalConversionRate") == null ? 1 : Convert.ToDecimal(fgAdjustment.GetText(RowIndex, "mBAIDLocalConversionRate")));
                            fgAdjustment.SetCellText(RowIndex, "mAAIDLocalCurrency", Convert.ToDecimal(DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal(dAdjLocalCurrency, m_lstPendingBills[RowIndex].dLocalGeneralRoundOff, (Common.DataStructs.RoundingType)m_lstPendingBills[RowIndex].iLocalRoundingType, m_lstPendingBills[RowIndex].iLocalNoOfDecimals)));
                            decimal dLocalExchangeDiff = (Convert.ToDecimal(fgAdjustment.GetText(RowIndex, "mBAIDLocalConversionRate")) - Convert.ToDecimal(fgAdjustment.GetText(RowIndex, "mBATDLocalConversionRate"))) * Convert.ToDecimal(fgAdjustment.GetText(RowIndex, "mAAIDInvoiceCurrency"));
                            fgAdjustment.SetCellText(RowIndex, "mLocalExchangeDiff", dLocalExchangeDiff * (m_bPositiveAmount ? 1 : -1));
                            this.m_lstPendingBills[RowIndex].mAAIDLocalCurrency = Convert.ToDecimal(DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal(dAdjLocalCurrency, m_lstPendingBills[RowIndex].dLocalGeneralRoundOff, (Common.DataStructs.RoundingType)m_lstPendingBills[RowIndex].iLocalRoundingType, m_lstPendingBills[RowIndex].iLocalNoOfDecimals));
                            this.m_lstPendingBills[RowIndex].mLocalExchangeDiff = Convert.ToDecimal(DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal(dLocalExchangeDiff * (m_bPositiveAmount ? 1 : -1)));
                        }
                    }
                    else
                    {
                        // Base-only path: the invoice amount is taken as equal to the base amount
                        // with no rate applied, and native is base ÷ dRate. Example: base 400 with
                        // dRate 4 gives invoice 400 and native 100. The grid gets native
                        // unformatted, while the list gets it formatted with transaction settings.
                        decimal dResultValue = Convert.ToDecimal(fgAdjustment.GetText(RowIndex, "mAAIDBaseCurrency"));
                        fgAdjustment.SetCellText(RowIndex, "mAAIDInvoiceCurrency", dResultValue);
                        this.m_lstPendingBills[RowIndex].mAAIDInvoiceCurrency = Convert.ToDecimal(DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal(dResultValue, m_lstPendingBills[RowIndex].dGeneralRoundOff, (Common.DataStructs.RoundingType)m_lstPendingBills[RowIndex].iRoundingType, m_lstPendingBills[RowIndex].iNoOfDecimals));
                        decimal dPendingAmount = Convert.ToDecimal(fgAdjustment.GetText(RowIndex, "mBAIDInvoiceCurrency"));
                        fgAdjustment.SetCellText(RowIndex, "mNativeCurrency", (Convert.ToDecimal(fgAdjustment.GetText(RowIndex, "mAAIDBaseCurrency")) / m_objBillFilter.dRate));
                        this.m_lstPendingBills[RowIndex].mNativeCurrency = Convert.ToDecimal(DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal((Convert.ToDecimal(fgAdjustment.GetText(RowIndex, "mAAIDBaseCurrency")) / m_objBillFilter.dRate), m_TransactionCurrency.GeneralRoundOff, (Common.DataStructs.RoundingType)m_TransactionCurrency.RoundingType, m_TransactionCurrency.NoofDecimals));

                        // The full discount is granted only when the adjustment, formatted with
                        // the bill's settings, equals the pending amount, and any partial
                        // adjustment clears both discount fields. The actual discount is read from
                        // grid row m_iPickAmountControl.
                        if (dPendingAmount == Convert.ToDecimal(DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal(dResultValue, m_lstPendingBills[RowIndex].dGeneralRoundOff, (Common.DataStructs.RoundingType)m_lstPendingBills[RowIndex].iRoundingType, m_lstPendingBills[RowIndex].iNoOfDecimals)))
                        {
                            fgAdjustment.SetCellText(RowIndex, "dDiscountAmount", (fgAdjustment.GetText(m_iPickAmountControl, "dActualDiscountAmount")));
                            fgAdjustment.SetCellText(RowIndex, "dDiscountAmountTC", (fgAdjustment.GetText(m_iPickAmountControl, "dActualDiscountAmountTC")));
                            this.m_lstPendingBills[RowIndex].dDiscountAmount = Convert.ToDecimal(fgAdjustment.GetText(m_iPickAmountControl, "dActualDiscountAmount"));
                            this.m_lstPendingBills[RowIndex].dDiscountAmountTC = Convert.ToDecimal(fgAdjustment.GetText(m_iPickAmountControl, "dActualDiscountAmountTC"));
                        }
                        else
                        {
                            fgAdjustment.SetCellText(RowIndex, "dDiscountAmount", 0);
                            fgAdjustment.SetCellText(RowIndex, "dDiscountAmountTC", 0);
                            this.m_lstPendingBills[RowIndex].dDiscountAmount = 0;
                            this.m_lstPendingBills[RowIndex].dDiscountAmountTC = 0;

                        }

                        // This path has no exchange difference. The local amount is the base
                        // amount formatted with the row's local settings, not a converted value.
                        fgAdjustment.SetCellText(RowIndex, "mExchangeDifference", 0);
                        fgAdjustment.SetCellText(RowIndex, "mAAIDLocalCurrency", Convert.ToDecimal(DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal(dResultValue, m_lstPendingBills[RowIndex].dLocalGeneralRoundOff, (Common.DataStructs.RoundingType)m_lstPendingBills[RowIndex].iLocalRoundingType, m_lstPendingBills[RowIndex].iLocalNoOfDecimals)));
                        fgAdjustment.SetCellText(RowIndex, "mLocalExchangeDiff", 0);

                        this.m_lstPendingBills[RowIndex].mExchangeDifference = 0;
                        this.m_lstPendingBills[RowIndex].mAAIDLocalCurrency = Convert.ToDecimal(DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal(dResultValue, m_lstPendingBills[RowIndex].dLocalGeneralRoundOff, (Common.DataStructs.RoundingType)m_lstPendingBills[RowIndex].iLocalRoundingType, m_lstPendingBills[RowIndex].iLocalNoOfDecimals));
                        this.m_lstPendingBills[RowIndex].mLocalExchangeDiff = 0;
                    }
                }
                else if (ColumnName == "mAAdIDBaseCurrency")
                {
                    // Advance adjustment in base currency. The row limit compares the advance base
                    // of grid row m_iPickAmountControl with its mBAIDInvoiceCurrency. On failure
                    // only the advance base is zeroed and totals refreshed before the total check.
                    if (Convert.ToDecimal(fgAdjustment.GetText(m_iPickAmountControl, "mAAdIDBaseCurrency")) > Convert.ToDecimal(fgAdjustment.GetText(m_iPickAmountControl, "mBAIDInvoiceCurrency")))
                    {
                        FMessageBox.Show(GlobalPref.GetResourceValueResx("Adjustment Amount Cannot Be Greater Than Available Adjustment Amount"), this.Title, MessageBoxButton.OK, MessageBoxImage.Hand);
                        fgAdjustment.SetCellText(m_iPickAmountControl, "mAAdIDBaseCurrency", 0);
                        m_lstPendingBills[RowIndex].mAAdIDBaseCurrency = 0;
                        fgAdjustment.RefreshTotals();
                    }
                    // All advance adjustments together may not exceed the new reference amount
                    // less what is already adjusted against it. Example: txtNewref 1000 and
                    // tbNewRefAmountAdjValue 300 with an advance total of 800 > 700 is rejected
                    // and the row cleared. Unlike the bill branch, this check has no zero-header
                    // exemption.
                    if (Convert.ToDecimal(fgAdjustment.GetTotal("mAAdIDBaseCurrency")) > (Convert.ToDecimal(txtNewref.Text) - Convert.ToDecimal(this.tbNewRefAmountAdjValue.Text)))
                    {
                        FMessageBox.Show(GlobalPref.GetResourceValueResx("msgTotalAdvanceAdjustmentAmountCannotBeMoreThanNewReferenceAmount"), this.Title, MessageBoxButton.OK, MessageBoxImage.Hand);
                        // Here ColumnName is mAAdIDBaseCurrency, so the first write clears the
                        // advance base cell. The other advance fields, discount, exchange values
                        // and selection are cleared in grid and list.
                        fgAdjustment.SetCellText(RowIndex, ColumnName, 0);
                        fgAdjustment.SetCellText(RowIndex, "mAAdIDInvoiceCurrency", 0);
                        fgAdjustment.SetCellText(RowIndex, "mAAdIDLocalCurrency", 0);
                        fgAdjustment.SetCellText(RowIndex, "mLocalExchangeDiff", 0);
                        fgAdjustment.SetCellText(RowIndex, "mExchangeDifference", 0);
                        fgAdjustment.SetCellText(RowIndex, "mNativeCurrency", 0);
                        fgAdjustment.SetCellText(RowIndex, "colSelect", 0);
                        fgAdjustment.SetCellText(RowIndex, "dDiscountAmount", 0);
                        fgAdjustment.SetCellText(RowIndex, "dDiscountAmountTC", 0);
                        m_lstPendingBills[RowIndex].mAAdIDInvoiceCurrency = 0;
                        m_lstPendingBills[RowIndex].mAAdIDLocalCurrency = 0;
                        m_lstPendingBills[RowIndex].mLocalExchangeDiff = 0;
                        m_lstPendingBills[RowIndex].mExchangeDifference = 0;
                        m_lstPendingBills[RowIndex].mNativeCurrency = 0;
                        m_lstPendingBills[RowIndex].dDiscountAmount = 0;
                        m_lstPendingBills[RowIndex].dDiscountAmountTC = 0;
                        m_lstPendingBills[RowIndex].Select = false;
                    }
                    else if (!m_bBaseCurrencyOnly || bMaintainInInvoiceCurrency)
                    {
                        // An advance reference with a breakup mismatch gets the same reset as the
                        // total check, and the conversion below still runs on the cleared cells.
                        if (this.m_objReferenceType == ReferenceType.Advance && !CheckAdjustmentAmountWithBreakupAmount(RowIndex))
                        {
                            FMessageBox.Show(GlobalPref.GetResourceValueResx("msgTotalAdvanceAdjustmentAmountCannotBeMoreThanNewReferenceAmount"), this.Title, MessageBoxButton.OK, MessageBoxImage.Hand);
                            fgAdjustment.SetCellText(RowIndex, ColumnName, 0);
                            fgAdjustment.SetCellText(RowIndex, "mAAdIDInvoiceCurrency", 0);
                            fgAdjustment.SetCellText(RowIndex, "mAAdIDLocalCurrency", 0);
                            fgAdjustment.SetCellText(RowIndex, "mLocalExchangeDiff", 0);
                            fgAdjustment.SetCellText(RowIndex, "mExchangeDifference", 0);
                            fgAdjustment.SetCellText(RowIndex, "mNativeCurrency", 0);
                            fgAdjustment.SetCellText(RowIndex, "colSelect", 0);
                            fgAdjustment.SetCellText(RowIndex, "dDiscountAmount", 0);
                            fgAdjustment.SetCellText(RowIndex, "dDiscountAmountTC", 0);
                            m_lstPendingBills[RowIndex].mAAdIDInvoiceCurrency = 0;
                            m_lstPendingBills[RowIndex].mAAdIDLocalCurrency = 0;
                            m_lstPendingBills[RowIndex].mLocalExchangeDiff = 0;
                            m_lstPendingBills[RowIndex].mExchangeDifference = 0;
                            m_lstPendingBills[RowIndex].mNativeCurrency = 0;
                            m_lstPendingBills[RowIndex].dDiscountAmount = 0;
                            m_lstPendingBills[RowIndex].dDiscountAmountTC = 0;
                            m_lstPendingBills[RowIndex].Select = false;
                        }

                        // The advance invoice amount is advance base ÷ mBAIDConversionRate (a null
                        // cell counts as 1) and stays unformatted in dResultValue, while grid and
                        // list get it formatted with the bill's settings. Native is base ÷ dRate.
                        // Example: base 150 at rate 1.5 gives 100 invoice, and dRate 3 gives 50
                        // native.
                        decimal dResultValue = Convert.ToDecimal(fgAdjustment.GetText(RowIndex, "mAAdIDBaseCurrency")) / (fgAdjustment.GetText(RowIndex, "mBAIDConversionRate") == null ? 1 : Convert.ToDecimal(fgAdjustment.GetText(RowIndex, "mBAIDConversionRate")));
                        fgAdjustment.SetCellText(RowIndex, "mAAdIDInvoiceCurrency", Convert.ToDecimal(DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal(dResultValue, m_lstPendingBills[RowIndex].dGeneralRoundOff, (Common.DataStructs.RoundingType)m_lstPendingBills[RowIndex].iRoundingType, m_lstPendingBills[RowIndex].iNoOfDecimals)));
                        this.m_lstPendingBills[RowIndex].mAAdIDInvoiceCurrency = Convert.ToDecimal(DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal(dResultValue, m_lstPendingBills[RowIndex].dGeneralRoundOff, (Common.DataStructs.RoundingType)m_lstPendingBills[RowIndex].iRoundingType, m_lstPendingBills[RowIndex].iNoOfDecimals));
                        fgAdjustment.SetCellText(RowIndex, "mNativeCurrency", DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal(Convert.ToDecimal(fgAdjustment.GetText(RowIndex, "mAAdIDBaseCurrency")) / m_objBillFilter.dRate, m_TransactionCurrency.GeneralRoundOff, (Common.DataStructs.RoundingType)m_TransactionCurrency.RoundingType, m_TransactionCurrency.NoofDecimals));
                        this.m_lstPendingBills[RowIndex].mNativeCurrency = Convert.ToDecimal(DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal(Convert.ToDecimal(fgAdjustment.GetText(RowIndex, "mAAdIDBaseCurrency")) / m_objBillFilter.dRate, m_TransactionCurrency.GeneralRoundOff, (Common.DataStructs.RoundingType)m_TransactionCurrency.RoundingType, m_TransactionCurrency.NoofDecimals));

                        // The full discount applies only when the formatted advance invoice amount
                        // equals the pending amount; otherwise both discount fields are cleared.
                        if (Convert.ToDecimal(fgAdjustment.GetText(RowIndex, "mBAIDInvoiceCurrency")) == Convert.ToDecimal(DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal(dResultValue, m_lstPendingBills[RowIndex].dGeneralRoundOff, (Common.DataStructs.RoundingType)m_lstPendingBills[RowIndex].iRoundingType, m_lstPendingBills[RowIndex].iNoOfDecimals)))
                        {
                            fgAdjustment.SetCellText(RowIndex, "dDiscountAmount", (fgAdjustment.GetText(m_iPickAmountControl, "dActualDiscountAmount")));
                            fgAdjustment.SetCellText(RowIndex, "dDiscountAmountTC", (fgAdjustment.GetText(m_iPickAmountControl, "dActualDiscountAmountTC")));
                            this.m_lstPendingBills[RowIndex].dDiscountAmount = Convert.ToDecimal(DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal(Convert.ToDecimal(fgAdjustment.GetText(m_iPickAmountControl, "dActualDiscountAmount"))));
                            this.m_lstPendingBills[RowIndex].dDiscountAmountTC = Convert.ToDecimal(DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal(Convert.ToDecimal(fgAdjustment.GetText(m_iPickAmountControl, "dActualDiscountAmountTC")), this.m_lstPendingBills[RowIndex].dGeneralRoundOff, (Common.DataStructs.RoundingType)this.m_lstPendingBills[RowIndex].iRoundingType, this.m_lstPendingBills[RowIndex].iNoOfDecimals));
                        }
                        else
                        {
                            fgAdjustment.SetCellText(RowIndex, "dDiscountAmount", 0);
                            fgAdjustment.SetCellText(RowIndex, "dDiscountAmountTC", 0);
                            this.m_lstPendingBills[RowIndex].dDiscountAmount = 0;
                            this.m_lstPendingBills[RowIndex].dDiscountAmountTC = 0;
                        }

                        // Clearing both differences first keeps the local exchange difference at 0
                        // when the local-currency block below is skipped.
                        fgAdjustment.SetCellText(RowIndex, "mExchangeDifference", 0);
                        fgAdjustment.SetCellText(RowIndex, "mLocalExchangeDiff", 0);
                        this.m_lstPendingBills[RowIndex].mExchangeDifference = 0;
                        this.m_lstPendingBills[RowIndex].mLocalExchangeDiff = 0;
                        decimal dResult = 0;
                        // Full settlement, when the advance base equals the pending amount: the
                        // difference is previous adjusted + advance base − OriginalAmount +
                        // discount, and it is kept as the exchange difference rather than added to
                        // the base as in the bill branch. Otherwise it is the rate gap times the
                        // advance invoice amount. Example: (1.20 − 1.25) × 400 = −20.
                        if (Convert.ToDecimal(fgAdjustment.GetText(RowIndex, "mAAdIDBaseCurrency")) == Convert.ToDecimal(fgAdjustment.GetText(RowIndex, "mBAIDInvoiceCurrency")))
                        {
                            dResult = Convert.ToDecimal(fgAdjustment.GetText(RowIndex, "dPreviousAdjustedAmount")) + Convert.ToDecimal(fgAdjustment.GetText(RowIndex, "mAAdIDBaseCurrency")) - Convert.ToDecimal(fgAdjustment.GetText(RowIndex, "OriginalAmount")) + Convert.ToDecimal(fgAdjustment.GetText(RowIndex, "dDiscountAmount"));
                        }
                        else
                        {
                            dResult = (Convert.ToDecimal(fgAdjustment.GetText(RowIndex, "mBAIDConversionRate")) - Convert.ToDecimal(fgAdjustment.GetText(RowIndex, "mBATDConversionRate"))) * Convert.ToDecimal(fgAdjustment.GetText(RowIndex, "mAAdIDInvoiceCurrency"));
                        }
                        fgAdjustment.SetCellText(RowIndex, "mExchangeDifference", dResult * (m_bPositiveAmount ? 1 : -1));
                        // The local amount is first set to the advance invoice figure formatted
                        // with local settings. The local-currency block below overwrites it with a
                        // converted value when local currency is in use.
                        fgAdjustment.SetCellText(RowIndex, "mAAdIDLocalCurrency", Convert.ToDecimal(DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal(dResultValue, m_lstPendingBills[RowIndex].dLocalGeneralRoundOff, (Common.DataStructs.RoundingType)m_lstPendingBills[RowIndex].iLocalRoundingType, m_lstPendingBills[RowIndex].iLocalNoOfDecimals)));
                        this.m_lstPendingBills[RowIndex].mExchangeDifference = Convert.ToDecimal(DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal(dResult * (m_bPositiveAmount ? 1 : -1)));
                        this.m_lstPendingBills[RowIndex].mAAdIDLocalCurrency = Convert.ToDecimal(DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal(dResultValue, m_lstPendingBills[RowIndex].dLocalGeneralRoundOff, (Common.DataStructs.RoundingType)m_lstPendingBills[RowIndex].iLocalRoundingType, m_lstPendingBills[RowIndex].iLocalNoOfDecimals));

                        if (bUseLocalCurrency && m_iFATagId > 0)
                        {
                            decimal dAdjLocalCurrency = Convert.ToDecimal(fgAdjustment.GetText(RowIndex, "mAAdIDInvoiceCurrency")) * (fgAdjustment.GetText(RowIndex, "mBAIDLocalConversionRate") == null ? 1 : Convert.ToDecimal(fgAdjustment.GetText(RowIndex, "mBAIDLocalConversionRate")));
                            fgAdjustment.SetCellText(RowIndex, "mAAdIDLocalCurrency", Convert.ToDecimal(DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal(dAdjLocalCurrency, m_lstPendingBills[RowIndex].dLocalGeneralRoundOff, (Common.DataStructs.RoundingType)m_lstPendingBills[RowIndex].iLocalRoundingType, m_lstPendingBills[RowIndex].iLocalNoOfDecimals)));
                            decimal dLocalExchangeDiff = (Convert.ToDecimal(fgAdjustment.GetText(RowIndex, "mBAIDLocalConversionRate")) - Convert.ToDecimal(fgAdjustment.GetText(RowIndex, "mBATDLocalConversionRate"))) * Convert.ToDecimal(fgAdjustment.GetText(RowIndex, "mAAdIDInvoiceCurrency"));
                            fgAdjustment.SetCellText(RowIndex, "mLocalExchangeDiff", dLocalExchangeDiff * (m_bPositiveAmount ? 1 : -1));
                            this.m_lstPendingBills[RowIndex].mAAdIDLocalCurrency = Convert.ToDecimal(DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal(dAdjLocalCurrency, m_lstPendingBills[RowIndex].dLocalGeneralRoundOff, (Common.DataStructs.RoundingType)m_lstPendingBills[RowIndex].iLocalRoundingType, m_lstPendingBills[RowIndex].iLocalNoOfDecimals));
                            this.m_lstPendingBills[RowIndex].mLocalExchangeDiff = Convert.ToDecimal(DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal(dLocalExchangeDiff * (m_bPositiveAmount ? 1 : -1)));
                        }
                    }
                }
                // Totals are refreshed before AssignAdjustmentValues runs, the same call the
                // early-exit path makes.
                fgAdjustment.RefreshTotals();
                AssignAdjustmentValues();
                // Once the grid's mAAIDBaseCurrency total is 0 after either kind of base edit,
                // cboAdjustBills is enabled again; this method never disables it.
                if (ColumnName == "mAAIDBaseCurrency")
                {
                    if (Convert.ToDecimal(fgAdjustment.GetTotal("mAAIDBaseCurrency")) == 0)
                    {
                        cboAdjustBills.IsEnabled = true;
                    }
                }
                else if (ColumnName == "mAAdIDBaseCurrency")
                {
                    if (Convert.ToDecimal(fgAdjustment.GetTotal("mAAIDBaseCurrency")) == 0)
                    {
                        cboAdjustBills.IsEnabled = true;
                    }
                }
            }
            catch (Exception objException)
            {
                // Any exception is shown in a plain message box. Examples are FormatException from
                // non-numeric cell or box text and DivideByZeroException from a zero rate. Grid
                // and list writes made before the failure are not undone.
                MessageBox.Show(objException.Message);
            }
        }
    }
}
