/*
 * Decides whether a set of adjusted references balances the tag breakup lines it is meant to
 * settle. It totals three amounts on each side and returns true only when each pair of totals
 * matches in magnitude.
 */
using System;
using System.Collections.Generic;

using Microsoft.Practices.EnterpriseLibrary.Data;

using Focus.Common.BL;
using Focus.Common.DataStructs;

using Focus.TranSettings.BL;
using Focus.TranSettings.DataStructs;

using Focus.Masters.BL;
using Focus.Masters.DataStructs;

using Focus.CoreMasters.BL;
using Focus.CoreMasters.DataStructs;

using Focus.CoreTransaction.BL;
using Focus.CoreTransaction.DataStructs;

using Focus.Transactions.DataStructs;

namespace Focus.Transactions.BL
{
    #region AutoAdjustBills

    /// <summary>
    /// AutoAdjustBills
    /// </summary>
    public partial class AutoAdjustBills
    {
        #region CheckAmount

        /// <summary>
        /// Check Amount
        /// </summary>
        /// <param name="lstBreakupByTag"></param>
        /// <param name="objAdjustedReferences"></param>
        /// <returns></returns>
        private bool CheckAmount(List<BillAdjustment> lstBreakupByTag, List<BillAdjustment> objAdjustedReferences)
        {
            // A null or empty reference list skips all totalling and falls through to false. The
            // breakup list is read only inside this branch.
            if (objAdjustedReferences != null && objAdjustedReferences.Count > 0)
            {
                decimal mBillAmountAdjusted;
                mBillAmountAdjusted = 0;

                decimal mBATDBaseCurrency;
                mBATDBaseCurrency = 0;

                decimal mBATDBaseCurrencyAdjusted;  //* Adjusted Ref Amount
                mBATDBaseCurrencyAdjusted = 0;

                decimal mNativeCurrencyAdjusted;  //* Adjusted Ref Amount
                mNativeCurrencyAdjusted = 0;

                decimal mBATDLocalCurrency;
                mBATDLocalCurrency = 0;

                decimal mBATDLocalCurrencyAdjusted;  //* Adjusted Ref Amount
                mBATDLocalCurrencyAdjusted = 0;

                // On the adjusted side, the native, base and local amounts are summed across every
                // reference.
                for (int j = 0; j < objAdjustedReferences.Count; j++)
                {
                    mBATDBaseCurrencyAdjusted += objAdjustedReferences[j].mBATDBaseCurrency;   //* Summing the Adjusted References
                    mNativeCurrencyAdjusted += objAdjustedReferences[j].mNativeCurrency;   //* Summing the Adjusted References
                    mBATDLocalCurrencyAdjusted += objAdjustedReferences[j].mBATDLocalCurrency;   //* Summing the Adjusted References
                }

                // On the breakup side, the bill-currency amount is summed as the counterpart of
                // the references' native amount. An empty breakup list leaves all three totals at
                // zero.
                for (Int32 i = 0; i < lstBreakupByTag.Count; i++)
                {
                    mBATDBaseCurrency += lstBreakupByTag[i].mBATDBaseCurrency;
                    mBillAmountAdjusted += lstBreakupByTag[i].mBATDBillCurrency;
                    mBATDLocalCurrency += lstBreakupByTag[i].mBATDLocalCurrency;
                }

                // Comparing absolute values ignores sign, so breakup totals of -250 balance
                // reference totals of 250. The equality is exact, with no tolerance: 100.00
                // against 100.01 in any one currency fails the whole check.
                if (Math.Abs(mNativeCurrencyAdjusted) == Math.Abs(mBillAmountAdjusted)
                    && Math.Abs(mBATDBaseCurrency) == Math.Abs(mBATDBaseCurrencyAdjusted)
                    && Math.Abs(mBATDLocalCurrency) == Math.Abs(mBATDLocalCurrencyAdjusted)) //* Checked if Total Adjusted Bill amount is equal to Total Selected Amount
                {
                    return true;
                }

            }
            // Reached both for an empty reference list and for any currency mismatch, and the
            // result does not distinguish the two.
            return false;

        }
        #endregion
    }
    #endregion Auto Adjust Bills
}
