/*
 * Recomputes the totals for an auto-adjust of bills: the amount already adjusted and the amount
 * still left to adjust, each in base currency and in transaction currency. The adjusted base total
 * is the sum of the pending bills' base amounts plus the new-reference and on-account amounts. The
 * adjusted transaction total either sums native amounts or divides that base total by the filter
 * rate. Each of the four results is rounded through DecimalPrecisionVal with its currency's
 * round-off, rounding type and decimal count, then parsed back to decimal. The method only reads
 * fields of the partial class, so they must be set before it runs.
 */
using System;
using System.Linq;
using Focus.Common.DataStructs;
using Focus.Transactions.DataStructs;

namespace Focus.Transactions.BL
{
    public partial class AutoAdjustBills
    {
        private void AssignAdjustmentValues()
        {
            // Zeroing first means a remaining amount that is never reassigned reads 0 if a later
            // step throws, for example on a zero rate.
            txtblkAmounttobeadjust = 0;
            txtblkAmounttobeadjustTranCurr = 0;

            //  This is the Sum of running Ref amounts for pending bills
            decimal RunningBaseValue = m_lstPendingBills.Sum(p => p.mAAIDBaseCurrency);
            // With no pending bills both sums are 0, so the adjusted totals come only from the
            // new-reference and on-account amounts.
            decimal RunningTransValue = m_lstPendingBills.Sum(p => p.mNativeCurrency);

            // Example: pending base amounts 300, new reference 50 and on account 0 give 350
            // adjusted, rounded to the base currency's decimals. With a target of 1000 the amount
            // to be adjusted below is 650, and it goes negative if more is adjusted than the
            // target.
            txtblkAmountadjusted = Convert.ToDecimal(DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal((RunningBaseValue) +
                                                        Convert.ToDecimal(m_dNewRefAmount) +
                                                        Convert.ToDecimal(m_dOnAccountAmount),
                                                        m_objBillFilter.DefaultCurrency.GeneralRoundOff,
                                                        (RoundingType)m_objBillFilter.DefaultCurrency.RoundingType,
                                                        m_objBillFilter.DefaultCurrency.NoofDecimals));

            //  Final amount to be adjusted
            txtblkAmounttobeadjust = Convert.ToDecimal(
                                    DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal(
                                        Convert.ToDecimal(tbAmountToAdjustInBaseCurrencyValue) -
                                        Convert.ToDecimal(txtblkAmountadjusted),
                                        m_objBillFilter.DefaultCurrency.GeneralRoundOff,
                                        (RoundingType)m_objBillFilter.DefaultCurrency.RoundingType,
                                        m_objBillFilter.DefaultCurrency.NoofDecimals
                                        )
                                    );
            
            // Convert.ToInt16 throws on a non-numeric or out-of-range index; within either branch
            // the result depends only on bMaintainInInvoiceCurrency.
            if (Convert.ToInt16(AdjustBillsSelectedIndex) == 0)
            {
                if (bMaintainInInvoiceCurrency)
                {
                    // In invoice currency the native amounts of the bills are summed with the
                    // transaction-currency new-reference and on-account amounts, so no rate is
                    // applied.
                    txtblkAmountadjustedTranCurr = Convert.ToDecimal(DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal(RunningTransValue +
                                                        Convert.ToDecimal(m_dNewRefAmountTranCurr) +
                                                        Convert.ToDecimal(m_dOnAccountAmountTranCurr),
                                                        m_TransactionCurrency.GeneralRoundOff,
                                                        (RoundingType)m_TransactionCurrency.RoundingType,
                                                        m_TransactionCurrency.NoofDecimals));
                }
                else
                {
                    // Otherwise the base total is converted by dividing by the rate. Example: 350
                    // at rate 3.5 gives 100, and a rate of 0 throws DivideByZeroException.
                    txtblkAmountadjustedTranCurr = Convert.ToDecimal(DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal(((RunningBaseValue) +
                                                        Convert.ToDecimal(m_dNewRefAmount) +
                                                        Convert.ToDecimal(m_dOnAccountAmount)) / m_objBillFilter.dRate,
                                                        m_TransactionCurrency.GeneralRoundOff,
                                                        (RoundingType)m_TransactionCurrency.RoundingType,
                                                        m_TransactionCurrency.NoofDecimals));
                }
            }
            else
            {
                if (bMaintainInInvoiceCurrency)
                {
                    // Same invoice-currency sum as the first branch.
                    txtblkAmountadjustedTranCurr = Convert.ToDecimal(DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal(RunningTransValue +
                                                        Convert.ToDecimal(m_dNewRefAmountTranCurr) +
                                                        Convert.ToDecimal(m_dOnAccountAmountTranCurr),
                                                        m_TransactionCurrency.GeneralRoundOff,
                                                        (RoundingType)m_TransactionCurrency.RoundingType,
                                                        m_TransactionCurrency.NoofDecimals));
                }
                else
                {
                    // Same rate conversion as the first branch, with the same zero-rate exception.
                    txtblkAmountadjustedTranCurr = Convert.ToDecimal(DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal(((RunningBaseValue) +
                                                        Convert.ToDecimal(m_dNewRefAmount) +
                                                        Convert.ToDecimal(m_dOnAccountAmount)) / m_objBillFilter.dRate,
                                                        m_TransactionCurrency.GeneralRoundOff,
                                                        (RoundingType)m_TransactionCurrency.RoundingType,
                                                        m_TransactionCurrency.NoofDecimals));
                }
            }

            // The remaining transaction amount is the entered target minus the adjusted
            // transaction total, rounded with transaction-currency settings. Example: 250 minus
            // 100 gives 150.
            txtblkAmounttobeadjustTranCurr = Convert.ToDecimal(
                                                    DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal(
                                                        Convert.ToDecimal(tbAmtToAdjInTransCurrencyValue) - 
                                                        Convert.ToDecimal(txtblkAmountadjustedTranCurr),
                                                        m_TransactionCurrency.GeneralRoundOff,
                                                        (RoundingType)m_TransactionCurrency.RoundingType,
                                                        m_TransactionCurrency.NoofDecimals)
                                                    );
        }

    }
}
