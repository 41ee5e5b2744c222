/*
 * Works out how much of the pending bill at m_lstPendingBills[m_iPickAmountControl] is adjusted,
 * as three figures: decTransAmount rounded with the default currency, decInvoiceAmount with the
 * bill's own rounding, and decLocalAmount with m_TransactionCurrency. PickAdjustments takes
 * starting figures from the bill's mBATD and mBAID fields and, when
 * tbAmountToAdjustInBaseCurrencyValue is non-zero, caps them by the amount still left plus what
 * the bill already holds. Results go to the mAAID or mAAdID fields, chosen by
 * AdjustBillsSelectedIndex, and are subtracted from txtblkAmounttobeadjust and
 * txtblkAmounttobeadjustTranCurr, so each call leaves less for the next. Discount, exchange
 * difference, local figures and Select follow from the stored values.
 */
using Focus.Common.DataStructs;
using Focus.Transactions.DataStructs;
using System;
using System.Data.Common;
using System.Linq;


namespace Focus.Transactions.BL
{
    public partial class AutoAdjustBills
    {
        /// <summary>
        /// Takes no arguments and returns nothing: it works only on instance state and mutates one
        /// bill plus the two remaining-amount fields. m_iPickAmountControl must index an existing
        /// entry of m_lstPendingBills before the call, or the first indexing fails. Calling it
        /// twice for the same bill is not neutral, because the remainders are reduced on each call.
        /// </summary>
        private void PickAdjustments()
        {
            // Through the method, decTransAmount is rounded with m_objBillFilter.DefaultCurrency
            // settings, decInvoiceAmount with the bill's dGeneralRoundOff, iRoundingType and
            // iNoOfDecimals, and decLocalAmount with m_TransactionCurrency settings. Where a step
            // skips rounding, the raw product or quotient is what gets stored.
            decimal decTransAmount = 0;
            decimal decInvoiceAmount = 0;
            decimal decLocalAmount = 0;
            decimal decAdjustAmount = 0;
            decimal decAdjustAmountC = 0;
            decimal decAdjustAmountLocalC = 0;
            decimal decAdjustAmountLocal = 0;
            // The default of 1 is replaced at once by the bill's mBAIDConversionRate. Every
            // division by decRate below throws DivideByZeroException if that rate is 0.
            decimal decRate = 1;
            decimal decNativeConvRate = 0;
            // Used only at the end, where a value of 0 is treated as 1 when turning the invoice
            // figure into a local one.
            decimal decBillTDLocalCurrency = 0;

            // The bill's currency id. It is compared with m_objBillFilter.iCurrencyId to choose
            // between same-currency and cross-currency formulas, both for the starting figures and
            // for the capping.
            int iBillDueCurrencyId = Convert.ToInt32(m_lstPendingBills[m_iPickAmountControl].iCurrencyId);

            decimal decBillDueConvRate = m_lstPendingBills[m_iPickAmountControl].mBATDConversionRate;
            decRate = m_lstPendingBills[m_iPickAmountControl].mBAIDConversionRate;
            decBillTDLocalCurrency = m_lstPendingBills[m_iPickAmountControl].mBATDLocalConversionRate;
            // decNativeConvRate is used only in the bDirectConversion branches. There it
            // multiplies the invoice figure to give the local figure, or divides the local figure
            // to give the invoice figure back.
            decNativeConvRate = m_lstPendingBills[m_iPickAmountControl].mNativeExchangeRate;

            // Same currency on both sides: the base figure is mBATDBaseCurrency as is, and
            // mBATDBillCurrency is rounded twice. It is rounded first to the bill's precision and
            // then to m_TransactionCurrency's, so decLocalAmount equals decInvoiceAmount apart
            // from rounding.
            if (m_objBillFilter.iCurrencyId == iBillDueCurrencyId)
            {
                decTransAmount = m_lstPendingBills[m_iPickAmountControl].mBATDBaseCurrency;
                decInvoiceAmount = Convert.ToDecimal(DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal(m_lstPendingBills[m_iPickAmountControl].mBATDBillCurrency, m_lstPendingBills[m_iPickAmountControl].dGeneralRoundOff, (RoundingType)m_lstPendingBills[m_iPickAmountControl].iRoundingType, m_lstPendingBills[m_iPickAmountControl].iNoOfDecimals));
                decLocalAmount = Convert.ToDecimal(DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal(decInvoiceAmount, m_TransactionCurrency.GeneralRoundOff, (RoundingType)m_TransactionCurrency.RoundingType, m_TransactionCurrency.NoofDecimals));
            }
            else
            {
                // Cross-currency starting figures split three ways when amounts are kept in
                // invoice currency: filter currency equal to the default currency, direct
                // conversion through decNativeConvRate, or neither.
                if (bMaintainInInvoiceCurrency)
                {
                    // to handle payment and AP\\AR
                    if (m_objBillFilter.iCurrencyId == m_objBillFilter.DefaultCurrency.CurrencyId)
                    {
                        // Starts from mBAIDInvoiceCurrency and divides it by decRate for the
                        // invoice figure and by m_objBillFilter.dRate for the local figure.
                        // Example: 500 with decRate 5 and dRate 2 gives invoice 100 and local 250.
                        decTransAmount = m_lstPendingBills[m_iPickAmountControl].mBAIDInvoiceCurrency;
                        decInvoiceAmount = Convert.ToDecimal(DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal(decTransAmount / decRate, m_lstPendingBills[m_iPickAmountControl].dGeneralRoundOff, (RoundingType)m_lstPendingBills[m_iPickAmountControl].iRoundingType, m_lstPendingBills[m_iPickAmountControl].iNoOfDecimals));
                        decLocalAmount = Convert.ToDecimal(DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal(decTransAmount / m_objBillFilter.dRate, m_TransactionCurrency.GeneralRoundOff, (RoundingType)m_TransactionCurrency.RoundingType, m_TransactionCurrency.NoofDecimals));
                    }
                    else if (bDirectConversion) // to handle different transaction and Billing currency
                    {
                        // Direct conversion starts from the bill-currency balance and goes through
                        // local currency to reach the base figure. Example: invoice 100,
                        // decNativeConvRate 2 and dRate 0.5 give local 200 and base 100.
                        decInvoiceAmount = Convert.ToDecimal(DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal(m_lstPendingBills[m_iPickAmountControl].mBATDBillCurrency, m_lstPendingBills[m_iPickAmountControl].dGeneralRoundOff, (RoundingType)m_lstPendingBills[m_iPickAmountControl].iRoundingType, m_lstPendingBills[m_iPickAmountControl].iNoOfDecimals));
                        decLocalAmount = Convert.ToDecimal(DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal(decInvoiceAmount * decNativeConvRate, m_TransactionCurrency.GeneralRoundOff, (RoundingType)m_TransactionCurrency.RoundingType, m_TransactionCurrency.NoofDecimals));
                        // This product is not rounded, and it is stored unrounded unless the
                        // capping section below recomputes decTransAmount.
                        decTransAmount = decLocalAmount * m_objBillFilter.dRate;   // Equivalent amount needed to calculate based on bill due conv rate
                    }
                    else
                    {
                        // The base figure comes from mBAIDInvoiceCurrency and the invoice figure
                        // from mBATDBillCurrency, independently of each other. The local figure is
                        // the base divided by dRate, so the three figures need not agree through
                        // decRate here.
                        decTransAmount = m_lstPendingBills[m_iPickAmountControl].mBAIDInvoiceCurrency;
                        decInvoiceAmount = Convert.ToDecimal(DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal(m_lstPendingBills[m_iPickAmountControl].mBATDBillCurrency, m_lstPendingBills[m_iPickAmountControl].dGeneralRoundOff, (RoundingType)m_lstPendingBills[m_iPickAmountControl].iRoundingType, m_lstPendingBills[m_iPickAmountControl].iNoOfDecimals));
                        decLocalAmount = Convert.ToDecimal(DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal(decTransAmount / m_objBillFilter.dRate, m_TransactionCurrency.GeneralRoundOff, (RoundingType)m_TransactionCurrency.RoundingType, m_TransactionCurrency.NoofDecimals));
                    }
                }
                else
                {
                    // Without invoice-currency upkeep, the base balance drives everything. The
                    // invoice figure is the base divided by decRate, and the local figure is the
                    // base merely re-rounded. Example: base 500 and decRate 5 give invoice 100 and
                    // local 500.
                    decTransAmount = m_lstPendingBills[m_iPickAmountControl].mBATDBaseCurrency;
                    decInvoiceAmount = Convert.ToDecimal(DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal(decTransAmount / decRate, m_lstPendingBills[m_iPickAmountControl].dGeneralRoundOff, (RoundingType)m_lstPendingBills[m_iPickAmountControl].iRoundingType, m_lstPendingBills[m_iPickAmountControl].iNoOfDecimals));
                    decLocalAmount = Convert.ToDecimal(DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal(decTransAmount, m_TransactionCurrency.GeneralRoundOff, (RoundingType)m_TransactionCurrency.RoundingType, m_TransactionCurrency.NoofDecimals));
                }
            }

            // A zero amount to adjust skips all capping, so the bill keeps the starting figures
            // computed above and they are written back unchanged.
            if (Convert.ToDecimal(tbAmountToAdjustInBaseCurrencyValue) != 0)
            {
                if (m_objBillFilter.iCurrencyId == iBillDueCurrencyId)
                {
                    // An index of 0 works against txtblkAmounttobeadjust,
                    // txtblkAmounttobeadjustTranCurr and the mAAID fields. Any other index works
                    // against the new-reference totals and the mAAdID fields.
                    if (AdjustBillsSelectedIndex == 0)
                    {
                        if (bMaintainInInvoiceCurrency)
                        {
                            // decAdjustAmountC is what this bill already holds from an earlier
                            // pick. Adding it to the remainder lets a re-pick take back its own
                            // share instead of counting it as used.
                            decAdjustAmountC = m_lstPendingBills[m_iPickAmountControl].mAAIDInvoiceCurrency;
                            // Example: invoice balance 1000, remainder 300 and 100 already held
                            // give a cap of 400, so invoice becomes 400. With a balance of only
                            // 350, the else path keeps 350 and converts it to base.
                            if (decInvoiceAmount >= Convert.ToDecimal(txtblkAmounttobeadjustTranCurr) + decAdjustAmountC)
                            {
                                decInvoiceAmount = Convert.ToDecimal(DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal(Convert.ToDecimal(txtblkAmounttobeadjustTranCurr) + decAdjustAmountC, m_lstPendingBills[m_iPickAmountControl].dGeneralRoundOff, (RoundingType)m_lstPendingBills[m_iPickAmountControl].iRoundingType, m_lstPendingBills[m_iPickAmountControl].iNoOfDecimals));
                                decTransAmount = Convert.ToDecimal(DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal(decInvoiceAmount * decRate, m_objBillFilter.DefaultCurrency.GeneralRoundOff, (RoundingType)m_objBillFilter.DefaultCurrency.RoundingType, m_objBillFilter.DefaultCurrency.NoofDecimals));
                            }
                            else
                            {
                                decTransAmount = Convert.ToDecimal(DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal(decInvoiceAmount * decRate, m_objBillFilter.DefaultCurrency.GeneralRoundOff, (RoundingType)m_objBillFilter.DefaultCurrency.RoundingType, m_objBillFilter.DefaultCurrency.NoofDecimals));
                            }
                            // Local is taken from the invoice figure here, not from the base one,
                            // because both sides share a currency on this path.
                            decLocalAmount = Convert.ToDecimal(DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal(decInvoiceAmount, m_TransactionCurrency.GeneralRoundOff, (RoundingType)m_TransactionCurrency.RoundingType, m_TransactionCurrency.NoofDecimals));
                        }
                        else
                        {
                            decAdjustAmountC = m_lstPendingBills[m_iPickAmountControl].mAAIDBaseCurrency;
                            // Same capping in base currency. Example: base balance 800, remainder
                            // 300 and 50 held give a base of 350, and the invoice figure becomes
                            // 350 divided by decRate.
                            if (decTransAmount >= Convert.ToDecimal(txtblkAmounttobeadjust) + decAdjustAmountC)
                            {
                                decTransAmount = Convert.ToDecimal(txtblkAmounttobeadjust) + decAdjustAmountC;
                                decInvoiceAmount = Convert.ToDecimal(DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal(decTransAmount / decRate, m_lstPendingBills[m_iPickAmountControl].dGeneralRoundOff, (RoundingType)m_lstPendingBills[m_iPickAmountControl].iRoundingType, m_lstPendingBills[m_iPickAmountControl].iNoOfDecimals));
                            }
                            else
                            {
                                // The bill cannot cover the remainder, so it is taken whole. The
                                // base figure is rebuilt from the invoice figure times decRate,
                                // which can differ slightly from mBATDBaseCurrency after rounding.
                                decTransAmount = Convert.ToDecimal(DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal(decInvoiceAmount * decRate, m_objBillFilter.DefaultCurrency.GeneralRoundOff, (RoundingType)m_objBillFilter.DefaultCurrency.RoundingType, m_objBillFilter.DefaultCurrency.NoofDecimals));
                            }
                            decLocalAmount = Convert.ToDecimal(DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal(decTransAmount, m_TransactionCurrency.GeneralRoundOff, (RoundingType)m_TransactionCurrency.RoundingType, m_TransactionCurrency.NoofDecimals));
                        }
                    }
                    else
                    {
                        // The remainder on this path is m_dNewRefAmountTranCurr minus
                        // tbNewRefAmountAdjValueTranCurr. Example: 1000 − 600 = 400, plus 50 held,
                        // gives a cap of 450 on the invoice figure.
                        decAdjustAmountC = m_lstPendingBills[m_iPickAmountControl].mAAdIDInvoiceCurrency;
                        if (decInvoiceAmount >= m_dNewRefAmountTranCurr - Convert.ToDecimal(tbNewRefAmountAdjValueTranCurr) + decAdjustAmountC)
                        {
                            decInvoiceAmount = Convert.ToDecimal(DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal(Convert.ToDecimal(m_dNewRefAmountTranCurr - Convert.ToDecimal(tbNewRefAmountAdjValueTranCurr)) + decAdjustAmountC, m_lstPendingBills[m_iPickAmountControl].dGeneralRoundOff, (RoundingType)m_lstPendingBills[m_iPickAmountControl].iRoundingType, m_lstPendingBills[m_iPickAmountControl].iNoOfDecimals));
                            decTransAmount = Convert.ToDecimal(DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal(decInvoiceAmount * decRate, m_objBillFilter.DefaultCurrency.GeneralRoundOff, (RoundingType)m_objBillFilter.DefaultCurrency.RoundingType, m_objBillFilter.DefaultCurrency.NoofDecimals));
                        }
                        else
                        {
                            decTransAmount = Convert.ToDecimal(DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal(decInvoiceAmount * decRate, m_objBillFilter.DefaultCurrency.GeneralRoundOff, (RoundingType)m_objBillFilter.DefaultCurrency.RoundingType, m_objBillFilter.DefaultCurrency.NoofDecimals));
                        }
                        // Unlike the index-0 same-currency path, local here is the base figure
                        // divided by m_objBillFilter.dRate.
                        decLocalAmount = Convert.ToDecimal(DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal(decTransAmount / m_objBillFilter.dRate, m_TransactionCurrency.GeneralRoundOff, (RoundingType)m_TransactionCurrency.RoundingType, m_TransactionCurrency.NoofDecimals));
                    }
                }
                else
                {
                    // Cross-currency capping. decAdjustAmountC starts as the base amount held, but
                    // each sub-branch below reloads it before comparing.
                    if (Convert.ToInt16(AdjustBillsSelectedIndex) == 0)
                    {
                        decAdjustAmountC = m_lstPendingBills[m_iPickAmountControl].mAAIDBaseCurrency;
                        if (bMaintainInInvoiceCurrency)
                        {
                            if (m_objBillFilter.iCurrencyId == iBillDueCurrencyId) // for payment/ar
                            {
                                decAdjustAmountC = m_lstPendingBills[m_iPickAmountControl].mAAIDInvoiceCurrency;
                                // The comparison and the cap use tbAmtToAdjInTransCurrencyValue
                                // rather than txtblkAmounttobeadjustTranCurr.
                                if (decInvoiceAmount >= Convert.ToDecimal(tbAmtToAdjInTransCurrencyValue) + decAdjustAmountC)
                                {
                                    decInvoiceAmount = Convert.ToDecimal(DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal(Convert.ToDecimal(tbAmtToAdjInTransCurrencyValue) + decAdjustAmountC, m_lstPendingBills[m_iPickAmountControl].dGeneralRoundOff, (RoundingType)m_lstPendingBills[m_iPickAmountControl].iRoundingType, m_lstPendingBills[m_iPickAmountControl].iNoOfDecimals));
                                    decTransAmount = Convert.ToDecimal(DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal(decInvoiceAmount * decRate, m_objBillFilter.DefaultCurrency.GeneralRoundOff, (RoundingType)m_objBillFilter.DefaultCurrency.RoundingType, m_objBillFilter.DefaultCurrency.NoofDecimals));
                                }
                                else
                                {
                                    decTransAmount = Convert.ToDecimal(DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal(decInvoiceAmount * decRate, m_objBillFilter.DefaultCurrency.GeneralRoundOff, (RoundingType)m_objBillFilter.DefaultCurrency.RoundingType, m_objBillFilter.DefaultCurrency.NoofDecimals));
                                }
                                decLocalAmount = Convert.ToDecimal(DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal(decInvoiceAmount, m_TransactionCurrency.GeneralRoundOff, (RoundingType)m_TransactionCurrency.RoundingType, m_TransactionCurrency.NoofDecimals));


                            }
                            else
                            {
                                decAdjustAmountC = m_lstPendingBills[m_iPickAmountControl].mAAIDInvoiceCurrency;
                                // The base balance is compared with the base remainder plus
                                // decAdjustAmountC, which at this point holds the invoice-currency
                                // amount already adjusted.
                                if (decTransAmount >= Convert.ToDecimal(txtblkAmounttobeadjust) + decAdjustAmountC) // check the amount for AP/AR
                                {
                                    // Reads the first element of m_arrBreakupByTag, so that array
                                    // must hold at least one entry, or indexing throws.
                                    if (m_arrBreakupByTag[0].iCurrencyId == m_objBillFilter.iCurrencyId)
                                    {
                                        if (m_objBillFilter.iCurrencyId != iBillDueCurrencyId)
                                        {
                                            // The base figure becomes the base remainder plus the
                                            // base amount this bill already holds. A total of
                                            // exactly 0 sets invoice and local to 0 directly
                                            // instead of converting.
                                            decTransAmount = Convert.ToDecimal(txtblkAmounttobeadjust) + m_lstPendingBills[m_iPickAmountControl].mAAIDBaseCurrency;
                                            if (decTransAmount != 0)
                                            {
                                                if (bDirectConversion)
                                                {
                                                    // Converts back and forth through local currency, so
                                                    // the stored base figure is the rounded round trip.
                                                    // Example: base 100 and dRate 0.5 give local 200;
                                                    // decNativeConvRate 2 gives invoice 100; base
                                                    // becomes 100 again. The invoice figure here uses
                                                    // m_TransactionCurrency rounding, not the bill's
                                                    // own.
                                                    decLocalAmount = Convert.ToDecimal(DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal(decTransAmount / m_objBillFilter.dRate, m_TransactionCurrency.GeneralRoundOff, (RoundingType)m_TransactionCurrency.RoundingType, m_TransactionCurrency.NoofDecimals));
                                                    decInvoiceAmount = Convert.ToDecimal(DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal(decLocalAmount / decNativeConvRate, m_TransactionCurrency.GeneralRoundOff, (RoundingType)m_TransactionCurrency.RoundingType, m_TransactionCurrency.NoofDecimals));
                                                    decTransAmount = Convert.ToDecimal(DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal(decLocalAmount * m_objBillFilter.dRate, m_objBillFilter.DefaultCurrency.GeneralRoundOff, (RoundingType)m_objBillFilter.DefaultCurrency.RoundingType, m_objBillFilter.DefaultCurrency.NoofDecimals));
                                                }
                                                else
                                                {
                                                    decInvoiceAmount = Convert.ToDecimal(DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal(Convert.ToDecimal(decTransAmount / m_lstPendingBills[m_iPickAmountControl].mBAIDConversionRate), m_lstPendingBills[m_iPickAmountControl].dGeneralRoundOff, (RoundingType)m_lstPendingBills[m_iPickAmountControl].iRoundingType, m_lstPendingBills[m_iPickAmountControl].iNoOfDecimals));
                                                    // When the base remainder equals the new base
                                                    // figure, the bill held nothing before. In that
                                                    // case, local takes txtblkAmounttobeadjustTranCurr
                                                    // as is, rather than dividing by dRate, so the local
                                                    // side matches the remaining transaction amount
                                                    // exactly.
                                                    decLocalAmount = Convert.ToDecimal(DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal(Convert.ToDecimal(txtblkAmounttobeadjust) == decTransAmount ? Convert.ToDecimal(txtblkAmounttobeadjustTranCurr) : decTransAmount / m_objBillFilter.dRate, m_TransactionCurrency.GeneralRoundOff, (RoundingType)m_TransactionCurrency.RoundingType, m_TransactionCurrency.NoofDecimals));
                                                }
                                            }
                                            else
                                            {
                                                decInvoiceAmount = 0;
                                                decLocalAmount = 0;
                                            }
                                        }
                                        else if (Convert.ToDecimal(txtblkAmounttobeadjust) > 0)
                                        {
                                            // Reached only when the base remainder is positive.
                                            // The base figure is remainder plus held base amount,
                                            // the invoice figure is that divided by decRate, and
                                            // the local figure is the base re-rounded.
                                            decTransAmount = Convert.ToDecimal(txtblkAmounttobeadjust) + m_lstPendingBills[m_iPickAmountControl].mAAIDBaseCurrency;
                                            if (decTransAmount != 0)
                                            {
                                                decInvoiceAmount = Convert.ToDecimal(DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal(Convert.ToDecimal(decTransAmount / decRate), m_lstPendingBills[m_iPickAmountControl].dGeneralRoundOff, (RoundingType)m_lstPendingBills[m_iPickAmountControl].iRoundingType, m_lstPendingBills[m_iPickAmountControl].iNoOfDecimals));
                                                decLocalAmount = Convert.ToDecimal(DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal(Convert.ToDecimal(decTransAmount), m_TransactionCurrency.GeneralRoundOff, (RoundingType)m_TransactionCurrency.RoundingType, m_TransactionCurrency.NoofDecimals));
                                            }
                                            else
                                            {
                                                decInvoiceAmount = 0;
                                                decLocalAmount = 0;
                                            }
                                        }
                                        else
                                        {
                                            // No positive remainder is left, so the bill keeps
                                            // exactly what it already holds in its mAAID fields,
                                            // re-rounded.
                                            decInvoiceAmount = Convert.ToDecimal(DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal(m_lstPendingBills[m_iPickAmountControl].mAAIDInvoiceCurrency, m_lstPendingBills[m_iPickAmountControl].dGeneralRoundOff, (RoundingType)m_lstPendingBills[m_iPickAmountControl].iRoundingType, m_lstPendingBills[m_iPickAmountControl].iNoOfDecimals));
                                            decTransAmount = m_lstPendingBills[m_iPickAmountControl].mAAIDBaseCurrency;
                                            decLocalAmount = Convert.ToDecimal(DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal(decTransAmount, m_TransactionCurrency.GeneralRoundOff, (RoundingType)m_TransactionCurrency.RoundingType, m_TransactionCurrency.NoofDecimals));
                                        }
                                    }
                                    else
                                    {
                                        // The first breakup entry has a different currency from
                                        // the filter. The cap is then taken in invoice currency
                                        // from txtblkAmounttobeadjustTranCurr plus the invoice
                                        // amount held, then converted to base with decRate.
                                        decInvoiceAmount = Convert.ToDecimal(DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal(Convert.ToDecimal(txtblkAmounttobeadjustTranCurr) + decAdjustAmountC, m_lstPendingBills[m_iPickAmountControl].dGeneralRoundOff, (RoundingType)m_lstPendingBills[m_iPickAmountControl].iRoundingType, m_lstPendingBills[m_iPickAmountControl].iNoOfDecimals));
                                        decTransAmount = Convert.ToDecimal(DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal(decInvoiceAmount * decRate, m_objBillFilter.DefaultCurrency.GeneralRoundOff, (RoundingType)m_objBillFilter.DefaultCurrency.RoundingType, m_objBillFilter.DefaultCurrency.NoofDecimals));
                                        decLocalAmount = Convert.ToDecimal(DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal(decInvoiceAmount, m_TransactionCurrency.GeneralRoundOff, (RoundingType)m_TransactionCurrency.RoundingType, m_TransactionCurrency.NoofDecimals));
                                    }
                                }
                                else if (bDirectConversion)
                                {
                                    // The bill's base balance is below the remainder, so the whole
                                    // bill-currency balance is taken and converted via
                                    // decNativeConvRate and dRate, as in the starting figures but
                                    // with the base figure rounded.
                                    decInvoiceAmount = Convert.ToDecimal(DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal(m_lstPendingBills[m_iPickAmountControl].mBATDBillCurrency, m_lstPendingBills[m_iPickAmountControl].dGeneralRoundOff, (RoundingType)m_lstPendingBills[m_iPickAmountControl].iRoundingType, m_lstPendingBills[m_iPickAmountControl].iNoOfDecimals));
                                    decLocalAmount = Convert.ToDecimal(DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal(decInvoiceAmount * decNativeConvRate, m_TransactionCurrency.GeneralRoundOff, (RoundingType)m_TransactionCurrency.RoundingType, m_TransactionCurrency.NoofDecimals));
                                    decTransAmount = Convert.ToDecimal(DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal(decLocalAmount * m_objBillFilter.dRate, m_objBillFilter.DefaultCurrency.GeneralRoundOff, (RoundingType)m_objBillFilter.DefaultCurrency.RoundingType, m_objBillFilter.DefaultCurrency.NoofDecimals));    // Equivalent amount needed to calculate based on bill due conv rate
                                }
                                else
                                {
                                    // The whole invoice balance is converted to base and local
                                    // first. The check that follows then shrinks it if the local
                                    // figure exceeds the transaction-currency remainder plus the
                                    // amount held.
                                    decTransAmount = Convert.ToDecimal(DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal(decInvoiceAmount * decRate, m_objBillFilter.DefaultCurrency.GeneralRoundOff, (RoundingType)m_objBillFilter.DefaultCurrency.RoundingType, m_objBillFilter.DefaultCurrency.NoofDecimals));
                                    decLocalAmount = Convert.ToDecimal(DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal(decTransAmount / m_objBillFilter.dRate, m_TransactionCurrency.GeneralRoundOff, (RoundingType)m_TransactionCurrency.RoundingType, m_TransactionCurrency.NoofDecimals));
                                    if (decLocalAmount > Convert.ToDecimal(txtblkAmounttobeadjustTranCurr) + decAdjustAmountC/*(for other currency case)*/)
                                    {
                                        decAdjustAmountC = m_lstPendingBills[m_iPickAmountControl].mAAIDInvoiceCurrency;
                                        if (decInvoiceAmount >= Convert.ToDecimal(txtblkAmounttobeadjustTranCurr) + decAdjustAmountC)
                                        {
                                            // The invoice cap is the base remainder divided by
                                            // decRate plus the invoice amount held. This mixes the
                                            // base remainder with an invoice-currency comparison
                                            // just above.
                                            decInvoiceAmount = Convert.ToDecimal(DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal(Convert.ToDecimal(txtblkAmounttobeadjust) / decRate + decAdjustAmountC, m_lstPendingBills[m_iPickAmountControl].dGeneralRoundOff, (RoundingType)m_lstPendingBills[m_iPickAmountControl].iRoundingType, m_lstPendingBills[m_iPickAmountControl].iNoOfDecimals));
                                            decTransAmount = Convert.ToDecimal(DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal(decInvoiceAmount * decRate, m_objBillFilter.DefaultCurrency.GeneralRoundOff, (RoundingType)m_objBillFilter.DefaultCurrency.RoundingType, m_objBillFilter.DefaultCurrency.NoofDecimals));
                                        }
                                        else
                                        {
                                            // Falls back to the transaction-currency remainder as
                                            // the local figure. The base figure is that times
                                            // dRate, left unrounded.
                                            decLocalAmount = Convert.ToDecimal(txtblkAmounttobeadjustTranCurr) + decAdjustAmountC;
                                            decTransAmount = decLocalAmount * m_objBillFilter.dRate;   // Equivalent amount needed to calculate based on bill due conv rate
                                        }
                                        // Local is always recomputed from the final base figure,
                                        // which replaces both earlier local values in this block
                                        // with a rounded one.
                                        decLocalAmount = Convert.ToDecimal(DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal(decTransAmount / m_objBillFilter.dRate, m_TransactionCurrency.GeneralRoundOff, (RoundingType)m_TransactionCurrency.RoundingType, m_TransactionCurrency.NoofDecimals));
                                    }
                                }
                            }
                        }
                        else
                        {
                            // When amounts are not kept in invoice currency, the capping is done
                            // purely in base currency, as on the same-currency path, with local
                            // equal to the rounded base figure.
                            decAdjustAmountC = m_lstPendingBills[m_iPickAmountControl].mAAIDBaseCurrency;
                            if (decTransAmount >= Convert.ToDecimal(txtblkAmounttobeadjust) + decAdjustAmountC)
                            {
                                decTransAmount = Convert.ToDecimal(txtblkAmounttobeadjust) + decAdjustAmountC;
                                decInvoiceAmount = Convert.ToDecimal(DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal(decTransAmount / decRate, m_lstPendingBills[m_iPickAmountControl].dGeneralRoundOff, (RoundingType)m_lstPendingBills[m_iPickAmountControl].iRoundingType, m_lstPendingBills[m_iPickAmountControl].iNoOfDecimals));
                            }
                            else
                            {
                                decTransAmount = Convert.ToDecimal(DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal(decInvoiceAmount * decRate, m_objBillFilter.DefaultCurrency.GeneralRoundOff, (RoundingType)m_objBillFilter.DefaultCurrency.RoundingType, m_objBillFilter.DefaultCurrency.NoofDecimals));
                            }
                            decLocalAmount = Convert.ToDecimal(DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal(decTransAmount, m_TransactionCurrency.GeneralRoundOff, (RoundingType)m_TransactionCurrency.RoundingType, m_TransactionCurrency.NoofDecimals));
                        }
                    }
                    else
                    {
                        decAdjustAmountC = m_lstPendingBills[m_iPickAmountControl].mAAdIDBaseCurrency;
                        // The sum covers every pending bill, this one included, and this bill's
                        // own share is added back. Example: new-reference balance 500, total held
                        // 300 of which this bill holds 100, gives a cap of 300. Without the if,
                        // the starting figures stay.
                        if (decTransAmount >= Convert.ToDecimal(tbNewRefBalAmountValue) - m_lstPendingBills.Sum(p => p.mAAdIDBaseCurrency) + decAdjustAmountC)
                        {
                            decTransAmount = Convert.ToDecimal(tbNewRefBalAmountValue) - m_lstPendingBills.Sum(p => p.mAAdIDBaseCurrency) + decAdjustAmountC;
                            decLocalAmount = Convert.ToDecimal(DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal(decTransAmount, m_TransactionCurrency.GeneralRoundOff, (RoundingType)m_TransactionCurrency.RoundingType, m_TransactionCurrency.NoofDecimals));
                            decInvoiceAmount = Convert.ToDecimal(DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal(decTransAmount / decRate, m_lstPendingBills[m_iPickAmountControl].dGeneralRoundOff, (RoundingType)m_lstPendingBills[m_iPickAmountControl].iRoundingType, m_lstPendingBills[m_iPickAmountControl].iNoOfDecimals));
                        }
                    }

                    // Any cross-currency path that left the invoice figure at 0 rebuilds invoice
                    // and local from the base figure. A zero base figure gives 0 again.
                    if (decInvoiceAmount == 0)
                    {
                        decInvoiceAmount = Convert.ToDecimal(DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal(decTransAmount / decRate, m_lstPendingBills[m_iPickAmountControl].dGeneralRoundOff, (RoundingType)m_lstPendingBills[m_iPickAmountControl].iRoundingType, m_lstPendingBills[m_iPickAmountControl].iNoOfDecimals));
                        decLocalAmount = Convert.ToDecimal(DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal(decTransAmount / m_objBillFilter.dRate, m_TransactionCurrency.GeneralRoundOff, (RoundingType)m_TransactionCurrency.RoundingType, m_TransactionCurrency.NoofDecimals));
                    }
                }
            }

            // A local rate of 0 is treated as 1. Example: invoice 100 gives 100 with rate 0 and
            // 150 with rate 1.5. The product is not rounded.
            decAdjustAmountLocalC = decInvoiceAmount * (decBillTDLocalCurrency == 0 ? 1 : decBillTDLocalCurrency);
            // The same figures go to one of two field sets, so amounts picked under one index
            // never overwrite those picked under the other.
            if (Convert.ToInt16(AdjustBillsSelectedIndex) == 0)
            {
                m_lstPendingBills[m_iPickAmountControl].mAAIDBaseCurrency = decTransAmount;
                m_lstPendingBills[m_iPickAmountControl].mAAIDInvoiceCurrency = decInvoiceAmount;
                m_lstPendingBills[m_iPickAmountControl].mAAIDLocalCurrency = decAdjustAmountLocalC;
            }
            else
            {
                m_lstPendingBills[m_iPickAmountControl].mAAdIDBaseCurrency = decTransAmount;
                m_lstPendingBills[m_iPickAmountControl].mAAdIDInvoiceCurrency = decInvoiceAmount;
                m_lstPendingBills[m_iPickAmountControl].mAAdIDLocalCurrency = decAdjustAmountLocalC;
            }
            // mNativeCurrency is set on both paths and is read back below for the
            // direct-conversion exchange difference.
            m_lstPendingBills[m_iPickAmountControl].mNativeCurrency = Convert.ToDecimal(DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal(decLocalAmount, m_TransactionCurrency.GeneralRoundOff, (RoundingType)m_TransactionCurrency.RoundingType, m_TransactionCurrency.NoofDecimals));
            // The transaction-currency remainder is reduced by the local figure and rounded. The
            // base remainder on the next line is reduced by the base figure without rounding, and
            // either can go negative if a branch took more than was left.
            txtblkAmounttobeadjustTranCurr = Convert.ToDecimal(DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal(txtblkAmounttobeadjustTranCurr - decLocalAmount, m_TransactionCurrency.GeneralRoundOff, (RoundingType)m_TransactionCurrency.RoundingType, m_TransactionCurrency.NoofDecimals));
            txtblkAmounttobeadjust = txtblkAmounttobeadjust - decTransAmount;

            // Only bills with a positive discount percentage keep a discount. Any other bill has
            // both discount amounts reset to 0.
            if (m_lstPendingBills[m_iPickAmountControl].dDiscountPercentage > 0)
            {
                // here cahnging the discount amount in base currency
                if (!bApplyDiscountForPartialPayment)
                {
                    // Without partial-payment discount, the full discount is set only when the
                    // whole bill-currency balance is taken. On a partial pick, the existing
                    // discount amounts are left as they were.
                    if (m_lstPendingBills[m_iPickAmountControl].mBATDBillCurrency == decInvoiceAmount)
                    {
                        m_lstPendingBills[m_iPickAmountControl].dDiscountAmount = Convert.ToDecimal(DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal(m_lstPendingBills[m_iPickAmountControl].dActualDiscountAmount, m_objBillFilter.DefaultCurrency.GeneralRoundOff, (RoundingType)m_objBillFilter.DefaultCurrency.RoundingType, m_objBillFilter.DefaultCurrency.NoofDecimals));
                        m_lstPendingBills[m_iPickAmountControl].dDiscountAmountTC = Convert.ToDecimal(DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal(m_lstPendingBills[m_iPickAmountControl].dActualDiscountAmountTC, m_lstPendingBills[m_iPickAmountControl].dGeneralRoundOff, (RoundingType)m_lstPendingBills[m_iPickAmountControl].iRoundingType, m_lstPendingBills[m_iPickAmountControl].iNoOfDecimals));
                    }
                }
                else
                {
                    // Pro-rata discount: the rounded full discount is scaled by the share of the
                    // base balance taken. Example: discount 20, balance 1000 and base 400 give 8.
                    // A zero mBATDBaseCurrency or mBATDBillCurrency throws DivideByZeroException.
                    m_lstPendingBills[m_iPickAmountControl].dDiscountAmount = Convert.ToDecimal(DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal(decTransAmount * Convert.ToDecimal(DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal(m_lstPendingBills[m_iPickAmountControl].dActualDiscountAmount, m_objBillFilter.DefaultCurrency.GeneralRoundOff, (RoundingType)m_objBillFilter.DefaultCurrency.RoundingType, m_objBillFilter.DefaultCurrency.NoofDecimals)) / Convert.ToDecimal(m_lstPendingBills[m_iPickAmountControl].mBATDBaseCurrency), m_objBillFilter.DefaultCurrency.GeneralRoundOff, (RoundingType)m_objBillFilter.DefaultCurrency.RoundingType, m_objBillFilter.DefaultCurrency.NoofDecimals));
                    m_lstPendingBills[m_iPickAmountControl].dDiscountAmountTC = Convert.ToDecimal(DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal(decInvoiceAmount * Convert.ToDecimal(DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal(m_lstPendingBills[m_iPickAmountControl].dActualDiscountAmountTC, m_lstPendingBills[m_iPickAmountControl].dGeneralRoundOff, (RoundingType)m_lstPendingBills[m_iPickAmountControl].iRoundingType, m_lstPendingBills[m_iPickAmountControl].iNoOfDecimals)) / Convert.ToDecimal(m_lstPendingBills[m_iPickAmountControl].mBATDBillCurrency), m_lstPendingBills[m_iPickAmountControl].dGeneralRoundOff, (RoundingType)m_lstPendingBills[m_iPickAmountControl].iRoundingType, m_lstPendingBills[m_iPickAmountControl].iNoOfDecimals));
                }
            }
            else
            {
                m_lstPendingBills[m_iPickAmountControl].dDiscountAmount = 0;
                m_lstPendingBills[m_iPickAmountControl].dDiscountAmountTC = 0;
            }

            //Begin Calculate Exchange Gain\Loss Amt
            if (bMaintainInInvoiceCurrency)
            {
                // The exchange difference is rounded with the default currency settings and stored
                // on the bill. It is forced to 0 when amounts are not kept in invoice currency.
                decimal decDiffAmt = 0;
                if (bDirectConversion)
                {
                    decimal decATDInv = 0;
                    // Compares the stored local figure, taken back to base with dRate, against the
                    // invoice amount held taken to base with decRate. Example: native 200 and
                    // dRate 0.5 give 100, invoice 40 at decRate 2.6 gives 104, so the difference
                    // is −4.
                    decATDInv = m_lstPendingBills[m_iPickAmountControl].mAAIDInvoiceCurrency * decRate;
                    decDiffAmt = Convert.ToDecimal(DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal(m_lstPendingBills[m_iPickAmountControl].mNativeCurrency * m_objBillFilter.dRate, m_TransactionCurrency.GeneralRoundOff, (RoundingType)m_TransactionCurrency.RoundingType, m_TransactionCurrency.NoofDecimals)) - decATDInv;
                    decDiffAmt = Convert.ToDecimal(DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal(decDiffAmt, m_objBillFilter.DefaultCurrency.GeneralRoundOff, (RoundingType)m_objBillFilter.DefaultCurrency.RoundingType, m_objBillFilter.DefaultCurrency.NoofDecimals));
                }
                else
                {
                    // This branch runs when the base amount held equals mBAIDInvoiceCurrency. The
                    // inner cases then depend on whether the two conversion rates differ.
                    if (m_lstPendingBills[m_iPickAmountControl].mAAIDBaseCurrency == m_lstPendingBills[m_iPickAmountControl].mBAIDInvoiceCurrency)
                    {
                        // if both invoice and transaction currency is same then no need to calculate exchange gain\loss
                        if (m_lstPendingBills[m_iPickAmountControl].mBAIDConversionRate == 1 && m_lstPendingBills[m_iPickAmountControl].mBATDConversionRate == 1)
                            decDiffAmt = 0;
                        else if ((m_lstPendingBills[m_iPickAmountControl].mBAIDConversionRate - m_lstPendingBills[m_iPickAmountControl].mBATDConversionRate) == 0)
                        {
                            // Equal rates: the difference is the rounded dPreviousAdjustedAmount
                            // plus the rounded sum of base held minus OriginalAmount plus
                            // dDiscountAmount. The sign is then flipped when m_bPositiveAmount is
                            // false.
                            decDiffAmt = (Convert.ToDecimal(DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal(m_lstPendingBills[m_iPickAmountControl].dPreviousAdjustedAmount, m_objBillFilter.DefaultCurrency.GeneralRoundOff, (RoundingType)m_objBillFilter.DefaultCurrency.RoundingType, m_objBillFilter.DefaultCurrency.NoofDecimals)) + (Convert.ToDecimal(DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal(m_lstPendingBills[m_iPickAmountControl].mAAIDBaseCurrency - m_lstPendingBills[m_iPickAmountControl].OriginalAmount + m_lstPendingBills[m_iPickAmountControl].dDiscountAmount, m_objBillFilter.DefaultCurrency.GeneralRoundOff, (RoundingType)m_objBillFilter.DefaultCurrency.RoundingType, m_objBillFilter.DefaultCurrency.NoofDecimals))));
                            decDiffAmt = decDiffAmt * (m_bPositiveAmount == true ? 1 : -1);
                        }
                        else
                        {
                            // Two estimates are made: the gap between base held and base balance,
                            // and the rate difference times invoice held, both signed by
                            // m_bPositiveAmount.
                            decimal decDiffHomeLeft = Convert.ToDecimal(DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal((m_lstPendingBills[m_iPickAmountControl].mAAIDBaseCurrency - m_lstPendingBills[m_iPickAmountControl].mBATDBaseCurrency) * (m_bPositiveAmount == true ? 1 : -1), m_objBillFilter.DefaultCurrency.GeneralRoundOff, (RoundingType)m_objBillFilter.DefaultCurrency.RoundingType, m_objBillFilter.DefaultCurrency.NoofDecimals));
                            decDiffAmt = Convert.ToDecimal(DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal((m_lstPendingBills[m_iPickAmountControl].mBAIDConversionRate - m_lstPendingBills[m_iPickAmountControl].mBATDConversionRate) * m_lstPendingBills[m_iPickAmountControl].mAAIDInvoiceCurrency * (m_bPositiveAmount == true ? 1 : -1), m_objBillFilter.DefaultCurrency.GeneralRoundOff, (RoundingType)m_objBillFilter.DefaultCurrency.RoundingType, m_objBillFilter.DefaultCurrency.NoofDecimals));

                            // When the two estimates differ in size by at most 0.02, the
                            // balance-based one is kept. Example: 10.01 and 10.00 give 10.01;
                            // otherwise the rate-based figure stands.
                            if (Math.Abs(Math.Abs(decDiffHomeLeft) - Math.Abs(decDiffAmt)) <= 0.02M)
                            {
                                decDiffAmt = decDiffHomeLeft;
                            }
                        }
                    }
                    else
                    {
                        // The whole bill-currency balance was taken. Same currency uses the
                        // previous-adjusted formula, and any other case uses rate difference times
                        // invoice held. Both are signed by m_bPositiveAmount afterwards.
                        if (m_lstPendingBills[m_iPickAmountControl].mAAIDInvoiceCurrency == m_lstPendingBills[m_iPickAmountControl].mBATDBillCurrency)
                        {
                            if (m_objBillFilter.iCurrencyId == iBillDueCurrencyId)
                            {
                                decDiffAmt = (Convert.ToDecimal(DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal(m_lstPendingBills[m_iPickAmountControl].dPreviousAdjustedAmount, m_objBillFilter.DefaultCurrency.GeneralRoundOff, (RoundingType)m_objBillFilter.DefaultCurrency.RoundingType, m_objBillFilter.DefaultCurrency.NoofDecimals)) + (Convert.ToDecimal(DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal(m_lstPendingBills[m_iPickAmountControl].mAAIDBaseCurrency - m_lstPendingBills[m_iPickAmountControl].OriginalAmount + m_lstPendingBills[m_iPickAmountControl].dDiscountAmount, m_objBillFilter.DefaultCurrency.GeneralRoundOff, (RoundingType)m_objBillFilter.DefaultCurrency.RoundingType, m_objBillFilter.DefaultCurrency.NoofDecimals))));
                            }
                            else
                            {
                                decDiffAmt = Convert.ToDecimal(DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal((m_lstPendingBills[m_iPickAmountControl].mBAIDConversionRate - m_lstPendingBills[m_iPickAmountControl].mBATDConversionRate) * m_lstPendingBills[m_iPickAmountControl].mAAIDInvoiceCurrency, m_objBillFilter.DefaultCurrency.GeneralRoundOff, (RoundingType)m_objBillFilter.DefaultCurrency.RoundingType, m_objBillFilter.DefaultCurrency.NoofDecimals));
                            }
                            decDiffAmt = decDiffAmt * (m_bPositiveAmount == true ? 1 : -1);

                        }
                        else
                        {
                            // A partial pick always uses rate difference times invoice held,
                            // rounded and signed.
                            decDiffAmt = Convert.ToDecimal(DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal((m_lstPendingBills[m_iPickAmountControl].mBAIDConversionRate - m_lstPendingBills[m_iPickAmountControl].mBATDConversionRate) * m_lstPendingBills[m_iPickAmountControl].mAAIDInvoiceCurrency, m_objBillFilter.DefaultCurrency.GeneralRoundOff, (RoundingType)m_objBillFilter.DefaultCurrency.RoundingType, m_objBillFilter.DefaultCurrency.NoofDecimals));
                            decDiffAmt = decDiffAmt * (m_bPositiveAmount == true ? 1 : -1);

                        }
                    }
                }
                m_lstPendingBills[m_iPickAmountControl].mExchangeDifference = decDiffAmt;

            }
            else
            {
                m_lstPendingBills[m_iPickAmountControl].mExchangeDifference = 0;
            }
            //End Calculate Exchange Gain\Loss Amt

            if (bUseLocalCurrency && m_iFATagId > 0)
            {
                // Runs only with local currency enabled and a positive m_iFATagId. It recomputes
                // mAAIDLocalCurrency from mAAIDInvoiceCurrency times mBAIDLocalConversionRate,
                // replacing what the write-back above stored. This happens even when
                // AdjustBillsSelectedIndex is not 0.
                decimal decInvAd = m_lstPendingBills[m_iPickAmountControl].mAAIDInvoiceCurrency;
                decimal decBIConv = m_lstPendingBills[m_iPickAmountControl].mBAIDLocalConversionRate;
                decimal decLocalVal = decInvAd * decBIConv;
                m_lstPendingBills[m_iPickAmountControl].mAAIDLocalCurrency = decLocalVal;

                //Begin Calculate Local Exchange Gain\Loss Amt
                if (bMaintainInInvoiceCurrency)
                {
                    // The local exchange difference is the local rate gap times invoice held,
                    // unrounded. Example: rates 1.10 and 1.05 with 200 held give 10, or −10 when
                    // m_bPositiveAmount is false.
                    decimal decdiffAmt = ((m_lstPendingBills[m_iPickAmountControl].mBAIDLocalConversionRate - m_lstPendingBills[m_iPickAmountControl].mBATDLocalConversionRate) * m_lstPendingBills[m_iPickAmountControl].mAAIDInvoiceCurrency);
                    m_lstPendingBills[m_iPickAmountControl].mLocalExchangeDiff = decdiffAmt * (m_bPositiveAmount == true ? 1 : -1);
                }
                else
                {
                    m_lstPendingBills[m_iPickAmountControl].mLocalExchangeDiff = 0;
                }
                //End Calculate Local Exchange Gain\Loss Amt
            }
            // A bill is marked selected only when its final base figure is positive. Zero or
            // negative figures clear Select.
            if (decTransAmount > 0)
                m_lstPendingBills[m_iPickAmountControl].Select = true;
            else
                m_lstPendingBills[m_iPickAmountControl].Select = false;
        }
    }
}
