/*
 * Calls DayInDayOut's private FillConsolidatedData through reflection. It takes the posting lines
 * and the tag rows and hangs each tag row on the line with the same Product, Code, BookNo, InvTag
 * and BatchNo. It returns the same list it was given.
 */
using System.Collections.Generic;
using System.Reflection;
using Focus.CoreTransaction.BL;
using Focus.CoreTransaction.DataStructs;
using Xunit;

namespace Focus.Tests.CoreTransactionBL
{
    // The day-end's consolidated posting: the tag rows go onto the posting line they match (no server needed).
    public class DayInDayOutTests
    {
        [Fact]
        public void TagRowsAttachOnlyToTheLineOfTheSameProductAccountTagsAndBatch()
        {
            // The two lines differ only in BatchNo, so the batch must take part in the match.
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
            // The returned list is the input instance, so the lines are changed in place.
            Assert.Same(lstLines, lstResult);
            // The tag rows are attached in input order as pairs whose ID is the TagId: 5, then 7.
            Assert.Equal(new[] { 5, 7 }, new[] { lstResult[0].arrIdNamePair[0].ID, lstResult[0].arrIdNamePair[1].ID });
            // The pair's Tag holds the row's TagValue, here 3.
            Assert.Equal(3, (int)lstResult[0].arrIdNamePair[1].Tag);
            // A line with no matching tag rows keeps a null array, not an empty one.
            Assert.Null(lstResult[1].arrIdNamePair);
        }
    }
}
