/*
 * Works out how much of one pending bill a pick applies, in three figures: a base amount, a
 * bill-currency (tran) amount rounded with the bill's settings, and a native amount rounded with
 * m_TransactionCurrency's settings. A first pass takes the bill's whole pending amount. A second
 * pass, run only when the amount-to-adjust box is nonzero, caps that amount by the balances shown
 * in the labels. The result goes to the matching m_lstPendingBills entry and, unless bAutoAdjust
 * is set, to the fgAdjustment row: mAAID columns when cboAdjustBills.Tag is 0, mAAdID columns
 * otherwise. Discount, exchange difference, local amounts and selection are then derived from the
 * stored values.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Linq;
using Focus;
using Focus.Common.DataStructs;
using Focus.Masters.DataStructs;
using Focus.Security.DataStructs;
using Focus.Transactions.DataStructs;

namespace Focus.Transactions.UI
{
    /// <summary>
    /// Interaction logic for wndAdjustmentByBill.xaml
    /// </summary>
    public partial class wndAdjustmentByBill : FControls.FPopupWindow
    {
        /// <summary>
        /// Callers set m_iPickAmountControl to the grid row being picked. On return it holds the
        /// index of that bill in m_lstPendingBills. With bAutoAdjust true, every SetCellText call
        /// is skipped, so only the list entries change. The message-box return near the top is the
        /// one exit that changes no amounts; it only clears the row's Select flag and rebinds the
        /// grid.
        /// </summary>
        private void PickAdjustments(bool bAutoAdjust = false)
        {
            Int64 l_iref = 0;
            // The picked row is matched to its list entry by the iRef cell rather than by
            // position. The cell text must parse as a 64-bit integer, or Convert.ToInt64 throws.
            l_iref = Convert.ToInt64(fgAdjustment.GetText(m_iPickAmountControl, "iRef"));
            // Saved before m_iPickAmountControl is overwritten with the list index. Every grid
            // write below targets this saved row, while every m_lstPendingBills access uses the
            // list index.
            int lastPickAmountControl = m_iPickAmountControl;

            // Linear search in which the first bill with the same iRef wins. If no bill matches,
            // m_iPickAmountControl keeps the grid row number, and that number is used directly as
            // the list index from here on.
            for (int i = 0; i < m_lstPendingBills.Count; i++)
            {
                if (l_iref == m_lstPendingBills[i].iRef)
                {
                    m_iPickAmountControl = i;
                    break;
                }
            }

            // The three amounts to adjust are first filled by the full-bill pass below and may
            // then be replaced by the capping pass. decAmountRemaining is assigned once, after
            // both passes.
            decimal l_dAmountToAdjustBaseCurrency = 0, l_dAmountToAdjustTranCurrency = 0, l_dAdjustedAmountBaseCurrency = 0, decAmountRemaining;
            // l_dAmtNativeCurrency receives the bill's mBAIDConversionRate below, before any use.
            // It is the factor between the base and tran amounts throughout: base = tran × rate
            // and tran = base ÷ rate.
            decimal l_dAmtNativeCurrency = decimal.One, l_dBillRate = decimal.One, l_dAdjustedAmountLocalCurrency = 0, l_dRefAmountBase = 0, l_dRefAmountTransaction = 0, l_dNativeExchangeRate = 0, l_dmAAIDBaseCurrency = 0, l_dAmountToAdjustNativeCurrency = 0;
            int l_iAdjustmentCurrency;

            // A normal reference takes its available amounts from the New Reference text boxes. An
            // on-account reference sums the breakup rows that share the picked bill's iTag.
            if (m_objReferenceType != ReferenceType.OnAccount)
            {
                // Empty text is mapped to "0" because Convert.ToDecimal throws FormatException on
                // an empty string. Any other non-numeric text still throws.
                l_dRefAmountTransaction = Convert.ToDecimal((txtNewrefTranCurr.Text == string.Empty) ? "0" : txtNewrefTranCurr.Text);
                l_dRefAmountBase = Convert.ToDecimal((txtNewref.Text == string.Empty) ? "0" : txtNewref.Text);
            }
            else
            {
                // Reads the picked bill through m_iPickAmountControl, so it must run after the
                // iRef search has turned that field into a list index.
                int iLinkTag = m_lstPendingBills[m_iPickAmountControl].iTag;
                // Example: two breakup rows with the bill's iTag holding 300 and 200 in bill
                // currency give l_dRefAmountTransaction = 500. Their base columns are summed the
                // same way, and rows with other tags are ignored.
                for (int i = 0; i < m_arrBreakupByTag.Length; i++)
                {
                    if (iLinkTag == m_arrBreakupByTag[i].iTag)
                    {
                        l_dRefAmountTransaction += m_arrBreakupByTag[i].mBATDBillCurrency;
                        l_dRefAmountBase += m_arrBreakupByTag[i].mBATDBaseCurrency;
                    }
                }
            }

            //Handling for Negative Enter payment and select Link Ledger Account to get change in 
            //Ledger Amount 
            if ((Convert.ToInt16(cboAdjustBills.Tag) == 1 && Convert.ToDecimal(tbNewRefBalAmountValue.Text) == Decimal.Zero) || 
                (Convert.ToInt16(cboAdjustBills.Tag) == 1 && l_dRefAmountTransaction <= m_lstPendingBills.Sum(p => p.mNativeCurrency)))
            {
                // Reached only when Tag is exactly 1 and either the new reference balance is zero
                // or the reference amount does not exceed the native amounts already on all
                // pending bills. Those native amounts include this bill's own. Example: reference
                // 500 with 500 already applied stops here. The bill is deselected, the grid is
                // rebound from a fresh array of the list and totals are recalculated before the
                // message is shown.
                m_lstPendingBills[m_iPickAmountControl].Select = false;
                fgAdjustment.DataSource = m_lstPendingBills.ToArray();
                fgAdjustment.RefreshTotals();
                FControls.FMessageBox.Show("To adjust amount against 'On Account', Enter 'Amount' in New Reference and then do the adjustments.");
                return;
            }

            // The bill's currency and rates are read once here. l_dmAAIDBaseCurrency is the bill's
            // local conversion rate, used for the local amount. l_dNativeExchangeRate multiplies a
            // tran amount into native in the direct-conversion paths.
            l_iAdjustmentCurrency = m_lstPendingBills[m_iPickAmountControl].iCurrencyId;
            l_dBillRate = m_lstPendingBills[m_iPickAmountControl].mBATDConversionRate;
            l_dAmtNativeCurrency = m_lstPendingBills[m_iPickAmountControl].mBAIDConversionRate;
            l_dmAAIDBaseCurrency = m_lstPendingBills[m_iPickAmountControl].mBATDLocalConversionRate;
            l_dNativeExchangeRate = m_lstPendingBills[m_iPickAmountControl].mNativeExchangeRate;


            //If Adjustment Currency & Transaction Currency are the same Validation
            if (m_objBillFilter.iCurrencyId == l_iAdjustmentCurrency)
            {
                // Same currency on both sides: the whole pending amount is taken as stored. Tran
                // is mBATDBillCurrency rounded with the bill's settings. Native is that same
                // figure re-rounded with transaction-currency settings, with no rate between them.
                l_dAmountToAdjustBaseCurrency = m_lstPendingBills[m_iPickAmountControl].mBAIDInvoiceCurrency;
                l_dAmountToAdjustTranCurrency = Convert.ToDecimal(DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal(
                    m_lstPendingBills[m_iPickAmountControl].mBATDBillCurrency,
                    m_lstPendingBills[m_iPickAmountControl].dGeneralRoundOff,
                    (RoundingType)m_lstPendingBills[m_iPickAmountControl].iRoundingType,
                    m_lstPendingBills[m_iPickAmountControl].iNoOfDecimals));

                l_dAmountToAdjustNativeCurrency =
                    Convert.ToDecimal(DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal(
                    l_dAmountToAdjustTranCurrency,
                    m_TransactionCurrency.GeneralRoundOff,
                    (RoundingType)m_TransactionCurrency.RoundingType,
                    m_TransactionCurrency.NoofDecimals));
            }
            else
            {
                if (bMaintainInInvoiceCurrency)
                {
                    if (m_objBillFilter.iCurrencyId == m_objBillFilter.DefaultCurrency.CurrencyId)
                    {
                        // When the filter currency is the default currency, base is the bill's
                        // mBAIDInvoiceCurrency and the other two figures are derived by division.
                        // Example: base 8,000 with rate 80 gives tran 100, and with dRate 2 gives
                        // native 4,000.
                        l_dAmountToAdjustBaseCurrency = m_lstPendingBills[m_iPickAmountControl].mBAIDInvoiceCurrency;
                        l_dAmountToAdjustTranCurrency = Convert.ToDecimal(DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal(
                            l_dAmountToAdjustBaseCurrency / l_dAmtNativeCurrency,
                            m_lstPendingBills[m_iPickAmountControl].dGeneralRoundOff,
                            (RoundingType)m_lstPendingBills[m_iPickAmountControl].iRoundingType,
                            m_lstPendingBills[m_iPickAmountControl].iNoOfDecimals));

                        l_dAmountToAdjustNativeCurrency =
                           Convert.ToDecimal(DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal(
                            l_dAmountToAdjustBaseCurrency / m_objBillFilter.dRate,
                            m_TransactionCurrency.GeneralRoundOff,
                            (RoundingType)m_TransactionCurrency.RoundingType,
                            m_TransactionCurrency.NoofDecimals));
                    }
                    else
                    {
                        if (bDirectConversion)//For Sweden / Norway Conversion
                        {
                            // Direct conversion runs from the bill amount to native by multiplying
                            // by mNativeExchangeRate, then to base by multiplying by dRate.
                            // Example: tran 100 × 10.5 = native 1,050, then × dRate 1.2 = base
                            // 1,260.
                            l_dAmountToAdjustTranCurrency = Convert.ToDecimal(DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal(
                                m_lstPendingBills[m_iPickAmountControl].mBATDBillCurrency,
                                m_lstPendingBills[m_iPickAmountControl].dGeneralRoundOff,
                                (RoundingType)m_lstPendingBills[m_iPickAmountControl].iRoundingType,
                                m_lstPendingBills[m_iPickAmountControl].iNoOfDecimals));

                            l_dAmountToAdjustNativeCurrency = Convert.ToDecimal(DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal(
                                 l_dAmountToAdjustTranCurrency * l_dNativeExchangeRate,
                                m_TransactionCurrency.GeneralRoundOff,
                                (RoundingType)m_TransactionCurrency.RoundingType,
                                m_TransactionCurrency.NoofDecimals));
                            // Base is left unrounded here. It is rounded with the default
                            // precision only when stored on the bill further down.
                            l_dAmountToAdjustBaseCurrency = l_dAmountToAdjustNativeCurrency * m_objBillFilter.dRate;
                        }
                        else
                        {
                            // Base and tran are both read directly from the bill rather than
                            // derived from each other, so rounding one cannot shift the other.
                            // Native is base ÷ dRate.
                            l_dAmountToAdjustBaseCurrency = m_lstPendingBills[m_iPickAmountControl].mBAIDInvoiceCurrency; //Base; ChangeMARK(AD BAL and BAL issue due to rounding on txtAmounttobeadjust_TranCurr.Text)
                            l_dAmountToAdjustTranCurrency = Convert.ToDecimal(DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal(
                                m_lstPendingBills[m_iPickAmountControl].mBATDBillCurrency,
                                m_lstPendingBills[m_iPickAmountControl].dGeneralRoundOff,
                                (RoundingType)m_lstPendingBills[m_iPickAmountControl].iRoundingType,
                                m_lstPendingBills[m_iPickAmountControl].iNoOfDecimals));

                            l_dAmountToAdjustNativeCurrency = Convert.ToDecimal(DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal(
                            l_dAmountToAdjustBaseCurrency / m_objBillFilter.dRate,
                            m_TransactionCurrency.GeneralRoundOff,
                            (RoundingType)m_TransactionCurrency.RoundingType,
                            m_TransactionCurrency.NoofDecimals));
                        }
                    }
                }
                else
                {
                    // Without invoice-currency maintenance, the bill's base pending amount drives
                    // the other two. Tran is base ÷ rate. Native is the base figure itself
                    // re-rounded with transaction-currency settings, with no dRate applied.
                    // Example: base 1,000 at rate 80 gives tran 12.5 and native 1,000.
                    l_dAmountToAdjustBaseCurrency = m_lstPendingBills[m_iPickAmountControl].mBATDBaseCurrency;
                    l_dAmountToAdjustTranCurrency = Convert.ToDecimal(DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal(
                        l_dAmountToAdjustBaseCurrency / l_dAmtNativeCurrency,
                        m_lstPendingBills[m_iPickAmountControl].dGeneralRoundOff,
                        (RoundingType)m_lstPendingBills[m_iPickAmountControl].iRoundingType,
                        m_lstPendingBills[m_iPickAmountControl].iNoOfDecimals));

                    l_dAmountToAdjustNativeCurrency =
                        Convert.ToDecimal(DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal(
                        l_dAmountToAdjustBaseCurrency,
                        m_TransactionCurrency.GeneralRoundOff,
                        (RoundingType)m_TransactionCurrency.RoundingType,
                        m_TransactionCurrency.NoofDecimals));
                }
            }

            // Capping pass, run only when the base amount-to-adjust box is nonzero. With zero
            // there, the full-bill amounts from the first pass are used unchanged. The box text
            // must parse as a decimal.
            if (Convert.ToDecimal(tbAmountToAdjustInBaseCurrencyValue.Text) != decimal.Zero)
            {
                if (m_objBillFilter.iCurrencyId == l_iAdjustmentCurrency)
                {
                    // Convert.ToInt16 returns 0 for a null Tag, so an unset Tag follows the
                    // against-bill branches. The guard near the top tests for exactly 1, while
                    // these branches treat every nonzero value as reference mode.
                    if (Convert.ToInt16(cboAdjustBills.Tag) == 0)
                    {
                        if (bMaintainInInvoiceCurrency)
                        {
                            // The amounts this bill already holds are added to the remaining
                            // balance because they are overwritten further down and so become
                            // available again to this pick.
                            l_dAdjustedAmountBaseCurrency = m_lstPendingBills[m_iPickAmountControl].mAAIDInvoiceCurrency;
                            l_dAdjustedAmountLocalCurrency = m_lstPendingBills[m_iPickAmountControl].mAAIDBaseCurrency;

                            // Example: bill tran 500, remaining 200 and 100 already on this bill
                            // give a cap of 300, so tran is cut from 500 to 300.
                            if (l_dAmountToAdjustTranCurrency >= Convert.ToDecimal(txtblkAmounttobeadjustTranCurr.Text) + l_dAdjustedAmountBaseCurrency)
                            {
                                l_dAmountToAdjustTranCurrency = Convert.ToDecimal(txtblkAmounttobeadjustTranCurr.Text) + l_dAdjustedAmountBaseCurrency;
                                // Base is rebuilt as the remaining bill-currency amount × rate
                                // plus the base already on this bill, so the earlier base portion
                                // is kept as stored instead of being reconverted. Example: 200 ×
                                // 80 + 8,000 = 24,000.
                                l_dAmountToAdjustBaseCurrency = Convert.ToDecimal(txtblkAmounttobeadjustTranCurr.Text) * Convert.ToDecimal(l_dAmtNativeCurrency) + l_dAdjustedAmountLocalCurrency;
                            }
                            else //ChangeMARK(AD BAL and BAL issue due to rounding on txtAmounttobeadjust.Text)
                            {
                                // Under the cap, base is re-derived from the rounded tran so the
                                // two agree. Example: tran 120 × rate 80 = 9,600, rounded with the
                                // default precision.
                                l_dAmountToAdjustBaseCurrency = Convert.ToDecimal(DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal(l_dAmountToAdjustTranCurrency * l_dAmtNativeCurrency));
                            }
                            // Native is the bill-currency amount re-rounded with
                            // transaction-currency settings, since the two currencies are the same
                            // in this branch.
                            l_dAmountToAdjustNativeCurrency = Convert.ToDecimal(DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal(
                                       l_dAmountToAdjustTranCurrency,
                                       m_TransactionCurrency.GeneralRoundOff,
                                       (RoundingType)m_TransactionCurrency.RoundingType,
                                       m_TransactionCurrency.NoofDecimals));
                        }
                        else
                        {
                            // Without invoice-currency maintenance, the cap works in base terms:
                            // the remaining base label plus this bill's current mAAIDBaseCurrency.
                            // When capped, tran = base ÷ rate is rounded with the transaction
                            // currency's settings rather than the bill's.
                            l_dAdjustedAmountBaseCurrency = m_lstPendingBills[m_iPickAmountControl].mAAIDBaseCurrency;
                            if (l_dAmountToAdjustBaseCurrency >= Convert.ToDecimal(txtblkAmounttobeadjust.Text) + l_dAdjustedAmountBaseCurrency) //Handling Payment Currency != Transaciton Currency
                            {
                                l_dAmountToAdjustBaseCurrency = Convert.ToDecimal(txtblkAmounttobeadjust.Text) + l_dAdjustedAmountBaseCurrency;
                                l_dAmountToAdjustTranCurrency = Convert.ToDecimal(DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal(
                                l_dAmountToAdjustBaseCurrency / l_dAmtNativeCurrency,
                                m_TransactionCurrency.GeneralRoundOff,
                                (RoundingType)m_TransactionCurrency.RoundingType,
                                m_TransactionCurrency.NoofDecimals));
                            }
                            else //ChangeMARK(AD BAL and BAL issue due to rounding on txtAmounttobeadjust.Text)
                            {
                                l_dAmountToAdjustBaseCurrency = Convert.ToDecimal(DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal(l_dAmountToAdjustTranCurrency * l_dAmtNativeCurrency));
                            }
                            // Native here is the final base re-rounded, with no dRate applied.
                            l_dAmountToAdjustNativeCurrency = Convert.ToDecimal(DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal(
                                 l_dAmountToAdjustBaseCurrency,
                                m_TransactionCurrency.GeneralRoundOff,
                                (RoundingType)m_TransactionCurrency.RoundingType,
                                m_TransactionCurrency.NoofDecimals));
                        }

                    }
                    else // Reference adjustment need to handled/referece grn on account
                    {
                        if (bMaintainInInvoiceCurrency)
                        {
                            // In reference mode the cap starts from the reference amount. It
                            // subtracts the value in tbNewRefAmountAdjValueTranCurr and the mAAdID
                            // amounts of all pending bills, then adds back this bill's own share
                            // because that share is replaced below. Example: 1,000 + 100 − 0 − 600
                            // = 500.
                            l_dAdjustedAmountBaseCurrency = m_lstPendingBills[m_iPickAmountControl].mAAdIDInvoiceCurrency;
                            if (l_dAmountToAdjustTranCurrency >= l_dRefAmountTransaction + l_dAdjustedAmountBaseCurrency - Convert.ToDecimal(tbNewRefAmountAdjValueTranCurr.Text) - m_lstPendingBills.Sum(p => p.mAAdIDInvoiceCurrency))
                            {

                                // The check above and this assignment both use
                                // l_dRefAmountTransaction, which for on-account references is
                                // summed from the breakup rows.
                                l_dAmountToAdjustTranCurrency = l_dRefAmountTransaction + l_dAdjustedAmountBaseCurrency - Convert.ToDecimal(tbNewRefAmountAdjValueTranCurr.Text) - m_lstPendingBills.Sum(p => p.mAAdIDInvoiceCurrency);
                                // Base follows the capped tran at the bill rate, rounded with the
                                // default precision.
                                l_dAmountToAdjustBaseCurrency = Convert.ToDecimal(DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal(l_dAmountToAdjustTranCurrency * l_dAmtNativeCurrency));
                            }
                            else //ChangeMARK(AD BAL and BAL issue due to rounding on txtAmounttobeadjust.Text)
                            {
                                l_dAmountToAdjustBaseCurrency = Convert.ToDecimal(DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal(l_dAmountToAdjustTranCurrency * l_dAmtNativeCurrency));
                            }
                            l_dAmountToAdjustNativeCurrency = Convert.ToDecimal(DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal(
                                 l_dAmountToAdjustTranCurrency,
                                m_TransactionCurrency.GeneralRoundOff,
                                (RoundingType)m_TransactionCurrency.RoundingType,
                                m_TransactionCurrency.NoofDecimals));
                        }
                        else
                        {
                            // Base-terms version of the reference cap. This branch reads txtNewref
                            // directly instead of l_dRefAmountBase, so the on-account breakup sum
                            // does not enter it. Both text boxes must hold numbers for the
                            // conversions to succeed.
                            l_dAdjustedAmountBaseCurrency = m_lstPendingBills[m_iPickAmountControl].mAAdIDBaseCurrency;
                            if (l_dAmountToAdjustBaseCurrency >= Convert.ToDecimal(txtNewref.Text) + l_dAdjustedAmountBaseCurrency - Convert.ToDecimal(tbNewRefAmountAdjValue.Text) - m_lstPendingBills.Sum(p => p.mAAdIDBaseCurrency)) //Handling Payment Currency != Transaciton Currency
                            {

                                l_dAmountToAdjustBaseCurrency = Convert.ToDecimal(txtNewref.Text) + l_dAdjustedAmountBaseCurrency - Convert.ToDecimal(tbNewRefAmountAdjValue.Text) - m_lstPendingBills.Sum(p => p.mAAdIDBaseCurrency);
                                // Tran is rounded here with the default-precision overload rather
                                // than the bill's rounding settings.
                                l_dAmountToAdjustTranCurrency = Convert.ToDecimal(DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal(l_dAmountToAdjustBaseCurrency / l_dAmtNativeCurrency));
                            }
                            else //ChangeMARK(AD BAL and BAL issue due to rounding on txtAmounttobeadjust.Text)
                            {
                                l_dAmountToAdjustBaseCurrency = Convert.ToDecimal(DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal(l_dAmountToAdjustTranCurrency * l_dAmtNativeCurrency));
                            }
                            l_dAmountToAdjustNativeCurrency = Convert.ToDecimal(DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal(
                                 l_dAmountToAdjustBaseCurrency,
                                m_TransactionCurrency.GeneralRoundOff,
                                (RoundingType)m_TransactionCurrency.RoundingType,
                                m_TransactionCurrency.NoofDecimals));
                        }
                    }
                }
                else  //If Transaction Currency != Payment Currency (Bill ref Currency)
                {
                    if (Convert.ToInt16(cboAdjustBills.Tag) == 0)
                    {
                        // Different currencies, against-bill mode. The share added to the
                        // remaining balance is this bill's mAAIDBaseCurrency, or its
                        // mAAIDInvoiceCurrency when bMaintainInInvoiceCurrency is set.
                        l_dAdjustedAmountBaseCurrency = m_lstPendingBills[m_iPickAmountControl].mAAIDBaseCurrency;
                        if (bMaintainInInvoiceCurrency) //When bAccountingOptimization is True Then add rate column in Bills_Reference calculatio and use this in accounting.
                        {
                            l_dAdjustedAmountBaseCurrency = m_lstPendingBills[m_iPickAmountControl].mAAIDInvoiceCurrency; //This change is due to gains Loss is Base Amount

                            // Three cases compare the full base amount with the remaining base
                            // label plus this bill's share. Greater caps the bill to the
                            // remainder, equal rebuilds the full-bill amounts, and less keeps the
                            // whole bill. The first case reads m_arrBreakupByTag[0], so the array
                            // needs at least one row here.
                            if (l_dAmountToAdjustBaseCurrency > Convert.ToDecimal(txtblkAmounttobeadjust.Text) + l_dAdjustedAmountBaseCurrency) //Handling Payment Currency != Transaciton Currency
                            {
                                //Balance need to be base inv currency and not bills currency
                                if (m_objBillFilter.iCurrencyId == m_arrBreakupByTag[0].iCurrencyId)
                                {
                                    //Base Balance
                                    l_dAmountToAdjustBaseCurrency = Convert.ToDecimal(txtblkAmounttobeadjust.Text) + m_lstPendingBills[m_iPickAmountControl].mAAIDBaseCurrency;
                                    // In this case the capped base is the remaining label plus
                                    // this bill's mAAIDBaseCurrency, taken in base terms even
                                    // though the test above used the invoice share. A zero result
                                    // skips conversion and leaves tran and native at zero.
                                    if (l_dAmountToAdjustBaseCurrency != decimal.Zero)
                                    {
                                        //Not Changing the value as per rounding as it used later to calculate base (Divergence issue)
                                        if (bDirectConversion)
                                        {
                                            // Direct conversion runs base → native → tran → base,
                                            // and tran is rounded with transaction-currency
                                            // settings. Example: base 1,260 ÷ dRate 1.2 gives
                                            // native 1,050, ÷ 10.5 gives tran 100, and 1,050 × 1.2
                                            // rebuilds base 1,260 from the rounded native.
                                            l_dAmountToAdjustNativeCurrency = Convert.ToDecimal(DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal(
                                              (l_dAmountToAdjustBaseCurrency / m_objBillFilter.dRate),
                                              m_TransactionCurrency.GeneralRoundOff,
                                              (RoundingType)m_TransactionCurrency.RoundingType,
                                              m_TransactionCurrency.NoofDecimals));

                                            l_dAmountToAdjustTranCurrency = Convert.ToDecimal(DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal(
                                              l_dAmountToAdjustNativeCurrency / l_dNativeExchangeRate,
                                              m_TransactionCurrency.GeneralRoundOff,
                                              (RoundingType)m_TransactionCurrency.RoundingType,
                                              m_TransactionCurrency.NoofDecimals));

                                            l_dAmountToAdjustBaseCurrency = Convert.ToDecimal(DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal(
                                                                        l_dAmountToAdjustNativeCurrency * m_objBillFilter.dRate));
                                        }
                                        else
                                        {
                                            //Transaction Balance
                                            l_dAmountToAdjustTranCurrency = Convert.ToDecimal(DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal((l_dAmountToAdjustBaseCurrency / m_lstPendingBills[m_iPickAmountControl].mBAIDConversionRate),
                                                m_lstPendingBills[m_iPickAmountControl].dGeneralRoundOff,
                                                (RoundingType)m_lstPendingBills[m_iPickAmountControl].iRoundingType,
                                                m_lstPendingBills[m_iPickAmountControl].iNoOfDecimals));

                                            // Tran is base ÷ mBAIDConversionRate with the bill's
                                            // rounding. When base equals the remaining label
                                            // exactly, which happens when this bill held no base
                                            // before, native copies txtblkAmounttobeadjustTranCurr
                                            // instead of dividing by dRate. Native then matches
                                            // that label with no conversion drift. Otherwise
                                            // native = base ÷ dRate.
                                            l_dAmountToAdjustNativeCurrency = Convert.ToDecimal(DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal(
                                                   (Convert.ToDecimal(txtblkAmounttobeadjust.Text) == l_dAmountToAdjustBaseCurrency) ? Convert.ToDecimal(txtblkAmounttobeadjustTranCurr.Text) : l_dAmountToAdjustBaseCurrency / m_objBillFilter.dRate,
                                                   m_TransactionCurrency.GeneralRoundOff,
                                                   (RoundingType)m_TransactionCurrency.RoundingType,
                                                   m_TransactionCurrency.NoofDecimals));
                                        }
                                    }
                                    else
                                    {
                                        // The zero-tran fallback after these branches recomputes
                                        // tran and native from this zero base, which again yields
                                        // zero, provided the divisors are nonzero.
                                        l_dAmountToAdjustTranCurrency = decimal.Zero;
                                        l_dAmountToAdjustNativeCurrency = Decimal.Zero;
                                    }
                                }
                                else
                                {
                                    // When the filter currency differs from the breakup currency,
                                    // the cap is taken in bill currency: the remaining tran label
                                    // plus this bill's invoice share, rounded with the bill's
                                    // settings. Base and native are then derived from that capped
                                    // tran.
                                    l_dAmountToAdjustTranCurrency = Convert.ToDecimal(DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal(Convert.ToDecimal(txtblkAmounttobeadjustTranCurr.Text) + l_dAdjustedAmountBaseCurrency,
                                        m_lstPendingBills[m_iPickAmountControl].dGeneralRoundOff,
                                        (RoundingType)m_lstPendingBills[m_iPickAmountControl].iRoundingType,
                                        m_lstPendingBills[m_iPickAmountControl].iNoOfDecimals));
                                    l_dAmountToAdjustBaseCurrency = Convert.ToDecimal(DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal(l_dAmountToAdjustTranCurrency * l_dAmtNativeCurrency));
                                    l_dAmountToAdjustNativeCurrency = Convert.ToDecimal(DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal(
                                        l_dAmountToAdjustTranCurrency,
                                        m_TransactionCurrency.GeneralRoundOff,
                                        (RoundingType)m_TransactionCurrency.RoundingType,
                                        m_TransactionCurrency.NoofDecimals));
                                }
                            }
                            else if (l_dAmountToAdjustBaseCurrency == Convert.ToDecimal(txtblkAmounttobeadjust.Text) + l_dAdjustedAmountBaseCurrency)
                            {
                                // Exact fit: the full-bill amounts are rebuilt as in the first
                                // pass. Direct conversion starts from mBATDBillCurrency, otherwise
                                // from mBAIDInvoiceCurrency, so the stored figures come straight
                                // from the bill rather than from a reconverted rounded figure.
                                if (bDirectConversion)
                                {
                                    l_dAmountToAdjustTranCurrency = Convert.ToDecimal(DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal(
                                        m_lstPendingBills[m_iPickAmountControl].mBATDBillCurrency,
                                        m_lstPendingBills[m_iPickAmountControl].dGeneralRoundOff,
                                        (RoundingType)m_lstPendingBills[m_iPickAmountControl].iRoundingType,
                                       m_lstPendingBills[m_iPickAmountControl].iNoOfDecimals));
                                    l_dAmountToAdjustNativeCurrency = Convert.ToDecimal(DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal(
                                        l_dAmountToAdjustTranCurrency * l_dNativeExchangeRate,
                                       m_TransactionCurrency.GeneralRoundOff,
                                       (RoundingType)m_TransactionCurrency.RoundingType,
                                        m_TransactionCurrency.NoofDecimals));
                                    l_dAmountToAdjustBaseCurrency = Convert.ToDecimal(DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal(l_dAmountToAdjustNativeCurrency * m_objBillFilter.dRate));
                                }
                                else
                                {
                                    l_dAmountToAdjustBaseCurrency = m_lstPendingBills[m_iPickAmountControl].mBAIDInvoiceCurrency;
                                    l_dAmountToAdjustTranCurrency = Convert.ToDecimal(DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal(
                                        l_dAmountToAdjustBaseCurrency / l_dAmtNativeCurrency,
                                        m_lstPendingBills[m_iPickAmountControl].dGeneralRoundOff,
                                        (RoundingType)m_lstPendingBills[m_iPickAmountControl].iRoundingType,
                                        m_lstPendingBills[m_iPickAmountControl].iNoOfDecimals));
                                    l_dAmountToAdjustNativeCurrency = Convert.ToDecimal(DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal(
                                        l_dAmountToAdjustBaseCurrency / m_objBillFilter.dRate,
                                        m_TransactionCurrency.GeneralRoundOff,
                                        (RoundingType)m_TransactionCurrency.RoundingType,
                                        m_TransactionCurrency.NoofDecimals));
                                }
                            }
                            else
                            {
                                // The bill is below the cap. With direct conversion, the same base
                                // → native → tran → base round trip runs as in the capped case.
                                if (bDirectConversion)
                                {
                                    l_dAmountToAdjustNativeCurrency = Convert.ToDecimal(DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal(
                                      (l_dAmountToAdjustBaseCurrency / m_objBillFilter.dRate),
                                      m_TransactionCurrency.GeneralRoundOff,
                                      (RoundingType)m_TransactionCurrency.RoundingType,
                                      m_TransactionCurrency.NoofDecimals));

                                    l_dAmountToAdjustTranCurrency = Convert.ToDecimal(DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal(
                                      l_dAmountToAdjustNativeCurrency / l_dNativeExchangeRate,
                                      m_TransactionCurrency.GeneralRoundOff,
                                      (RoundingType)m_TransactionCurrency.RoundingType,
                                      m_TransactionCurrency.NoofDecimals));

                                    l_dAmountToAdjustBaseCurrency = Convert.ToDecimal(DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal(
                                                                l_dAmountToAdjustNativeCurrency * m_objBillFilter.dRate));
                                }
                                else
                                {
                                    // Base is re-derived from the first-pass tran and native from
                                    // base ÷ dRate. Native can still exceed the bill-currency
                                    // remainder plus this bill's share after conversion, which the
                                    // next test checks.
                                    l_dAmountToAdjustBaseCurrency = Convert.ToDecimal(DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal(l_dAmountToAdjustTranCurrency * l_dAmtNativeCurrency));

                                    l_dAmountToAdjustNativeCurrency = Convert.ToDecimal(DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal(
                                          l_dAmountToAdjustBaseCurrency / m_objBillFilter.dRate,
                                          m_TransactionCurrency.GeneralRoundOff,
                                        (RoundingType)m_TransactionCurrency.RoundingType,
                                         m_TransactionCurrency.NoofDecimals));

                                    if (l_dAmountToAdjustNativeCurrency > Convert.ToDecimal(txtblkAmounttobeadjustTranCurr.Text) + l_dAdjustedAmountBaseCurrency) //Handling Payment Currency != Transaciton Currency
                                    {
                                        //Balance need to be base inv currency and not bills currency
                                        l_dAdjustedAmountBaseCurrency = m_lstPendingBills[m_iPickAmountControl].mAAIDInvoiceCurrency; //This change is due to gains Loss is Base Amount
                                        if (l_dAmountToAdjustTranCurrency >= Convert.ToDecimal(txtblkAmounttobeadjustTranCurr.Text) + l_dAdjustedAmountBaseCurrency) //Handling Payment Currency != Transaciton Currency
                                        {
                                            // The tran cap is the remaining base ÷ rate plus this
                                            // bill's invoice share, rounded with the bill's
                                            // settings. Example: 8,000 ÷ 80 + 20 = 120.
                                            l_dAmountToAdjustTranCurrency = Convert.ToDecimal(DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal((Convert.ToDecimal(txtblkAmounttobeadjust.Text) / l_dAmtNativeCurrency) + l_dAdjustedAmountBaseCurrency,
                                                m_lstPendingBills[m_iPickAmountControl].dGeneralRoundOff,
                                                 (RoundingType)m_lstPendingBills[m_iPickAmountControl].iRoundingType,
                                                 m_lstPendingBills[m_iPickAmountControl].iNoOfDecimals));
                                            l_dAmountToAdjustBaseCurrency = Convert.ToDecimal(DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal(l_dAmountToAdjustTranCurrency * l_dAmtNativeCurrency));
                                        }
                                        else
                                        {
                                            // Otherwise native is set directly to the remaining
                                            // tran plus share and base = native × dRate. The
                                            // statement after this if/else then recomputes native
                                            // from base ÷ dRate with transaction-currency
                                            // rounding.
                                            l_dAmountToAdjustNativeCurrency = Convert.ToDecimal(txtblkAmounttobeadjustTranCurr.Text) + l_dAdjustedAmountBaseCurrency;
                                            l_dAmountToAdjustBaseCurrency = l_dAmountToAdjustNativeCurrency * m_objBillFilter.dRate;
                                        }

                                        l_dAmountToAdjustNativeCurrency = Convert.ToDecimal(DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal(
                                              l_dAmountToAdjustBaseCurrency / m_objBillFilter.dRate,
                                              m_TransactionCurrency.GeneralRoundOff,
                                            (RoundingType)m_TransactionCurrency.RoundingType,
                                             m_TransactionCurrency.NoofDecimals));

                                    }
                                }
                            }
                        }
                        else//Change in rouding for Pending 
                        {
                            // Without invoice-currency maintenance, the base cap works as in the
                            // same-currency branch. When capped, tran = base ÷ rate with the
                            // bill's rounding, and native is base re-rounded with
                            // transaction-currency settings.
                            l_dAdjustedAmountBaseCurrency = m_lstPendingBills[m_iPickAmountControl].mAAIDBaseCurrency;
                            if (l_dAmountToAdjustBaseCurrency >= Convert.ToDecimal(txtblkAmounttobeadjust.Text) + l_dAdjustedAmountBaseCurrency)
                            {
                                l_dAmountToAdjustBaseCurrency = Convert.ToDecimal(txtblkAmounttobeadjust.Text) + l_dAdjustedAmountBaseCurrency;
                                l_dAmountToAdjustTranCurrency = Convert.ToDecimal(DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal(l_dAmountToAdjustBaseCurrency / l_dAmtNativeCurrency,
                                    m_lstPendingBills[m_iPickAmountControl].dGeneralRoundOff,
                                     (RoundingType)m_lstPendingBills[m_iPickAmountControl].iRoundingType,
                                     m_lstPendingBills[m_iPickAmountControl].iNoOfDecimals));
                            }
                            else
                            {
                                l_dAmountToAdjustBaseCurrency = Convert.ToDecimal(DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal(l_dAmountToAdjustTranCurrency * l_dAmtNativeCurrency));
                            }
                            l_dAmountToAdjustNativeCurrency = Convert.ToDecimal(DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal(l_dAmountToAdjustBaseCurrency,
                                m_TransactionCurrency.GeneralRoundOff,
                                (RoundingType)m_TransactionCurrency.RoundingType,
                                m_TransactionCurrency.NoofDecimals));
                        }
                    }
                    else
                    {
                        // Reference mode with different currencies. The cap is the new reference
                        // balance less all bills' mAAdIDBaseCurrency plus this bill's own share.
                        // Example: 1,000 − 600 + 100 = 500. There is no else branch, so below the
                        // cap the first-pass amounts stand.
                        l_dAdjustedAmountBaseCurrency = m_lstPendingBills[m_iPickAmountControl].mAAdIDBaseCurrency;
                        //implementation of Paid negtive amount
                        if (l_dAmountToAdjustBaseCurrency >= Convert.ToDecimal(tbNewRefBalAmountValue.Text) - m_lstPendingBills.Sum(p=>p.mAAdIDBaseCurrency) + l_dAdjustedAmountBaseCurrency)
                        {
                            l_dAmountToAdjustBaseCurrency = Convert.ToDecimal(tbNewRefBalAmountValue.Text) - m_lstPendingBills.Sum(p => p.mAAdIDBaseCurrency) + l_dAdjustedAmountBaseCurrency;
                            // When capped, native is the capped base re-rounded with no dRate
                            // applied, and tran = base ÷ rate with the bill's rounding.
                            l_dAmountToAdjustNativeCurrency = Convert.ToDecimal(DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal(
                                         l_dAmountToAdjustBaseCurrency,
                                        m_TransactionCurrency.GeneralRoundOff,
                                        (RoundingType)m_TransactionCurrency.RoundingType,
                                        m_TransactionCurrency.NoofDecimals));
                            l_dAmountToAdjustTranCurrency = Convert.ToDecimal(DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal((l_dAmountToAdjustBaseCurrency / l_dAmtNativeCurrency),
                                     m_lstPendingBills[m_iPickAmountControl].dGeneralRoundOff,
                                      (RoundingType)m_lstPendingBills[m_iPickAmountControl].iRoundingType,
                                      m_lstPendingBills[m_iPickAmountControl].iNoOfDecimals));
                        }
                    }

                    // Fallback for all different-currency paths in this pass: a zero tran is
                    // recomputed as base ÷ rate, and native as base ÷ dRate. Both rates must be
                    // nonzero here, because decimal division by zero throws DivideByZeroException.
                    if (l_dAmountToAdjustTranCurrency == decimal.Zero)
                    {
                        l_dAmountToAdjustTranCurrency = Convert.ToDecimal(DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal(l_dAmountToAdjustBaseCurrency / l_dAmtNativeCurrency,
                            m_lstPendingBills[m_iPickAmountControl].dGeneralRoundOff,
                             (RoundingType)m_lstPendingBills[m_iPickAmountControl].iRoundingType,
                             m_lstPendingBills[m_iPickAmountControl].iNoOfDecimals));
                        l_dAmountToAdjustNativeCurrency = Convert.ToDecimal(DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal(l_dAmountToAdjustBaseCurrency / m_objBillFilter.dRate,
                               m_TransactionCurrency.GeneralRoundOff,
                            (RoundingType)m_TransactionCurrency.RoundingType,
                            m_TransactionCurrency.NoofDecimals));
                    }
                }
            }
            // The local amount is tran × mBATDLocalConversionRate, rounded with the bill's local
            // settings. A zero rate counts as 1, so the bill amount is stored as is. Example: tran
            // 100 × 0.9 = 90. It may be replaced further down when local currency is in use.
            decAmountRemaining = Convert.ToDecimal(DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal(l_dAmountToAdjustTranCurrency * ((l_dmAAIDBaseCurrency == decimal.Zero) ? decimal.One : l_dmAAIDBaseCurrency),
                m_lstPendingBills[m_iPickAmountControl].dLocalGeneralRoundOff,
                (RoundingType)m_lstPendingBills[m_iPickAmountControl].iLocalRoundingType, 
                m_lstPendingBills[m_iPickAmountControl].iLocalNoOfDecimals));
            // Tag 0 stores the result in the mAAID fields and zeroes the mAAdID fields; the other
            // mode does the reverse, so a bill never keeps amounts in both sets after a pick. The
            // list receives base rounded with the default precision, while the grid base cell
            // receives the unrounded base.
            if (Convert.ToInt16(cboAdjustBills.Tag) == 0)
            {
                m_lstPendingBills[m_iPickAmountControl].mAAIDBaseCurrency = Convert.ToDecimal(DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal(l_dAmountToAdjustBaseCurrency));
                m_lstPendingBills[m_iPickAmountControl].mAAIDInvoiceCurrency = Convert.ToDecimal(DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal(l_dAmountToAdjustTranCurrency,
                      m_lstPendingBills[m_iPickAmountControl].dGeneralRoundOff,
                      (RoundingType)m_lstPendingBills[m_iPickAmountControl].iRoundingType,
                      m_lstPendingBills[m_iPickAmountControl].iNoOfDecimals));
                m_lstPendingBills[m_iPickAmountControl].mAAIDLocalCurrency = decAmountRemaining;
                //To clear AdIDbasecurrency in case it set
                m_lstPendingBills[m_iPickAmountControl].mAAdIDBaseCurrency = decimal.Zero;
                m_lstPendingBills[m_iPickAmountControl].mAAdIDInvoiceCurrency = decimal.Zero;
                m_lstPendingBills[m_iPickAmountControl].mAAdIDLocalCurrency = decimal.Zero;

                if (bAutoAdjust == false)
                {
                    fgAdjustment.SetCellText(lastPickAmountControl, m_mAAIDBaseCurrencyIndex, l_dAmountToAdjustBaseCurrency, false);
                    fgAdjustment.SetCellText(lastPickAmountControl, m_mAAIDInvoiceCurrencyIndex, DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal(l_dAmountToAdjustTranCurrency,
                        m_lstPendingBills[m_iPickAmountControl].dGeneralRoundOff,
                          (RoundingType)m_lstPendingBills[m_iPickAmountControl].iRoundingType,
                          m_lstPendingBills[m_iPickAmountControl].iNoOfDecimals), false);
                    fgAdjustment.SetCellText(lastPickAmountControl, m_mAAIDLocalCurrencyIndex, decAmountRemaining, false);
                    //To clear AdIDbasecurrency in case it set
                    fgAdjustment.SetCellText(lastPickAmountControl, m_mAAdIDBaseCurrencyIndex, 0, false);
                    fgAdjustment.SetCellText(lastPickAmountControl, m_mAAdIDInvoiceCurrencyIndex, 0, false);
                    fgAdjustment.SetCellText(lastPickAmountControl, m_mAAdIDLocalCurrencyIndex, 0, false);
                }
            }
            else
            {
                // Mirror of the block above for reference mode, including the same rounding
                // difference between the list value and the grid value.
                m_lstPendingBills[m_iPickAmountControl].mAAdIDBaseCurrency = Convert.ToDecimal(DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal(l_dAmountToAdjustBaseCurrency));
                m_lstPendingBills[m_iPickAmountControl].mAAdIDInvoiceCurrency = Convert.ToDecimal(DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal(l_dAmountToAdjustTranCurrency,
                      m_lstPendingBills[m_iPickAmountControl].dGeneralRoundOff,
                     (RoundingType)m_lstPendingBills[m_iPickAmountControl].iRoundingType,
                     m_lstPendingBills[m_iPickAmountControl].iNoOfDecimals));
                m_lstPendingBills[m_iPickAmountControl].mAAdIDLocalCurrency = decAmountRemaining;
                //To clear Adbase currency in case it set
                m_lstPendingBills[m_iPickAmountControl].mAAIDBaseCurrency = decimal.Zero;
                m_lstPendingBills[m_iPickAmountControl].mAAIDInvoiceCurrency = decimal.Zero;
                m_lstPendingBills[m_iPickAmountControl].mAAIDLocalCurrency = decimal.Zero;

                if (bAutoAdjust == false)
                {
                    fgAdjustment.SetCellText(lastPickAmountControl, m_mAAIDBaseCurrencyIndex, 0, false);
                    fgAdjustment.SetCellText(lastPickAmountControl, m_mAAIDInvoiceCurrencyIndex, 0, false);
                    fgAdjustment.SetCellText(lastPickAmountControl, m_mAAIDLocalCurrencyIndex, 0, false);
                    //To clear Adbase currency in case it set
                    fgAdjustment.SetCellText(lastPickAmountControl, m_mAAdIDBaseCurrencyIndex, l_dAmountToAdjustBaseCurrency, false);
                    fgAdjustment.SetCellText(lastPickAmountControl, m_mAAdIDInvoiceCurrencyIndex, DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal(l_dAmountToAdjustTranCurrency,
                        m_lstPendingBills[m_iPickAmountControl].dGeneralRoundOff,
                          (RoundingType)m_lstPendingBills[m_iPickAmountControl].iRoundingType,
                          m_lstPendingBills[m_iPickAmountControl].iNoOfDecimals), false);
                    fgAdjustment.SetCellText(lastPickAmountControl, m_mAAdIDLocalCurrencyIndex, decAmountRemaining, false);
                }
            }
            // mNativeCurrency is written in both modes, rounded with transaction-currency settings
            // on the list and unrounded in the grid. These per-bill values are what the
            // reference-mode guard near the top sums.
            m_lstPendingBills[m_iPickAmountControl].mNativeCurrency = Convert.ToDecimal(DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal(l_dAmountToAdjustNativeCurrency,
                m_TransactionCurrency.GeneralRoundOff,
                (RoundingType)m_TransactionCurrency.RoundingType,
                m_TransactionCurrency.NoofDecimals));


            if (bAutoAdjust == false)
            {
                fgAdjustment.SetCellText(lastPickAmountControl, m_mNativeCurrencyIndex, l_dAmountToAdjustNativeCurrency, false);
            }

            // Discount applies only when the bill has a positive discount percentage. Without
            // partial-payment discount, the full actual discount is granted only when tran equals
            // the bill's whole mBATDBillCurrency. In any other case the discount fields keep their
            // previous values.
            if (m_lstPendingBills[m_iPickAmountControl].dDiscountPercentage > decimal.Zero)
            {
                if (bApplyDiscountForPartialPayment == false)
                {
                    //This Condition is for Spl Udhaar & DB Edition also. because here we are not doing any partial payment Udhaar
                    //Transaction Date < Expiry Date
                    if (m_lstPendingBills[m_iPickAmountControl].mBATDBillCurrency == l_dAmountToAdjustTranCurrency)
                    {
                        m_lstPendingBills[m_iPickAmountControl].dDiscountAmount = Convert.ToDecimal(DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal(m_lstPendingBills[m_iPickAmountControl].dActualDiscountAmount));
                        m_lstPendingBills[m_iPickAmountControl].dDiscountAmountTC = Convert.ToDecimal(DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal(m_lstPendingBills[m_iPickAmountControl].dActualDiscountAmountTC,
                            m_lstPendingBills[m_iPickAmountControl].dGeneralRoundOff,
                             (RoundingType)m_lstPendingBills[m_iPickAmountControl].iRoundingType,
                             m_lstPendingBills[m_iPickAmountControl].iNoOfDecimals));

                        if (bAutoAdjust == false)
                        {
                            fgAdjustment.SetCellText(lastPickAmountControl, m_dDiscountAmountIndex, m_lstPendingBills[m_iPickAmountControl].dActualDiscountAmount, false);
                            fgAdjustment.SetCellText(lastPickAmountControl, m_dDiscountAmountTCIndex, m_lstPendingBills[m_iPickAmountControl].dActualDiscountAmountTC, false);
                        }
                    }
                }
                else
                {
                    // Partial-payment discount is prorated: actual discount × base applied ÷ the
                    // bill's base amount. Example: 400 of 1,000 with a discount of 20 gives 8. The
                    // TC figure uses tran and mBATDBillCurrency the same way. Both bill totals
                    // must be nonzero, or decimal division throws.
                    m_lstPendingBills[m_iPickAmountControl].dDiscountAmount = Convert.ToDecimal(DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal(
                    ((l_dAmountToAdjustBaseCurrency
                    * Convert.ToDecimal(DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal(m_lstPendingBills[m_iPickAmountControl].dActualDiscountAmount))
                    / Convert.ToDecimal(m_lstPendingBills[m_iPickAmountControl].mBATDBaseCurrency)))));
                    m_lstPendingBills[m_iPickAmountControl].dDiscountAmountTC = Convert.ToDecimal(DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal(
                    ((l_dAmountToAdjustTranCurrency
                    * Convert.ToDecimal(DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal(m_lstPendingBills[m_iPickAmountControl].dActualDiscountAmountTC,
                    m_lstPendingBills[m_iPickAmountControl].dGeneralRoundOff,
                     (RoundingType)m_lstPendingBills[m_iPickAmountControl].iRoundingType,
                     m_lstPendingBills[m_iPickAmountControl].iNoOfDecimals))
                    / Convert.ToDecimal(m_lstPendingBills[m_iPickAmountControl].mBATDBillCurrency)))));

                    if (bAutoAdjust == false)
                    {
                        fgAdjustment.SetCellText(lastPickAmountControl, m_dDiscountAmountIndex, m_lstPendingBills[m_iPickAmountControl].dDiscountAmount, false);
                        fgAdjustment.SetCellText(lastPickAmountControl, m_dDiscountAmountTCIndex, m_lstPendingBills[m_iPickAmountControl].dDiscountAmountTC, false);
                    }
                }
            }
            else
            {
                // Without a discount percentage, both discount fields and their grid cells are
                // cleared.
                m_lstPendingBills[m_iPickAmountControl].dDiscountAmount = decimal.Zero;
                m_lstPendingBills[m_iPickAmountControl].dDiscountAmountTC = decimal.Zero;

                if (bAutoAdjust == false)
                {
                    fgAdjustment.SetCellText(lastPickAmountControl, m_dDiscountAmountIndex, 0, false);
                    fgAdjustment.SetCellText(lastPickAmountControl, m_dDiscountAmountTCIndex, 0, false);
                }
            }

            //provided PositiveAmount to know amount sign
            //Exchange Difference = Previous Exchange Difference + Sum ((New Applied Amount * Difference due to change in Rate))

            if (Convert.ToInt16(cboAdjustBills.Tag) == 0)
            {
                // m_iColIndex is set to the base-amount column of the mode that was just written.
                m_iColIndex = m_mAAIDBaseCurrencyIndex;
            }
            else
            {
                m_iColIndex = m_mAAdIDBaseCurrencyIndex;
            }
            // The exchange difference is computed only when maintaining in invoice currency;
            // otherwise it is zero. Every branch works from the rounded amounts just stored on the
            // bill. The branches other than direct conversion apply the m_bPositiveAmount sign.
            if (bMaintainInInvoiceCurrency)
            {
                decimal ExchnageDiff = 0;
                if (bDirectConversion)
                {
                    // Direct conversion compares native converted back at dRate with the invoice
                    // amount at the bill rate. Example: 1,050 × 1.2 = 1,260 less 100 × 12.4 =
                    // 1,240 gives 20. No m_bPositiveAmount sign is applied in this branch. In
                    // reference mode mAAIDInvoiceCurrency was just zeroed, so AppliedAmt is zero.
                    decimal AppliedAmt = m_lstPendingBills[m_iPickAmountControl].mAAIDInvoiceCurrency * l_dAmtNativeCurrency;
                    ExchnageDiff = Convert.ToDecimal(DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal(
                            (m_lstPendingBills[m_iPickAmountControl].mNativeCurrency * m_objBillFilter.dRate),
                              m_TransactionCurrency.GeneralRoundOff,
                             (RoundingType)m_TransactionCurrency.RoundingType,
                             m_TransactionCurrency.NoofDecimals)) - AppliedAmt;
                    ExchnageDiff = Convert.ToDecimal(DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal(ExchnageDiff));
                }
                else
                {
                    //If Ammendment is there of Trans & then do settlement ExchDiff is already reflected in Amt.So don't addup
                    if (m_lstPendingBills[m_iPickAmountControl].mAAIDBaseCurrency == m_lstPendingBills[m_iPickAmountControl].mBAIDInvoiceCurrency)
                    {
                        // Reached when the applied base equals the bill's full invoice base. With
                        // equal invoice and bill rates, the difference is previous adjustments
                        // plus applied base minus OriginalAmount plus discount. Example: 50 +
                        // 1,000 − 1,100 + 20 = −30, which becomes 30 when m_bPositiveAmount is
                        // false.
                        if ((m_lstPendingBills[m_iPickAmountControl].mBAIDConversionRate - m_lstPendingBills[m_iPickAmountControl].mBATDConversionRate) == decimal.Zero)
                        {
                            ExchnageDiff = m_lstPendingBills[m_iPickAmountControl].dPreviousAdjustedAmount + m_lstPendingBills[m_iPickAmountControl].mAAIDBaseCurrency - m_lstPendingBills[m_iPickAmountControl].OriginalAmount + m_lstPendingBills[m_iPickAmountControl].dDiscountAmount;
                            decimal l_dAA = m_lstPendingBills[m_iPickAmountControl].mAAIDBaseCurrency;

                            ExchnageDiff = ExchnageDiff * (m_bPositiveAmount == true ? 1 : -1);
                            if (bAutoAdjust == false)
                            {
                                // Rewrites the grid base cell with the rounded stored amount,
                                // replacing the unrounded value written earlier in this method.
                                fgAdjustment.SetCellText(lastPickAmountControl, m_mAAIDBaseCurrencyIndex, l_dAA, false);
                            }
                        }
                        else
                        {
                            // With differing rates, two candidates are built: ExchnageDiff1 from
                            // the base amounts, and ExchnageDiff from the rate gap × invoice
                            // amount, rounded. When their magnitudes differ by at most 0.2, the
                            // base difference is kept. Example: 12.34 against 12.40 keeps 12.34,
                            // while a larger gap keeps the rate-based figure.
                            decimal ExchnageDiff1 = (m_lstPendingBills[m_iPickAmountControl].mAAIDBaseCurrency - m_lstPendingBills[m_iPickAmountControl].mBATDBaseCurrency) * (m_bPositiveAmount == true ? 1 : -1);
                            ExchnageDiff = Convert.ToDecimal(DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal(((m_lstPendingBills[m_iPickAmountControl].mBAIDConversionRate - m_lstPendingBills[m_iPickAmountControl].mBATDConversionRate) * m_lstPendingBills[m_iPickAmountControl].mAAIDInvoiceCurrency))) * (m_bPositiveAmount == true ? 1 : -1);

                            //Handling Round pbm if just does inc/Dec entry(Whose exchng rate + smthng)
                            //certain case Amt like 1263.90 --> exchng rate incremented by 0.1234. Arthematic round w.r.to 3 decimal returning Exchng amt
                            //Diff as 0.156. Thus causing difference when doing Div or Auto Adj.
                            //So Removing roudning if its diff is very less
                            if (System.Math.Abs(System.Math.Abs(ExchnageDiff1) - System.Math.Abs(ExchnageDiff)) <= 0.2M)
                                ExchnageDiff = ExchnageDiff1;
                        }
                    }
                    else if (m_lstPendingBills[m_iPickAmountControl].mAAIDInvoiceCurrency == m_lstPendingBills[m_iPickAmountControl].mBATDBillCurrency)
                    {
                        //FAappl: Propers Rate and ExchDiff not transfered to Pending(automatically for non FA).So thats Exc diff blank 4 FA
                        //As overall Exchange Diff is been taken into consideration Diff will show twice
                        if (m_objBillFilter.iCurrencyId == l_iAdjustmentCurrency)
                        {
                            // The full bill is applied in invoice currency and the currencies
                            // match. The difference is the previous adjusted amount plus applied
                            // base minus OriginalAmount plus discount, with the two parts rounded
                            // separately before adding.
                            ExchnageDiff = Convert.ToDecimal(DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal(m_lstPendingBills[m_iPickAmountControl].dPreviousAdjustedAmount)) + Convert.ToDecimal(DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal(m_lstPendingBills[m_iPickAmountControl].mAAIDBaseCurrency - m_lstPendingBills[m_iPickAmountControl].OriginalAmount + m_lstPendingBills[m_iPickAmountControl].dDiscountAmount));
                        }
                        else
                        {
                            if (bDirectConversion)
                            {
                                decimal AppliedAmt = m_lstPendingBills[m_iPickAmountControl].mAAIDInvoiceCurrency * l_dAmtNativeCurrency;
                                ExchnageDiff = Convert.ToDecimal(DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal(
                                        m_lstPendingBills[m_iPickAmountControl].mAAIDBaseCurrency,
                                         m_TransactionCurrency.GeneralRoundOff,
                                        (RoundingType)m_TransactionCurrency.RoundingType,
                                        m_TransactionCurrency.NoofDecimals)) - AppliedAmt;
                            }
                            else
                            {
                                // Different currencies: rate gap × applied invoice amount.
                                // Example: (82 − 80) × 100 = 200, rounded with the default
                                // precision.
                                ExchnageDiff = Convert.ToDecimal(DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal(((m_lstPendingBills[m_iPickAmountControl].mBAIDConversionRate - m_lstPendingBills[m_iPickAmountControl].mBATDConversionRate) * m_lstPendingBills[m_iPickAmountControl].mAAIDInvoiceCurrency)));
                            }
                        }
                        ExchnageDiff = ExchnageDiff * (m_bPositiveAmount == true ? 1 : -1);
                    }
                    else
                    {
                        // Partial application uses the same rate-gap formula, then applies the
                        // m_bPositiveAmount sign.
                        ExchnageDiff = Convert.ToDecimal(DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal(((m_lstPendingBills[m_iPickAmountControl].mBAIDConversionRate - m_lstPendingBills[m_iPickAmountControl].mBATDConversionRate) * m_lstPendingBills[m_iPickAmountControl].mAAIDInvoiceCurrency)));
                        ExchnageDiff = ExchnageDiff * (m_bPositiveAmount == true ? 1 : -1);
                    }
                }
                // Stored rounded with the default precision, and the grid receives that same
                // stored value.
                m_lstPendingBills[m_iPickAmountControl].mExchangeDifference = Convert.ToDecimal(DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal(ExchnageDiff));
                if (bAutoAdjust == false)
                {
                    fgAdjustment.SetCellText(lastPickAmountControl, m_mExchangeDifferenceIndex, m_lstPendingBills[m_iPickAmountControl].mExchangeDifference, false);
                }
            }
            else
            {
                m_lstPendingBills[m_iPickAmountControl].mExchangeDifference = decimal.Zero;
                if (bAutoAdjust == false)
                {
                    fgAdjustment.SetCellText(lastPickAmountControl, m_mExchangeDifferenceIndex, m_lstPendingBills[m_iPickAmountControl].mExchangeDifference, false);
                }
            }
            // With local currency in use and a positive m_iFATagId, the local amount is recomputed
            // from the stored invoice amount × mBAIDLocalConversionRate. This overwrites the
            // figure derived from mBATDLocalConversionRate above. Example: 100 × 0.9 = 90 with
            // local rounding. In reference mode the invoice amount is zero here, so the result is
            // zero.
            if (bUseLocalCurrency && m_iFATagId > 0)
            {
                decimal dTempData = m_lstPendingBills[m_iPickAmountControl].mAAIDInvoiceCurrency;
                decimal l_dLocalRate = m_lstPendingBills[m_iPickAmountControl].mBAIDLocalConversionRate;
                //Actual Calculation for LocalAmount in Inv currency is "dTempData * l_dLocalRate", 
                //But as AdjustBase is Calculated from LocalAmt & LocalRate, 
                //If there is any deviation in LocalAmtInv due to its rounding, its recalculted & 
                //used to cal AdjustBase
                decimal l_dLocalRoundedData = dTempData * m_lstPendingBills[m_iPickAmountControl].mBAIDLocalConversionRate;
                l_dLocalRoundedData = Convert.ToDecimal(DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal(
                     l_dLocalRoundedData,
                     m_lstPendingBills[m_iPickAmountControl].dLocalGeneralRoundOff,
                     (RoundingType)m_lstPendingBills[m_iPickAmountControl].iLocalRoundingType,
                     m_lstPendingBills[m_iPickAmountControl].iLocalNoOfDecimals));

                m_lstPendingBills[m_iPickAmountControl].mAAIDLocalCurrency = l_dLocalRoundedData;
                if (bAutoAdjust == false)
                {
                    fgAdjustment.SetCellText(lastPickAmountControl, m_mAAIDLocalCurrencyIndex, l_dLocalRoundedData, false);
                }

                if (bMaintainInInvoiceCurrency)
                {
                    // The local exchange difference is the local rate gap × applied invoice
                    // amount, signed by m_bPositiveAmount and rounded with local settings.
                    // Example: (0.92 − 0.90) × 100 = 2.
                    decimal ExchangeLocalDiff = (m_lstPendingBills[m_iPickAmountControl].mBAIDLocalConversionRate - m_lstPendingBills[m_iPickAmountControl].mBATDLocalConversionRate) * m_lstPendingBills[m_iPickAmountControl].mAAIDInvoiceCurrency;
                    m_lstPendingBills[m_iPickAmountControl].mLocalExchangeDiff = Convert.ToDecimal(DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal(ExchangeLocalDiff * (m_bPositiveAmount == true ? 1 : -1),
                         m_lstPendingBills[m_iPickAmountControl].dLocalGeneralRoundOff,
                         (RoundingType)m_lstPendingBills[m_iPickAmountControl].iLocalRoundingType,
                         m_lstPendingBills[m_iPickAmountControl].iLocalNoOfDecimals));
                    if (bAutoAdjust == false)
                    {
                        fgAdjustment.SetCellText(lastPickAmountControl, m_mLocalExchangeDiffIndex, m_lstPendingBills[m_iPickAmountControl].mLocalExchangeDiff, false);
                    }
                }
                else
                {
                    m_lstPendingBills[m_iPickAmountControl].mLocalExchangeDiff = decimal.Zero;
                    if (bAutoAdjust == false)
                    {
                        fgAdjustment.SetCellText(lastPickAmountControl, m_mLocalExchangeDiffIndex, m_lstPendingBills[m_iPickAmountControl].mLocalExchangeDiff, false);
                    }
                }
            }

            // Selection follows the final unrounded base: a positive base selects the bill and
            // ticks its grid cell, and zero or negative clears both. A capped amount of zero
            // therefore deselects the bill.
            if (l_dAmountToAdjustBaseCurrency > decimal.Zero) //Handling Payment Currency != Transaciton Currency
            {
                m_lstPendingBills[m_iPickAmountControl].Select = true;
                if (bAutoAdjust == false)
                {
                    fgAdjustment.SetCellText(lastPickAmountControl, m_colSelectIndex, 1, false);
                }
            }
            else
            {
                m_lstPendingBills[m_iPickAmountControl].Select = false;
                if (bAutoAdjust == false)
                {
                    fgAdjustment.SetCellText(lastPickAmountControl, m_colSelectIndex, 0, false);
                }
            }
            // While bSelectAllClicked is set, this refresh is skipped. Otherwise
            // AssignLableCaptions and DisplayLineInfo run with the picked bill, after all list
            // updates above are complete.
            if (bSelectAllClicked == false)
            {
                AssignLableCaptions();
                DisplayLineInfo(m_lstPendingBills[m_iPickAmountControl]);
            }
        }
    }
}
