/*
 * Splits the window's new-reference amount into dated installment rows and fills the on-account
 * amount with whatever is left of the amount to adjust. The installment routine reads the count,
 * frequency and first due date from the window's controls. It rebuilds m_arrInstallments, binds it
 * to fgInstallment and shows the unassigned balance. The on-account routine takes the amount to
 * adjust and subtracts the adjustment grid total, the new-reference amount and the miscellaneous
 * adjustment. It then hands off to AssignAdjustmentValues. Both routines catch any exception and
 * show its message in a message box instead of rethrowing.
 */
#pragma warning restore 1591
using System;
using System.Windows;
using FControls;
using Focus.Transactions.DataStructs;
using Focus.Common.UI;
using Focus.Common.DataStructs;
using Focus.Masters.DataStructs;
using Focus.Masters.UI;
using Focus.Printing.UI;
using Focus.RD.DataStructs;
using Focus.MRP.DataStructs;
using Focus.Security.DataStructs;
using System.Collections.Generic;
using BusSysDate = Focus.Common.DataStructs.Date;
using Focus.Export;
using System.Linq;

/// <summary>
/// This class represents AdjustmentByBill
/// </summary>
namespace Focus.Transactions.UI
{
    /// <summary>
    /// This window popup allows to enter date,breakupby,particulars and to save the transaction
    /// </summary>
    public partial class wndAdjustmentByBill : FPopupWindow
    {
        /// <summary>
        /// Rebuilds m_arrInstallments from the installment count, the selected frequency and
        /// dtDueDate. The first iMinimumInstallments rows keep their previously adjusted amounts,
        /// and the rest of txtNewrefTranCurr is spread evenly over the later rows. The last row
        /// takes whatever remains after rounding.
        /// </summary>
        private void CalculeteInstalmentsOld()
        {
            try
            {
                // A frequency index of 0 is treated as monthly (index 3) before any dates are
                // computed.
                if (LIB.ConvertToInt(cmbRecFrequency.SelectedIndex) == 0)
                {
                    cmbRecFrequency.SelectedIndex = 3;
                }
                // An empty or zero count becomes the minimum installment count, or 1 when there is
                // no minimum, so the divisions below have a positive divisor.
                if (txtNoInstallment.Text == "" || txtNoInstallment.Text == "0")
                {
                    if (iMinimumInstallments > 0)
                    {
                        txtNoInstallment.Text = iMinimumInstallments.ToString();
                    }
                    else
                    {
                        txtNoInstallment.Text = "1";
                    }
                }

                BillAdjustment objfgrdRow = new BillAdjustment();
                decimal dAmountDivmntInstlmt = 0, dTotalInvoicAmm = 0, dAmountDivmntInstlmtLocal = 0;
                List<BillAdjustment> temp = new List<BillAdjustment>();
                // The total to split is the new-reference amount in transaction currency, with an
                // empty box read as 0.
                dTotalInvoicAmm = LIB.ConvertToDecimal(txtNewrefTranCurr.Text == string.Empty ? "0" : txtNewrefTranCurr.Text);

                // txtNoInstallment.Tag holds the count the rows were last built for. When the
                // count is unchanged, the grid is reloaded from the NEW-type adjusted references
                // instead of being recomputed.
                if (LIB.ConvertToDecimal(txtNoInstallment.Tag) == LIB.ConvertToDecimal(txtNoInstallment.Text))
                {

                    if (m_arrAdjustedReferences != null)
                    {
                        for (int j = 0; j < m_arrAdjustedReferences.Length; j++)
                        {
                            if (m_arrAdjustedReferences[j].iRefType == (byte)ReferenceType.NEW)
                            {
                                temp.Add(m_arrAdjustedReferences[j]);
                            }
                        }
                    }

                    // temp is reused further down only in this early-return path, so the recompute
                    // path below starts with an empty temp.
                    m_arrInstallments = temp.ToArray();
                    fgInstallment.DataSource = m_arrInstallments;
                    fgInstallment.DataBind();

                    // The balance label shows the new-reference amount minus the bill-currency
                    // amounts already placed in rows.
                    lblBalanceInstallmentAmount.Content = (LIB.ConvertToDecimal(txtNewrefTranCurr.Text)
                         - LIB.ConvertToDecimal(m_arrInstallments.Sum(p => p.mBATDBillCurrency))).ToString();

                    return;
                }

                // When the count exceeds the minimum and rows exist with a positive minimum, the
                // even share covers the total minus every row's previously adjusted amount.
                // Example: total 1000, previous sum 100, count 4, minimum 1 gives (1000 - 100) / 3
                // = 300. Otherwise the share is the whole total over the count.
                if (LIB.ConvertToDecimal(txtNoInstallment.Text) - iMinimumInstallments > 0 && LIB.ConvertToDecimal(txtNoInstallment.Tag) != LIB.ConvertToDecimal(txtNoInstallment.Text))
                {
                    if (m_arrInstallments != null)
                    {


                        if (iMinimumInstallments > 0)
                        {
                            dAmountDivmntInstlmt = (dTotalInvoicAmm - LIB.ConvertToDecimal(m_arrInstallments.Sum(p => p.dPreviousAdjustedAmountTC)))
                               / LIB.ConvertToInt(Math.Ceiling(LIB.ConvertToDecimal(txtNoInstallment.Text) - iMinimumInstallments));

                        }
                        else
                        {
                            dAmountDivmntInstlmt = dTotalInvoicAmm / LIB.ConvertToInt(Math.Ceiling(LIB.ConvertToDecimal(txtNoInstallment.Text)));
                        }
                    }
                    else
                    {
                        dAmountDivmntInstlmt = dTotalInvoicAmm / LIB.ConvertToInt(Math.Ceiling(LIB.ConvertToDecimal(txtNoInstallment.Text)));

                    }
                }
                else
                {
                    dAmountDivmntInstlmt = dTotalInvoicAmm / LIB.ConvertToInt(Math.Ceiling(LIB.ConvertToDecimal(txtNoInstallment.Text)));
                }


                // Due dates start at dtDueDate, converted with the preferred calendar type, and
                // advance by the selected frequency after each row.
                BusSysDate Duedate = new BusSysDate(dtDueDate.Date, GlobalPref.CalType);
                int loopCount = 1;
                loopCount = LIB.ConvertToInt(txtNoInstallment.Text);

                int i = 0;
                if (m_arrInstallments != null)
                {
                    int iRecurDays = 0;
                    // The current spacing is inferred from the day gap between the first two rows.
                    // With fewer than two rows, 30 days is assumed, which maps to monthly.
                    if (m_arrInstallments.Length > 1)
                    {
                        BusSysDate dtPrDueDate = new BusSysDate(m_arrInstallments[0].dDueDate, GlobalPref.CalType);
                        BusSysDate dtCurrDueDate = new BusSysDate(m_arrInstallments[1].dDueDate, GlobalPref.CalType);
                        BusSysDate dtPrevDueDate = new BusSysDate(m_arrInstallments[0].dDueDate, GlobalPref.CalType);
                        iRecurDays = (int)(dtCurrDueDate - dtPrevDueDate);
                    }
                    else
                    {
                        iRecurDays = 30;
                    }
                    int iRecurFrequency = 0;
                    // Gaps of 7–14 days map to weekly (1) and 15–21 days to fortnightly (2).
                    // Because of the branch order, a gap of exactly 21 days is fortnightly.
                    // Anything above 21 days is monthly (3), and anything under 7 days leaves 0.
                    if (iRecurDays >= 7 && iRecurDays <= 14)
                    {

                        iRecurFrequency = 1;
                    }
                    else if (iRecurDays >= 15 && iRecurDays <= 21)
                    {
                        iRecurFrequency = 2;
                    }
                    else if (iRecurDays >= 21)
                    {
                        iRecurFrequency = 3;
                    }


                    // When the inferred spacing differs from the selected frequency and no new
                    // rows are needed, the existing rows' due dates are rewritten from dtDueDate
                    // at the selected step.
                    if (iRecurFrequency != (int)cmbRecFrequency.SelectedIndex)
                    {

                        if (loopCount <= m_arrInstallments.Length)
                        {
                            for (i = 0; i < loopCount; i++)
                            {
                                m_arrInstallments[i].dDueDate = Duedate.Value;
                                if (cmbRecFrequency.SelectedIndex == 1) //weekly
                                {
                                    Duedate = Duedate.Add(7, DateAdd.Days);
                                }
                                else if (cmbRecFrequency.SelectedIndex == 2) //Fortnightly
                                {
                                    Duedate = Duedate.Add(15, DateAdd.Days);
                                }
                                else if (cmbRecFrequency.SelectedIndex == 3) // Monthly
                                {
                                    Duedate = Duedate.Add(1, DateAdd.Month);
                                }
                                else
                                {
                                    Duedate = Duedate.Add(1, DateAdd.Month);
                                }
                            }
                            // Resets the start date so the row-building loop below begins again at
                            // dtDueDate rather than past the last rewritten date.
                            Duedate = new BusSysDate(dtDueDate.Date, GlobalPref.CalType);
                        }
                    }

                }


                // Rows are rebuilt unless they already match the count and the grid's
                // base-currency total already equals the total to split.
                if (!(m_arrInstallments != null && LIB.ConvertToInt(txtNoInstallment.Text) == m_arrInstallments.Length
                          && LIB.ConvertToDecimal(fgInstallment.GetTotal("mAAIDBaseCurrency")) == dTotalInvoicAmm))
                {

                    // Each pass fills one installment row and appends it to temp, reusing the
                    // existing row at the same index where there is one.
                    for (i = 0; i < loopCount; i++)
                    {

                        objfgrdRow = new BillAdjustment();
                        if (m_arrInstallments != null)
                        {
                            if (m_arrInstallments.Length > i)
                            {
                                objfgrdRow = m_arrInstallments[i];
                            }
                            else
                            {
                                // Rows beyond the existing ones start as blank NEW references.
                                // They are kept in invoice currency when
                                // bMaintainInInvoiceCurrency is set, otherwise in base currency.
                                objfgrdRow.sReference = "";
                                objfgrdRow.iBodyId = 0;
                                objfgrdRow.iRefType = (byte)ReferenceType.NEW;
                                objfgrdRow.iRef = 0;
                                objfgrdRow.iCurrencyId = bMaintainInInvoiceCurrency ? m_objBillFilter.iCurrencyId : m_objBillFilter.iBaseCurrencyId;
                            }
                        }
                        else
                        {
                            objfgrdRow.sReference = "";
                            objfgrdRow.iBodyId = 0;
                            objfgrdRow.iRefType = (byte)ReferenceType.NEW;
                            objfgrdRow.iRef = 0;
                            objfgrdRow.iCurrencyId = bMaintainInInvoiceCurrency ? m_objBillFilter.iCurrencyId : m_objBillFilter.iBaseCurrencyId;
                        }

                        // Every row except the last gets a rounded share and deducts it from
                        // dTotalInvoicAmm. The last row instead takes the exact remainder.
                        if (i < (LIB.ConvertToInt(txtNoInstallment.Text) - 1))
                        {
                            // Rows at or above the minimum index may be resized, while rows below
                            // it keep their previously adjusted amounts.
                            if (i >= iMinimumInstallments)
                            {
                                // A row is only resized when the even share is at least what was
                                // already adjusted against it. Otherwise its previous amounts are
                                // kept, so the row never drops below what is already adjusted.
                                if (dAmountDivmntInstlmt >= objfgrdRow.dPreviousAdjustedAmountTC)
                                {
                                    if (i == iMinimumInstallments)
                                    {
                                        // At the first resizable row, dTotalInvoicAmm already has
                                        // the locked rows' amounts deducted, so the share is
                                        // recomputed over the remaining rows. Example: 1000 with
                                        // row 0 locked at 100 and count 4 gives 900 / 3 = 300.
                                        dAmountDivmntInstlmt = dTotalInvoicAmm / LIB.ConvertToInt(Math.Ceiling(LIB.ConvertToDecimal(txtNoInstallment.Text) - iMinimumInstallments));
                                    }

                                    // Base currency is the share times the conversion rate, using
                                    // the default precision. Bill currency uses the transaction
                                    // currency's round-off, rounding type and decimal count.
                                    objfgrdRow.mBATDBaseCurrency = LIB.ConvertToDecimal(DecimalPrecisionVal
                                                          .GetDecimalStringValueWithNoOfDecimal(dAmountDivmntInstlmt * LIB.ConvertToDecimal(tbConversionRateValue.Text)));

                                    objfgrdRow.mBATDBillCurrency = LIB.ConvertToDecimal(DecimalPrecisionVal
                                                          .GetDecimalStringValueWithNoOfDecimal(dAmountDivmntInstlmt, (double)m_TransactionCurrency.GeneralRoundOff,
                                                          (RoundingType)m_TransactionCurrency.RoundingType, m_TransactionCurrency.NoofDecimals));

                                    // The rounded share is deducted so that the last row can
                                    // absorb the rounding difference.
                                    dTotalInvoicAmm -= LIB.ConvertToDecimal(DecimalPrecisionVal
                                                          .GetDecimalStringValueWithNoOfDecimal(dAmountDivmntInstlmt));

                                }
                                else
                                {
                                    // The previous base and transaction-currency adjusted amounts
                                    // are kept, and the transaction-currency amount is deducted
                                    // from what remains to split.
                                    objfgrdRow.mBATDBaseCurrency = LIB.ConvertToDecimal(DecimalPrecisionVal
                                                          .GetDecimalStringValueWithNoOfDecimal(objfgrdRow.dPreviousAdjustedAmount));

                                    objfgrdRow.mBATDBillCurrency = LIB.ConvertToDecimal(DecimalPrecisionVal
                                                         .GetDecimalStringValueWithNoOfDecimal(objfgrdRow.dPreviousAdjustedAmountTC, (double)m_TransactionCurrency.GeneralRoundOff,
                                                         (RoundingType)m_TransactionCurrency.RoundingType, m_TransactionCurrency.NoofDecimals));

                                    dTotalInvoicAmm -= LIB.ConvertToDecimal(DecimalPrecisionVal
                                                          .GetDecimalStringValueWithNoOfDecimal(objfgrdRow.dPreviousAdjustedAmountTC));
                                }
                            }
                            else
                            {
                                // Rows below the minimum index keep their previously adjusted
                                // amounts and reduce the remaining total by the
                                // transaction-currency part.
                                objfgrdRow.mBATDBaseCurrency = LIB.ConvertToDecimal(DecimalPrecisionVal
                                                      .GetDecimalStringValueWithNoOfDecimal(objfgrdRow.dPreviousAdjustedAmount));

                                objfgrdRow.mBATDBillCurrency = LIB.ConvertToDecimal(DecimalPrecisionVal
                                                      .GetDecimalStringValueWithNoOfDecimal(objfgrdRow.dPreviousAdjustedAmountTC, (double)m_TransactionCurrency.GeneralRoundOff,
                                                      (RoundingType)m_TransactionCurrency.RoundingType, m_TransactionCurrency.NoofDecimals));

                                dTotalInvoicAmm -= LIB.ConvertToDecimal(DecimalPrecisionVal
                                                      .GetDecimalStringValueWithNoOfDecimal(objfgrdRow.dPreviousAdjustedAmountTC));
                            }
                        }
                        else
                        {
                            // For the last row, the amounts already placed in temp are re-summed.
                            // dTotalInvoicAmm is reused here as the running base-currency sum.
                            dAmountDivmntInstlmtLocal = 0;
                            dTotalInvoicAmm = 0;
                            for (int ii = 0; ii < temp.Count; ii++)
                            {
                                dAmountDivmntInstlmtLocal = dAmountDivmntInstlmtLocal + LIB.ConvertToDecimal(DecimalPrecisionVal
                                                                   .GetDecimalStringValueWithNoOfDecimal(temp[ii].mBATDBillCurrency, (double)m_TransactionCurrency.GeneralRoundOff,
                                                                   (RoundingType)m_TransactionCurrency.RoundingType, m_TransactionCurrency.NoofDecimals));
                                dTotalInvoicAmm = dTotalInvoicAmm + LIB.ConvertToDecimal(DecimalPrecisionVal
                                                                   .GetDecimalStringValueWithNoOfDecimal(temp[ii].mBATDBaseCurrency));
                            }

                            // The last row is the total minus the rows before it. Example: 100
                            // over 3 rows gives 33.33, 33.33 and 100 - 66.66 = 33.34.
                            if (bMaintainInInvoiceCurrency)
                            {
                                objfgrdRow.mBATDBillCurrency = LIB.ConvertToDecimal(DecimalPrecisionVal
                                                               .GetDecimalStringValueWithNoOfDecimal(LIB.ConvertToDecimal(txtNewrefTranCurr.Text) - dAmountDivmntInstlmtLocal, (double)m_TransactionCurrency.GeneralRoundOff,
                                                               (RoundingType)m_TransactionCurrency.RoundingType, m_TransactionCurrency.NoofDecimals));

                                // Base currency for the last row comes from txtNewref, the
                                // base-currency new-reference amount, less the base amounts
                                // already placed.
                                objfgrdRow.mBATDBaseCurrency = LIB.ConvertToDecimal(DecimalPrecisionVal
                                                              .GetDecimalStringValueWithNoOfDecimal(LIB.ConvertToDecimal(txtNewref.Text) - dTotalInvoicAmm));
                            }
                            else
                            {
                                // Without invoice-currency maintenance, bill and base amounts are
                                // the same base-currency remainder.
                                objfgrdRow.mBATDBillCurrency = LIB.ConvertToDecimal(DecimalPrecisionVal
                                                               .GetDecimalStringValueWithNoOfDecimal(LIB.ConvertToDecimal(txtNewref.Text) - dTotalInvoicAmm));
                                objfgrdRow.mBATDBaseCurrency = LIB.ConvertToDecimal(DecimalPrecisionVal
                                                              .GetDecimalStringValueWithNoOfDecimal(LIB.ConvertToDecimal(txtNewref.Text) - dTotalInvoicAmm));
                            }

                            // Cleared so that nothing is left over after the last row.
                            dTotalInvoicAmm = 0;

                        }

                        objfgrdRow.dDueDate = Duedate.Value;
                        // Every row takes its tag, account, product and code from the first
                        // breakup-by-tag entry. An empty m_arrBreakupByTag raises an exception
                        // that the catch below reports.
                        objfgrdRow.iTag = m_arrBreakupByTag[0].iTag;
                        objfgrdRow.iAccount = m_arrBreakupByTag[0].iAccount;
                        objfgrdRow.iProduct = m_arrBreakupByTag[0].iProduct;
                        objfgrdRow.iCode = m_arrBreakupByTag[0].iCode;
                        // The conversion rate is 1 when amounts are not kept in invoice currency,
                        // since bill and base amounts are then equal.
                        objfgrdRow.mBATDConversionRate = bMaintainInInvoiceCurrency ? LIB.ConvertToDecimal(tbConversionRateValue.Text) : 1;
                        objfgrdRow.iLocalCurrencyId = m_LocalCurrency.CurrencyId;
                        objfgrdRow.mBATDLocalConversionRate = LIB.ConvertToDecimal(tbLocalConversionRateValue.Text);
                        // The local-currency amount is the bill amount times the local rate,
                        // rounded by the local currency's own rules. The native amount is the bill
                        // amount rounded by transaction-currency rules.
                        objfgrdRow.mBATDLocalCurrency = LIB.ConvertToDecimal(DecimalPrecisionVal
                                                        .GetDecimalStringValueWithNoOfDecimal(objfgrdRow.mBATDBillCurrency * LIB.ConvertToDecimal(tbLocalConversionRateValue.Text),
                                                        (double)m_LocalCurrency.GeneralRoundOff, (RoundingType)m_LocalCurrency.RoundingType, m_LocalCurrency.NoofDecimals));
                        objfgrdRow.mNativeCurrency = LIB.ConvertToDecimal(DecimalPrecisionVal
                                                        .GetDecimalStringValueWithNoOfDecimal(objfgrdRow.mBATDBillCurrency, (double)m_TransactionCurrency.GeneralRoundOff,
                                                        (RoundingType)m_TransactionCurrency.RoundingType, m_TransactionCurrency.NoofDecimals));

                        objfgrdRow.sNarration = "";
                        temp.Add(objfgrdRow);

                        // Index 1 steps 7 days, index 2 steps 15 days, and index 3 or any other
                        // index steps one month.
                        if (cmbRecFrequency.SelectedIndex == 1) //weekly
                        {
                            Duedate = Duedate.Add(7, DateAdd.Days);
                        }
                        else if (cmbRecFrequency.SelectedIndex == 2) //Fortnightly
                        {
                            Duedate = Duedate.Add(15, DateAdd.Days);
                        }
                        else if (cmbRecFrequency.SelectedIndex == 3) // Monthly
                        {
                            Duedate = Duedate.Add(1, DateAdd.Month);
                        }
                        else
                        {
                            Duedate = Duedate.Add(1, DateAdd.Month);
                        }

                    }
                    // If no row was built (a count of zero or less), the previous installments
                    // stay in place.
                    if (temp.ToArray().Length != 0)
                    {
                        m_arrInstallments = temp.ToArray();
                    }
                }
                // The grid is rebound and the balance recomputed on both the rebuild path and the
                // path that skips it.
                fgInstallment.DataSource = m_arrInstallments;
                fgInstallment.DataBind();

                lblBalanceInstallmentAmount.Content = (LIB.ConvertToDecimal(txtNewrefTranCurr.Text)
                    - LIB.ConvertToDecimal(m_arrInstallments.Sum(p => p.mBATDBillCurrency))).ToString();
            }
            catch (Exception objException)
            {
                // Any failure, including a zero divisor or a missing breakup tag, is shown to the
                // user and leaves the installment state as it was at the point of failure.
                MessageBox.Show(objException.Message);
            }
        }

