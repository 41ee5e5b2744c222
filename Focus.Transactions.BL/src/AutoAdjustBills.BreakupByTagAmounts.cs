/*
 * Folds a set of bill-adjustment records into per-key totals, then applies stored adjusted
 * references to those totals. FormBreakupByTagData1 sorts the records by iTag, iAccount and
 * iProduct and walks them once, carrying one running total. It writes the finished totals to
 * m_arrBreakupByTag. The m_bAccountNewRef and m_bProductNewRef flags decide whether account and
 * product are part of the key. AdjustBreakUpByTagAmount reads m_arrBreakupByTag and
 * m_arrAdjustedReferences and matches them on the same flag-driven key. Both methods catch every
 * exception and log it to a file without rethrowing it.
 */
namespace Focus.Transactions.BL
{
    using Focus.Common.DataStructs;
    using Focus.CoreTransaction.DataStructs;
    using Focus.Transactions.DataStructs;
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Linq;

    public partial class AutoAdjustBills
    {
        #region private Methods

        /// <summary>
        /// Builds m_arrBreakupByTag from objBreakupByTag with every amount stored as a positive
        /// value. Base amounts are rounded, bill amounts are the base divided by
        /// mBAIDConversionRate and rounded, and local amounts are the bill amount times
        /// m_LocalCurrency.ExchangeRate and rounded. An empty array throws on index 0 and a null
        /// array throws in OrderBy. Both are caught and logged, and m_arrBreakupByTag is then not
        /// assigned by this call.
        /// </summary>
        private void FormBreakupByTagData1(BillAdjustment[] objBreakupByTag)
        {
            try
            {
                List<BillAdjustment> lstBreakupByTagValue = new List<BillAdjustment>();
                Int32 iTag = 0;
                Int32 iAccount = 0;
                Int32 iProduct = 0;
                // Sorting puts equal keys next to each other so one pass can merge them. OrderBy
                // is stable, so records with equal keys keep their input order, and that order
                // decides whose dDueDate a merged total ends with.
                var groupBreakupByTag = objBreakupByTag.OrderBy(c1 => c1.iTag).ThenBy(c2 => c2.iAccount).ThenBy(c3 => c3.iProduct).ToArray();

                BillAdjustment objBillAdjustment = new BillAdjustment();
                // From here objBillAdjustment is the running total and the three locals hold the
                // key it is compared against; both start from the first sorted record.
                iTag = groupBreakupByTag[0].iTag;
                iAccount = groupBreakupByTag[0].iAccount;
                iProduct = groupBreakupByTag[0].iProduct;
                objBillAdjustment = groupBreakupByTag[0];
                // Base amounts use m_objBillFilter.DefaultCurrency's rounding, bill amounts use
                // m_TransactionCurrency's and local amounts use m_LocalCurrency's, each with its
                // own number of decimals.
                objBillAdjustment.mBATDBaseCurrency = DecimalPrecisionVal.GetDecimalValueWithNoOfDecimal(Math.Abs(objBillAdjustment.mBATDBaseCurrency), m_objBillFilter.DefaultCurrency.GeneralRoundOff, (RoundingType)m_objBillFilter.DefaultCurrency.RoundingType, m_objBillFilter.DefaultCurrency.NoofDecimals);
                // Invoice amounts are made positive but are not rounded.
                objBillAdjustment.mBAIDInvoiceCurrency = Math.Abs(objBillAdjustment.mBAIDInvoiceCurrency);
                // mBATDConversionRate is set from mBAIDConversionRate wherever amounts are
                // normalised, and mBAIDConversionRate is the divisor for every bill amount derived
                // from a base amount.
                objBillAdjustment.mBATDConversionRate = objBillAdjustment.mBAIDConversionRate;
                // For the first record the bill amount is its own bill amount made positive and
                // rounded, not derived from the base amount. Inside the loop it is recomputed from
                // the base.
                objBillAdjustment.mBATDBillCurrency = Convert.ToDecimal(DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal(Math.Abs(objBillAdjustment.mBATDBillCurrency), m_TransactionCurrency.GeneralRoundOff, (RoundingType)m_TransactionCurrency.RoundingType, m_TransactionCurrency.NoofDecimals));
                objBillAdjustment.iLocalCurrencyId = m_LocalCurrency.CurrencyId;
                objBillAdjustment.mBATDLocalConversionRate = m_LocalCurrency.ExchangeRate;
                // The local amount is derived from the already rounded bill amount, for example
                // bill 75.00 at a local rate of 1.2 gives 90.00 before local rounding.
                objBillAdjustment.mBATDLocalCurrency = Convert.ToDecimal(DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal(objBillAdjustment.mBATDBillCurrency * m_LocalCurrency.ExchangeRate, m_LocalCurrency.GeneralRoundOff, (RoundingType)m_LocalCurrency.RoundingType, m_LocalCurrency.NoofDecimals));

                // Each pass compares record i with the running total's key. It either merges the
                // record in, or stores the total and starts a new one from record i.
                for (int i = 1; i < groupBreakupByTag.Length; i++)
                {
                    // The running total is renormalised at the start of every pass, so a total
                    // started or merged in the previous pass has positive, rounded base and bill
                    // amounts before record i is compared. A zero mBAIDConversionRate makes the
                    // division below throw, which ends the whole method through the catch.
                    objBillAdjustment.mBATDBaseCurrency = DecimalPrecisionVal.GetDecimalValueWithNoOfDecimal(Math.Abs(objBillAdjustment.mBATDBaseCurrency), m_objBillFilter.DefaultCurrency.GeneralRoundOff, (RoundingType)m_objBillFilter.DefaultCurrency.RoundingType, m_objBillFilter.DefaultCurrency.NoofDecimals);
                    objBillAdjustment.mBAIDInvoiceCurrency = Math.Abs(objBillAdjustment.mBAIDInvoiceCurrency);
                    objBillAdjustment.mBATDConversionRate = objBillAdjustment.mBAIDConversionRate;
                    objBillAdjustment.mBATDBillCurrency = Convert.ToDecimal(DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal(Math.Abs(objBillAdjustment.mBATDBaseCurrency) / objBillAdjustment.mBAIDConversionRate, m_TransactionCurrency.GeneralRoundOff, (RoundingType)m_TransactionCurrency.RoundingType, m_TransactionCurrency.NoofDecimals));
                    // Within one tag the flags decide whether account and product must also match;
                    // a change of tag stores the total in every flag case.
                    if (iTag == groupBreakupByTag[i].iTag)
                    {
                        // With both flags set, a total covers one combination of tag, account and
                        // product.
                        if (m_bAccountNewRef && m_bProductNewRef)
                        {
                            // Example with a conversion rate of 2: a total with base 100 and a
                            // record with base -50 for the same key give base 150, because both
                            // sides are taken as absolute values, and a bill amount of 75.
                            if (iAccount == groupBreakupByTag[i].iAccount && iProduct == groupBreakupByTag[i].iProduct)
                            {
                                objBillAdjustment.mBAIDInvoiceCurrency = Math.Abs(objBillAdjustment.mBAIDInvoiceCurrency) + Math.Abs(groupBreakupByTag[i].mBAIDInvoiceCurrency);
                                objBillAdjustment.mBATDBaseCurrency = DecimalPrecisionVal.GetDecimalValueWithNoOfDecimal(Math.Abs(objBillAdjustment.mBATDBaseCurrency) + Math.Abs(groupBreakupByTag[i].mBATDBaseCurrency), m_objBillFilter.DefaultCurrency.GeneralRoundOff, (RoundingType)m_objBillFilter.DefaultCurrency.RoundingType, m_objBillFilter.DefaultCurrency.NoofDecimals);
                                // The bill amount is derived from the summed base amount, so it
                                // follows the base total's rounding.
                                objBillAdjustment.mBATDBillCurrency = Convert.ToDecimal(DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal(Math.Abs(objBillAdjustment.mBATDBaseCurrency) / objBillAdjustment.mBAIDConversionRate, m_TransactionCurrency.GeneralRoundOff, (RoundingType)m_TransactionCurrency.RoundingType, m_TransactionCurrency.NoofDecimals));
                                // mAAIDBaseCurrency is summed as absolute values, while the two
                                // payment-term amounts below are summed with their signs.
                                objBillAdjustment.mAAIDBaseCurrency = Math.Abs(objBillAdjustment.mAAIDBaseCurrency) + Math.Abs(groupBreakupByTag[i].mAAIDBaseCurrency);
                                objBillAdjustment.mApplyPTOnAmt = objBillAdjustment.mApplyPTOnAmt + groupBreakupByTag[i].mApplyPTOnAmt;
                                objBillAdjustment.mApplyPTOnAmtTC = objBillAdjustment.mApplyPTOnAmtTC + groupBreakupByTag[i].mApplyPTOnAmtTC;
                                objBillAdjustment.iLocalCurrencyId = m_LocalCurrency.CurrencyId;
                                objBillAdjustment.mBATDLocalConversionRate = m_LocalCurrency.ExchangeRate;
                                objBillAdjustment.mBATDLocalCurrency = Convert.ToDecimal(DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal(objBillAdjustment.mBATDBillCurrency * m_LocalCurrency.ExchangeRate, m_LocalCurrency.GeneralRoundOff, (RoundingType)m_LocalCurrency.RoundingType, m_LocalCurrency.NoofDecimals));
                                // The merged total takes the due date of the last record merged
                                // into it.
                                objBillAdjustment.dDueDate = groupBreakupByTag[i].dDueDate;
                            }
                            else
                            {
                                // The key changed within the tag, so the finished total is stored
                                // and record i starts the next one.
                                lstBreakupByTagValue.Add(objBillAdjustment);
                                objBillAdjustment = new BillAdjustment();
                                objBillAdjustment = groupBreakupByTag[i];
                                // A new total whose base amount is zero is replaced by the next
                                // record with a non-zero base amount. The skipped records are
                                // added to no total, and the record the skip lands on is not
                                // compared with the previous key.
                                if (objBillAdjustment.mBATDBaseCurrency == 0)
                                {
                                    i = i + 1;
                                    // Trace: a zero record at index 3 of 6 sets i to 4. At j=4 the
                                    // check still sees the zero record, so index 4 is loaded. At
                                    // j=5 the loop breaks if index 4 is non-zero, leaving i at 4.
                                    // If every remaining record is zero, the total ends as the
                                    // last record with i at the last index.
                                    for (int j = i; j < groupBreakupByTag.Length; j++)
                                    {
                                        if (Math.Abs(objBillAdjustment.mBATDBaseCurrency) > 0)
                                        {
                                            break;
                                        }
                                        else
                                        {
                                            i = j;
                                            objBillAdjustment = groupBreakupByTag[i];
                                        }
                                    }
                                }
                                // If the zero record was itself last, i now equals the length,
                                // nothing more is loaded, the outer loop ends and the final step
                                // drops the zero total. An all-zero tail ends the same way one
                                // index earlier.
                                if (i < groupBreakupByTag.Length)
                                {
                                    // The key now comes from the record the skip landed on. The
                                    // outer loop's increment then moves past that record, so it is
                                    // not merged with itself.
                                    iTag = groupBreakupByTag[i].iTag;
                                    iAccount = groupBreakupByTag[i].iAccount;
                                    iProduct = groupBreakupByTag[i].iProduct;
                                    objBillAdjustment.mBATDBaseCurrency = DecimalPrecisionVal.GetDecimalValueWithNoOfDecimal(Math.Abs(objBillAdjustment.mBATDBaseCurrency), m_objBillFilter.DefaultCurrency.GeneralRoundOff, (RoundingType)m_objBillFilter.DefaultCurrency.RoundingType, m_objBillFilter.DefaultCurrency.NoofDecimals);
                                    objBillAdjustment.mBAIDInvoiceCurrency = Math.Abs(objBillAdjustment.mBAIDInvoiceCurrency);
                                    objBillAdjustment.mBATDConversionRate = objBillAdjustment.mBAIDConversionRate;
                                    // New totals started inside the loop get their bill amount
                                    // from the base amount, unlike the first record before the
                                    // loop.
                                    objBillAdjustment.mBATDBillCurrency = Convert.ToDecimal(DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal(Math.Abs(objBillAdjustment.mBATDBaseCurrency) / objBillAdjustment.mBAIDConversionRate, m_TransactionCurrency.GeneralRoundOff, (RoundingType)m_TransactionCurrency.RoundingType, m_TransactionCurrency.NoofDecimals));
                                    objBillAdjustment.iLocalCurrencyId = m_LocalCurrency.CurrencyId;
                                    objBillAdjustment.mBATDLocalConversionRate = Convert.ToDecimal(m_LocalCurrency.ExchangeRate);
                                    objBillAdjustment.mBATDLocalCurrency = Convert.ToDecimal(DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal(objBillAdjustment.mBATDBillCurrency * m_LocalCurrency.ExchangeRate, m_LocalCurrency.GeneralRoundOff, (RoundingType)m_LocalCurrency.RoundingType, m_LocalCurrency.NoofDecimals));
                                    objBillAdjustment.dDueDate = groupBreakupByTag[i].dDueDate;
                                }
                            }
                        }
                        else if (m_bAccountNewRef && !m_bProductNewRef)
                        {
                            // With the account flag only, product is ignored, so records that
                            // differ only in product merge. The payment-term amounts are not
                            // summed in this branch, so the total keeps its first record's values.
                            if (iAccount == groupBreakupByTag[i].iAccount)
                            {
                                objBillAdjustment.mBATDBaseCurrency = DecimalPrecisionVal.GetDecimalValueWithNoOfDecimal(Math.Abs(objBillAdjustment.mBATDBaseCurrency) + Math.Abs(groupBreakupByTag[i].mBATDBaseCurrency), m_objBillFilter.DefaultCurrency.GeneralRoundOff, (RoundingType)m_objBillFilter.DefaultCurrency.RoundingType, m_objBillFilter.DefaultCurrency.NoofDecimals);
                                objBillAdjustment.mBAIDInvoiceCurrency = Math.Abs(objBillAdjustment.mBAIDInvoiceCurrency) + Math.Abs(groupBreakupByTag[i].mBAIDInvoiceCurrency);
                                objBillAdjustment.mAAIDBaseCurrency = Math.Abs(objBillAdjustment.mAAIDBaseCurrency) + Math.Abs(groupBreakupByTag[i].mAAIDBaseCurrency);
                                objBillAdjustment.mBATDBillCurrency = Convert.ToDecimal(DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal(Math.Abs(objBillAdjustment.mBATDBaseCurrency) / objBillAdjustment.mBAIDConversionRate, m_TransactionCurrency.GeneralRoundOff, (RoundingType)m_TransactionCurrency.RoundingType, m_TransactionCurrency.NoofDecimals));
                                objBillAdjustment.mBATDConversionRate = objBillAdjustment.mBAIDConversionRate;
                                objBillAdjustment.iLocalCurrencyId = m_LocalCurrency.CurrencyId;
                                objBillAdjustment.mBATDLocalConversionRate = Convert.ToDecimal(m_LocalCurrency.ExchangeRate);
                                objBillAdjustment.mBATDLocalCurrency = Convert.ToDecimal(DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal(objBillAdjustment.mBATDBillCurrency * m_LocalCurrency.ExchangeRate, m_LocalCurrency.GeneralRoundOff, (RoundingType)m_LocalCurrency.RoundingType, m_LocalCurrency.NoofDecimals));
                                objBillAdjustment.dDueDate = groupBreakupByTag[i].dDueDate;
                            }
                            else
                            {
                                // Starting a new total here does not apply the zero-base skip used
                                // when both flags are set. The new total keeps the due date of
                                // record i.
                                lstBreakupByTagValue.Add(objBillAdjustment);
                                objBillAdjustment = new BillAdjustment();
                                objBillAdjustment = groupBreakupByTag[i];
                                iTag = groupBreakupByTag[i].iTag;
                                iAccount = groupBreakupByTag[i].iAccount;
                                iProduct = groupBreakupByTag[i].iProduct;
                                objBillAdjustment.mBATDBaseCurrency = DecimalPrecisionVal.GetDecimalValueWithNoOfDecimal(Math.Abs(objBillAdjustment.mBATDBaseCurrency), m_objBillFilter.DefaultCurrency.GeneralRoundOff, (RoundingType)m_objBillFilter.DefaultCurrency.RoundingType, m_objBillFilter.DefaultCurrency.NoofDecimals);
                                objBillAdjustment.mBAIDInvoiceCurrency = Math.Abs(objBillAdjustment.mBAIDInvoiceCurrency);
                                objBillAdjustment.mBATDBillCurrency = Convert.ToDecimal(DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal(Math.Abs(objBillAdjustment.mBATDBaseCurrency) / objBillAdjustment.mBAIDConversionRate, m_TransactionCurrency.GeneralRoundOff, (RoundingType)m_TransactionCurrency.RoundingType, m_TransactionCurrency.NoofDecimals));
                                objBillAdjustment.mBATDConversionRate = objBillAdjustment.mBAIDConversionRate;
                                objBillAdjustment.iLocalCurrencyId = m_LocalCurrency.CurrencyId;
                                objBillAdjustment.mBATDLocalConversionRate = Convert.ToDecimal(m_LocalCurrency.ExchangeRate);
                                objBillAdjustment.mBATDLocalCurrency = Convert.ToDecimal(DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal(objBillAdjustment.mBATDBillCurrency * m_LocalCurrency.ExchangeRate, m_LocalCurrency.GeneralRoundOff, (RoundingType)m_LocalCurrency.RoundingType, m_LocalCurrency.NoofDecimals));
                            }
                        }
                        else if (!m_bAccountNewRef && m_bProductNewRef)
                        {
                            // With the product flag only, account is ignored, and the payment-term
                            // amounts are summed with their signs as in the both-flags branch.
                            if (iProduct == groupBreakupByTag[i].iProduct)
                            {
                                objBillAdjustment.mBATDBaseCurrency = DecimalPrecisionVal.GetDecimalValueWithNoOfDecimal(Math.Abs(objBillAdjustment.mBATDBaseCurrency) + Math.Abs(groupBreakupByTag[i].mBATDBaseCurrency), m_objBillFilter.DefaultCurrency.GeneralRoundOff, (RoundingType)m_objBillFilter.DefaultCurrency.RoundingType, m_objBillFilter.DefaultCurrency.NoofDecimals);
                                objBillAdjustment.mBAIDInvoiceCurrency = Math.Abs(objBillAdjustment.mBAIDInvoiceCurrency) + Math.Abs(groupBreakupByTag[i].mBAIDInvoiceCurrency);
                                objBillAdjustment.mAAIDBaseCurrency = Math.Abs(objBillAdjustment.mAAIDBaseCurrency) + Math.Abs(groupBreakupByTag[i].mAAIDBaseCurrency);
                                objBillAdjustment.mBATDBillCurrency = Convert.ToDecimal(DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal(Math.Abs(objBillAdjustment.mBATDBaseCurrency) / objBillAdjustment.mBAIDConversionRate, m_TransactionCurrency.GeneralRoundOff, (RoundingType)m_TransactionCurrency.RoundingType, m_TransactionCurrency.NoofDecimals));
                                objBillAdjustment.mApplyPTOnAmt = objBillAdjustment.mApplyPTOnAmt + groupBreakupByTag[i].mApplyPTOnAmt;
                                objBillAdjustment.mApplyPTOnAmtTC = objBillAdjustment.mApplyPTOnAmtTC + groupBreakupByTag[i].mApplyPTOnAmtTC;
                                objBillAdjustment.mBATDConversionRate = objBillAdjustment.mBAIDConversionRate;
                                objBillAdjustment.iLocalCurrencyId = m_LocalCurrency.CurrencyId;
                                objBillAdjustment.mBATDLocalConversionRate = Convert.ToDecimal(m_LocalCurrency.ExchangeRate);
                                objBillAdjustment.mBATDLocalCurrency = Convert.ToDecimal(DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal(objBillAdjustment.mBATDBillCurrency * m_LocalCurrency.ExchangeRate, m_LocalCurrency.GeneralRoundOff, (RoundingType)m_LocalCurrency.RoundingType, m_LocalCurrency.NoofDecimals));
                                objBillAdjustment.dDueDate = groupBreakupByTag[i].dDueDate;
                            }
                            else
                            {
                                // The finished total is stored and record i starts the next one,
                                // again without skipping a zero base amount.
                                lstBreakupByTagValue.Add(objBillAdjustment);
                                objBillAdjustment = new BillAdjustment();
                                objBillAdjustment = groupBreakupByTag[i];
                                iTag = groupBreakupByTag[i].iTag;
                                iAccount = groupBreakupByTag[i].iAccount;
                                iProduct = groupBreakupByTag[i].iProduct;
                                objBillAdjustment.mBATDBaseCurrency = DecimalPrecisionVal.GetDecimalValueWithNoOfDecimal(Math.Abs(objBillAdjustment.mBATDBaseCurrency), m_objBillFilter.DefaultCurrency.GeneralRoundOff, (RoundingType)m_objBillFilter.DefaultCurrency.RoundingType, m_objBillFilter.DefaultCurrency.NoofDecimals);
                                objBillAdjustment.mBAIDInvoiceCurrency = Math.Abs(objBillAdjustment.mBAIDInvoiceCurrency);
                                objBillAdjustment.mBATDBillCurrency = Convert.ToDecimal(DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal(Math.Abs(objBillAdjustment.mBATDBaseCurrency) / objBillAdjustment.mBAIDConversionRate, m_TransactionCurrency.GeneralRoundOff, (RoundingType)m_TransactionCurrency.RoundingType, m_TransactionCurrency.NoofDecimals));
                                objBillAdjustment.mBATDConversionRate = objBillAdjustment.mBAIDConversionRate;
                                objBillAdjustment.iLocalCurrencyId = m_LocalCurrency.CurrencyId;
                                objBillAdjustment.mBATDLocalConversionRate = Convert.ToDecimal(m_LocalCurrency.ExchangeRate);
                                objBillAdjustment.mBATDLocalCurrency = Convert.ToDecimal(DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal(objBillAdjustment.mBATDBillCurrency * m_LocalCurrency.ExchangeRate, m_LocalCurrency.GeneralRoundOff, (RoundingType)m_LocalCurrency.RoundingType, m_LocalCurrency.NoofDecimals));
                            }
                        }
                        else
                        {
                            // With neither flag set, every record with the same tag merges into
                            // one total, whatever its account or product.
                            objBillAdjustment.mBATDBaseCurrency = DecimalPrecisionVal.GetDecimalValueWithNoOfDecimal(Math.Abs(objBillAdjustment.mBATDBaseCurrency) + Math.Abs(groupBreakupByTag[i].mBATDBaseCurrency), m_objBillFilter.DefaultCurrency.GeneralRoundOff, (RoundingType)m_objBillFilter.DefaultCurrency.RoundingType, m_objBillFilter.DefaultCurrency.NoofDecimals);
                            objBillAdjustment.mBAIDInvoiceCurrency = Math.Abs(objBillAdjustment.mBAIDInvoiceCurrency) + Math.Abs(groupBreakupByTag[i].mBAIDInvoiceCurrency);
                            objBillAdjustment.mAAIDBaseCurrency = Math.Abs(objBillAdjustment.mAAIDBaseCurrency) + Math.Abs(groupBreakupByTag[i].mAAIDBaseCurrency);
                            objBillAdjustment.mBATDBillCurrency = Convert.ToDecimal(DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal(Math.Abs(objBillAdjustment.mBATDBaseCurrency) / objBillAdjustment.mBAIDConversionRate, m_TransactionCurrency.GeneralRoundOff, (RoundingType)m_TransactionCurrency.RoundingType, m_TransactionCurrency.NoofDecimals));
                            objBillAdjustment.mBATDConversionRate = objBillAdjustment.mBAIDConversionRate;
                            // In this branch the payment-term amounts are summed as absolute
                            // values.
                            objBillAdjustment.mApplyPTOnAmt = Math.Abs(objBillAdjustment.mApplyPTOnAmt) + Math.Abs(groupBreakupByTag[i].mApplyPTOnAmt);
                            objBillAdjustment.mApplyPTOnAmtTC = Math.Abs(objBillAdjustment.mApplyPTOnAmtTC) + Math.Abs(groupBreakupByTag[i].mApplyPTOnAmtTC);
                            objBillAdjustment.iLocalCurrencyId = m_LocalCurrency.CurrencyId;
                            objBillAdjustment.mBATDLocalConversionRate = Convert.ToDecimal(m_LocalCurrency.ExchangeRate);
                            objBillAdjustment.mBATDLocalCurrency = Convert.ToDecimal(DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal(objBillAdjustment.mBATDBillCurrency * m_LocalCurrency.ExchangeRate, m_LocalCurrency.GeneralRoundOff, (RoundingType)m_LocalCurrency.RoundingType, m_LocalCurrency.NoofDecimals));
                            objBillAdjustment.dDueDate = groupBreakupByTag[i].dDueDate;
                            // A zero iTag, iAccount or iProduct on the total is filled from the
                            // merged record, so the total keeps the first non-zero id seen for
                            // each. Example: a total with account 0 that merges records with
                            // accounts 0, 7 and 9, in sorted order, ends with account 7.
                            if (objBillAdjustment.iTag == 0)
                            {
                                objBillAdjustment.iTag = groupBreakupByTag[i].iTag;
                            }
                            if (objBillAdjustment.iAccount == 0)
                            {
                                objBillAdjustment.iAccount = groupBreakupByTag[i].iAccount;
                            }
                            if (objBillAdjustment.iProduct == 0)
                            {
                                objBillAdjustment.iProduct = groupBreakupByTag[i].iProduct;
                            }
                            // The compared key follows the last merged record, although only the
                            // tag is compared in this branch.
                            iTag = groupBreakupByTag[i].iTag;
                            iAccount = groupBreakupByTag[i].iAccount;
                            iProduct = groupBreakupByTag[i].iProduct;
                        }
                    }
                    else
                    {
                        // Re-calculate the BillCurrency value as a positive amount
                        objBillAdjustment.mBATDBillCurrency = Math.Abs(objBillAdjustment.mBATDBaseCurrency) / objBillAdjustment.mBAIDConversionRate;
                        objBillAdjustment.mBATDConversionRate = objBillAdjustment.mBAIDConversionRate;
                        // The tag changed, so the total is stored and record i starts a new one.
                        // As in the single-flag branches, a zero base amount is not skipped here.
                        lstBreakupByTagValue.Add(objBillAdjustment);
                        objBillAdjustment = new BillAdjustment();
                        objBillAdjustment = groupBreakupByTag[i];
                        objBillAdjustment.mBATDBaseCurrency = DecimalPrecisionVal.GetDecimalValueWithNoOfDecimal(Math.Abs(objBillAdjustment.mBATDBaseCurrency), m_objBillFilter.DefaultCurrency.GeneralRoundOff, (RoundingType)m_objBillFilter.DefaultCurrency.RoundingType, m_objBillFilter.DefaultCurrency.NoofDecimals);
                        objBillAdjustment.mBAIDInvoiceCurrency = Math.Abs(objBillAdjustment.mBAIDInvoiceCurrency);
                        objBillAdjustment.mBATDBillCurrency = Convert.ToDecimal(DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal(Math.Abs(objBillAdjustment.mBATDBaseCurrency) / objBillAdjustment.mBAIDConversionRate, m_TransactionCurrency.GeneralRoundOff, (RoundingType)m_TransactionCurrency.RoundingType, m_TransactionCurrency.NoofDecimals));
                        objBillAdjustment.mBATDConversionRate = objBillAdjustment.mBAIDConversionRate;
                        objBillAdjustment.iLocalCurrencyId = m_LocalCurrency.CurrencyId;
                        objBillAdjustment.mBATDLocalConversionRate = Convert.ToDecimal(m_LocalCurrency.ExchangeRate);
                        objBillAdjustment.mBATDLocalCurrency = Convert.ToDecimal(DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal(objBillAdjustment.mBATDBillCurrency * m_LocalCurrency.ExchangeRate, m_LocalCurrency.GeneralRoundOff, (RoundingType)m_LocalCurrency.RoundingType, m_LocalCurrency.NoofDecimals));
                        iTag = groupBreakupByTag[i].iTag;
                        iAccount = groupBreakupByTag[i].iAccount;
                        iProduct = groupBreakupByTag[i].iProduct;
                    }
                }
                // After the loop the last open total gets the same normalisation. Its bill amount
                // is rounded from its own value rather than recomputed from the base amount.
                objBillAdjustment.mBATDBaseCurrency = DecimalPrecisionVal.GetDecimalValueWithNoOfDecimal(Math.Abs(objBillAdjustment.mBATDBaseCurrency), m_objBillFilter.DefaultCurrency.GeneralRoundOff, (RoundingType)m_objBillFilter.DefaultCurrency.RoundingType, m_objBillFilter.DefaultCurrency.NoofDecimals);
                objBillAdjustment.mBAIDInvoiceCurrency = Math.Abs(objBillAdjustment.mBAIDInvoiceCurrency);
                objBillAdjustment.mBATDConversionRate = objBillAdjustment.mBAIDConversionRate;
                objBillAdjustment.mBATDBillCurrency = Convert.ToDecimal(DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal(Math.Abs(objBillAdjustment.mBATDBillCurrency), m_TransactionCurrency.GeneralRoundOff, (RoundingType)m_TransactionCurrency.RoundingType, m_TransactionCurrency.NoofDecimals));
                objBillAdjustment.iLocalCurrencyId = m_LocalCurrency.CurrencyId;
                objBillAdjustment.mBATDLocalConversionRate = Convert.ToDecimal(m_LocalCurrency.ExchangeRate);
                objBillAdjustment.mBATDLocalCurrency = Convert.ToDecimal(DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal(objBillAdjustment.mBATDBillCurrency * m_LocalCurrency.ExchangeRate, m_LocalCurrency.GeneralRoundOff, (RoundingType)m_LocalCurrency.RoundingType, m_LocalCurrency.NoofDecimals));

                // With more than one record, the last total is kept only if its base amount is
                // non-zero, which drops a zero total left by the skip above. A single record is
                // always kept, even with a zero base amount.
                if (groupBreakupByTag.Length > 1)
                {
                    if (Math.Abs(objBillAdjustment.mBATDBaseCurrency) > 0)
                        lstBreakupByTagValue.Add(objBillAdjustment);
                }
                else
                {
                    lstBreakupByTagValue.Add(objBillAdjustment);
                }                
                // m_arrBreakupByTag is replaced only when the whole pass completes without an
                // exception.
                m_arrBreakupByTag = lstBreakupByTagValue.ToArray();
            }
            catch (Exception ex)
            {
                // The exception is logged to a file named from the current time and is not
                // rethrown, so the caller receives no error when the totals are not rebuilt.
                FConvert.LogFile(string.Format("AutoAdjust{0}.log", DateTime.Now.ToString()), string.Format("FormBreakupByTagData1:Exception:{0}", ex.ToString()));
            }
        }

