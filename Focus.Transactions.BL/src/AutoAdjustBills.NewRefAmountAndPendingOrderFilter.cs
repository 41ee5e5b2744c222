/*
 * Matches already adjusted references against the pending bill list, totals the new-reference,
 * on-account and miscellaneous adjustment amounts, and allocates an open amount to bills in
 * due-date order. FilterPendingOrders rebuilds m_lstPendingBills from m_arrPendingBills, keeping
 * one reference type according to AdjustBillsSelectedIndex, and sorts the list by due date.
 * ClaculateNewReferenceAmount folds prior adjustments into those bills, drops bills with nothing
 * outstanding and writes the list back to m_arrPendingBills. AdjustOnFIFO clears selections and
 * reselects bills from the top of the list through CheckedChanged, then sets the leftover against
 * the new-reference total or passes it to PickNewRef. CheckAdjustmentAmountWithBreakupAmount
 * limits what a tag's breakup entry stores to that tag's breakup total, and the four methods with
 * try blocks log exceptions to a file instead of rethrowing.
 */
using System;
using System.Linq;
using Focus.Transactions.DataStructs;
using Focus.Common.DataStructs;


namespace Focus.Transactions.BL
{
    public partial class AutoAdjustBills
    {
        /// <summary>
        /// Resets the new-reference and on-account totals, then walks m_arrAdjustedReferences once,
        /// folding each reference into the totals or into matching rows of m_lstPendingBills. Rows
        /// for the filtered body (any body when the filter's iBodyId is 0) and the filtered
        /// customer go through a per-type branch, and every other row is matched to pending bills
        /// by iRef alone. Afterwards, bills whose outstanding amount rounds to zero are removed and
        /// the list is copied into m_arrPendingBills. Exceptions are logged and swallowed, so a
        /// failure part-way leaves m_arrPendingBills as it was.
        /// </summary>
        private void ClaculateNewReferenceAmount()
        {
            try
            {
                // The base-currency totals start from zero on each call, so the additions below do
                // not build on an earlier call's sums.
                m_dNewRefAmount = 0;
                m_dOnAccountAmount = 0;

                // These are the transaction-currency counterparts. They are rounded after every
                // addition rather than once at the end.
                m_dNewRefAmountTranCurr = 0;
                m_dOnAccountAmountTranCurr = 0;
                // A null array skips straight to the two cleanup sweeps, which still run over
                // m_lstPendingBills.
                if (m_arrAdjustedReferences != null)
                {
                    // References are handled in array order, which matters wherever a later row
                    // overwrites a field an earlier row set.
                    for (int BAloop = 0; BAloop < m_arrAdjustedReferences.Length; BAloop++)
                    {
                        // Null slots are skipped entirely.
                        if (m_arrAdjustedReferences[BAloop] != null)
                        {
                            // A filter iBodyId of 0 acts as a wildcard that matches references of
                            // every body.
                            if (m_objBillFilter.iBodyId == m_arrAdjustedReferences[BAloop].iBodyId || m_objBillFilter.iBodyId == 0)
                            {
                                // The customer is compared with the reference's iCode. Together
                                // with the body test, this decides whether the row takes the
                                // per-type branch or falls through to the iRef-only pass further
                                // down.
                                if (m_objBillFilter.iCustomerId == m_arrAdjustedReferences[BAloop].iCode)
                                {
                                    // New-reference rows add to the running totals only when
                                    // CurrentRow is set.
                                    if (m_arrAdjustedReferences[BAloop].iRefType == Convert.ToInt16(ReferenceType.NewRef))
                                    {
                                        // This continue moves on to the next reference, so a
                                        // non-current new reference contributes nothing and also
                                        // skips the iRef-only pass.
                                        if (m_arrAdjustedReferences[BAloop].CurrentRow == false)
                                            continue;
                                        m_dNewRefAmount = m_dNewRefAmount + m_arrAdjustedReferences[BAloop].mBATDBaseCurrency;
                                        // The transaction-currency sum is rounded after each
                                        // addition with the transaction currency's round-off flag,
                                        // rounding type and decimal count. With two decimals, for
                                        // example, every partial sum is brought to two places
                                        // before the next row is added.
                                        m_dNewRefAmountTranCurr = Convert.ToDecimal(DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal(m_dNewRefAmountTranCurr + m_arrAdjustedReferences[BAloop].mBATDBillCurrency, m_TransactionCurrency.GeneralRoundOff, m_TransactionCurrency.RoundingType, m_TransactionCurrency.NoofDecimals)); 
                                    }
                                    else if (m_arrAdjustedReferences[BAloop].iRefType == Convert.ToInt16(ReferenceType.On_Acc_Ref))
                                    {
                                        // On-account amounts are assigned, not added. When several
                                        // on-account rows match, the last one in the array sets
                                        // both values, and CurrentRow is not checked here.
                                        m_dOnAccountAmount = m_arrAdjustedReferences[BAloop].mBATDBaseCurrency;
                                        m_dOnAccountAmountTranCurr = Convert.ToDecimal(DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal(m_arrAdjustedReferences[BAloop].mBATDBillCurrency, m_TransactionCurrency.GeneralRoundOff, m_TransactionCurrency.RoundingType, m_TransactionCurrency.NoofDecimals));
                                    }
                                    else if (m_arrAdjustedReferences[BAloop].iRefType == Convert.ToInt16(ReferenceType.OldRef))
                                    {
                                        // bChangeIndex records that an old reference was met while
                                        // no pending bills existed. iChangeIndexCount grows only
                                        // on the false-to-true change, so a run of such references
                                        // counts once, and an old reference met while bills exist
                                        // clears the flag.
                                        if (m_lstPendingBills.Count == 0)
                                        {
                                            if (!bChangeIndex)
                                            {
                                                iChangeIndexCount++;
                                            }
                                            bChangeIndex = true;
                                        }
                                        else
                                        {
                                            bChangeIndex = false;
                                        }
                                        // Every pending bill with the same iRef is updated, not
                                        // just the first one. An old reference with no matching
                                        // bill changes nothing further.
                                        for (int intPBInner = 0; intPBInner < m_lstPendingBills.Count; intPBInner++)
                                        {
                                            if (m_lstPendingBills[intPBInner].iRef == m_arrAdjustedReferences[BAloop].iRef)
                                            {
                                                // A current, unflagged row is an adjustment being
                                                // made now. The bill is selected and the row's
                                                // adjusted amounts are added to those already on the
                                                // bill in all three currencies.
                                                if (m_arrAdjustedReferences[BAloop].CurrentRow && m_arrAdjustedReferences[BAloop].iFlag == AdjustmentFlag.None)
                                                {
                                                   
                                                    // The amounts are added, so several current
                                                    // references with the same iRef accumulate on one
                                                    // bill.
                                                    m_lstPendingBills[intPBInner].Select = true;
                                                    m_lstPendingBills[intPBInner].mAAIDBaseCurrency = m_lstPendingBills[intPBInner].mAAIDBaseCurrency + m_arrAdjustedReferences[BAloop].mAAIDBaseCurrency;
                                                    m_lstPendingBills[intPBInner].mAAIDInvoiceCurrency = m_lstPendingBills[intPBInner].mAAIDInvoiceCurrency + m_arrAdjustedReferences[BAloop].mAAIDInvoiceCurrency;
                                                    m_lstPendingBills[intPBInner].mAAIDLocalCurrency = m_lstPendingBills[intPBInner].mAAIDLocalCurrency + m_arrAdjustedReferences[BAloop].mAAIDLocalCurrency;
                                             
                                                  
                                                    // With bMaintainInInvoiceCurrency set, the native
                                                    // amount is the base amount divided by the filter
                                                    // rate: 500 at rate 50 gives 10. Otherwise it is the
                                                    // base amount itself, rounded the same way. The
                                                    // value comes from this reference alone, not from
                                                    // the accumulated total, and a zero dRate throws an
                                                    // exception that the outer catch logs, ending the
                                                    // method.
                                                    if (bMaintainInInvoiceCurrency)
                                                        m_lstPendingBills[intPBInner].mNativeCurrency = Convert.ToDecimal(DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal(m_arrAdjustedReferences[BAloop].mAAIDBaseCurrency / m_objBillFilter.dRate, m_TransactionCurrency.GeneralRoundOff, m_TransactionCurrency.RoundingType, m_TransactionCurrency.NoofDecimals));
                                                     
                                                    else
                                                        m_lstPendingBills[intPBInner].mNativeCurrency = Convert.ToDecimal(DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal(m_arrAdjustedReferences[BAloop].mAAIDBaseCurrency, m_TransactionCurrency.GeneralRoundOff, m_TransactionCurrency.RoundingType, m_TransactionCurrency.NoofDecimals));
                                                    // These fields are overwritten, so when several
                                                    // current references match the bill, the last one's
                                                    // exchange differences, narration and saved flag
                                                    // remain.
                                                    m_lstPendingBills[intPBInner].mExchangeDifference = m_arrAdjustedReferences[BAloop].mExchangeDifference;
                                                    m_lstPendingBills[intPBInner].mLocalExchangeDiff = m_arrAdjustedReferences[BAloop].mLocalExchangeDiff;
                                                    m_lstPendingBills[intPBInner].sNarration = m_arrAdjustedReferences[BAloop].sNarration;
                                                    m_lstPendingBills[intPBInner].SavedRecord = m_arrAdjustedReferences[BAloop].SavedRecord;
                                                }
                                                else if (m_arrAdjustedReferences[BAloop].CurrentRow && m_arrAdjustedReferences[BAloop].iFlag == AdjustmentFlag.Discount)
                                                {
                                                    // A current discount row sets, rather than adds to,
                                                    // the bill's discount in base and invoice currency.
                                                    m_lstPendingBills[intPBInner].dDiscountAmount = m_arrAdjustedReferences[BAloop].mAAIDBaseCurrency;
                                                    m_lstPendingBills[intPBInner].dDiscountAmountTC=  m_arrAdjustedReferences[BAloop].mAAIDInvoiceCurrency;
                                                    
                                                }
                                                else if (!m_arrAdjustedReferences[BAloop].CurrentRow && m_arrAdjustedReferences[BAloop].iFlag == AdjustmentFlag.Discount)
                                                {
                                                    // A non-current discount row clears both the actual
                                                    // and the proposed discount on the bill.
                                                    m_lstPendingBills[intPBInner].dActualDiscountAmount = 0;
                                                    m_lstPendingBills[intPBInner].dActualDiscountAmountTC = 0;
                                                    m_lstPendingBills[intPBInner].dDiscountAmount = 0;
                                                    m_lstPendingBills[intPBInner].dDiscountAmountTC = 0;
                                                }
                                                else
                                                {
                                                    // Any remaining row is treated as already settled: a
                                                    // non-current row not flagged Discount, or a current
                                                    // row flagged neither None nor Discount. Its
                                                    // invoice-currency amount is taken off the bill's
                                                    // outstanding bill-currency balance. Example: a
                                                    // balance of 1000 with 300 adjusted and a BATD
                                                    // conversion rate of 2 gives a balance of 700 and a
                                                    // base amount of 1400.
                                                    m_lstPendingBills[intPBInner].mBATDBillCurrency = m_lstPendingBills[intPBInner].mBATDBillCurrency - m_arrAdjustedReferences[BAloop].mAAIDInvoiceCurrency;
                                                    // The base and BAID invoice amounts are recalculated
                                                    // from the reduced bill-currency balance. The two
                                                    // local amounts are instead reduced by the row's
                                                    // local adjusted amount.
                                                    m_lstPendingBills[intPBInner].mBATDBaseCurrency = m_lstPendingBills[intPBInner].mBATDBillCurrency * m_lstPendingBills[intPBInner].mBATDConversionRate;
                                                    m_lstPendingBills[intPBInner].mBATDLocalCurrency = m_lstPendingBills[intPBInner].mBATDLocalCurrency - m_arrAdjustedReferences[BAloop].mAAIDLocalCurrency;
                                                    m_lstPendingBills[intPBInner].mBAIDInvoiceCurrency = m_lstPendingBills[intPBInner].mBATDBillCurrency * m_lstPendingBills[intPBInner].mBAIDConversionRate;
                                                    m_lstPendingBills[intPBInner].mBAIDLocalCurrency = m_lstPendingBills[intPBInner].mBAIDLocalCurrency - m_arrAdjustedReferences[BAloop].mAAIDLocalCurrency;
                                                    //For negative amount, previously adjusted amount is negative
                                                    if (m_arrAdjustedReferences[BAloop].NegetiveAmount)
                                                    {
                                                    // The previous adjusted amount keeps the sign of the
                                                    // row's base amount. For rows marked NegetiveAmount,
                                                    // the exchange difference is added to the magnitude,
                                                    // so a base of -100 with a difference of 5 adds
                                                    // -105. Both m_bInvType branches apply the same
                                                    // formula.
                                                    if (m_bInvType)
                                                    {
                                                            m_lstPendingBills[intPBInner].dPreviousAdjustedAmount = m_lstPendingBills[intPBInner].dPreviousAdjustedAmount + (Math.Abs(m_arrAdjustedReferences[BAloop].mAAIDBaseCurrency) + m_arrAdjustedReferences[BAloop].mExchangeDifference) * (Decimal)Math.Sign(m_arrAdjustedReferences[BAloop].mAAIDBaseCurrency);
                                                            m_lstPendingBills[intPBInner].dPreviousAdjustedAmountTC = m_lstPendingBills[intPBInner].dPreviousAdjustedAmountTC + m_arrAdjustedReferences[BAloop].mAAIDInvoiceCurrency;
                                                    }
                                                    else
                                                    {
                                                            m_lstPendingBills[intPBInner].dPreviousAdjustedAmount = m_lstPendingBills[intPBInner].dPreviousAdjustedAmount + (Math.Abs(m_arrAdjustedReferences[BAloop].mAAIDBaseCurrency) + m_arrAdjustedReferences[BAloop].mExchangeDifference) * (Decimal)Math.Sign(m_arrAdjustedReferences[BAloop].mAAIDBaseCurrency);
                                                            m_lstPendingBills[intPBInner].dPreviousAdjustedAmountTC = m_lstPendingBills[intPBInner].dPreviousAdjustedAmountTC + m_arrAdjustedReferences[BAloop].mAAIDInvoiceCurrency;
                                                        }
                                                    }
                                                    else
                                                    {
                                                        // For other rows the difference is subtracted from
                                                        // the magnitude: a base of 100 with a difference of
                                                        // 5 adds 95, and a base of -100 with a difference of
                                                        // 5 adds -95.
                                                        if (m_bInvType)
                                                        {
                                                            m_lstPendingBills[intPBInner].dPreviousAdjustedAmount = m_lstPendingBills[intPBInner].dPreviousAdjustedAmount + (Math.Abs(m_arrAdjustedReferences[BAloop].mAAIDBaseCurrency) - m_arrAdjustedReferences[BAloop].mExchangeDifference) * (Decimal)Math.Sign(m_arrAdjustedReferences[BAloop].mAAIDBaseCurrency);
                                                            m_lstPendingBills[intPBInner].dPreviousAdjustedAmountTC = m_lstPendingBills[intPBInner].dPreviousAdjustedAmountTC + m_arrAdjustedReferences[BAloop].mAAIDInvoiceCurrency;
                                                        }
                                                        else
                                                        {
                                                            m_lstPendingBills[intPBInner].dPreviousAdjustedAmount = m_lstPendingBills[intPBInner].dPreviousAdjustedAmount + (Math.Abs(m_arrAdjustedReferences[BAloop].mAAIDBaseCurrency) - m_arrAdjustedReferences[BAloop].mExchangeDifference) * (Decimal)Math.Sign(m_arrAdjustedReferences[BAloop].mAAIDBaseCurrency);
                                                            m_lstPendingBills[intPBInner].dPreviousAdjustedAmountTC = m_lstPendingBills[intPBInner].dPreviousAdjustedAmountTC + m_arrAdjustedReferences[BAloop].mAAIDInvoiceCurrency;
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }else if (m_arrAdjustedReferences[BAloop].iRefType == Convert.ToInt16(ReferenceType.MisAdj))
                                    {
                                        // Miscellaneous adjustments count only for current rows,
                                        // and only unflagged ones add to the totals.
                                        if (m_arrAdjustedReferences[BAloop].CurrentRow == false)
                                            continue;
                                        if (m_arrAdjustedReferences[BAloop].iFlag == AdjustmentFlag.None)
                                        {
                                            m_dMisAdjAmount = m_dMisAdjAmount + m_arrAdjustedReferences[BAloop].mAAIDBaseCurrency;
                                            // The transaction-currency total adds the row's
                                            // mNativeCurrency, not a bill or invoice amount, and
                                            // is rounded after each addition.
                                            m_dMisAdjAmountTranCurr = Convert.ToDecimal(DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal(m_dMisAdjAmountTranCurr + (m_arrAdjustedReferences[BAloop].mNativeCurrency), m_TransactionCurrency.GeneralRoundOff, m_TransactionCurrency.RoundingType, m_TransactionCurrency.NoofDecimals)); 
                                        }
                                    }
                                    // Rows of the filtered body and customer stop here; only rows
                                    // from another body or customer reach the pass below.
                                    continue;
                                }
                            }
                            // This pass matches bills by iRef alone, for references of another
                            // body or customer.
                            for (int intPBInner = 0; intPBInner < m_lstPendingBills.Count; intPBInner++)
                            {
                                // For rows of another body or customer, any reference type is
                                // matched by iRef. This pass has no CurrentRow skip and no
                                // change-index bookkeeping.
                                if (m_lstPendingBills[intPBInner].iRef == m_arrAdjustedReferences[BAloop].iRef)
                                {
                                    if (m_arrAdjustedReferences[BAloop].CurrentRow && m_arrAdjustedReferences[BAloop].iFlag == AdjustmentFlag.None)
                                    {
                                        
                                        
                                        // Select is set and base amounts accumulate as in the
                                        // first pass.
                                        m_lstPendingBills[intPBInner].Select = true;
                                            m_lstPendingBills[intPBInner].mAAIDBaseCurrency = m_lstPendingBills[intPBInner].mAAIDBaseCurrency + m_arrAdjustedReferences[BAloop].mAAIDBaseCurrency;
                                            // Unlike the first pass, the invoice and local amounts
                                            // are derived from the accumulated base amount.
                                            // Invoice is base divided by the BAID conversion rate,
                                            // and local is invoice times the BAID local rate: a
                                            // base of 200 at rate 4 gives 50, and at a local rate
                                            // of 3 gives 150. A zero conversion rate throws and
                                            // ends the method through the catch.
                                            m_lstPendingBills[intPBInner].mAAIDInvoiceCurrency = m_lstPendingBills[intPBInner].mAAIDBaseCurrency / m_lstPendingBills[intPBInner].mBAIDConversionRate;

                                        m_lstPendingBills[intPBInner].mAAIDLocalCurrency = m_lstPendingBills[intPBInner].mAAIDInvoiceCurrency * m_lstPendingBills[intPBInner].mBAIDLocalConversionRate;
                                        // Same native-amount rule as the first pass, taken from
                                        // this reference's base amount only.
                                        if (bMaintainInInvoiceCurrency)
                                            m_lstPendingBills[intPBInner].mNativeCurrency = Convert.ToDecimal(DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal(m_arrAdjustedReferences[BAloop].mAAIDBaseCurrency / m_objBillFilter.dRate, m_TransactionCurrency.GeneralRoundOff, m_TransactionCurrency.RoundingType, m_TransactionCurrency.NoofDecimals));
                                        else
                                            m_lstPendingBills[intPBInner].mNativeCurrency = Convert.ToDecimal(DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal(m_arrAdjustedReferences[BAloop].mAAIDBaseCurrency, m_TransactionCurrency.GeneralRoundOff, m_TransactionCurrency.RoundingType, m_TransactionCurrency.NoofDecimals));

                                        m_lstPendingBills[intPBInner].mExchangeDifference = m_arrAdjustedReferences[BAloop].mExchangeDifference;
                                        m_lstPendingBills[intPBInner].mLocalExchangeDiff = m_arrAdjustedReferences[BAloop].mLocalExchangeDiff;
                                        m_lstPendingBills[intPBInner].sNarration = m_arrAdjustedReferences[BAloop].sNarration;
                                        m_lstPendingBills[intPBInner].SavedRecord = m_arrAdjustedReferences[BAloop].SavedRecord;
                                    }
                                    else if (m_arrAdjustedReferences[BAloop].CurrentRow && m_arrAdjustedReferences[BAloop].iFlag == AdjustmentFlag.Discount)
                                    {
                                        // Discount handling here matches the first pass.
                                        m_lstPendingBills[intPBInner].dDiscountAmount = m_arrAdjustedReferences[BAloop].mAAIDBaseCurrency;
                                        m_lstPendingBills[intPBInner].dDiscountAmountTC=  m_arrAdjustedReferences[BAloop].mAAIDInvoiceCurrency;
                                      

                                    }
                                    else if (!m_arrAdjustedReferences[BAloop].CurrentRow && m_arrAdjustedReferences[BAloop].iFlag == AdjustmentFlag.Discount)
                                    {
                                        // The actual and proposed discounts are cleared as in the
                                        // first pass, for non-current discount rows.
                                        m_lstPendingBills[intPBInner].dActualDiscountAmount = 0;
                                        m_lstPendingBills[intPBInner].dDiscountAmount = 0;
                                        m_lstPendingBills[intPBInner].dActualDiscountAmountTC = 0;
                                        m_lstPendingBills[intPBInner].dDiscountAmountTC = 0;
                                    }
                                    else
                                    {
                                        // Here the reference's own bill-currency amount, not its
                                        // invoice-currency adjusted amount, is taken off the
                                        // bill's balance. The bill's BATD local amount is left
                                        // unchanged.
                                        m_lstPendingBills[intPBInner].mBATDBillCurrency = m_lstPendingBills[intPBInner].mBATDBillCurrency - m_arrAdjustedReferences[BAloop].mBATDBillCurrency;
                                        m_lstPendingBills[intPBInner].mBATDBaseCurrency = m_lstPendingBills[intPBInner].mBATDBillCurrency * m_lstPendingBills[intPBInner].mBATDConversionRate;
                                        m_lstPendingBills[intPBInner].mBAIDInvoiceCurrency = m_lstPendingBills[intPBInner].mBATDBillCurrency * m_lstPendingBills[intPBInner].mBAIDConversionRate;
                                        m_lstPendingBills[intPBInner].mBAIDLocalCurrency = m_lstPendingBills[intPBInner].mBAIDLocalCurrency - m_arrAdjustedReferences[BAloop].mAAIDLocalCurrency;


                                        //For negative amount, previously adjusted amount is negative
                                        if (m_arrAdjustedReferences[BAloop].NegetiveAmount)
                                        {
                                        if (m_bInvType)
                                        {
                                             // Same sign-keeping rule as the first pass: the
                                             // exchange difference is added to the magnitude for
                                             // NegetiveAmount rows and subtracted otherwise.
                                             m_lstPendingBills[intPBInner].dPreviousAdjustedAmount = m_lstPendingBills[intPBInner].dPreviousAdjustedAmount + (Math.Abs(m_arrAdjustedReferences[BAloop].mAAIDBaseCurrency) + m_arrAdjustedReferences[BAloop].mExchangeDifference) * (Decimal)Math.Sign(m_arrAdjustedReferences[BAloop].mAAIDBaseCurrency);
                                             m_lstPendingBills[intPBInner].dPreviousAdjustedAmountTC = m_lstPendingBills[intPBInner].dPreviousAdjustedAmountTC + m_arrAdjustedReferences[BAloop].mAAIDInvoiceCurrency;
                                        }
                                        else
                                        {
                                                m_lstPendingBills[intPBInner].dPreviousAdjustedAmount = m_lstPendingBills[intPBInner].dPreviousAdjustedAmount + (Math.Abs(m_arrAdjustedReferences[BAloop].mAAIDBaseCurrency) + m_arrAdjustedReferences[BAloop].mExchangeDifference) * (Decimal)Math.Sign(m_arrAdjustedReferences[BAloop].mAAIDBaseCurrency);
                                                m_lstPendingBills[intPBInner].dPreviousAdjustedAmountTC = m_lstPendingBills[intPBInner].dPreviousAdjustedAmountTC + m_arrAdjustedReferences[BAloop].mAAIDInvoiceCurrency;
                                        }
                                    }
                                        else
                                        {
                                            if (m_bInvType)
                                            {
                                                m_lstPendingBills[intPBInner].dPreviousAdjustedAmount = m_lstPendingBills[intPBInner].dPreviousAdjustedAmount + (Math.Abs(m_arrAdjustedReferences[BAloop].mAAIDBaseCurrency) - m_arrAdjustedReferences[BAloop].mExchangeDifference) * (Decimal)Math.Sign(m_arrAdjustedReferences[BAloop].mAAIDBaseCurrency);
                                                m_lstPendingBills[intPBInner].dPreviousAdjustedAmountTC = m_lstPendingBills[intPBInner].dPreviousAdjustedAmountTC + m_arrAdjustedReferences[BAloop].mAAIDInvoiceCurrency;
                                            }
                                            else
                                            {
                                                m_lstPendingBills[intPBInner].dPreviousAdjustedAmount = m_lstPendingBills[intPBInner].dPreviousAdjustedAmount + (Math.Abs(m_arrAdjustedReferences[BAloop].mAAIDBaseCurrency) - m_arrAdjustedReferences[BAloop].mExchangeDifference) * (Decimal)Math.Sign(m_arrAdjustedReferences[BAloop].mAAIDBaseCurrency);
                                                m_lstPendingBills[intPBInner].dPreviousAdjustedAmountTC = m_lstPendingBills[intPBInner].dPreviousAdjustedAmountTC + m_arrAdjustedReferences[BAloop].mAAIDInvoiceCurrency;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                // Removes bills whose outstanding bill-currency balance rounds to zero under the
                // filter's default currency, for example 0.004 with two decimals. The sweep runs
                // even when no reference matched.
                for (int i = 0; i < m_lstPendingBills.Count; i++)
                {
                          if (Convert.ToDecimal(DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal(Math.Abs(m_lstPendingBills[i].mBATDBillCurrency), m_objBillFilter.DefaultCurrency.GeneralRoundOff, (RoundingType)m_objBillFilter.DefaultCurrency.RoundingType, m_objBillFilter.DefaultCurrency.NoofDecimals)) == 0)
                    {
  // RemoveAt shifts later elements down one place, so the index steps back to recheck the element
  // that moved into the removed slot; without it that element would be skipped.
  m_lstPendingBills.RemoveAt(i);

                                i--;//because length is changed size
                    }
                }

                // A second sweep drops bills whose base balance rounds to zero. Such a balance can
                // remain after the first sweep, for example when a small bill-currency balance is
                // multiplied by a small conversion rate.
                for (int i = 0; i < m_lstPendingBills.Count; i++)
                {
                         if (Convert.ToDecimal(DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal(Math.Abs(m_lstPendingBills[i].mBATDBaseCurrency), m_objBillFilter.DefaultCurrency.GeneralRoundOff, (RoundingType)m_objBillFilter.DefaultCurrency.RoundingType, m_objBillFilter.DefaultCurrency.NoofDecimals)) == 0)
                     
                    {
                        m_lstPendingBills.RemoveAt(i);

                        i--;//because length is changed size
                    }
                }
                // The filtered list becomes the new m_arrPendingBills, the array that
                // FilterPendingOrders and CheckAdjustmentAmountWithBreakupAmount read.
                m_arrPendingBills = m_lstPendingBills.ToArray();
            }
            catch (System.Exception ex)
            {
                // The log file name is built from the current time string, and the exception is
                // not rethrown, so callers cannot tell that the method stopped early.
                FConvert.LogFile(String.Format("AutoAdjust{0}.log", DateTime.Now.ToString()), string.Format("ClaculateNewReferenceAmount:Exception:{0}", ex.ToString()));
            }
        }

        /// <summary>
        /// Rebuilds m_lstPendingBills from m_arrPendingBills. It keeps only new references when
        /// AdjustBillsSelectedIndex is 0 and only on-account references when it is 1, then sorts by
        /// due date. Any other index leaves the list empty, and a null array leaves the list
        /// untouched.
        /// </summary>
        private void FilterPendingOrders()
        {
            try
            {
                if (m_arrPendingBills != null)
                {
                    Date m_date = new Date();
                    DateTime m_dateTime = (DateTime)m_date.GetToday(CalendarType.DateTime);

                    // The list is cleared first so repeated calls do not duplicate rows.
                    m_lstPendingBills.Clear();

                    for (int afLoop = 0; afLoop < m_arrPendingBills.Length; afLoop++)
                    {
                        // Only types whose numeric value is at most On_Acc_Ref's pass this test,
                        // and the inner tests narrow the result to exactly one type.
                        if (m_arrPendingBills[afLoop].iRefType <= Convert.ToInt16(ReferenceType.On_Acc_Ref))
                        {
                            // Index 0 keeps new references only.
                            if (AdjustBillsSelectedIndex == 0)
                            {
                                if (m_arrPendingBills[afLoop].iRefType == Convert.ToInt16(ReferenceType.NewRef))
                                {
                                    FillPendingOrders(afLoop);
                                }
                            }
                            else if (AdjustBillsSelectedIndex == 1)
                            {
                                // Index 1 keeps on-account references only.
                                if (m_arrPendingBills[afLoop].iRefType == Convert.ToInt16(ReferenceType.On_Acc_Ref))
                                {
                                    FillPendingOrders(afLoop);
                                }
                            }
                        }
                    }

                        // OrderBy is stable, so bills with the same due date keep their array
                        // order. This ascending order is what makes AdjustOnFIFO reach the
                        // earliest-due bills first, and the call assigns a new list object to the
                        // field.
                        m_lstPendingBills = m_lstPendingBills.OrderBy(x => x.dDueDate).ToList();
                }
            }
            catch (System.Exception ex)
            {
                FConvert.LogFile(String.Format("AutoAdjust{0}.log", DateTime.Now.ToString()), string.Format("FilterPendingOrders:Exception:{0}", ex.ToString()));
            }
        }

        /// <summary>
        /// Appends the bill at iBillLoop of m_arrPendingBills to m_lstPendingBills. An out-of-range
        /// index is logged rather than thrown.
        /// </summary>
        private void FillPendingOrders(int iBillLoop)
        {
            try
            {
                BillAdjustment adjustedRow = new BillAdjustment();
                adjustedRow = m_arrPendingBills[iBillLoop];
                m_lstPendingBills.Add(adjustedRow);
            }
            catch (System.Exception ex)
            {
                FConvert.LogFile(String.Format("AutoAdjust{0}.log", DateTime.Now.ToString()), string.Format("FillPendingOrders:Exception:{0}", ex.ToString()));
            }
        }

        /// <summary>
        /// Checks whether the adjusted amounts of all pending bills sharing the tag of the bill at
        /// iRowIndex fit within that tag's breakup total, and stores the allowed amount on the
        /// tag's breakup entry. It returns true when they fit. When they exceed the total, it
        /// stores the total without this row and returns false. iRowIndex indexes
        /// m_arrPendingBills, not m_lstPendingBills.
        /// </summary>
        private bool CheckAdjustmentAmountWithBreakupAmount(int iRowIndex)
        {

            try
            {
                // The tag links this bill to its breakup entries and to the other bills counted
                // against the same limit.
                Int32 iTag = m_arrPendingBills[iRowIndex].iTag;

                decimal dBreakupAmt = 0, dPreAdjustmentAmt = 0;

                // The limit is the sum, in base currency, of every breakup entry carrying the tag.
                for (int TagLoop = 0; TagLoop < m_arrBreakupByTag.Length; TagLoop++)
                {
                    if (m_arrBreakupByTag[TagLoop].iTag == iTag)
                    {
                        dBreakupAmt = dBreakupAmt + m_arrBreakupByTag[TagLoop].mBATDBaseCurrency;
                    }
                }

                // Both the AAID and AAdID base amounts count toward what is already adjusted
                // against the tag.
                for (int RefLoop = 0; RefLoop < m_arrPendingBills.Length; RefLoop++)
                {
                    if (m_arrPendingBills[RefLoop].iTag == iTag)
                    {
                        dPreAdjustmentAmt = dPreAdjustmentAmt + m_arrPendingBills[RefLoop].mAAIDBaseCurrency + m_arrPendingBills[RefLoop].mAAdIDBaseCurrency;
                    }
                }

                // Equality counts as fitting: a breakup total of 1000 with tagged bills adjusted
                // at 600 and 400 sums to 1000 and returns true.
                if (dBreakupAmt >= dPreAdjustmentAmt)
                {
                    for (int TagLoop = 0; TagLoop < m_arrBreakupByTag.Length; TagLoop++)
                    {
                        if (m_arrBreakupByTag[TagLoop].iTag == iTag)
                        {
                            // Only the first breakup entry with the tag receives the amount, even
                            // when several entries were summed above. Its invoice amount is base
                            // times the BATD conversion rate and its local amount is invoice times
                            // the local rate: 600 at rate 0.5 and local rate 2 gives 300 and 600.
                            m_arrBreakupByTag[TagLoop].mAAIDBaseCurrency = dPreAdjustmentAmt;
                            m_arrBreakupByTag[TagLoop].mAAIDInvoiceCurrency = dPreAdjustmentAmt * m_arrBreakupByTag[TagLoop].mBATDConversionRate;
                            m_arrBreakupByTag[TagLoop].mAAIDLocalCurrency = m_arrBreakupByTag[TagLoop].mAAIDInvoiceCurrency * m_arrBreakupByTag[TagLoop].mBATDLocalConversionRate;
                            break;// the tag breakup has already been found
                        }
                    }
                    // True tells the caller the bill at iRowIndex fits within its tag's breakup.
                    return true;
                }
                else
                {
                    // When the limit is exceeded, the stored amount is the sum of the other bills
                    // with the same tag. The row at iRowIndex is left out. The method then returns
                    // false.
                    dPreAdjustmentAmt = 0;
                    // Example: a breakup total of 1000 with tagged bills at 600 and 500, where the
                    // 500 row is at iRowIndex, sums to 1100 and exceeds the limit, so 600 is
                    // stored.
                    for (int RefLoop = 0; RefLoop < m_arrPendingBills.Length; RefLoop++)
                    {
                        if (m_arrPendingBills[RefLoop].iTag == iTag && iRowIndex != RefLoop)
                        {
                            dPreAdjustmentAmt = dPreAdjustmentAmt + m_arrPendingBills[RefLoop].mAAIDBaseCurrency + m_arrPendingBills[RefLoop].mAAdIDBaseCurrency;
                        }
                    }

                    for (int TagLoop = 0; TagLoop < m_arrBreakupByTag.Length; TagLoop++)
                    {
                        if (m_arrBreakupByTag[TagLoop].iTag == iTag)
                        {
                            m_arrBreakupByTag[TagLoop].mAAIDBaseCurrency = dPreAdjustmentAmt;
                            m_arrBreakupByTag[TagLoop].mAAIDInvoiceCurrency = dPreAdjustmentAmt * m_arrBreakupByTag[TagLoop].mBATDConversionRate;
                            m_arrBreakupByTag[TagLoop].mAAIDLocalCurrency = m_arrBreakupByTag[TagLoop].mAAIDInvoiceCurrency * m_arrBreakupByTag[TagLoop].mBATDLocalConversionRate;
                            break;// the tag breakup has already been found
                        }
                    }

                    // The breakup entry already holds the reduced amount when false is returned.
                    return false;
                }
            }
            catch (System.Exception ex)
            {
                FConvert.LogFile(String.Format("AutoAdjust{0}.log", DateTime.Now.ToString()), string.Format("CheckAdjustmentAmountWithBreakupAmount:Exception:{0}", ex.ToString()));
            }

            // Reached only after a caught exception, so a failure is reported the same way as an
            // amount that fits.
            return true;
        }

        /// <summary>
        /// Allocates the open amount to pending bills in the order of m_lstPendingBills, one
        /// breakup entry at a time. For each entry, selections are cleared and rows are selected
        /// from the top while the amount stays positive; the leftover is then set against the
        /// new-reference total or handed to PickNewRef. There is no try block, so a null
        /// m_arrBreakupByTag or an exception from the called methods reaches the caller.
        /// </summary>
        private void AdjustOnFIFO()
        {

            // Each breakup entry repeats the full clear-and-select cycle over all bills.
            for (int i = 0; i < m_arrBreakupByTag.Length; i++)
            {
                txtblkAmounttobeadjust = 0;
                txtblkAmounttobeadjustTranCurr = 0;
                // The target for an entry is its absolute base amount less the amount already
                // taken by new references, so 1000 and 200 give 800. Each entry resets the target,
                // and the value carried past the loop is the one the last entry leaves.
                txtblkAmounttobeadjust = (Math.Abs(m_arrBreakupByTag[i].mBATDBaseCurrency) - tbNewRefAmountAdjValue);
                txtblkAmounttobeadjustTranCurr = Convert.ToDecimal(DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal(Math.Abs(m_arrBreakupByTag[i].mBATDBillCurrency) - tbNewRefAmountAdjValueTranCurr, m_TransactionCurrency.GeneralRoundOff, m_TransactionCurrency.RoundingType, m_TransactionCurrency.NoofDecimals));

                for (int PBLoop = 0; PBLoop < m_lstPendingBills.Count; PBLoop++)
                {
                    // Unchecking stops as soon as the adjusted base amounts across all bills sum
                    // to zero. Because unchecking zeroes a row's amounts, rows are cleared from
                    // the top only until nothing remains adjusted, and rows whose amounts cancel
                    // to zero are left as they are.
                    if (m_lstPendingBills.Sum(p => p.mAAIDBaseCurrency) != 0)
                        CheckedChanged("colSelect", PBLoop, false);
                    else
                        break;
                }




                for (int PBLoop = 0; PBLoop < m_lstPendingBills.Count; PBLoop++)
                {

                    // Rows are selected in order while the remaining amount is positive. The loop
                    // itself never changes txtblkAmounttobeadjust, so where it stops depends on
                    // what the calls made from CheckedChanged do to that field.
                    if (txtblkAmounttobeadjust > 0)
                    {
                        CheckedChanged("colSelect", PBLoop, true);
                    }
                    else
                    {    
                        break;
                    }
                }
            }

            //New Ref debit New Ref credit
            if (txtblkAmounttobeadjust < 0 && m_dNewRefAmount >= Math.Abs(txtblkAmounttobeadjust))
            {
                // When the remainder is negative and the new-reference total covers it, the excess
                // is taken from the new-reference totals and the remainder is cleared: a remainder
                // of -30 against 50 leaves 20. The transaction-currency total is reduced without
                // checking its own cover.
                m_dNewRefAmount = m_dNewRefAmount - Math.Abs(txtblkAmounttobeadjust);
                m_dNewRefAmountTranCurr = m_dNewRefAmountTranCurr - Math.Abs(txtblkAmounttobeadjustTranCurr);
                txtblkAmounttobeadjust = 0;
            txtblkAmounttobeadjustTranCurr = 0;
            }

            // This adds back the new-reference amount subtracted when the target was set, so a
            // positive result is what still needs placing: a remainder of 0 with a new-reference
            // value of 200 gives 200.
            txtblkAmounttobeadjust = txtblkAmounttobeadjust + tbNewRefAmountAdjValue;
            txtblkAmounttobeadjustTranCurr = Convert.ToDecimal(DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal(txtblkAmounttobeadjustTranCurr + tbNewRefAmountAdjValueTranCurr, m_TransactionCurrency.GeneralRoundOff, m_TransactionCurrency.RoundingType, m_TransactionCurrency.NoofDecimals));

            // Only a positive leftover goes to PickNewRef. A zero or negative leftover does not.
            if (txtblkAmounttobeadjust > 0)
                PickNewRef(CallingType.MSPickAdj);
            // In on-account mode, when no transaction-currency new reference exists but an amount
            // is still open, the new-reference totals are taken from the first breakup entry,
            // which requires m_arrBreakupByTag to hold at least one entry. Otherwise, when either
            // total is zero and nothing is open, both totals are zeroed so they agree.
            if (Convert.ToInt16(AdjustBillsSelectedIndex) == 1)
            {
                if (m_dNewRefAmountTranCurr == 0 && txtblkAmounttobeadjustTranCurr > 0)
                {
                    m_dNewRefAmountTranCurr = Convert.ToDecimal(DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal(Math.Abs(m_arrBreakupByTag[0].mBATDBillCurrency), m_TransactionCurrency.GeneralRoundOff, m_TransactionCurrency.RoundingType, m_TransactionCurrency.NoofDecimals));
                    m_dNewRefAmount = Math.Abs(m_arrBreakupByTag[0].mBATDBaseCurrency);
                }
                else if (m_dNewRefAmountTranCurr == 0 || m_dNewRefAmount == 0)
                {
                    if (txtblkAmounttobeadjustTranCurr == 0)
                    {
                        //if loop start from 0 index of array and checkedchanged is false for every pendingbill
                        //NR is assigned defaultly with amount
                        m_dNewRefAmountTranCurr = 0;
                        m_dNewRefAmount = 0;
                    }
                }
            }
        }

        /// <summary>
        /// Toggles the row at RowIndex of m_lstPendingBills. Checking hands over to
        /// PickAdjustments; unchecking clears every adjusted, native, discount and
        /// exchange-difference amount on the row and deselects it. AssignAdjustmentValues runs in
        /// both cases, and ColumnName is not read.
        /// </summary>
        private void CheckedChanged(string ColumnName, int RowIndex, bool Checked)
        {
            // PickAdjustments is called without arguments, so the row is available to it only
            // through this field, which is set first.
            m_iPickAmountControl = RowIndex;

            if (Checked)
            {
                PickAdjustments();
            }
            else
            {
                m_lstPendingBills[RowIndex].mAAIDBaseCurrency = 0;
                m_lstPendingBills[RowIndex].mAAIDInvoiceCurrency = 0;
                m_lstPendingBills[RowIndex].mAAIDLocalCurrency = 0;

                // The AAdID amounts are cleared as well, because
                // CheckAdjustmentAmountWithBreakupAmount counts them together with the AAID
                // amounts when checking a tag.
                m_lstPendingBills[RowIndex].mAAdIDBaseCurrency = 0;
                m_lstPendingBills[RowIndex].mAAdIDInvoiceCurrency = 0;
                m_lstPendingBills[RowIndex].mAAdIDLocalCurrency = 0;

                m_lstPendingBills[RowIndex].mNativeCurrency = 0;
                m_lstPendingBills[RowIndex].dDiscountAmount = 0;
                m_lstPendingBills[RowIndex].dDiscountAmountTC = 0;
                m_lstPendingBills[RowIndex].mLocalExchangeDiff = 0;
                m_lstPendingBills[RowIndex].mExchangeDifference = 0;
                m_lstPendingBills[RowIndex].Select = false;
            }
            AssignAdjustmentValues();
        }
    }
}
