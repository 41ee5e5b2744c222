/*
 * Part of a bill-adjustment popup window that reconciles adjusted-reference rows against a working
 * list of pending bills and shows the totals. FilterPendingOrders rebuilds m_lstPendingBills from
 * m_arrPendingBills, keeping bills by reference type and due date and sorting them by due date.
 * ClaculateNewReferenceAmount then merges each matching row of m_arrAdjustedReferences into that
 * list, drops bills whose remaining amount is zero, and fills the new-reference, on-account and
 * miscellaneous-adjustment fields. GetAdjustedAmountAgainstNewRef asks the server for vouchers
 * already adjusted against current on-account and TDS rows, writes their totals back onto those
 * rows, and reads the txtNewref text that ClaculateNewReferenceAmount may have filled.
 * GetAlreadyAjustmentVouchers lists such vouchers in a three-column grid.
 */
using System;
using FControls;
using Focus.Common;
using Focus.Common.DataStructs;
using Focus.Transactions.DataStructs;
using Focus.Transactions.UI;
using Focus.CoreMasters.DataStructs;
using System.Data;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace Focus.Transactions.UI
{
    /// <summary>
    /// Interaction logic for wndAdjustmentByBill.xaml
    /// </summary>
    public partial class wndAdjustmentByBill : FPopupWindow
    {
        /// <summary>
        /// Get the Adjusted Amount Against Ref.
        /// </summary>
        private void ClaculateNewReferenceAmount()
        {
            // Any exception is shown in a message box and the method stops there, so changes
            // already made to m_lstPendingBills and the adjusted rows stay in place.
            try
            {
                // Base and transaction-currency accumulators. The on-account pair is summed over
                // matching rows, but the TDS pair is assigned, so when several current TDS rows
                // match, the last one wins.
                decimal dAdjBaseTotal = 0, dMisAmount = 0, dAdjTranTotal = 0, dMisTranAmount = 0;
                // With no adjusted references the merge and the first pruning pass are skipped,
                // but the text boxes can still be filled with zero and the second pruning pass
                // still runs.
                if (m_arrAdjustedReferences != null)
                {
                    // The loop visits every adjusted reference in order, so results that are
                    // assigned rather than summed depend on the array order.
                    for (int j = 0; j < m_arrAdjustedReferences.Length; j++)
                    {
                        // Null slots in the array are skipped.
                        if (m_arrAdjustedReferences[j] != null)
                        {
                            // if it is Invoice type do not consider TDS 
                            if (m_bInvType && m_arrAdjustedReferences[j].iRefType == (byte)AgainstReferenceType.TDS)
                                m_arrAdjustedReferences[j].iRefType = (byte)AgainstReferenceType.OnAccount;
                            // A filter body id of 0 matches every body. Rows for the filtered body
                            // and customer go through the reference-type branches and then reach
                            // the continue. Rows that fail either test fall through to the
                            // fallback merge loop further down. For invoice types, the step just
                            // above rewrites TDS rows to OnAccount in the array itself, so they
                            // add to the on-account totals here and stay changed for later calls.
                            if ((m_objBillFilter.iBodyId == m_arrAdjustedReferences[j].iBodyId) || m_objBillFilter.iBodyId == 0)
                            {
                                // The filter's customer is compared with the row's iCode, not with
                                // iRef.
                                if (m_objBillFilter.iCustomerId == m_arrAdjustedReferences[j].iCode)
                                {
                                    // On-account rows add to the new-reference totals only when
                                    // they are current rows.
                                    if (m_arrAdjustedReferences[j].iRefType == (byte)AgainstReferenceType.OnAccount)
                                    {
                                        if (m_arrAdjustedReferences[j].CurrentRow)
                                        {
                                            // With an equal rate, the stored base and bill amounts
                                            // are added unchanged. With a differing rate in
                                            // invoice-currency mode, the base amount is rebuilt
                                            // from the bill amount: 100 at a filter rate of 3.5
                                            // adds 350. Otherwise the stored base amount is used.
                                            if (m_objBillFilter.dRate == m_arrAdjustedReferences[j].mBAIDConversionRate)
                                            {
                                                dAdjBaseTotal += m_arrAdjustedReferences[j].mBATDBaseCurrency;
                                                dAdjTranTotal += m_arrAdjustedReferences[j].mBATDBillCurrency;

                                            }
                                            else if (bMaintainInInvoiceCurrency)
                                            {
                                                // The filter rate, not the row's own conversion
                                                // rate, converts the bill-currency amount into base
                                                // currency here.
                                                dAdjBaseTotal += m_arrAdjustedReferences[j].mBATDBillCurrency * m_objBillFilter.dRate;
                                                dAdjTranTotal += m_arrAdjustedReferences[j].mBATDBillCurrency;
                                            }
                                            else
                                            {
                                                dAdjBaseTotal += m_arrAdjustedReferences[j].mBATDBaseCurrency;
                                                dAdjTranTotal += m_arrAdjustedReferences[j].mBATDBillCurrency;
                                            }
                                        }
                                    }
                                    else if (m_arrAdjustedReferences[j].iRefType == (byte)AgainstReferenceType.TDS)
                                    {
                                        // TDS rows follow the same three rate cases as on-account
                                        // rows, but they overwrite the TDS amounts instead of
                                        // adding to them.
                                        if (m_arrAdjustedReferences[j].CurrentRow)
                                        {
                                            if (m_objBillFilter.dRate == m_arrAdjustedReferences[j].mBAIDConversionRate)
                                            {
                                                dMisAmount = m_arrAdjustedReferences[j].mBATDBaseCurrency;
                                                dMisTranAmount = m_arrAdjustedReferences[j].mBATDBillCurrency;
                                            }
                                            else if (bMaintainInInvoiceCurrency)
                                            {
                                                // For example, a TDS bill amount of 40 at a filter
                                                // rate of 2 sets the base TDS amount to 80.
                                                dMisAmount = m_arrAdjustedReferences[j].mBATDBillCurrency * m_objBillFilter.dRate;
                                                dMisTranAmount = m_arrAdjustedReferences[j].mBATDBillCurrency;
                                            }
                                            else
                                            {
                                                // With a differing rate outside invoice-currency
                                                // mode, the base and bill-currency amounts are used
                                                // as they are.
                                                dMisAmount = m_arrAdjustedReferences[j].mBATDBaseCurrency;
                                                dMisTranAmount = m_arrAdjustedReferences[j].mBATDBillCurrency;
                                            }
                                        }
                                    }
                                    else if (m_arrAdjustedReferences[j].iRefType == (byte)AgainstReferenceType.AgainstRef)
                                    {

                                        // iChangeIndexCount goes up only on a change from false to
                                        // true, so it counts how often the pending list is found
                                        // empty after having been non-empty (or on the first empty
                                        // check). Any non-empty check resets the flag.
                                        if (m_lstPendingBills.Count == 0)
                                        {
                                            if (!bChangeIndex)
                                                iChangeIndexCount++;
                                            bChangeIndex = true;
                                        }
                                        else
                                        {
                                            bChangeIndex = false;
                                        }

                                        // Every pending bill with the same iRef is updated, so
                                        // duplicate refs in the list each receive the same change.
                                        for (int i = 0; i < m_lstPendingBills.Count; i++)
                                        {
                                            if (m_lstPendingBills[i].iRef == m_arrAdjustedReferences[j].iRef)
                                            {
                                                // A current adjustment row marks the bill selected
                                                // and adds its base, invoice and local adjusted
                                                // amounts to what the bill already holds. Native
                                                // amount, exchange differences, narration and the
                                                // saved-record value are replaced, not summed.
                                                if (m_arrAdjustedReferences[j].CurrentRow && m_arrAdjustedReferences[j].iFlag == AdjustmentFlag.Adjustment)
                                                {
                                                    m_lstPendingBills[i].Select = true;
                                                    m_lstPendingBills[i].mAAIDBaseCurrency = m_lstPendingBills[i].mAAIDBaseCurrency +
                                                    m_arrAdjustedReferences[j].mAAIDBaseCurrency;
                                                    m_lstPendingBills[i].mAAIDInvoiceCurrency = m_lstPendingBills[i].mAAIDInvoiceCurrency +
                                                                                            m_arrAdjustedReferences[j].mAAIDInvoiceCurrency;
                                                    m_lstPendingBills[i].mAAIDLocalCurrency = m_lstPendingBills[i].mAAIDLocalCurrency +
                                                                                            m_arrAdjustedReferences[j].mAAIDLocalCurrency;
                                                    m_lstPendingBills[i].mNativeCurrency = m_arrAdjustedReferences[j].mNativeCurrency;

                                                    m_lstPendingBills[i].mExchangeDifference = m_arrAdjustedReferences[j].mExchangeDifference;
                                                    m_lstPendingBills[i].mLocalExchangeDiff = m_arrAdjustedReferences[j].mLocalExchangeDiff;
                                                    m_lstPendingBills[i].sNarration = m_arrAdjustedReferences[j].sNarration;
                                                    m_lstPendingBills[i].SavedRecord = m_arrAdjustedReferences[j].SavedRecord;
                                                    
                                                }
                                                else if (m_arrAdjustedReferences[j].CurrentRow && m_arrAdjustedReferences[j].iFlag == AdjustmentFlag.Async_Discount)
                                                {
                                                    // A current discount row overwrites the bill's
                                                    // discount amounts, so the last matching discount
                                                    // row decides them.
                                                    m_lstPendingBills[i].dDiscountAmount = m_arrAdjustedReferences[j].mAAIDBaseCurrency;
                                                    m_lstPendingBills[i].dDiscountAmountTC = m_arrAdjustedReferences[j].mAAIDInvoiceCurrency;
                                                }
                                                else if (!m_arrAdjustedReferences[j].CurrentRow && m_arrAdjustedReferences[j].iFlag == AdjustmentFlag.Async_Discount)
                                                {
                                                    // A non-current discount row clears both the actual
                                                    // and the proposed discount amounts in base and
                                                    // transaction currency.
                                                    m_lstPendingBills[i].dActualDiscountAmount = 0;
                                                    m_lstPendingBills[i].dActualDiscountAmountTC = 0;
                                                    m_lstPendingBills[i].dDiscountAmount = 0;
                                                    m_lstPendingBills[i].dDiscountAmountTC = 0;
                                                }
                                                else
                                                {
                                                    // Every other case, including non-current adjustment
                                                    // rows, lowers the bill's outstanding amount. For
                                                    // example, an outstanding 500 less an adjusted 200
                                                    // at an mBATDConversionRate of 2 gives 300 in bill
                                                    // currency and 600 in base, and mBAIDInvoiceCurrency
                                                    // is recomputed from the same 300 with
                                                    // mBAIDConversionRate.
                                                    m_lstPendingBills[i].mBATDBillCurrency = m_lstPendingBills[i].mBATDBillCurrency -
                                                                                           m_arrAdjustedReferences[j].mAAIDInvoiceCurrency;
                                                    m_lstPendingBills[i].mBATDBaseCurrency = (m_lstPendingBills[i].mBATDBillCurrency * m_lstPendingBills[i].mBATDConversionRate);
                                                    // Both mBATDLocalCurrency and, two steps later,
                                                    // mBAIDLocalCurrency are reduced by the same
                                                    // adjusted local amount.
                                                    m_lstPendingBills[i].mBATDLocalCurrency = m_lstPendingBills[i].mBATDLocalCurrency -
                                                                                    m_arrAdjustedReferences[j].mAAIDLocalCurrency;
                                                    m_lstPendingBills[i].mBAIDInvoiceCurrency = (m_lstPendingBills[i].mBATDBillCurrency * m_lstPendingBills[i].mBAIDConversionRate);
                                                    m_lstPendingBills[i].mBAIDLocalCurrency = m_lstPendingBills[i].mBAIDLocalCurrency -
                                                                                    m_arrAdjustedReferences[j].mAAIDLocalCurrency;
                                                    // The exchange difference is applied to the absolute
                                                    // base amount and the sign is then restored. For a
                                                    // base of -100 and a difference of 5, a
                                                    // negative-amount row adds (100 + 5) × -1 = -105,
                                                    // and any other row adds (100 - 5) × -1 = -95. With
                                                    // a base of 0, Math.Sign gives 0 and nothing is
                                                    // added.
                                                    if (m_arrAdjustedReferences[j].NegetiveAmount)
                                                    {
                                                        if (m_bInvType)
                                                        {
                                                            m_lstPendingBills[i].dPreviousAdjustedAmount =
                                                            m_lstPendingBills[i].dPreviousAdjustedAmount +
                                                             ((Math.Abs(m_arrAdjustedReferences[j].mAAIDBaseCurrency) + m_arrAdjustedReferences[j].mExchangeDifference)
                                                                                                                                 * Math.Sign(m_arrAdjustedReferences[j].mAAIDBaseCurrency));
                                                        }
                                                        else
                                                        {
                                                            m_lstPendingBills[i].dPreviousAdjustedAmount =
                                                            m_lstPendingBills[i].dPreviousAdjustedAmount +
                                                             ((Math.Abs(m_arrAdjustedReferences[j].mAAIDBaseCurrency) + m_arrAdjustedReferences[j].mExchangeDifference)
                                                                                                                                 * Math.Sign(m_arrAdjustedReferences[j].mAAIDBaseCurrency));
                                                        }

                                                        // The transaction-currency running total takes the
                                                        // invoice-currency amount without any
                                                        // exchange-difference correction.
                                                        m_lstPendingBills[i].dPreviousAdjustedAmountTC =
                                                            m_lstPendingBills[i].dPreviousAdjustedAmountTC +
                                                            m_arrAdjustedReferences[j].mAAIDInvoiceCurrency;
                                                    }
                                                    else
                                                    {
                                                        if (m_bInvType)
                                                        {
                                                            m_lstPendingBills[i].dPreviousAdjustedAmount =
                                                               m_lstPendingBills[i].dPreviousAdjustedAmount +
                                                              ((Math.Abs(m_arrAdjustedReferences[j].mAAIDBaseCurrency) - m_arrAdjustedReferences[j].mExchangeDifference)
                                                                                                                                 * Math.Sign(m_arrAdjustedReferences[j].mAAIDBaseCurrency));
                                                        }
                                                        else
                                                        {
                                                            m_lstPendingBills[i].dPreviousAdjustedAmount =
                                                               m_lstPendingBills[i].dPreviousAdjustedAmount +
                                                              ((Math.Abs(m_arrAdjustedReferences[j].mAAIDBaseCurrency) - m_arrAdjustedReferences[j].mExchangeDifference)
                                                                                                                                 * Math.Sign(m_arrAdjustedReferences[j].mAAIDBaseCurrency));
                                                        }
                                                        // As in the negative case, the invoice-currency
                                                        // amount is added directly to the
                                                        // transaction-currency total.
                                                        m_lstPendingBills[i].dPreviousAdjustedAmountTC =
                                                             m_lstPendingBills[i].dPreviousAdjustedAmountTC +
                                                             m_arrAdjustedReferences[j].mAAIDInvoiceCurrency;
                                                    }
                                                }
                                            }
                                        }
                                    }
                                    else if (m_arrAdjustedReferences[j].iRefType == (byte)AgainstReferenceType.MiscAdj)
                                    {
                                        // Only current adjustment rows of the miscellaneous type
                                        // count. This method only adds to these two fields and
                                        // never resets them, so the totals carry over between
                                        // calls.
                                        if ((m_arrAdjustedReferences[j].CurrentRow) && (m_arrAdjustedReferences[j].iFlag == AdjustmentFlag.Adjustment))
                                        {
                                            // The base total takes mAAIDBaseCurrency, while the
                                            // transaction total at the next step takes
                                            // mNativeCurrency, not mAAIDInvoiceCurrency.
                                            m_dMisAdjAmount = m_dMisAdjAmount + m_arrAdjustedReferences[j].mAAIDBaseCurrency;
                                            m_dMisAdjAmountTranCurr = m_dMisAdjAmountTranCurr + m_arrAdjustedReferences[j].mNativeCurrency;
                                        }
                                    }
                                    // The continue skips the fallback merge below, so rows for the
                                    // filtered body and customer are merged only by the
                                    // type-specific logic above.
                                    continue;
                                }
                            }
                            // Fallback merge for rows of another body or customer, applied
                            // whatever their reference type. Unlike the against-ref branch, it
                            // derives adjusted invoice and local amounts from the accumulated
                            // base. For example, a base of 300 with mBAIDConversionRate 3 gives
                            // 100 in invoice currency, and a local rate of 1.5 gives 150. A zero
                            // conversion rate throws DivideByZeroException, which reaches the
                            // catch below.
                            for (int i = 0; i < m_lstPendingBills.Count; i++)
                            {
                                if (m_lstPendingBills[i].iRef == m_arrAdjustedReferences[j].iRef)
                                {
                                    if (m_arrAdjustedReferences[j].CurrentRow && m_arrAdjustedReferences[j].iFlag == AdjustmentFlag.Adjustment)
                                    {
                                        m_lstPendingBills[i].Select = true;
                                        m_lstPendingBills[i].mAAIDBaseCurrency = m_lstPendingBills[i].mAAIDBaseCurrency +
                                        m_arrAdjustedReferences[j].mAAIDBaseCurrency;
                                        m_lstPendingBills[i].mAAIDInvoiceCurrency = (m_lstPendingBills[i].mAAIDBaseCurrency / m_lstPendingBills[i].mBAIDConversionRate);
                                        m_lstPendingBills[i].mAAIDLocalCurrency = (m_lstPendingBills[i].mAAIDInvoiceCurrency * m_lstPendingBills[i].mBAIDLocalConversionRate);
                                        m_lstPendingBills[i].mExchangeDifference = m_arrAdjustedReferences[j].mExchangeDifference;
                                        m_lstPendingBills[i].mNativeCurrency = m_arrAdjustedReferences[j].mNativeCurrency;
                                        m_lstPendingBills[i].mLocalExchangeDiff = m_arrAdjustedReferences[j].mLocalExchangeDiff;
                                        m_lstPendingBills[i].sNarration = m_arrAdjustedReferences[j].sNarration;
                                        m_lstPendingBills[i].SavedRecord = m_arrAdjustedReferences[j].SavedRecord;
                                    }
                                    else if (m_arrAdjustedReferences[j].CurrentRow && m_arrAdjustedReferences[j].iFlag == AdjustmentFlag.Async_Discount)
                                    {
                                        // As above, a current discount row overwrites the bill's
                                        // discount amounts.
                                        m_lstPendingBills[i].dDiscountAmount = m_arrAdjustedReferences[j].mAAIDBaseCurrency;
                                        m_lstPendingBills[i].dDiscountAmountTC = m_arrAdjustedReferences[j].mAAIDInvoiceCurrency;
                                    }
                                    else if (!m_arrAdjustedReferences[j].CurrentRow && m_arrAdjustedReferences[j].iFlag == AdjustmentFlag.Async_Discount)
                                    {
                                        // A non-current discount row zeroes all four discount
                                        // fields.
                                        m_lstPendingBills[i].dActualDiscountAmount = 0;
                                        m_lstPendingBills[i].dDiscountAmount = 0;
                                        m_lstPendingBills[i].dActualDiscountAmountTC = 0;
                                        m_lstPendingBills[i].dDiscountAmountTC = 0;
                                    }
                                    else
                                    {
                                        // This branch reduces mBAIDLocalCurrency only. Unlike the
                                        // against-ref branch, mBATDLocalCurrency is left as it
                                        // was.
                                        m_lstPendingBills[i].mBATDBillCurrency = m_lstPendingBills[i].mBATDBillCurrency -
                                                                                m_arrAdjustedReferences[j].mAAIDInvoiceCurrency;
                                        m_lstPendingBills[i].mBATDBaseCurrency = (m_lstPendingBills[i].mBATDBillCurrency * m_lstPendingBills[i].mBATDConversionRate);
                                        m_lstPendingBills[i].mBAIDInvoiceCurrency = (m_lstPendingBills[i].mBATDBillCurrency * m_lstPendingBills[i].mBAIDConversionRate);
                                        m_lstPendingBills[i].mBAIDLocalCurrency = m_lstPendingBills[i].mBAIDLocalCurrency -
                                                                                            m_arrAdjustedReferences[j].mAAIDLocalCurrency;
                                        // Same sign and exchange-difference rule as the
                                        // against-ref branch: the difference is added to the
                                        // absolute base for negative-amount rows and subtracted
                                        // otherwise, then the sign is reapplied.
                                        if (m_arrAdjustedReferences[j].NegetiveAmount)
                                        {
                                            if (m_bInvType)
                                            {
                                                m_lstPendingBills[i].dPreviousAdjustedAmount =
                                                m_lstPendingBills[i].dPreviousAdjustedAmount +
                                                 ((Math.Abs(m_arrAdjustedReferences[j].mAAIDBaseCurrency) + m_arrAdjustedReferences[j].mExchangeDifference)
                                                                                                                     * Math.Sign(m_arrAdjustedReferences[j].mAAIDBaseCurrency));
                                            }
                                            else
                                            {
                                                m_lstPendingBills[i].dPreviousAdjustedAmount =
                                                m_lstPendingBills[i].dPreviousAdjustedAmount +
                                                 ((Math.Abs(m_arrAdjustedReferences[j].mAAIDBaseCurrency) + m_arrAdjustedReferences[j].mExchangeDifference)
                                                                                                                     * Math.Sign(m_arrAdjustedReferences[j].mAAIDBaseCurrency));
                                            }

                                            m_lstPendingBills[i].dPreviousAdjustedAmountTC =
                                                m_lstPendingBills[i].dPreviousAdjustedAmountTC +
                                                m_arrAdjustedReferences[j].mAAIDInvoiceCurrency;
                                        }
                                        else
                                        {
                                            if (m_bInvType)
                                            {
                                                m_lstPendingBills[i].dPreviousAdjustedAmount =
                                                    m_lstPendingBills[i].dPreviousAdjustedAmount +
                                                   ((Math.Abs(m_arrAdjustedReferences[j].mAAIDBaseCurrency) - m_arrAdjustedReferences[j].mExchangeDifference)
                                                                                                                      * Math.Sign(m_arrAdjustedReferences[j].mAAIDBaseCurrency));
                                            }
                                            else
                                            {
                                                m_lstPendingBills[i].dPreviousAdjustedAmount =
                                                    m_lstPendingBills[i].dPreviousAdjustedAmount +
                                                   ((Math.Abs(m_arrAdjustedReferences[j].mAAIDBaseCurrency) - m_arrAdjustedReferences[j].mExchangeDifference)
                                                                                                                      * Math.Sign(m_arrAdjustedReferences[j].mAAIDBaseCurrency));
                                            }
                                            // The transaction-currency previous amount again takes
                                            // the raw invoice-currency adjustment.
                                            m_lstPendingBills[i].dPreviousAdjustedAmountTC =
                                                 m_lstPendingBills[i].dPreviousAdjustedAmountTC +
                                                 m_arrAdjustedReferences[j].mAAIDInvoiceCurrency;
                                        }
                                    }
                                }
                            }
                        }
                    }
                    // Bills whose remaining bill-currency amount formats to zero at the configured
                    // decimals count as settled and are removed. The i-- re-checks the index that
                    // now holds the next bill after the shift.
                    for (int i = 0; i < m_lstPendingBills.Count; i++)
                    {
                        if (Convert.ToDecimal(DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal(m_lstPendingBills[i].mBATDBillCurrency)) == 0)
                        {
                            m_lstPendingBills.RemoveAt(i);
                            i--;
                        }
                    }
                }
                // The new-reference boxes are filled only while their text is empty or zero, so a
                // value already entered is kept. Absolute values keep both boxes non-negative. The
                // transaction box uses the transaction currency's round-off, rounding type and
                // decimals, and the base box uses the default precision.
                if (Convert.ToDecimal(txtNewref.Text == "" ? "0" : txtNewref.Text) == 0)
                {
                    txtNewref.Text = DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal(Math.Abs(dAdjBaseTotal));
                    txtNewrefTranCurr.Text = DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal(Math.Abs(dAdjTranTotal), m_TransactionCurrency.GeneralRoundOff, (RoundingType)m_TransactionCurrency.RoundingType,m_TransactionCurrency.NoofDecimals);
                }
                // On-account boxes get the TDS amounts under the same rule: they are written only
                // when empty or zero, and always as absolute values.
                if (Convert.ToDecimal(txtOnAccount.Text == "" ? "0" : txtOnAccount.Text) == 0)
                {
                    txtOnAccount.Text = DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal(Math.Abs(dMisAmount));
                    txtOnAccountTranCurr.Text = DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal(Math.Abs(dMisTranAmount), m_TransactionCurrency.GeneralRoundOff, (RoundingType)m_TransactionCurrency.RoundingType,m_TransactionCurrency.NoofDecimals);
                }
                // A second pruning pass removes bills whose absolute base amount formats to zero.
                // It runs even when there were no adjusted references.
                for (int i = 0; i < m_lstPendingBills.Count; i++)
                {
                    if (Convert.ToDecimal(DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal(Math.Abs(m_lstPendingBills[i].mBATDBaseCurrency))) == 0)
                    {
                        m_lstPendingBills.RemoveAt(i);
                        i--;
                    }
                }
                // In base mode the miscellaneous border shows the absolute base total and hides
                // the transaction label. In invoice-currency mode it tests and shows the
                // transaction total instead. A zero total hides the border. Hidden keeps the
                // layout space.
                if (!bMaintainInInvoiceCurrency)
                {
                    if (m_dMisAdjAmount != 0)
                    {
                        brdMisAdjBrd.Visibility = Visibility.Visible;
                        tbAgainstRefAmountAdjValueTranCurr.Visibility = Visibility.Hidden;
                        tbAgainstRefAmountAdjValue.Text = DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal(Math.Abs(m_dMisAdjAmount));
                    }
                    else
                    {
                        brdMisAdjBrd.Visibility = Visibility.Hidden;
                    }
                }
                else if (m_dMisAdjAmountTranCurr != 0)
                {
                    brdMisAdjBrd.Visibility = Visibility.Visible;
                    tbAgainstRefAmountAdjValue.Visibility = Visibility.Hidden;
                    tbAgainstRefAmountAdjValueTranCurr.Text = DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal(Math.Abs(m_dMisAdjAmountTranCurr), m_TransactionCurrency.GeneralRoundOff, (RoundingType)m_TransactionCurrency.RoundingType,m_TransactionCurrency.NoofDecimals);
                }
                else
                {
                    brdMisAdjBrd.Visibility = Visibility.Hidden;
                }

            }
            catch (Exception e)
            {
                // The error is only displayed and not rethrown, so callers continue as if the
                // calculation finished.
                MessageBox.Show(e.Message);
            }
        }

        /// <summary>
        /// Get the Adjusted Amount Against Ref.
        /// </summary>
        private void GetAdjustedAmountAgainstNewRef()
        {
            // Running totals of amounts already adjusted against the current on-account and TDS
            // references, in base and transaction currency.
            decimal decAdjBaseTotal = 0;
            decimal decAdjTranTotal = 0;
            // Unlike the loop above, this collection loop reads every array element without a null
            // check.
            System.Collections.Generic.List<long> iArrRefNos = new System.Collections.Generic.List<long>();
            if (m_arrAdjustedReferences != null && m_arrAdjustedReferences.Length != 0)
            {
                for (int i = 0; i < m_arrAdjustedReferences.Length; i++)
                {
                    if (m_arrAdjustedReferences[i].iRefType == (byte)AgainstReferenceType.OnAccount || m_arrAdjustedReferences[i].iRefType == (byte)AgainstReferenceType.TDS)
                    {
                        if (m_arrAdjustedReferences[i].CurrentRow)
                            iArrRefNos.Add(m_arrAdjustedReferences[i].iRef);
                    }
                }
            }
            // The server is asked only when at least one current on-account or TDS reference
            // exists, with 0 passed as the third argument. If there are none, arrAdjustedVouchers
            // keeps whatever it held from an earlier call.
            if (iArrRefNos.Count > 0)
            {
                Output theOutput = GlobalPref.CallServeRequest(new object[] 
            {
                    TransMethods.GetAdjVouchers, 
                    iArrRefNos.ToArray(),
                    0
            });

                // The request's ReturnData is cast to AdjustedVouchers[], and a different type
                // throws InvalidCastException.
                arrAdjustedVouchers = (AdjustedVouchers[])theOutput.ReturnData;
            }
            // Clear previos data
            if (m_arrAdjustedReferences != null)
            {
                // Previous-adjusted amounts are cleared on every reference before the vouchers are
                // added back, so repeated calls do not count the same voucher twice.
                for (int i = 0; i < m_arrAdjustedReferences.Length; i++)
                {
                    m_arrAdjustedReferences[i].dPreviousAdjustedAmount = 0;
                    m_arrAdjustedReferences[i].dPreviousAdjustedAmountTC = 0;
                }
            }

            if (arrAdjustedVouchers != null && arrAdjustedVouchers.Length != 0)
            {
                for (int i = 0; i < arrAdjustedVouchers.Length; i++)
                {
                    // Each voucher adds to the grand totals once, and also to every reference row
                    // whose iRef matches, so a reference can collect several vouchers.
                    decAdjBaseTotal = decAdjBaseTotal + arrAdjustedVouchers[i].AdjustedAmount;
                    decAdjTranTotal = decAdjTranTotal + arrAdjustedVouchers[i].Amount;
                    if (m_arrAdjustedReferences != null)
                    {
                        for (int j = 0; j < m_arrAdjustedReferences.Length; j++)
                        {
                            if (m_arrAdjustedReferences[j].iRef == arrAdjustedVouchers[i].iRef)
                            {
                                m_arrAdjustedReferences[j].dPreviousAdjustedAmount =
                                    m_arrAdjustedReferences[j].dPreviousAdjustedAmount +
                                    arrAdjustedVouchers[i].AdjustedAmount;
                                m_arrAdjustedReferences[j].dPreviousAdjustedAmountTC =
                                    m_arrAdjustedReferences[j].dPreviousAdjustedAmountTC +
                                    arrAdjustedVouchers[i].Amount;
                            }
                        }
                    }
                }

                // The adjusted labels show absolute totals, and the balance is the new-reference
                // text less the absolute total: a new reference of 1000 with vouchers totalling
                // -250 shows 250 adjusted and 750 balance. Empty text in txtNewref makes
                // Convert.ToDecimal throw here.
                tbNewRefAmountAdjValue.Text = DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal(Math.Abs(decAdjBaseTotal));
                tbNewRefAmountAdjValueTranCurr.Text = DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal(Math.Abs(decAdjTranTotal), m_TransactionCurrency.GeneralRoundOff, (RoundingType)m_TransactionCurrency.RoundingType, m_TransactionCurrency.NoofDecimals);
                tbNewRefBalAmountValue.Text = DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal(Convert.ToDecimal(txtNewref.Text) - Math.Abs(decAdjBaseTotal));
                tbNewRefBalAmountValueTranCurr.Text = DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal(Convert.ToDecimal(txtNewrefTranCurr.Text) - Math.Abs(decAdjTranTotal), m_TransactionCurrency.GeneralRoundOff, (RoundingType)m_TransactionCurrency.RoundingType, m_TransactionCurrency.NoofDecimals);

                // The Tag properties keep the adjusted amounts. The transaction tag is parsed back
                // from the label text just formatted, so it carries that label's rounding.
                txtNewref.Tag = DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal(Math.Abs(decAdjBaseTotal));
                txtNewrefTranCurr.Tag = DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal(Math.Abs(Convert.ToDecimal(tbNewRefAmountAdjValueTranCurr.Text)), m_TransactionCurrency.GeneralRoundOff, (RoundingType)m_TransactionCurrency.RoundingType,m_TransactionCurrency.NoofDecimals);
            }
            // The adjusted-amount border shows only when the base total is non-zero. It then shows
            // either the transaction-currency or the base-currency labels, depending on
            // bMaintainInInvoiceCurrency.
            if (decAdjBaseTotal == 0)
            {
                brdAdjBrd.Visibility = Visibility.Hidden;
            }
            else
            {
                if (bMaintainInInvoiceCurrency)
                {
                    tbNewRefAmountAdjValue.Visibility = Visibility.Hidden;
                    tbNewRefAmountAdjValueTranCurr.Visibility = Visibility.Visible;
                    tbNewRefBalAmountValue.Visibility = Visibility.Hidden;
                    tbNewRefBalAmountValueTranCurr.Visibility = Visibility.Visible;
                }
                else
                {
                    tbNewRefAmountAdjValue.Visibility = Visibility.Visible;
                    tbNewRefAmountAdjValueTranCurr.Visibility = Visibility.Hidden;
                    tbNewRefBalAmountValue.Visibility = Visibility.Visible;
                    tbNewRefBalAmountValueTranCurr.Visibility = Visibility.Hidden;
                }

            }
            // A positive previous-adjustment total against a new reference of exactly zero shows a
            // message, sets DialogResult to false and closes the window. A negative total never
            // triggers this, because the comparison is not on the absolute value.
            if (decAdjBaseTotal > Convert.ToDecimal(txtNewref.Text) && Convert.ToDecimal(txtNewref.Text) == 0)
            {
                FMessageBox.Show(GlobalPref.GetResourceValueResx("msgCannotChangeVendor"), this.Title, MessageBoxButton.OK, MessageBoxImage.Hand);
                this.DialogResult = false;
                this.Close();
            }
        }

        /// <summary>
        /// Get previous adjusted amount
        /// </summary>
        /// <param name="iRefId">Ref. Id.</param>
        private void GetAlreadyAjustmentVouchers(long[] iRefId)
        {

            // Get adjusted vouchers
            AdjustedVouchers[] arrAdjustedVouchers = (AdjustedVouchers[])
                                                    GlobalPref.CallServeRequest(new object[] 
                                                  {
                                                   TransMethods.GetAdjVouchers, 
                                                   iRefId,
                                                   m_objBillFilter.iBodyId
                                                   
                                                  }).ReturnData;
            // The vouchers come from the same request type as above, but the filter's body id is
            // the third argument. The grid is cleared and given three columns: document number,
            // amount and base amount.
            grdAdjustedGrid.Height = 120;
            grdAdjustedGrid.Clear();

            grdAdjustedGrid.Columns.Add(new FControls.ColumnDetails()
            {
                HeaderText = GlobalPref.GetResourceValueResx("lblDocumentNo"),
                Width = 50
            });
            grdAdjustedGrid.Columns.Add(new FControls.ColumnDetails()
            {
                HeaderText = GlobalPref.GetResourceValueResx("Amount"),
                Width = 70
            });
            grdAdjustedGrid.Columns.Add(new FControls.ColumnDetails()
            {
                HeaderText = GlobalPref.GetResourceValueResx("lblBaseAmount"),
                Width = 85
            });   
         
            // With no vouchers, the grid shows just its headers and total row, and the visibility
            // of the already-adjusted panels is left unchanged.
            if (arrAdjustedVouchers.Length == 0)
            {
                grdAdjustedGrid.RefreshGrid();
                grdAdjustedGrid.ShowTotal = true;
                return;
            }

            // Row i holds voucher i: its number, Amount and AdjustedAmount, written with the
            // default ToString format of the current culture, not the currency precision used
            // elsewhere.
            for (int i = 0; i < arrAdjustedVouchers.Length; i++)
            {
               
                    grdAdjustedGrid.AddRows(1);
                    grdAdjustedGrid.SetCellText(i, 0, arrAdjustedVouchers[i].VoucherNo);
                    grdAdjustedGrid.SetCellText(i, 1, arrAdjustedVouchers[i].Amount.ToString());
                    grdAdjustedGrid.SetCellText(i, 2, arrAdjustedVouchers[i].AdjustedAmount.ToString());
            }

            grdAdjustedGrid.RefreshGrid();
            grdAdjustedGrid.ShowTotal = true;
            // Only a non-empty result shows the already-adjusted panel and hides the miscellaneous
            // one.
            this.grdAlreadyAdj.Visibility = Visibility.Visible;
            this.grdMiscAlreadyAdj.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// Get Pending Adjustment Orders
        /// </summary>
        private void FilterPendingOrders()
        {
               // A failure here, such as a non-numeric combo Tag that Convert.ToInt16 cannot
               // parse, is shown in a message box and leaves the list partly rebuilt.
               try
            {
                // When m_arrPendingBills is null, the method returns without clearing
                // m_lstPendingBills, so the old list stays.
                if (m_arrPendingBills != null)
                {

                    // The filter's integer date is turned into a Date with the global calendar
                    // type, and its Value is compared with each bill's due date.
                    Date dtBillDate = new Date(m_objBillFilter.iDate, GlobalPref.CalType);
                    // The list is cleared before refilling so each call reflects only the current
                    // combo choices.
                    m_lstPendingBills.Clear();
                    for (int i = 0; i < m_arrPendingBills.Length; i++)
                    {
                        // An cboAdjustBills.Tag of 0 keeps on-account bills and a Tag of 1 keeps
                        // TDS bills. cboShowBills.Tag picks the due-date rule: 1 keeps bills due
                        // on or after the bill date, 2 keeps bills due before it, and 0 keeps all.
                        // Any other Tag value adds nothing. A null Tag converts to 0.
                        if (Convert.ToInt16(cboAdjustBills.Tag) == 0 && m_arrPendingBills[i].iRefType == (byte)AgainstReferenceType.OnAccount)
                        {
                            if (m_arrPendingBills[i].iRefType == (byte)AgainstReferenceType.OnAccount)
                            {
                                if (m_arrPendingBills[i].dDueDate >= dtBillDate.Value && Convert.ToInt16(cboShowBills.Tag) == 1)
                                {
                                    FillPendingOrders(i);
                                }
                                else if (m_arrPendingBills[i].dDueDate < dtBillDate.Value && Convert.ToInt16(cboShowBills.Tag) == 2)
                                {
                                    FillPendingOrders(i);
                                }
                                else if (Convert.ToInt16(cboShowBills.Tag) == 0)
                                {
                                    FillPendingOrders(i);
                                }
                            }
                        }
                        else if (Convert.ToInt16(cboAdjustBills.Tag) == 1 && m_arrPendingBills[i].iRefType == (byte)AgainstReferenceType.TDS && m_arrPendingBills[i].iRefType == (byte)AgainstReferenceType.TDS)
                        {
                            // TDS bills use the same three due-date choices as on-account bills.
                            if (m_arrPendingBills[i].dDueDate >= dtBillDate.Value && Convert.ToInt16(cboShowBills.Tag) == 1)
                            {
                                FillPendingOrders(i);
                            }
                            else if (m_arrPendingBills[i].dDueDate < dtBillDate.Value && Convert.ToInt16(cboShowBills.Tag) == 2)
                            {
                                FillPendingOrders(i);
                            }
                            else if (Convert.ToInt16(cboShowBills.Tag) == 0)
                            {
                                FillPendingOrders(i);
                            }
                        }

                    }
                    // OrderBy is a stable sort, so bills with equal due dates keep their array
                    // order. The field then refers to a new list, and any code still holding the
                    // old instance does not see the result.
                    m_lstPendingBills = m_lstPendingBills.OrderBy(x => x.dDueDate).ToList();
                }
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message);
            }
        }

        /// <summary>
        /// Fill Dataset Rows
        /// </summary>
        /// <param name="iBillLoop">No. Of Iteration.</param>
        private void FillPendingOrders(int iBillLoop)
        {
            // The pending bill at the given index is cast to BillAdjustment and appended. An
            // out-of-range index or a failed cast is shown in a message box and nothing is added.
            try
            {
                BillAdjustment Adjust = new BillAdjustment();
                Adjust = (BillAdjustment)m_arrPendingBills[iBillLoop];
                m_lstPendingBills.Add(Adjust);
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message);
            }
        }
    }
}
