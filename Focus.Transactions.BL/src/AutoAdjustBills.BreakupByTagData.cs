/*
 * Collapses bill-adjustment rows into one row per tag, or per tag split further by account, by
 * product, or by both, depending on m_bAccountNewRef and m_bProductNewRef, and stores the result
 * in m_arrBreakupByTag. FormBreakupByTagData sorts the rows so that each group is contiguous. It
 * then walks them once, keeping a single running accumulator, and stores that accumulator in the
 * output list whenever the group key changes. Each output row gets its local-currency fields from
 * m_LocalCurrency, and all amounts and rates are made non-negative before the array is published.
 * Exceptions are logged rather than thrown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Focus.Transactions.DataStructs;
using System.Data;
using Focus.Common;
using Focus.Common.DataStructs;

namespace Focus.Transactions.BL
{
    public partial class AutoAdjustBills
    {
        /// <summary>
        /// Summed per group are mBAIDInvoiceCurrency, mBATDBaseCurrency, mBATDBillCurrency,
        /// mAAIDBaseCurrency, mApplyPTOnAmt and mApplyPTOnAmtTC. Other fields come from the row
        /// that started the group, except dDueDate, which every merge path takes from the last
        /// merged row. BillAdjustment is a reference type, since its fields are assigned through
        /// the List indexer below. Output rows are therefore the input objects themselves, and the
        /// input elements are modified in place.
        /// </summary>
        private void FormBreakupByTagData(BillAdjustment[] objBreakupByTag)
        {
            // Any exception is caught below, and m_arrBreakupByTag then keeps its previous value;
            // this includes the one raised when the input is empty and objSort[0] is read.
            try
            {

                List<BillAdjustment> objNewBreakupByTag = new List<BillAdjustment>();
                // iTag, iAcc and iProd hold the key of the group being accumulated in objupdate,
                // and each following row is compared with them to decide whether it merges or
                // starts a new group.
                int iTag = 0;
                int iAcc = 0;
                int iProd = 0;

                // Sort with tag,Acc and Prod (account left out when only product splits rows)
                BillAdjustment[] objSort = objBreakupByTag.OrderBy(c1 => c1.iTag).ThenBy(c2 => (!m_bAccountNewRef && m_bProductNewRef) ? 0 : c2.iAccount).ThenBy(c3 => c3.iProduct).ToArray();

                // OrderBy is stable, so rows with equal keys keep their input order, which decides
                // the row whose unsummed fields survive. Merging depends on equal keys now being
                // adjacent: with product-only grouping the account key is 0, so rows with the same
                // tag and product sit together even across accounts.
                BillAdjustment objupdate = new BillAdjustment();
                // The first sorted row seeds the accumulator and its key.
                iTag = objSort[0].iTag;
                iAcc = objSort[0].iAccount;
                iProd = objSort[0].iProduct;
                objupdate = objSort[0];
                // When amounts are not kept in invoice currency, bill and native amounts are
                // replaced by the base amount, so sums and the local value are computed from base
                // currency.
                if (!bMaintainInInvoiceCurrency)
                {
                    objupdate.mBATDBillCurrency = objupdate.mBATDBaseCurrency;
                    objupdate.mNativeCurrency = objupdate.mBATDBaseCurrency;
                }
                objupdate.iLocalCurrencyId=m_LocalCurrency.CurrencyId;
                objupdate.mBATDLocalConversionRate =Convert.ToDecimal(m_LocalCurrency.ExchangeRate);
                // The local amount is the bill amount times the local exchange rate, formatted by
                // DecimalPrecisionVal with the local round-off, rounding type and decimals, then
                // parsed back to decimal; for example, bill 40 at rate 1.5 gives 60 before
                // rounding.
                objupdate.mBATDLocalCurrency = Convert.ToDecimal(DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal(objupdate.mBATDBillCurrency * m_LocalCurrency.ExchangeRate,m_LocalCurrency.GeneralRoundOff,m_LocalCurrency.RoundingType,m_LocalCurrency.NoofDecimals));
                // Starts at 1 because row 0 already seeds objupdate; i is also advanced inside the
                // loop when zero-amount rows are skipped.
                for (int i = 1; i < objSort.Length; i++)
                {
                    // The currency override is applied to each row before it is merged or becomes
                    // the new accumulator.
                    if (!bMaintainInInvoiceCurrency)
                    {
                        objSort[i].mBATDBillCurrency = objSort[i].mBATDBaseCurrency;
                        objSort[i].mNativeCurrency = objSort[i].mBATDBaseCurrency;
                    }
                    // Within the same tag, the flags decide which further key must match; a
                    // different tag always closes the current group in the final else.
                    if (iTag == objSort[i].iTag)
                    {
                        // Retail - Store-Customer Coupon Adjustment Setting 
                        if ((m_bAccountNewRef) && (m_bProductNewRef))
                        {
                            // Both account and product must match to merge; for example, rows (tag
                            // 1, account 5, product 9, base 10) and (1, 5, 9, base -4) merge into
                            // base 6.
                            if (iAcc == objSort[i].iAccount && iProd == objSort[i].iProduct)
                            {
                                objupdate.mBAIDInvoiceCurrency = objupdate.mBAIDInvoiceCurrency + objSort[i].mBAIDInvoiceCurrency;
                                objupdate.mBATDBaseCurrency = objupdate.mBATDBaseCurrency + objSort[i].mBATDBaseCurrency;
                                objupdate.mBATDBillCurrency = objupdate.mBATDBillCurrency + objSort[i].mBATDBillCurrency;
                                objupdate.mAAIDBaseCurrency = objupdate.mAAIDBaseCurrency + objSort[i].mAAIDBaseCurrency;
                                objupdate.mApplyPTOnAmt = objupdate.mApplyPTOnAmt + objSort[i].mApplyPTOnAmt;
                                objupdate.mApplyPTOnAmtTC = objupdate.mApplyPTOnAmtTC + objSort[i].mApplyPTOnAmtTC;
                                objupdate.iLocalCurrencyId=m_LocalCurrency.CurrencyId;
                                objupdate.mBATDLocalConversionRate =Convert.ToDecimal(m_LocalCurrency.ExchangeRate);
                                // The local amount is recomputed from the running bill total
                                // rather than summed, so rounding is applied once, to the total.
                                objupdate.mBATDLocalCurrency = Convert.ToDecimal(DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal(objupdate.mBATDBillCurrency * m_LocalCurrency.ExchangeRate,m_LocalCurrency.GeneralRoundOff,m_LocalCurrency.RoundingType,m_LocalCurrency.NoofDecimals));

                                objupdate.dDueDate = objSort[i].dDueDate;
                                
                            }
                            else
                            {
                                // The key changed, so the finished group is stored and row i
                                // starts the next one.
                                objNewBreakupByTag.Add(objupdate);
                                objupdate = new BillAdjustment();
                                objupdate = objSort[i];
                                // Only in this path, a new group whose first row has a zero base
                                // amount is skipped, together with any zero rows right after it.
                                if (Math.Abs(objupdate.mBATDBaseCurrency) == 0)
                                {
                                    i = i + 1;
                                    // Each pass first checks the row taken on the previous pass,
                                    // so the loop stops with i on the first non-zero row. Example:
                                    // rows 3 and 4 are zero and row 5 has base 10. Row 3 is
                                    // replaced by 4, then by 5, and the next check breaks with i =
                                    // 5. The tags and keys of the skipped rows are not compared,
                                    // so the row landed on may start a group under another tag.
                                    for (int k = i; k < objSort.Length; k++)
                                    {
                                        if (Math.Abs(objupdate.mBATDBaseCurrency) > 0)
                                        {
                                            break;
                                        }
                                        i = k;
                                        objupdate = objSort[i];
                                        if (!bMaintainInInvoiceCurrency)
                                        {
                                            objupdate.mBATDBillCurrency = objupdate.mBATDBaseCurrency;
                                            objupdate.mNativeCurrency = objupdate.mBATDBaseCurrency;
                                        }
                                    }
                                }
                                // If the zero row was the last row, i equals the length here, so
                                // the keys are left alone and the outer loop ends; the zero
                                // accumulator is then dropped by the final non-zero check.
                                if (i < objSort.Length)
                                {
                                    // Keys come from the row landed on, so later rows are compared
                                    // against it.
                                    iTag = objSort[i].iTag;
                                    iAcc = objSort[i].iAccount;
                                    iProd = objSort[i].iProduct;
                                    objupdate.iLocalCurrencyId=m_LocalCurrency.CurrencyId;
                                    objupdate.mBATDLocalConversionRate =Convert.ToDecimal(m_LocalCurrency.ExchangeRate);
                                    objupdate.mBATDLocalCurrency = Convert.ToDecimal(DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal(objupdate.mBATDBillCurrency * m_LocalCurrency.ExchangeRate,m_LocalCurrency.GeneralRoundOff,m_LocalCurrency.RoundingType,m_LocalCurrency.NoofDecimals));
                                    objupdate.dDueDate = objSort[i].dDueDate;
                                }
                             }
                        }
                        else if (m_bAccountNewRef && (!m_bProductNewRef))
                        {
                            // Account-only grouping: product is ignored, so rows with the same tag
                            // and account merge whatever their product.
                            if (iAcc == objSort[i].iAccount)
                            {
                                objupdate.mBATDBaseCurrency = objupdate.mBATDBaseCurrency + objSort[i].mBATDBaseCurrency;
                                objupdate.mBATDBillCurrency = objupdate.mBATDBillCurrency + objSort[i].mBATDBillCurrency;
                                objupdate.mBAIDInvoiceCurrency = objupdate.mBAIDInvoiceCurrency + objSort[i].mBAIDInvoiceCurrency;
                                objupdate.mAAIDBaseCurrency = objupdate.mAAIDBaseCurrency + objSort[i].mAAIDBaseCurrency;
                                objupdate.mApplyPTOnAmt = objupdate.mApplyPTOnAmt + objSort[i].mApplyPTOnAmt;
                                objupdate.mApplyPTOnAmtTC = objupdate.mApplyPTOnAmtTC + objSort[i].mApplyPTOnAmtTC;
                                objupdate.iLocalCurrencyId=m_LocalCurrency.CurrencyId;
                                objupdate.mBATDLocalConversionRate =Convert.ToDecimal(m_LocalCurrency.ExchangeRate);
                                objupdate.mBATDLocalCurrency = Convert.ToDecimal(DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal(objupdate.mBATDBillCurrency * m_LocalCurrency.ExchangeRate,m_LocalCurrency.GeneralRoundOff,m_LocalCurrency.RoundingType,m_LocalCurrency.NoofDecimals));

                                objupdate.dDueDate = objSort[i].dDueDate;                                
                            }
                            else
                            {
                                // Unlike the both-flags path, a starting row with a zero amount is
                                // kept, and its own dDueDate is left as is.
                                objNewBreakupByTag.Add(objupdate);
                                objupdate = new BillAdjustment();
                                objupdate = objSort[i];
                                iTag = objSort[i].iTag;
                                iAcc = objSort[i].iAccount;
                                iProd = objSort[i].iProduct;
                                objupdate.iLocalCurrencyId=m_LocalCurrency.CurrencyId;
                                objupdate.mBATDLocalConversionRate = Convert.ToDecimal(m_LocalCurrency.ExchangeRate);
                                objupdate.mBATDLocalCurrency = Convert.ToDecimal(DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal(objupdate.mBATDBillCurrency * m_LocalCurrency.ExchangeRate,m_LocalCurrency.GeneralRoundOff,m_LocalCurrency.RoundingType,m_LocalCurrency.NoofDecimals));
                            }
                        }
                        else if ((!m_bAccountNewRef) && m_bProductNewRef)
                        {
                            // Product-only grouping relies on the sort using 0 for account, so all
                            // rows with the same tag and product are adjacent.
                            if (iProd == objSort[i].iProduct)
                            {
                                objupdate.mBATDBaseCurrency = objupdate.mBATDBaseCurrency + objSort[i].mBATDBaseCurrency;
                                objupdate.mBATDBillCurrency = objupdate.mBATDBillCurrency + objSort[i].mBATDBillCurrency;
                                objupdate.mBAIDInvoiceCurrency = objupdate.mBAIDInvoiceCurrency + objSort[i].mBAIDInvoiceCurrency;
                                objupdate.mAAIDBaseCurrency = objupdate.mAAIDBaseCurrency + objSort[i].mAAIDBaseCurrency;
                                objupdate.mApplyPTOnAmt = objupdate.mApplyPTOnAmt + objSort[i].mApplyPTOnAmt;
                                objupdate.mApplyPTOnAmtTC = objupdate.mApplyPTOnAmtTC + objSort[i].mApplyPTOnAmtTC;
                                objupdate.iLocalCurrencyId=m_LocalCurrency.CurrencyId;
                                objupdate.mBATDLocalConversionRate =Convert.ToDecimal(m_LocalCurrency.ExchangeRate);
                                objupdate.mBATDLocalCurrency = Convert.ToDecimal(DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal(objupdate.mBATDBillCurrency * m_LocalCurrency.ExchangeRate,m_LocalCurrency.GeneralRoundOff,m_LocalCurrency.RoundingType,m_LocalCurrency.NoofDecimals));

                                objupdate.dDueDate = objSort[i].dDueDate;
                            }
                            else
                            {
                                objNewBreakupByTag.Add(objupdate);
                                objupdate = new BillAdjustment();
                                objupdate = objSort[i];
                                iTag = objSort[i].iTag;
                                iAcc = objSort[i].iAccount;
                                iProd = objSort[i].iProduct;
                                objupdate.iLocalCurrencyId=m_LocalCurrency.CurrencyId;
                                objupdate.mBATDLocalConversionRate =Convert.ToDecimal(m_LocalCurrency.ExchangeRate);
                                objupdate.mBATDLocalCurrency = Convert.ToDecimal(DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal(objupdate.mBATDBillCurrency * m_LocalCurrency.ExchangeRate,m_LocalCurrency.GeneralRoundOff,m_LocalCurrency.RoundingType,m_LocalCurrency.NoofDecimals));
                            }
                        }
                        else
                        {
                            // With neither flag set, every row of the tag is summed into one row,
                            // whatever its account or product.
                            objupdate.mBATDBaseCurrency = objupdate.mBATDBaseCurrency + objSort[i].mBATDBaseCurrency;
                            objupdate.mBATDBillCurrency = objupdate.mBATDBillCurrency + objSort[i].mBATDBillCurrency;
                            objupdate.mBAIDInvoiceCurrency = objupdate.mBAIDInvoiceCurrency + objSort[i].mBAIDInvoiceCurrency;
                            objupdate.mAAIDBaseCurrency = objupdate.mAAIDBaseCurrency + objSort[i].mAAIDBaseCurrency;
                            objupdate.mApplyPTOnAmt = objupdate.mApplyPTOnAmt + objSort[i].mApplyPTOnAmt;
                            objupdate.mApplyPTOnAmtTC = objupdate.mApplyPTOnAmtTC + objSort[i].mApplyPTOnAmtTC;
                            objupdate.iLocalCurrencyId=m_LocalCurrency.CurrencyId;
                            objupdate.mBATDLocalConversionRate =Convert.ToDecimal(m_LocalCurrency.ExchangeRate);
                            objupdate.mBATDLocalCurrency = Convert.ToDecimal(DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal(objupdate.mBATDBillCurrency * m_LocalCurrency.ExchangeRate,m_LocalCurrency.GeneralRoundOff,m_LocalCurrency.RoundingType,m_LocalCurrency.NoofDecimals));

                            objupdate.dDueDate = objSort[i].dDueDate;
                            objupdate.iTag = objSort[i].iTag;
                            iTag = objSort[i].iTag;
                            iAcc = objSort[i].iAccount;
                            iProd = objSort[i].iProduct;
                        }
                    }
                    else
                    {
                        // A change of tag stores the current group, and row i starts the next one
                        // without the zero-amount skip.
                        objNewBreakupByTag.Add(objupdate);
                        objupdate = new BillAdjustment();
                        objupdate = objSort[i];
                        objupdate.iLocalCurrencyId=m_LocalCurrency.CurrencyId;
                        objupdate.mBATDLocalConversionRate =Convert.ToDecimal(m_LocalCurrency.ExchangeRate);
                        objupdate.mBATDLocalCurrency = Convert.ToDecimal(DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal(objupdate.mBATDBillCurrency * m_LocalCurrency.ExchangeRate,m_LocalCurrency.GeneralRoundOff,m_LocalCurrency.RoundingType,m_LocalCurrency.NoofDecimals));
                        iTag = objSort[i].iTag;
                        iAcc = objSort[i].iAccount;
                        iProd = objSort[i].iProduct;
                    }
                }

                // The loop never stores the last accumulator. Here its local amount is the plain
                // product of bill amount and rate, without the DecimalPrecisionVal formatting used
                // above.
                objupdate.iLocalCurrencyId=m_LocalCurrency.CurrencyId;
                objupdate.mBATDLocalConversionRate =Convert.ToDecimal(m_LocalCurrency.ExchangeRate);
                objupdate.mBATDLocalCurrency = objupdate.mBATDBillCurrency * Convert.ToDecimal(m_LocalCurrency.ExchangeRate);
                // With more than one input row, the last group is kept only if its base amount is
                // non-zero; a single input row is always kept. Example: a last group of +50 and
                // -50 nets to 0 and is dropped, while a lone row of 0 is returned. Groups stored
                // inside the loop are not filtered this way.
                if (objSort.Length > 1)
                {
                    if (Math.Abs(objupdate.mBATDBaseCurrency) > 0)
                    {
                        objNewBreakupByTag.Add(objupdate);
                    }
                }
                else
                {
                    objNewBreakupByTag.Add(objupdate);
                }

                // Signs are dropped only after summing, so signed rows net out first; for example,
                // a group of -20 and -10 sums to -30 and is stored as 30. Rates and unsummed
                // amounts are made non-negative too.
                for (int i = 0; i < objNewBreakupByTag.Count; i++)
                {

                    objNewBreakupByTag[i].mBAIDInvoiceCurrency = Math.Abs(objNewBreakupByTag[i].mBAIDInvoiceCurrency);
                    objNewBreakupByTag[i].mBATDBaseCurrency = Math.Abs(objNewBreakupByTag[i].mBATDBaseCurrency);
                    objNewBreakupByTag[i].mAAIDBaseCurrency = Math.Abs(objNewBreakupByTag[i].mAAIDBaseCurrency);
                    objNewBreakupByTag[i].mBATDBillCurrency = Math.Abs(objNewBreakupByTag[i].mBATDBillCurrency);
                    objNewBreakupByTag[i].mBATDConversionRate = Math.Abs(objNewBreakupByTag[i].mBATDConversionRate);
                    objNewBreakupByTag[i].mBATDLocalConversionRate = Math.Abs(objNewBreakupByTag[i].mBATDLocalConversionRate);

                    objNewBreakupByTag[i].mAAdIDBaseCurrency = Math.Abs(objNewBreakupByTag[i].mAAdIDBaseCurrency);
                    objNewBreakupByTag[i].mAAdIDInvoiceCurrency = Math.Abs(objNewBreakupByTag[i].mAAdIDInvoiceCurrency);
                    objNewBreakupByTag[i].mAAIDInvoiceCurrency = Math.Abs(objNewBreakupByTag[i].mAAIDInvoiceCurrency);
                    objNewBreakupByTag[i].mAAIDLocalCurrency = Math.Abs(objNewBreakupByTag[i].mAAIDLocalCurrency);
                    objNewBreakupByTag[i].mBAIDConversionRate = Math.Abs(objNewBreakupByTag[i].mBAIDConversionRate);
                    objNewBreakupByTag[i].mBAIDLocalConversionRate = Math.Abs(objNewBreakupByTag[i].mBAIDLocalConversionRate);
                    objNewBreakupByTag[i].mBAIDLocalCurrency = Math.Abs(objNewBreakupByTag[i].mBAIDLocalCurrency);
                    objNewBreakupByTag[i].mBATDLocalCurrency = Math.Abs(objNewBreakupByTag[i].mBATDLocalCurrency);
                    objNewBreakupByTag[i].mApplyPTOnAmt = Math.Abs(objNewBreakupByTag[i].mApplyPTOnAmt);
                    objNewBreakupByTag[i].mApplyPTOnAmtTC = Math.Abs(objNewBreakupByTag[i].mApplyPTOnAmtTC);

                    
                }

                // The result is assigned only after the whole pass succeeds, so a failure leaves
                // the earlier array in place.
                m_arrBreakupByTag = objNewBreakupByTag.ToArray();
            }
            catch (Exception ex)
            {
                // The exception text goes to a log file named from the current time, and the
                // method then returns normally to its caller.
                FConvert.LogFile(String.Format("AutoAdjust{0}.log", DateTime.Now.ToString()), String.Format("FormBreakupByTagData:Exception:{0}", ex.ToString()));
            }
        }

        
    }
}
