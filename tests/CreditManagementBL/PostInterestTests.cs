/*
 * Calls PostInterest's private static InterestAmount through reflection. The call takes a finance
 * term, a bill carrying only its due date, the posting date and the pending amount. The tests
 * check the pro-rata and flat calculation methods.
 */
using System.Reflection;
using Focus.Common.DataStructs;
using Focus.CreditManagement.BL;
using Focus.CreditManagement.DataStructs;
using Xunit;

namespace Focus.Tests.CreditManagementBL
{
    // The interest PostInterest charges on an overdue bill (no server needed).
    public class PostInterestTests
    {
        private static decimal Interest(FinanceTermsDetails objTerm, int iDue, int iPosting, decimal dPending)
        {
            MethodInfo m = typeof(PostInterest).GetMethod("InterestAmount", BindingFlags.NonPublic | BindingFlags.Static);
            PendingBills objBill = new PendingBills { DueDate = iDue };
            // The target is null because the method is static; the bill carries only DueDate.
            return (decimal)m.Invoke(null, new object[] { objTerm, objBill, iPosting, dPending, CalendarType.Gregorian });
        }

        [Fact]
        public void ProRataInterestRunsOverTheDaysPastDueOfTheAmountOwed()
        {
            // 45 days from 20 Jan to 6 Mar 2026; a credit balance is charged as its size.
            FinanceTermsDetails objTerm = new FinanceTermsDetails { InterestCalculationMethod = 2, IsPostInterest = true, InterestRate = 12, InterestPeriod = 30 };
            // Trace for method 2: the rate is 12 per 30-day period, and the bill is 45 days
            // overdue.
            int iDue = new Date(2026, 1, 20, CalendarType.Gregorian).Value;
            // 1000 × 12% × 45 / 30 = 180; the pending -1000 is charged on its size of 1000.
            Assert.Equal(180m, Interest(objTerm, iDue, new Date(2026, 3, 6, CalendarType.Gregorian).Value, -1000m));
        }

        [Fact]
        public void FlatInterestIsAShareOfTheAmountWhateverTheDays()
        {
            FinanceTermsDetails objTerm = new FinanceTermsDetails { InterestCalculationMethod = 1, InterestRate = 12.5m };
            int iDue = new Date(2026, 1, 20, CalendarType.Gregorian).Value;
            // Method 1 takes 12.5% of 1000 = 125; the same 45 days past due make no difference.
            Assert.Equal(125m, Interest(objTerm, iDue, new Date(2026, 3, 6, CalendarType.Gregorian).Value, 1000m));
        }
    }
}
