/*
 * Groups an array of BillAdjustment rows for the adjustment-by-bill window and stores the result
 * in m_arrBreakupByTag. Rows are first sorted so that each group's rows sit next to each other. A
 * single pass then keeps one running row and either adds the next row's amounts into it or stores
 * it and starts a new one. A tag change always starts a new group, and m_bAccountNewRef and
 * m_bProductNewRef decide whether account, product, both or neither also start one. Both methods
 * read m_LocalCurrency and the rate typed into tbLocalConversionRateValue, so these must be set
 * before a call. Any exception, such as an empty array or a rate that does not parse, is shown in
 * a message box and leaves m_arrBreakupByTag as it was.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Interop;
using FControls;
using Focus.Common.DataStructs;
using Focus.Transactions.DataStructs;
using System.Linq;
using System.Windows.Controls;
namespace Focus.Transactions.UI
{
    /// <summary>
    /// Interaction logic for wndAdjustmentByBill.xaml
    /// </summary>
    public partial class wndAdjustmentByBill : FPopupWindow
    {
        #region Form BreakupByTagData
        /// <summary>
        /// Sums the invoice, base, bill, adjusted base and both ApplyPTOnAmt amounts with their
        /// signs, and only makes them absolute once all groups are built. Rows are changed through
        /// the list indexer at the end, so BillAdjustment is a class. That means ColData is one of
        /// the caller's row objects, and each group's sums are written into that group's first row,
        /// not into a copy. Example with both flags on: rows (tag 1, account 5, base 100) and (tag
        /// 1, account 5, base -30) become one row with base 70.
        /// </summary>
        private void FormBreakupByTagData(BillAdjustment[] objBreakupByTag)
        {
            // An empty input array fails at the [0] index below, and a null one fails in OrderBy.
            // Both go to the catch, which shows the message and does not touch m_arrBreakupByTag.
            try
            {
                    // arrGroupWise collects the finished groups in sort order. The group still
                    // being built lives in ColData and is only handled after the loop.
                    List<BillAdjustment> arrGroupWise = new List<BillAdjustment>();
                    // These hold the keys of the group being built. Each new row is compared
                    // against them, not against the row just before it.
                    int iSerialNo = 0, iAccount = 0, iProduct = 0;
                    // Grouping only compares each row with the group being built, so rows with the
                    // same key must sit next to each other. This sort by tag, then account, then
                    // product (product before account when only the product flag is set) provides
                    // that. OrderBy is stable, so rows with equal keys keep their input order.
                    bool bProductOnly = m_bAccountNewRef == false && m_bProductNewRef == true;
                    // OrderBy returns the same row objects in a new array: the caller's array
                    // keeps its order, but the rows themselves are shared and get modified below.
                    BillAdjustment[] arrSortedbyTagAccProd = objBreakupByTag.OrderBy(c1 => c1.iTag).ThenBy(c2 => bProductOnly ? c2.iProduct : c2.iAccount).ThenBy(c3 => bProductOnly ? c3.iAccount : c3.iProduct).ToArray();
                    // Outside invoice-currency mode, the bill and native amounts of every row are
                    // replaced by the base amount, so bill totals match base totals. For example,
                    // a row with base 500 and bill 10 ends up with bill 500.
                    if (!bMaintainInInvoiceCurrency)
                    {
                        for (int iRow = 0; iRow < arrSortedbyTagAccProd.Length; iRow++)
                        {
                            // mNativeCurrency is never summed later, so each group keeps the
                            // native amount of its first row.
                            arrSortedbyTagAccProd[iRow].mBATDBillCurrency = arrSortedbyTagAccProd[iRow].mBATDBaseCurrency;
                            arrSortedbyTagAccProd[iRow].mNativeCurrency = arrSortedbyTagAccProd[iRow].mBATDBaseCurrency;
                        }
                    }
                    BillAdjustment ColData = new BillAdjustment();
                    // The first sorted row starts the first group and supplies its keys, which is
                    // why the loop below begins at index 1.
                    iSerialNo = arrSortedbyTagAccProd[0].iTag;
                    iAccount = arrSortedbyTagAccProd[0].iAccount;
                    iProduct = arrSortedbyTagAccProd[0].iProduct;
                    ColData = arrSortedbyTagAccProd[0];
                    ColData.iLocalCurrencyId = m_LocalCurrency.CurrencyId;
                    // The rate box text is parsed with the current culture. Text that is not a
                    // decimal throws FormatException and ends the whole method through the catch.
                    ColData.mBATDLocalConversionRate = Convert.ToDecimal(tbLocalConversionRateValue.Text);
                    // The local amount is the bill amount times m_LocalCurrency.ExchangeRate,
                    // rounded by DecimalPrecisionVal using the currency's round-off, rounding type
                    // and decimal count, then parsed back to decimal. It is recomputed after every
                    // addition so that it follows the current bill total.
                    ColData.mBATDLocalCurrency = Convert.ToDecimal(DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal(ColData.mBATDBillCurrency * m_LocalCurrency.ExchangeRate, m_LocalCurrency.GeneralRoundOff, (RoundingType)(int)m_LocalCurrency.RoundingType, m_LocalCurrency.NoofDecimals));
                    // A row joins the current group only if its tag equals iSerialNo and the keys
                    // chosen by the flags match. Otherwise it closes the current group and starts
                    // the next one.
                    for (int index = 1; index < arrSortedbyTagAccProd.Length; index++)
                    {
                        // When amounts are not kept in invoice currency, the bill and native
                        // amounts are replaced by the base amount before the row is summed. Every
                        // row, including the first, was already replaced before the loop.
                        if (!bMaintainInInvoiceCurrency)
                        {
                            arrSortedbyTagAccProd[index].mBATDBillCurrency = arrSortedbyTagAccProd[index].mBATDBaseCurrency;
                            arrSortedbyTagAccProd[index].mNativeCurrency = arrSortedbyTagAccProd[index].mBATDBaseCurrency;
                        }
                        // A different tag always closes the group, whatever the flags are; that
                        // case is the else branch at the bottom of the loop.
                        if (iSerialNo == arrSortedbyTagAccProd[index].iTag)
                        {
                            // With both flags on, a group is one tag, one account and one product.
                            if (m_bAccountNewRef == true && m_bProductNewRef == true)
                            {
                                if (iAccount == arrSortedbyTagAccProd[index].iAccount && iProduct == arrSortedbyTagAccProd[index].iProduct)
                                {
                                    // The sums keep their signs: a payment row of -30 and an
                                    // invoice row of 100 net to 70 here. The sign is only removed
                                    // in the final pass.
                                    ColData.mBAIDInvoiceCurrency = ColData.mBAIDInvoiceCurrency + arrSortedbyTagAccProd[index].mBAIDInvoiceCurrency;
                                    ColData.mBATDBaseCurrency = ColData.mBATDBaseCurrency + arrSortedbyTagAccProd[index].mBATDBaseCurrency;
                                    ColData.mBATDBillCurrency = ColData.mBATDBillCurrency + arrSortedbyTagAccProd[index].mBATDBillCurrency;
                                    ColData.mAAIDBaseCurrency = ColData.mAAIDBaseCurrency + arrSortedbyTagAccProd[index].mAAIDBaseCurrency;
                                    ColData.mApplyPTOnAmt = ColData.mApplyPTOnAmt + arrSortedbyTagAccProd[index].mApplyPTOnAmt;
                                    ColData.mApplyPTOnAmtTC = ColData.mApplyPTOnAmtTC + arrSortedbyTagAccProd[index].mApplyPTOnAmtTC;
                                    ColData.iLocalCurrencyId = m_LocalCurrency.CurrencyId;
                                    ColData.mBATDLocalConversionRate = Convert.ToDecimal(tbLocalConversionRateValue.Text);
                                    ColData.mBATDLocalCurrency = Convert.ToDecimal(DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal(ColData.mBATDBillCurrency * m_LocalCurrency.ExchangeRate, m_LocalCurrency.GeneralRoundOff, (RoundingType)(int)m_LocalCurrency.RoundingType, m_LocalCurrency.NoofDecimals));
                                    // The due date of the most recently joined row replaces the
                                    // group's due date.
                                    ColData.dDueDate = arrSortedbyTagAccProd[index].dDueDate;
                                }
                                else
                                {
                                    // A key has changed, so the finished group is stored and the
                                    // current row becomes the start of the next group.
                                    arrGroupWise.Add(ColData);
                                    ColData = new BillAdjustment();
                                    ColData = arrSortedbyTagAccProd[index];
                                    // Only in this mode, a new group whose row has a zero base
                                    // amount is skipped, along with any zero rows right after it,
                                    // until a row with a non-zero base is found. Skipped rows are
                                    // not added anywhere. Trace: rows 4 and 5 have base 0 and row
                                    // 6 has base 40. index becomes 5, the first inner pass moves
                                    // ColData to row 5, the second moves it to row 6, and the
                                    // third sees 40 and breaks, leaving index at 6.
                                    if (Math.Abs(ColData.mBATDBaseCurrency) == 0)//while payment se 1 invoices adj ones with diff accnt and prod and other invoice with same tag items in prev passes 
                                    {
                                        index = index + 1;
                                        for (int serialidx = index; serialidx < arrSortedbyTagAccProd.Length; serialidx++)
                                        {
                                            if (Math.Abs(ColData.mBATDBaseCurrency) > 0)
                                            {
                                                break;
                                            }
                                            else
                                            {
                                                index = serialidx;
                                                ColData = arrSortedbyTagAccProd[index];

                                            }
                                        }
                                    }
                                    // If the zero row was the last row, index now equals Length,
                                    // so no keys are set and the outer loop ends. If every later
                                    // row is zero, index stops at the last row. In both cases
                                    // ColData holds a zero row, and the non-zero check after the
                                    // loop drops it.
                                    if (index < arrSortedbyTagAccProd.Length)
                                    {
                                        // The keys come from the row that was found. Its tag is
                                        // not compared, so it can differ from the tag of the group
                                        // just closed.
                                        iSerialNo = arrSortedbyTagAccProd[index].iTag;
                                        iAccount = arrSortedbyTagAccProd[index].iAccount;
                                        iProduct = arrSortedbyTagAccProd[index].iProduct;
                                        ColData.iLocalCurrencyId = m_LocalCurrency.CurrencyId;
                                        ColData.mBATDLocalConversionRate = Convert.ToDecimal(tbLocalConversionRateValue.Text);
                                        ColData.mBATDLocalCurrency = Convert.ToDecimal(DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal(ColData.mBATDBillCurrency * m_LocalCurrency.ExchangeRate, m_LocalCurrency.GeneralRoundOff, (RoundingType)(int)m_LocalCurrency.RoundingType, m_LocalCurrency.NoofDecimals));
                                        ColData.dDueDate = arrSortedbyTagAccProd[index].dDueDate;
                                    }
                                }
                            }
                            else if (m_bAccountNewRef == true && m_bProductNewRef == false)
                            {
                                if (iAccount == arrSortedbyTagAccProd[index].iAccount)
                                {
                                    ColData.mBATDBaseCurrency = ColData.mBATDBaseCurrency + arrSortedbyTagAccProd[index].mBATDBaseCurrency;
                                    ColData.mBATDBillCurrency = ColData.mBATDBillCurrency + arrSortedbyTagAccProd[index].mBATDBillCurrency;
                                    ColData.mBAIDInvoiceCurrency = ColData.mBAIDInvoiceCurrency + arrSortedbyTagAccProd[index].mBAIDInvoiceCurrency;
                                    ColData.mAAIDBaseCurrency = ColData.mAAIDBaseCurrency + arrSortedbyTagAccProd[index].mAAIDBaseCurrency;
                                    ColData.mApplyPTOnAmt = ColData.mApplyPTOnAmt + arrSortedbyTagAccProd[index].mApplyPTOnAmt;
                                    ColData.mApplyPTOnAmtTC = ColData.mApplyPTOnAmtTC + arrSortedbyTagAccProd[index].mApplyPTOnAmtTC;
                                    ColData.iLocalCurrencyId = m_LocalCurrency.CurrencyId;
                                    ColData.mBATDLocalConversionRate = Convert.ToDecimal(tbLocalConversionRateValue.Text);
                                    ColData.mBATDLocalCurrency = Convert.ToDecimal(DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal(ColData.mBATDBillCurrency * m_LocalCurrency.ExchangeRate, m_LocalCurrency.GeneralRoundOff, (RoundingType)(int)m_LocalCurrency.RoundingType, m_LocalCurrency.NoofDecimals));
                                    ColData.dDueDate = arrSortedbyTagAccProd[index].dDueDate;
                                }
                                else
                                {
                                    // Unlike the both-flags branch, a row with a zero base starts
                                    // a group here just like any other row.
                                    arrGroupWise.Add(ColData);
                                    ColData = new BillAdjustment();
                                    ColData = arrSortedbyTagAccProd[index];
                                    iSerialNo = arrSortedbyTagAccProd[index].iTag;
                                    iAccount = arrSortedbyTagAccProd[index].iAccount;
                                    iProduct = arrSortedbyTagAccProd[index].iProduct;
                                    ColData.iLocalCurrencyId = m_LocalCurrency.CurrencyId;
                                    ColData.mBATDLocalConversionRate = Convert.ToDecimal(tbLocalConversionRateValue.Text);
                                    ColData.mBATDLocalCurrency = Convert.ToDecimal(DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal(ColData.mBATDBillCurrency * m_LocalCurrency.ExchangeRate, m_LocalCurrency.GeneralRoundOff, (RoundingType)(int)m_LocalCurrency.RoundingType, m_LocalCurrency.NoofDecimals));
                                }

                            }
                            else if (m_bAccountNewRef == false && m_bProductNewRef == true)
                            {
                                // In this mode the sort is by product before account, so rows of
                                // one product stay together even when their accounts differ.
                                if (iProduct == arrSortedbyTagAccProd[index].iProduct)
                                {
                                    ColData.mBATDBaseCurrency = ColData.mBATDBaseCurrency + arrSortedbyTagAccProd[index].mBATDBaseCurrency;
                                    ColData.mBATDBillCurrency = ColData.mBATDBillCurrency + arrSortedbyTagAccProd[index].mBATDBillCurrency;
                                    ColData.mBAIDInvoiceCurrency = ColData.mBAIDInvoiceCurrency + arrSortedbyTagAccProd[index].mBAIDInvoiceCurrency;
                                    ColData.mAAIDBaseCurrency = ColData.mAAIDBaseCurrency + arrSortedbyTagAccProd[index].mAAIDBaseCurrency;
                                    ColData.mApplyPTOnAmt = ColData.mApplyPTOnAmt + arrSortedbyTagAccProd[index].mApplyPTOnAmt;
                                    ColData.mApplyPTOnAmtTC = ColData.mApplyPTOnAmtTC + arrSortedbyTagAccProd[index].mApplyPTOnAmtTC;
                                    ColData.iLocalCurrencyId = m_LocalCurrency.CurrencyId;
                                    ColData.mBATDLocalConversionRate = Convert.ToDecimal(tbLocalConversionRateValue.Text);
                                    ColData.mBATDLocalCurrency = Convert.ToDecimal(DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal(ColData.mBATDBillCurrency * m_LocalCurrency.ExchangeRate, m_LocalCurrency.GeneralRoundOff, (RoundingType)(int)m_LocalCurrency.RoundingType, m_LocalCurrency.NoofDecimals));
                                    ColData.dDueDate = arrSortedbyTagAccProd[index].dDueDate;
                                }
                                else
                                {
                                    // A new group keeps the due date of its own first row.
                                    // dDueDate is only overwritten when a later row joins.
                                    arrGroupWise.Add(ColData);
                                    ColData = new BillAdjustment();
                                    ColData = arrSortedbyTagAccProd[index];
                                    iSerialNo = arrSortedbyTagAccProd[index].iTag;
                                    iAccount = arrSortedbyTagAccProd[index].iAccount;
                                    iProduct = arrSortedbyTagAccProd[index].iProduct;
                                    ColData.iLocalCurrencyId = m_LocalCurrency.CurrencyId;
                                    ColData.mBATDLocalConversionRate = Convert.ToDecimal(tbLocalConversionRateValue.Text);
                                    ColData.mBATDLocalCurrency = Convert.ToDecimal(DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal(ColData.mBATDBillCurrency * m_LocalCurrency.ExchangeRate, m_LocalCurrency.GeneralRoundOff, (RoundingType)(int)m_LocalCurrency.RoundingType, m_LocalCurrency.NoofDecimals));
                                }

                            }
                            else
                            {
                                // With neither flag on, every row with the same tag is one group,
                                // whatever its account or product.
                                ColData.mBATDBaseCurrency = ColData.mBATDBaseCurrency + arrSortedbyTagAccProd[index].mBATDBaseCurrency;
                                ColData.mBATDBillCurrency = ColData.mBATDBillCurrency + arrSortedbyTagAccProd[index].mBATDBillCurrency;
                                ColData.mBAIDInvoiceCurrency = ColData.mBAIDInvoiceCurrency + arrSortedbyTagAccProd[index].mBAIDInvoiceCurrency;
                                ColData.mAAIDBaseCurrency = ColData.mAAIDBaseCurrency + arrSortedbyTagAccProd[index].mAAIDBaseCurrency;
                                ColData.mApplyPTOnAmt = ColData.mApplyPTOnAmt + arrSortedbyTagAccProd[index].mApplyPTOnAmt;
                                ColData.mApplyPTOnAmtTC = ColData.mApplyPTOnAmtTC + arrSortedbyTagAccProd[index].mApplyPTOnAmtTC;
                                ColData.iLocalCurrencyId = m_LocalCurrency.CurrencyId;
                                ColData.mBATDLocalConversionRate = Convert.ToDecimal(tbLocalConversionRateValue.Text);
                                ColData.mBATDLocalCurrency = Convert.ToDecimal(DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal(ColData.mBATDBillCurrency * m_LocalCurrency.ExchangeRate, m_LocalCurrency.GeneralRoundOff, (RoundingType)(int)m_LocalCurrency.RoundingType, m_LocalCurrency.NoofDecimals));
                                ColData.dDueDate = arrSortedbyTagAccProd[index].dDueDate;
                                // Copying iTag and the keys keeps ColData in step with the last
                                // joined row. The tag value does not actually change, because only
                                // rows with an equal tag reach this branch.
                                ColData.iTag = arrSortedbyTagAccProd[index].iTag;
                                iSerialNo = arrSortedbyTagAccProd[index].iTag;
                                iAccount = arrSortedbyTagAccProd[index].iAccount;
                                iProduct = arrSortedbyTagAccProd[index].iProduct;
                            }
                        }
                        else
                        {
                            // A tag change closes the group under every flag setting, and no
                            // zero-base skipping happens here.
                            arrGroupWise.Add(ColData);
                            ColData = new BillAdjustment();
                            ColData = arrSortedbyTagAccProd[index];
                            ColData.iLocalCurrencyId = m_LocalCurrency.CurrencyId;
                            ColData.mBATDLocalConversionRate = Convert.ToDecimal(tbLocalConversionRateValue.Text);
                            ColData.mBATDLocalCurrency = Convert.ToDecimal(DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal(ColData.mBATDBillCurrency * m_LocalCurrency.ExchangeRate, m_LocalCurrency.GeneralRoundOff, (RoundingType)(int)m_LocalCurrency.RoundingType, m_LocalCurrency.NoofDecimals));
                            iSerialNo = arrSortedbyTagAccProd[index].iTag;
                            iAccount = arrSortedbyTagAccProd[index].iAccount;
                            iProduct = arrSortedbyTagAccProd[index].iProduct;
                        }
                    }
                    // The last group never meets a key change inside the loop, so it is finished
                    // here. Its local amount is the bill amount times the typed rate, without the
                    // DecimalPrecisionVal rounding applied above. For example, bill 10.005 at rate
                    // 2 gives 20.010.
                    ColData.iLocalCurrencyId = m_LocalCurrency.CurrencyId;
                    ColData.mBATDLocalConversionRate = Convert.ToDecimal(tbLocalConversionRateValue.Text);
                    ColData.mBATDLocalCurrency = ColData.mBATDBillCurrency * Convert.ToDecimal(tbLocalConversionRateValue.Text);
                    // With more than one input row, the last group is kept only if its signed base
                    // total is non-zero, so +50 and -50 on one tag cancel and the group
                    // disappears. A single input row is always kept, even at zero. Groups closed
                    // inside the loop are added without this check.
                    if (arrSortedbyTagAccProd.Length > 1)
                    {
                        if (Math.Abs(ColData.mBATDBaseCurrency) > 0)
                        {
                            arrGroupWise.Add(ColData);
                        }
                    }
                    else
                    {
                        arrGroupWise.Add(ColData);
                    }
                    // Amounts and rates are made non-negative only after summing, so signs cancel
                    // within a group first, and -70 becomes 70. mNativeCurrency is not part of
                    // this pass.
                    for (int i = 0; i < arrGroupWise.Count; i++)
                    {
                        arrGroupWise[i].mBAIDInvoiceCurrency = Math.Abs(arrGroupWise[i].mBAIDInvoiceCurrency);
                        arrGroupWise[i].mBATDBaseCurrency = Math.Abs(arrGroupWise[i].mBATDBaseCurrency);
                        arrGroupWise[i].mAAIDBaseCurrency = Math.Abs(arrGroupWise[i].mAAIDBaseCurrency);
                        arrGroupWise[i].mBATDBillCurrency = Math.Abs(arrGroupWise[i].mBATDBillCurrency);
                        arrGroupWise[i].mBATDConversionRate = Math.Abs(arrGroupWise[i].mBATDConversionRate);
                        arrGroupWise[i].mBATDLocalConversionRate = Math.Abs(arrGroupWise[i].mBATDLocalConversionRate);
                        arrGroupWise[i].mAAdIDBaseCurrency = Math.Abs(arrGroupWise[i].mAAdIDBaseCurrency);
                        arrGroupWise[i].mAAdIDInvoiceCurrency = Math.Abs(arrGroupWise[i].mAAdIDInvoiceCurrency);
                        arrGroupWise[i].mAAIDInvoiceCurrency = Math.Abs(arrGroupWise[i].mAAIDInvoiceCurrency);
                        arrGroupWise[i].mAAIDLocalCurrency = Math.Abs(arrGroupWise[i].mAAIDLocalCurrency);
                        arrGroupWise[i].mBAIDConversionRate = Math.Abs(arrGroupWise[i].mBAIDConversionRate);
                        arrGroupWise[i].mBAIDLocalConversionRate = Math.Abs(arrGroupWise[i].mBAIDLocalConversionRate);
                        arrGroupWise[i].mBAIDLocalCurrency = Math.Abs(arrGroupWise[i].mBAIDLocalCurrency);
                        arrGroupWise[i].mBATDLocalCurrency = Math.Abs(arrGroupWise[i].mBATDLocalCurrency);
                        arrGroupWise[i].mApplyPTOnAmt = Math.Abs(arrGroupWise[i].mApplyPTOnAmt);
                        arrGroupWise[i].mApplyPTOnAmtTC = Math.Abs(arrGroupWise[i].mApplyPTOnAmtTC);
                    }
                    
                    // This replaces the previous breakup. Its rows are the same objects as the
                    // first row of each group in the input.
                    m_arrBreakupByTag = arrGroupWise.ToArray();

            }

            catch (Exception ex)
            {
                // The error is shown to the user and not rethrown, so a caller cannot tell from
                // the call itself that grouping failed.
                MessageBox.Show(ex.Message);
            }
        }
        #endregion
        #region Form BreakupByTagDataOld
        /// <summary>
        /// Performs the same grouping, but always sorts by tag, then account, then product, and
        /// ignores bMaintainInInvoiceCurrency. Every amount is made absolute before it is added, so
        /// a -30 row adds 30: rows of 100 and -30 give 130, not 70. The bill amount is not summed
        /// but recomputed as the absolute base total divided by mBAIDConversionRate, and the local
        /// amount is that bill times the typed rate, with no rounding. The ApplyPTOnAmt fields keep
        /// the values of the group's first row.
        /// </summary>
        private void FormBreakupByTagDataOld(BillAdjustment[] objBreakupByTag)
        {
            try
            {
                List<BillAdjustment> arrGroupWise = new List<BillAdjustment>();
                int iSerialNo = 0, iAccount = 0, iProduct = 0;
                // Account comes before product in every mode here. So with only the product flag
                // on, one product under two accounts of the same tag forms two groups if another
                // product's rows sit between them in the sort.
                BillAdjustment[] arrSortedbyTagAccProd = objBreakupByTag.OrderBy(c1 => c1.iTag).ThenBy(c2 => c2.iAccount).ThenBy(c3 => c3.iProduct).ToArray();
                BillAdjustment ColData = new BillAdjustment();
                iSerialNo = arrSortedbyTagAccProd[0].iTag;
                iAccount = arrSortedbyTagAccProd[0].iAccount;
                iProduct = arrSortedbyTagAccProd[0].iProduct;
                ColData = arrSortedbyTagAccProd[0];
                // The bill amount is derived rather than read: base 500 at mBAIDConversionRate 50
                // gives bill 10, and a typed local rate of 2 then gives a local amount of 20. A
                // zero mBAIDConversionRate throws DivideByZeroException, which the catch reports.
                ColData.mBATDBaseCurrency = Math.Abs(ColData.mBATDBaseCurrency);
                ColData.mBAIDInvoiceCurrency = Math.Abs(ColData.mBAIDInvoiceCurrency);
                ColData.mBATDConversionRate = ColData.mBAIDConversionRate;
                ColData.mBATDBillCurrency = Math.Abs(ColData.mBATDBaseCurrency) / ColData.mBAIDConversionRate;
                ColData.iLocalCurrencyId = m_LocalCurrency.CurrencyId;
                ColData.mBATDLocalConversionRate = Convert.ToDecimal(tbLocalConversionRateValue.Text);
                ColData.mBATDLocalCurrency = ColData.mBATDBillCurrency * Convert.ToDecimal(tbLocalConversionRateValue.Text);
                for (int index = 1; index < arrSortedbyTagAccProd.Length; index++)
                {
                    // The current group is normalized again at the start of every pass, before the
                    // comparison, so it holds absolute values whichever branch runs next.
                    ColData.mBATDBaseCurrency = Math.Abs(ColData.mBATDBaseCurrency);
                    ColData.mBAIDInvoiceCurrency = Math.Abs(ColData.mBAIDInvoiceCurrency);
                    ColData.mBATDConversionRate = ColData.mBAIDConversionRate;
                    ColData.mBATDBillCurrency = Math.Abs(ColData.mBATDBaseCurrency) / ColData.mBAIDConversionRate;
                    if (iSerialNo == arrSortedbyTagAccProd[index].iTag)
                    {
                        if (m_bAccountNewRef == true && m_bProductNewRef == true)
                        {
                            if (iAccount == arrSortedbyTagAccProd[index].iAccount && iProduct == arrSortedbyTagAccProd[index].iProduct)
                            {
                                // Each side is made absolute before adding, so rows with opposite
                                // signs add up instead of cancelling.
                                ColData.mBAIDInvoiceCurrency = Math.Abs(ColData.mBAIDInvoiceCurrency) + Math.Abs(arrSortedbyTagAccProd[index].mBAIDInvoiceCurrency);
                                ColData.mBATDBaseCurrency = Math.Abs(ColData.mBATDBaseCurrency) + Math.Abs(arrSortedbyTagAccProd[index].mBATDBaseCurrency);
                                ColData.mAAIDBaseCurrency = Math.Abs(ColData.mAAIDBaseCurrency) + Math.Abs(arrSortedbyTagAccProd[index].mAAIDBaseCurrency);
                                // The bill amount follows the new base total: bases 500 and 300 at
                                // rate 50 give a bill of 16.
                                ColData.mBATDBillCurrency = Math.Abs(ColData.mBATDBaseCurrency) / ColData.mBAIDConversionRate;
                                ColData.mBATDConversionRate = ColData.mBAIDConversionRate;
                                ColData.iLocalCurrencyId = m_LocalCurrency.CurrencyId;
                                ColData.mBATDLocalConversionRate = Convert.ToDecimal(tbLocalConversionRateValue.Text);
                                ColData.mBATDLocalCurrency = ColData.mBATDBillCurrency * Convert.ToDecimal(tbLocalConversionRateValue.Text);
                                // The due date of the most recently joined row replaces the
                                // group's due date.
                                ColData.dDueDate = arrSortedbyTagAccProd[index].dDueDate;
                            }
                            else
                            {
                                arrGroupWise.Add(ColData);
                                ColData = new BillAdjustment();
                                ColData = arrSortedbyTagAccProd[index];
                                // This is the same zero-base skip as in FormBreakupByTagData, with
                                // the same outcome when no non-zero row remains.
                                if (Math.Abs(ColData.mBATDBaseCurrency) == 0)//while payment se 1 invoices adj ones with diff accnt and prod and other invoice with same tag items in prev passes 
                                {
                                    index = index + 1;
                                    for (int serialidx = index; serialidx < arrSortedbyTagAccProd.Length; serialidx++)
                                    {
                                        if (Math.Abs(ColData.mBATDBaseCurrency) > 0)
                                        {
                                            break;
                                        }
                                        else
                                        {
                                            index = serialidx;
                                            ColData = arrSortedbyTagAccProd[index];

                                        }
                                    }
                                }
                                if (index < arrSortedbyTagAccProd.Length)
                                {
                                    // Keys are set and the row is normalized only when a non-zero
                                    // row was found. Otherwise the zero row stays in ColData and
                                    // is dropped after the loop.
                                    iSerialNo = arrSortedbyTagAccProd[index].iTag;
                                    iAccount = arrSortedbyTagAccProd[index].iAccount;
                                    iProduct = arrSortedbyTagAccProd[index].iProduct;
                                    ColData.mBATDBaseCurrency = Math.Abs(ColData.mBATDBaseCurrency);
                                    ColData.mBAIDInvoiceCurrency = Math.Abs(ColData.mBAIDInvoiceCurrency);
                                    ColData.mBATDConversionRate = ColData.mBAIDConversionRate;
                                    ColData.mBATDBillCurrency = Math.Abs(ColData.mBATDBaseCurrency) / ColData.mBAIDConversionRate;
                                    ColData.iLocalCurrencyId = m_LocalCurrency.CurrencyId;
                                    ColData.mBATDLocalConversionRate = Convert.ToDecimal(tbLocalConversionRateValue.Text);
                                    ColData.mBATDLocalCurrency = ColData.mBATDBillCurrency * Convert.ToDecimal(tbLocalConversionRateValue.Text);
                                    ColData.dDueDate = arrSortedbyTagAccProd[index].dDueDate;
                                }
                            }
                        }
                        else if (m_bAccountNewRef == true && m_bProductNewRef == false)
                        {
                            if (iAccount == arrSortedbyTagAccProd[index].iAccount)
                            {
                                ColData.mBATDBaseCurrency = Math.Abs(ColData.mBATDBaseCurrency) + Math.Abs(arrSortedbyTagAccProd[index].mBATDBaseCurrency);
                                ColData.mBAIDInvoiceCurrency = Math.Abs(ColData.mBAIDInvoiceCurrency) + Math.Abs(arrSortedbyTagAccProd[index].mBAIDInvoiceCurrency);
                                ColData.mAAIDBaseCurrency = Math.Abs(ColData.mAAIDBaseCurrency) + Math.Abs(arrSortedbyTagAccProd[index].mAAIDBaseCurrency);
                                ColData.mBATDBillCurrency = Math.Abs(ColData.mBATDBaseCurrency) / ColData.mBAIDConversionRate;
                                ColData.mBATDConversionRate = ColData.mBAIDConversionRate;
                                ColData.iLocalCurrencyId = m_LocalCurrency.CurrencyId;
                                ColData.mBATDLocalConversionRate = Convert.ToDecimal(tbLocalConversionRateValue.Text);
                                ColData.mBATDLocalCurrency = ColData.mBATDBillCurrency * Convert.ToDecimal(tbLocalConversionRateValue.Text);
                                ColData.dDueDate = arrSortedbyTagAccProd[index].dDueDate;
                            }
                            else
                            {
                                // There is no zero-base skip in this mode: a zero row starts a
                                // group like any other.
                                arrGroupWise.Add(ColData);
                                ColData = new BillAdjustment();
                                ColData = arrSortedbyTagAccProd[index];
                                iSerialNo = arrSortedbyTagAccProd[index].iTag;
                                iAccount = arrSortedbyTagAccProd[index].iAccount;
                                iProduct = arrSortedbyTagAccProd[index].iProduct;
                                ColData.mBATDBaseCurrency = Math.Abs(ColData.mBATDBaseCurrency);
                                ColData.mBAIDInvoiceCurrency = Math.Abs(ColData.mBAIDInvoiceCurrency);
                                ColData.mBATDBillCurrency = Math.Abs(ColData.mBATDBaseCurrency) / ColData.mBAIDConversionRate;
                                ColData.mBATDConversionRate = ColData.mBAIDConversionRate;
                                ColData.iLocalCurrencyId = m_LocalCurrency.CurrencyId;
                                ColData.mBATDLocalConversionRate = Convert.ToDecimal(tbLocalConversionRateValue.Text);
                                ColData.mBATDLocalCurrency = ColData.mBATDBillCurrency * Convert.ToDecimal(tbLocalConversionRateValue.Text);
                            }

                        }
                        else if (m_bAccountNewRef == false && m_bProductNewRef == true)
                        {
                            if (iProduct == arrSortedbyTagAccProd[index].iProduct)
                            {
                                ColData.mBATDBaseCurrency = Math.Abs(ColData.mBATDBaseCurrency) + Math.Abs(arrSortedbyTagAccProd[index].mBATDBaseCurrency);
                                ColData.mBAIDInvoiceCurrency = Math.Abs(ColData.mBAIDInvoiceCurrency) + Math.Abs(arrSortedbyTagAccProd[index].mBAIDInvoiceCurrency);
                                ColData.mAAIDBaseCurrency = Math.Abs(ColData.mAAIDBaseCurrency) + Math.Abs(arrSortedbyTagAccProd[index].mAAIDBaseCurrency);
                                ColData.mBATDBillCurrency = Math.Abs(ColData.mBATDBaseCurrency) / ColData.mBAIDConversionRate;
                                ColData.mBATDConversionRate = ColData.mBAIDConversionRate;
                                ColData.iLocalCurrencyId = m_LocalCurrency.CurrencyId;
                                ColData.mBATDLocalConversionRate = Convert.ToDecimal(tbLocalConversionRateValue.Text);
                                ColData.mBATDLocalCurrency = ColData.mBATDBillCurrency * Convert.ToDecimal(tbLocalConversionRateValue.Text);
                                ColData.dDueDate = arrSortedbyTagAccProd[index].dDueDate;
                            }
                            else
                            {
                                arrGroupWise.Add(ColData);
                                ColData = new BillAdjustment();
                                ColData = arrSortedbyTagAccProd[index];
                                iSerialNo = arrSortedbyTagAccProd[index].iTag;
                                iAccount = arrSortedbyTagAccProd[index].iAccount;
                                iProduct = arrSortedbyTagAccProd[index].iProduct;
                                ColData.mBATDBaseCurrency = Math.Abs(ColData.mBATDBaseCurrency);
                                ColData.mBAIDInvoiceCurrency = Math.Abs(ColData.mBAIDInvoiceCurrency);
                                ColData.mBATDBillCurrency = Math.Abs(ColData.mBATDBaseCurrency) / ColData.mBAIDConversionRate;
                                ColData.mBATDConversionRate = ColData.mBAIDConversionRate;
                                ColData.iLocalCurrencyId = m_LocalCurrency.CurrencyId;
                                ColData.mBATDLocalConversionRate = Convert.ToDecimal(tbLocalConversionRateValue.Text);
                                ColData.mBATDLocalCurrency = ColData.mBATDBillCurrency * Convert.ToDecimal(tbLocalConversionRateValue.Text);
                            }

                        }
                        else
                        {
                            // With neither flag on, every row of the tag joins the group. iTag is
                            // not copied, but only rows with an equal tag reach this branch.
                            ColData.mBATDBaseCurrency = Math.Abs(ColData.mBATDBaseCurrency) + Math.Abs(arrSortedbyTagAccProd[index].mBATDBaseCurrency);
                            ColData.mBAIDInvoiceCurrency = Math.Abs(ColData.mBAIDInvoiceCurrency) + Math.Abs(arrSortedbyTagAccProd[index].mBAIDInvoiceCurrency);
                            ColData.mAAIDBaseCurrency = Math.Abs(ColData.mAAIDBaseCurrency) + Math.Abs(arrSortedbyTagAccProd[index].mAAIDBaseCurrency);
                            ColData.mBATDBillCurrency = Math.Abs(ColData.mBATDBaseCurrency) / ColData.mBAIDConversionRate;
                            ColData.mBATDConversionRate = ColData.mBAIDConversionRate;
                            ColData.iLocalCurrencyId = m_LocalCurrency.CurrencyId;
                            ColData.mBATDLocalConversionRate = Convert.ToDecimal(tbLocalConversionRateValue.Text);
                            ColData.mBATDLocalCurrency = ColData.mBATDBillCurrency * Convert.ToDecimal(tbLocalConversionRateValue.Text);
                            ColData.dDueDate = arrSortedbyTagAccProd[index].dDueDate;
                            iSerialNo = arrSortedbyTagAccProd[index].iTag;
                            iAccount = arrSortedbyTagAccProd[index].iAccount;
                            iProduct = arrSortedbyTagAccProd[index].iProduct;
                        }
                    }
                    else
                    {
                        // Before the group is stored, its bill amount and rate are refreshed from
                        // its base total and mBAIDConversionRate.
                        ColData.mBATDBillCurrency = Math.Abs(ColData.mBATDBaseCurrency) / ColData.mBAIDConversionRate;
                        ColData.mBATDConversionRate = ColData.mBAIDConversionRate;
                        arrGroupWise.Add(ColData);
                        ColData = new BillAdjustment();
                        ColData = arrSortedbyTagAccProd[index];
                        ColData.mBATDBaseCurrency = Math.Abs(ColData.mBATDBaseCurrency);
                        ColData.mBAIDInvoiceCurrency = Math.Abs(ColData.mBAIDInvoiceCurrency);
                        ColData.mBATDBillCurrency = Math.Abs(ColData.mBATDBaseCurrency) / ColData.mBAIDConversionRate;
                        ColData.mBATDConversionRate = ColData.mBAIDConversionRate;
                        ColData.iLocalCurrencyId = m_LocalCurrency.CurrencyId;
                        ColData.mBATDLocalConversionRate = Convert.ToDecimal(tbLocalConversionRateValue.Text);
                        ColData.mBATDLocalCurrency = ColData.mBATDBillCurrency * Convert.ToDecimal(tbLocalConversionRateValue.Text);
                        iSerialNo = arrSortedbyTagAccProd[index].iTag;
                        iAccount = arrSortedbyTagAccProd[index].iAccount;
                        iProduct = arrSortedbyTagAccProd[index].iProduct;
                    }
                }
                // Finishes the last group the same way as the earlier ones, before the non-zero
                // check below.
                ColData.mBATDBaseCurrency = Math.Abs(ColData.mBATDBaseCurrency);
                ColData.mBAIDInvoiceCurrency = Math.Abs(ColData.mBAIDInvoiceCurrency);
                ColData.mBATDConversionRate = ColData.mBAIDConversionRate;
                ColData.mBATDBillCurrency = Math.Abs(ColData.mBATDBaseCurrency) / ColData.mBAIDConversionRate;
                ColData.iLocalCurrencyId = m_LocalCurrency.CurrencyId;
                ColData.mBATDLocalConversionRate = Convert.ToDecimal(tbLocalConversionRateValue.Text);
                ColData.mBATDLocalCurrency = ColData.mBATDBillCurrency * Convert.ToDecimal(tbLocalConversionRateValue.Text);
                // With more than one row, a final group whose base total is 0 is dropped. Because
                // the sums here are absolute, that only happens when every row in the group has
                // base 0.
                if (arrSortedbyTagAccProd.Length > 1)
                {
                    if (Math.Abs(ColData.mBATDBaseCurrency) > 0)
                    {
                        arrGroupWise.Add(ColData);
                    }
                }
                else
                {
                    arrGroupWise.Add(ColData);
                }
                // There is no closing absolute-value pass here. Values are already absolute,
                // except for fields this method does not normalize, such as mAAIDBaseCurrency when
                // no row joined the group, and the ApplyPTOnAmt amounts.
                m_arrBreakupByTag = arrGroupWise.ToArray();

            }

            catch (Exception ex)
            {
                // The error is shown and not rethrown, and m_arrBreakupByTag keeps its previous
                // value.
                MessageBox.Show(ex.Message);
            }
        }
        #endregion
    }
}
