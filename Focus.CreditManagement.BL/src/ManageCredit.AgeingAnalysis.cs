/*
 * Sorts an account's open bill amounts into age ranges by comparing each bill's due date with
 * today, keeping bills not yet due apart from overdue ones, and returns the bucket sums and
 * totals. GetAgeingAnalysis loads the bills through VoucherPopups and converts each integer due
 * date with the calendar type in m_objCalType. It adds each bill's base-currency amount to one of
 * five ranges on its side (up to 30, 31–60, 61–90, 91–180 and over 180 days) and passes every sum
 * through GetDecimalValueWithNoOfDecimal. A null or empty bill list leaves every sum at zero.
 */
using System;
using System.Linq;
using Focus.Common.DataStructs;
using Focus.Transactions.BL;
using Focus.Transactions.DataStructs;
using Focus.Masters.DataStructs;

namespace Focus.CreditManagement.BL
{
    public partial class ManageCredit : IManageCredit
    {
        /// <summary>
        /// this method will return age wise bills details
        /// </summary>
        /// <param name="iAccountId">AccountId of which we want to view the ageing details</param>
        /// <param name="iCompanyId">Current Company Id from which this method is called</param>
        /// <param name="iUserId">Current User Id from which this method is called</param>
        /// <returns>It returns ledger with age-wise bills details</returns>
    
