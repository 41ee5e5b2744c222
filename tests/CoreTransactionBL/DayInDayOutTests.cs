/*
 * Tests DayInDayOut's consolidated posting in two ways. FillConsolidatedData, reached by
 * reflection, is given posting lines and tag rows directly. PostConsolidateData runs over a
 * NotedDb handed in through With, and the tests then count and search the SQL that the noted
 * database records. In those tests, the voucher-type rows come from the
 * fPos_PosPreferenceVoucherType table set with Answer.
 */
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;
using Focus.CoreTransaction.BL;
using Focus.CoreTransaction.DataStructs;
using Xunit;

namespace Focus.Tests.CoreTransactionBL
{
    // The day-end's consolidated posting: the tag rows go onto the posting line they match (no server needed),
    // and the voucher types read for it, over a database whose commands are only noted (and whose reads give
    // the rows set for the table they name).
    public class DayInDayOutTests
    {
        [Fact]
        public void TagRowsAttachOnlyToTheLineOfTheSameProductAccountTagsAndBatch()
        {
            // The two lines match in every field except BatchNo, so the B1 tag rows must not reach
            // the B2 line.
            List<ConsolidatedPosting> lstLines = new List<ConsolidatedPosting>
            {
                new ConsolidatedPosting { Product = 4, Code = 10, BookNo = 20, InvTag = 1, BatchNo = "B1" },
                new ConsolidatedPosting { Product = 4, Code = 10, BookNo = 20, InvTag = 1, BatchNo = "B2" }
            };
            List<ConsolidatedPosting> lstTags = new List<ConsolidatedPosting>
            {
                new ConsolidatedPosting { Product = 4, Code = 10, BookNo = 20, InvTag = 1, BatchNo = "B1", TagId = 5, TagValue = 12 },
                new ConsolidatedPosting { Product = 4, Code = 10, BookNo = 20, InvTag = 1, BatchNo = "B1", TagId = 7, TagValue = 3 }
            };
            MethodInfo m = typeof(DayInDayOut).GetMethod("FillConsolidatedData", BindingFlags.NonPublic | BindingFlags.Instance);
            List<ConsolidatedPosting> lstResult = (List<ConsolidatedPosting>)m.Invoke(new DayInDayOut(), new object[] { lstLines, lstTags });
            // The lines are filled in place, and the same list instance is returned.
            Assert.Same(lstLines, lstResult);
            // Each matching tag row becomes one pair, in tag-row order: its TagId becomes the ID,
            // and its TagValue becomes the Tag.
            Assert.Equal(new[] { 5, 7 }, new[] { lstResult[0].arrIdNamePair[0].ID, lstResult[0].arrIdNamePair[1].ID });
            Assert.Equal(3, (int)lstResult[0].arrIdNamePair[1].Tag);
            // A line with no matching tag rows keeps a null array, not an empty one.
            Assert.Null(lstResult[1].arrIdNamePair);
        }

        [Fact]
        public void TypesAddedAfterTheReadOnesAreConsolidatedToo()
        {
            var objDb = new NotedDb();
            DataTable tblTypes = objDb.Answer("fPos_PosPreferenceVoucherType", "iVoucherType", "iPosVoucherId", "iConsolidatedVooucherId");
            // Fifteen types are read: type 0 with consolidated voucher 9, and types 1 to 14 with
            // 0.
            tblTypes.Rows.Add(0, 3329, 9);
            for (int i = 1; i < 15; i++)
                tblTypes.Rows.Add(i, 3329, 0);
            Assert.True(With(objDb).PostConsolidateData(72, 1, 100, 1));
            // the first type and the types 19 and 20 added after the 15 read ones each read their masters
            Assert.Equal(3, objDb.Sql.Count(strSql => strSql.Contains("cCore_VoucherMasters")));
        }

        [Fact]
        public void KittingJoinStaysOnTheKittingType()
        {
            var objDb = new NotedDb();
            DataTable tblTypes = objDb.Answer("fPos_PosPreferenceVoucherType", "iVoucherType", "iPosVoucherId", "iConsolidatedVooucherId");
            // Kitting and Sales share consolidated voucher 9, and the single master row (type 5,
            // mCore_Region) gives each voucher type a master to read.
            tblTypes.Rows.Add((int)Vouchers.Kitting, 3329, 9);
            tblTypes.Rows.Add((int)Vouchers.Sales, 3330, 9);
            objDb.Answer("cCore_VoucherMasters", "iMasterType", "MasterName").Rows.Add(5, "mCore_Region");
            With(objDb).PostConsolidateData(72, 1, 100, 1);
            // The Sales statements are found by their 3330 voucher-type filter, and exactly two
            // are issued.
            string[] arrSalesSql = objDb.Sql.Where(strSql => strSql.Contains("H.iVoucherType = 3330")).ToArray();
            Assert.Equal(2, arrSalesSql.Length);
            Assert.DoesNotContain(arrSalesSql, strSql => strSql.Contains("mPos_KittingHeader"));
        }

        /// <summary>
        /// Gives a new DayInDayOut the noted database through its m_Db field, so its statements are
        /// recorded and not run.
        /// </summary>
        private static DayInDayOut With(NotedDb objDb)
        {
            return objDb.Into(new DayInDayOut(), "m_Db");
        }
    }
}