        /// <summary>
        /// Fills the on-account fields with the part of the amount to adjust that is not covered by
        /// bill adjustments, the new reference or the miscellaneous adjustment, then calls
        /// AssignAdjustmentValues. It works in transaction currency when that box is enabled,
        /// otherwise in base currency. A negative remainder leaves the fields unchanged.
        /// </summary>
        private void PickOnAccount()
        {
            try
            {
                // For existing references, a positive new-reference amount excludes an on-account
                // amount. The on-account fields are zeroed and the method returns without calling
                // AssignAdjustmentValues.
                if (m_objReferenceType == ReferenceType.EXISTING)
                {
                    if (LIB.ConvertToDecimal(txtNewref.Text) > 0 || LIB.ConvertToDecimal(txtNewrefTranCurr.Text) > 0)
                    {
                        MessageBox.Show("When Breakup By tag is enabled use can enter either in New Referene or On Account no both");
                        txtOnAccount.Text = "0";
                        txtOnAccountTranCurr.Text = "0";
                        return;
                    }
                }
                // The transaction-currency path runs only when the amount to adjust is not
                // negative.
                if (txtOnAccountTranCurr.IsEnabled)
                {
                    if (LIB.ConvertToDecimal(tbAmtToAdjInTransCurrencyValue.Text) >= 0)
                    {
                        // With a cboAdjustBills tag of 0, the adjustment grid's native total is
                        // subtracted as well. Example: 1000 to adjust, 600 in the grid, 300 new
                        // reference and 0 miscellaneous leaves 100 on account.
                        if (LIB.ConvertToInt16(cboAdjustBills.Tag) == 0)
                        {
                            if (LIB.ConvertToDecimal(DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal(LIB.ConvertToDecimal(tbAmtToAdjInTransCurrencyValue.Text)
                            - LIB.ConvertToDecimal(fgAdjustment.GetTotal("mNativeCurrency")) - LIB.ConvertToDecimal(txtNewrefTranCurr.Text == string.Empty ? "0" : txtNewrefTranCurr.Text) - m_dMisAdjAmountTranCurr)) >= 0)
                            {
                                txtOnAccountTranCurr.Text = DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal(LIB.ConvertToDecimal(tbAmtToAdjInTransCurrencyValue.Text)
                                                         - LIB.ConvertToDecimal(fgAdjustment.GetTotal("mNativeCurrency")) - LIB.ConvertToDecimal(txtNewrefTranCurr.Text == string.Empty ? "0" : txtNewrefTranCurr.Text) - m_dMisAdjAmountTranCurr,
                                                         (double)m_TransactionCurrency.GeneralRoundOff, (RoundingType)m_TransactionCurrency.RoundingType, m_TransactionCurrency.NoofDecimals);

                                // The base on-account amount is the transaction amount times the
                                // bill filter rate. For example, 100 at rate 2 gives 200.
                                txtOnAccount.Text = DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal(LIB.ConvertToDecimal(txtOnAccountTranCurr.Text) * m_objBillFilter.dRate);
                            }
                        }
                        else
                        {
                            // With any other tag value, the grid total is not subtracted, only the
                            // new reference and the miscellaneous amount.
                            if (LIB.ConvertToDecimal(DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal(LIB.ConvertToDecimal(tbAmtToAdjInTransCurrencyValue.Text) - LIB.ConvertToDecimal(txtNewrefTranCurr.Text == string.Empty ? "0" : txtNewrefTranCurr.Text) - m_dMisAdjAmountTranCurr, (double)m_TransactionCurrency.GeneralRoundOff, (RoundingType)m_TransactionCurrency.RoundingType, m_TransactionCurrency.NoofDecimals)) >= 0)
                            {
                                txtOnAccountTranCurr.Text = DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal(
                                    LIB.ConvertToDecimal(tbAmtToAdjInTransCurrencyValue.Text) - LIB.ConvertToDecimal(txtNewrefTranCurr.Text == string.Empty ? "0" : txtNewrefTranCurr.Text) - m_dMisAdjAmountTranCurr, (double)m_TransactionCurrency.GeneralRoundOff,
                                    (RoundingType)m_TransactionCurrency.RoundingType, m_TransactionCurrency.NoofDecimals);

                                txtOnAccount.Text = DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal(LIB.ConvertToDecimal(txtOnAccountTranCurr.Text) * m_objBillFilter.dRate);
                            }
                        }
                    }
                }
                else if (txtOnAccount.Visibility == Visibility.Visible && LIB.ConvertToDecimal(tbAmountToAdjustInBaseCurrencyValue.Text) >= 0)
                {
                    // The base-currency path subtracts the grid's base total, the base
                    // new-reference amount and the base miscellaneous amount from the base amount
                    // to adjust.
                    if (LIB.ConvertToDecimal(DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal(LIB.ConvertToDecimal(tbAmountToAdjustInBaseCurrencyValue.Text)
                       - LIB.ConvertToDecimal(fgAdjustment.GetTotal("mAAIDBaseCurrency")) - LIB.ConvertToDecimal(txtNewref.Text == string.Empty ? "0" : txtNewref.Text) - m_dMisAdjAmount)) >= 0)
                    {
                        txtOnAccount.Text = DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal(LIB.ConvertToDecimal(tbAmountToAdjustInBaseCurrencyValue.Text)
                               - LIB.ConvertToDecimal(fgAdjustment.GetTotal("mAAIDBaseCurrency")) - LIB.ConvertToDecimal(txtNewref.Text == string.Empty ? "0" : txtNewref.Text) - m_dMisAdjAmount);

                        // The transaction amount is the base amount divided by the bill filter
                        // rate, rounded by the transaction currency's rules. A zero rate ends in
                        // the catch below.
                        txtOnAccountTranCurr.Text = DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal(LIB.ConvertToDecimal(txtOnAccount.Text) / m_objBillFilter.dRate, (double)m_TransactionCurrency.GeneralRoundOff, (RoundingType)m_TransactionCurrency.RoundingType, m_TransactionCurrency.NoofDecimals);
                    }
                }

                // Runs after either path, and also when neither path changed the on-account
                // fields.
                AssignAdjustmentValues();
            }
            catch (Exception objException)
            {
                // The exception message is shown to the user and AssignAdjustmentValues is skipped
                // if the failure came before it.
                MessageBox.Show(objException.Message);
            }
        }

    }
}