        public DelinquencyMgtAegingAnalysis GetAgeingAnalysis(int iAccountId, int iCompanyId, int iUserId)
        {
            var ledgerAgewise = new DelinquencyMgtAegingAnalysis();
            try
            {
                var objVoucherPopups = new VoucherPopups();
                // The returned array may be null, so the null check before the loop is needed to
                // avoid a NullReferenceException on Length.
                var objListBillAdjustment = objVoucherPopups.LoadBillAdjustmentForCreditManagement(iAccountId, iCompanyId, iUserId);
                decimal dDue90 = 0;
                decimal dDueGreaterThan180 = 0;
                decimal dDue180 = 0;
                decimal dDue60 = 0;
                decimal dDue30 = 0;
                decimal dTotalAmount = 0;
                decimal dOverDue90 = 0;
                decimal dOverDueGreaterThan180 = 0;
                decimal dOverDue180 = 0;
                decimal dOverDue60 = 0;
                decimal dOverDue30 = 0;
                  // Today is read with the same calendar type used to convert the due dates below,
                  // so both sides of each subtraction come from one calendar.
                  System.DateTime dToday = (System.DateTime)new Date().GetToday(m_objCalType);
                  if ((objListBillAdjustment != null) && (objListBillAdjustment.Length > 0))
                  {
                  for (int i = 0; i < objListBillAdjustment.Length; i++)
                  {
                      BillAdjustment objBillAdjustment = objListBillAdjustment[i];
                      int iDueDate = objBillAdjustment.dDueDate;
                      // The due date is stored as an integer and must be turned into a DateTime
                      // before it can be subtracted from today.
                      System.DateTime dDueDate = new Date(m_objCalType).IntToDate(iDueDate);

                      TimeSpan tsDays = dToday - dDueDate;

                      // Whole days late, with any part-day dropped; it is zero or negative when
                      // the bill is not yet due, so only the overdue branch reads it.
                      int iDateDifference = tsDays.Days;
                      // A bill due today falls here with zero days to due and lands in the 0–30
                      // range; for example, a bill due in 45 days adds to dDue60.
                      if (dToday <= dDueDate)
                      {
                          int iDaysToDue = (dDueDate - dToday).Days;
                          if (iDaysToDue <= 30)
                          {
                              dDue30 = dDue30 + objBillAdjustment.mBATDBaseCurrency;
                          }
                          else if ((iDaysToDue > 30) && (iDaysToDue <= 60))
                          {
                              dDue60 = dDue60 + objBillAdjustment.mBATDBaseCurrency;
                          }
                          else if ((iDaysToDue > 60) && (iDaysToDue <= 90))
                          {
                              dDue90 = dDue90 + objBillAdjustment.mBATDBaseCurrency;
                          }
                          else if ((iDaysToDue > 90) && (iDaysToDue <= 180))
                          {
                              dDue180 = dDue180 + objBillAdjustment.mBATDBaseCurrency;
                          }
                          else if (iDaysToDue > 180)
                          {
                              dDueGreaterThan180 = dDueGreaterThan180 + objBillAdjustment.mBATDBaseCurrency;
                          }
                      }
                      else if (dToday > dDueDate)
                      {
                          // Boundaries belong to the lower range: 30 days late adds to dOverDue30,
                          // 31 goes to dOverDue60, and 100 days late adds to dOverDue180.
                          if (iDateDifference <= 30)
                          {
                              dOverDue30 = dOverDue30 + objBillAdjustment.mBATDBaseCurrency;
                          }
                          else if ((iDateDifference > 30) && (iDateDifference <= 60))
                          {
                              dOverDue60 = dOverDue60 + objBillAdjustment.mBATDBaseCurrency;
                          }
                          else if ((iDateDifference > 60) && (iDateDifference <= 90))
                          {
                              dOverDue90 = dOverDue90 + objBillAdjustment.mBATDBaseCurrency;
                          }
                          else if ((iDateDifference > 90) && (iDateDifference <= 180))
                          {
                              dOverDue180 = dOverDue180 + objBillAdjustment.mBATDBaseCurrency;
                          }
                          else if (iDateDifference > 180)
                          {
                              dOverDueGreaterThan180 = dOverDueGreaterThan180 + objBillAdjustment.mBATDBaseCurrency;
                          }
                      }
                  }
              }
                // Totals are summed from the unrounded buckets, so a rounded total can differ
                // slightly from the sum of the rounded bucket values.
                decimal dOverDueTotal = dOverDue30 + dOverDue60 + dOverDue90 + dOverDue180 + dOverDueGreaterThan180;
                // dTotalAmount covers only bills not yet due; overdue amounts are counted only in
                // dOverDueTotal, so DueTotal excludes them.
                dTotalAmount = dDue30 + dDue60 + dDue90 + dDue180 + dDueGreaterThan180;
                ledgerAgewise.OverDueTotal = GetDecimalValueWithNoOfDecimal(dOverDueTotal);
                ledgerAgewise.OverDue30 = GetDecimalValueWithNoOfDecimal(dOverDue30);
                ledgerAgewise.OverDue60 = GetDecimalValueWithNoOfDecimal(dOverDue60);
                ledgerAgewise.OverDue90 = GetDecimalValueWithNoOfDecimal(dOverDue90);
                ledgerAgewise.OverDue180 = GetDecimalValueWithNoOfDecimal(dOverDue180);
                ledgerAgewise.OverDueGreaterThan180 = GetDecimalValueWithNoOfDecimal(dOverDueGreaterThan180);
                ledgerAgewise.Due30 = GetDecimalValueWithNoOfDecimal(dDue30);
                ledgerAgewise.Due60 = GetDecimalValueWithNoOfDecimal(dDue60);
                ledgerAgewise.Due90 = GetDecimalValueWithNoOfDecimal(dDue90);
                ledgerAgewise.Due180 = GetDecimalValueWithNoOfDecimal(dDue180);
                ledgerAgewise.DueGreaterThan180 = GetDecimalValueWithNoOfDecimal(dDueGreaterThan180);
                ledgerAgewise.DueTotal = GetDecimalValueWithNoOfDecimal(dTotalAmount);

            }
            catch (Exception)
            {
                // A bare throw rethrows the caught exception with its original stack trace;
                // nothing is handled here.
                throw;
                
            }
            // Reached only on success, with every bucket and both totals filled in.
            return ledgerAgewise;
            
        }
    }
}
