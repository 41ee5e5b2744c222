/*
 * Exercises static rules that need no database: the posting dates and amount split of a recurring
 * journal, voucher checks before posting, and the credit-limit excess. It also covers the XML save
 * and load of a filter and the next number in a voucher series. Dates here are packed by D, not by
 * Date.DateToInt, and the schedule returns them in that packed form.
 */
using System.Linq;
using Focus.Common.DataStructs;
using Focus.CreditManagement.BL;
using Focus.Transactions.BL;
using Focus.Transactions.DataStructs;
using Xunit;

namespace Focus.Tests.Transactions
{
    // Rules of recurring journals (amortisation schedules) and of posting vouchers that need no server.
    public class RecurringJournalTests
    {
        /// <summary>
        /// Packs year, month and day into one int. For example, D(2027, 1, 31) is 2027 &lt;&lt; 16
        /// = 132841472, plus 1 &lt;&lt; 8 = 256, plus 31, giving 132841759. Packed dates therefore
        /// sort in date order.
        /// </summary>
        private static int D(int y, int m, int d) { return (y << 16) | (m << 8) | d; }

        [Fact]
        public void MonthlyScheduleKeepsTheDayOrTheMonthsLastDay()
        {
            var lst = RecurringJournal.GetPostingDates(D(2027, 1, 31), D(2027, 5, 31), RecurringJournal.FREQ_MONTHLY, 1);
            // A day past a month's end drops to that month's last day (28 February, 30 April).
            // Later months return to the 31st, so the shortened day is not carried forward. The
            // end date itself is included.
            Assert.Equal(new[] { D(2027, 1, 31), D(2027, 2, 28), D(2027, 3, 31), D(2027, 4, 30), D(2027, 5, 31) }, lst);
        }

        [Fact]
        public void ScheduleStepsAndStopsAtTheEnd()
        {
            // Interval 2 on the weekly step gives 14 days; the next date, 12 February, is past the
            // end and is not listed.
            Assert.Equal(new[] { D(2027, 1, 1), D(2027, 1, 15), D(2027, 1, 29) }, RecurringJournal.GetPostingDates(D(2027, 1, 1), D(2027, 2, 11), RecurringJournal.FREQ_WEEKLY, 2));
            // An end before the start yields an empty list.
            Assert.Empty(RecurringJournal.GetPostingDates(D(2027, 3, 1), D(2027, 2, 1), RecurringJournal.FREQ_DAILY, 1));
        }

        [Fact]
        public void SpreadPartsAddUpToTheAmount()
        {
            decimal[] arr = RecurringJournal.SpreadAmount(100m, 3, 2);
            // 100 / 3 rounded to 2 places is 33.33, and the last part takes the remainder, 100 -
            // 66.66 = 33.34, so the parts add to exactly 100.
            Assert.Equal(new[] { 33.33m, 33.33m, 33.34m }, arr);
            // With true, the second value is a percentage: 25 % of 49.4 is 12.35. With false, it
            // is returned as the amount.
            Assert.Equal(12.35m, RecurringJournal.LineAmount(49.4m, 25m, true));
            Assert.Equal(25m, RecurringJournal.LineAmount(49.4m, 25m, false));
        }

        [Fact]
        public void VoucherWithoutRowsOrAccountsIsRefusedBeforeTheDatabase()
        {
            string strError = "";
            var objTrans = new Transaction();
            objTrans.Header.VoucherType = 1281;
            objTrans.Header.Date = D(2027, 4, 1);
            // The result's Posted flag is false, and the reason comes back through strError.
            Assert.False(new Focus.Transactions.BL.Transactions().PostVoucher(objTrans, 0, 0, 1, ref strError).Posted);
            Assert.Contains("no rows", strError);
            objTrans.BodyData = new[] { new TransBody { Book = 5 } };
            // A row with a book but no accounts is named by its one-based position.
            Assert.Contains("Row 1", Focus.Transactions.BL.Transactions.ValidateVoucher(objTrans));
        }

        [Fact]
        public void CreditLimitIsExceededOnlyByTheAmountPastWhatIsLeft()
        {
            Assert.Equal(0m, Focus.Transactions.BL.Transactions.CreditOver(500m, 500m));
            Assert.Equal(150m, Focus.Transactions.BL.Transactions.CreditOver(350m, 500m));
            // The first value is what is left of the limit. 500 left covers 500, 350 left leaves
            // 150 over, and a negative zero counts as nothing left, so all 500 is over.
            Assert.Equal(500m, Focus.Transactions.BL.Transactions.CreditOver(-0m, 500m));
        }

        [Fact]
        public void SavedFilterFileReadsBackAndAMissingOneGivesTheError()
        {
            var objSync = new Focus.Synchronization.DataStructs.SyncCommon();
            string strPath = System.IO.Path.GetTempFileName(), strError = "";
            Assert.True(objSync.WriteToXML(new IdNamePair(7, "Bank"), strPath, ref strError));
            // The file written by WriteToXML reads back to an IdNamePair with the same name.
            Assert.Equal("Bank", objSync.XMLDeserializer<IdNamePair>(strPath, ref strError).Name);
            // A missing file gives null and fills strError instead of throwing.
            Assert.Null(objSync.XMLDeserializer<IdNamePair>(strPath + ".none", ref strError));
            Assert.NotEmpty(strError);
        }

        [Fact]
        public void NextVoucherNumberFollowsTheSeriesStem()
        {
            var objSeries = new Focus.TranSettings.DataStructs.SeriesValues { TagValues = new[] { new IdNamePair(0, "RCM-M-"), new IdNamePair(7, "3") } };
            string strPrefix = Focus.Transactions.BL.Transactions.SeriesPrefix(objSeries);
            // The expected "RCM-M-10" shows the stem is only "RCM-M-" and the highest number after
            // it is 9. "RCM-M-x" has no number and "12" lacks the stem, so neither counts.
            Assert.Equal("RCM-M-10", Focus.Transactions.BL.Transactions.NextNumber(strPrefix, new[] { "RCM-M-9", "RCM-M-x", "12", "rcm-m-2" }));
            // An empty stem with no existing numbers starts the series at 1.
            Assert.Equal("1", Focus.Transactions.BL.Transactions.NextNumber("", new string[0]));
        }
    }
}