        /// <summary>
        /// Applies each entry of m_arrAdjustedReferences to the first total in m_arrBreakupByTag
        /// with the same flag-driven key used by FormBreakupByTagData1. A reference with iRefType 0
        /// sets the total's iRef. Any other type adds the reference's mBATDBaseCurrency to the
        /// total's mAAIDBaseCurrency. A reference that matches no total has its mBATDBaseCurrency
        /// set to zero.
        /// </summary>
        private void AdjustBreakUpByTagAmount()
        {
            try
            {
                // With no references nothing changes. A null m_arrBreakupByTag throws at the inner
                // loop's bound and is caught below.
                if (m_arrAdjustedReferences != null && m_arrAdjustedReferences.Length > 0)
                {
                    for (int j = 0; j < m_arrAdjustedReferences.Length; j++)
                    {
                        // The break in each matching branch stops at the first matching total, so
                        // a reference is applied once even if several totals share its key.
                        for (int i = 0; i < m_arrBreakupByTag.Length; i++)
                        {
                            // The four flag cases cover every combination. Each one adds account,
                            // product or both to the tag comparison, in the same way as the merge
                            // rules in FormBreakupByTagData1.
                            if (m_bAccountNewRef && m_bProductNewRef)
                            {
                                if (m_arrBreakupByTag[i].iTag == m_arrAdjustedReferences[j].iTag && m_arrBreakupByTag[i].iAccount == m_arrAdjustedReferences[j].iAccount && m_arrBreakupByTag[i].iProduct == m_arrAdjustedReferences[j].iProduct)
                                {
                                    if (m_arrAdjustedReferences[j].iRefType == 0)
                                    {
                                        m_arrBreakupByTag[i].iRef = m_arrAdjustedReferences[j].iRef;
                                        break;
                                    }
                                    else
                                    {
                                        // Example: a total of 40 plus a reference of 15 gives 55.
                                        // Unlike the merge in FormBreakupByTagData1, the reference
                                        // amount is not made positive here, so -15 would give 25.
                                        m_arrBreakupByTag[i].mAAIDBaseCurrency = m_arrBreakupByTag[i].mAAIDBaseCurrency + m_arrAdjustedReferences[j].mBATDBaseCurrency;
                                        break;
                                    }
                                }
                            }
                            else if (m_bAccountNewRef && !m_bProductNewRef)
                            {
                                if (m_arrBreakupByTag[i].iTag == m_arrAdjustedReferences[j].iTag && m_arrBreakupByTag[i].iAccount == m_arrAdjustedReferences[j].iAccount)
                                {
                                    if (m_arrAdjustedReferences[j].iRefType == 0)
                                    {
                                        m_arrBreakupByTag[i].iRef = m_arrAdjustedReferences[j].iRef;
                                        break;
                                    }
                                    else
                                    {
                                        m_arrBreakupByTag[i].mAAIDBaseCurrency = m_arrBreakupByTag[i].mAAIDBaseCurrency + m_arrAdjustedReferences[j].mBATDBaseCurrency;
                                        break;
                                    }
                                }
                            }
                            else if (!m_bAccountNewRef && m_bProductNewRef)
                            {
                                if (m_arrBreakupByTag[i].iTag == m_arrAdjustedReferences[j].iTag && m_arrBreakupByTag[i].iProduct == m_arrAdjustedReferences[j].iProduct)
                                {
                                    if (m_arrAdjustedReferences[j].iRefType == 0)
                                    {
                                        m_arrBreakupByTag[i].iRef = m_arrAdjustedReferences[j].iRef;
                                        break;
                                    }
                                    else
                                    {
                                        m_arrBreakupByTag[i].mAAIDBaseCurrency = m_arrBreakupByTag[i].mAAIDBaseCurrency + m_arrAdjustedReferences[j].mBATDBaseCurrency;
                                        break;
                                    }
                                }
                            }
                            else if (!m_bAccountNewRef && !m_bProductNewRef)
                            {
                                if (m_arrBreakupByTag[i].iTag == m_arrAdjustedReferences[j].iTag)
                                {
                                    if (m_arrAdjustedReferences[j].iRefType == 0)
                                    {
                                        m_arrBreakupByTag[i].iRef = m_arrAdjustedReferences[j].iRef;
                                        break;
                                    }
                                    else
                                    {
                                        m_arrBreakupByTag[i].mAAIDBaseCurrency = m_arrBreakupByTag[i].mAAIDBaseCurrency + m_arrAdjustedReferences[j].mBATDBaseCurrency;
                                        break;
                                    }
                                }
                            }
                            // Index i reaches the last total only when no earlier total matched.
                            // In that case the reference's base amount is set to zero.
                            if (i == m_arrBreakupByTag.Length - 1)
                            {
                                // If m_arrBreakupByTag is empty the inner loop never runs, so no
                                // reference is zeroed in that case.
                                m_arrAdjustedReferences[j].mBATDBaseCurrency = 0;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Logged as in FormBreakupByTagData1. Updates made to totals and references before
                // the exception stay in place.
                FConvert.LogFile(string.Format("AutoAdjust{0}.log", DateTime.Now.ToString()), string.Format("AdjustBreakUpByTagAmount:Exception:{0}", ex.ToString()));
            }
        }


        #endregion
    }
}
