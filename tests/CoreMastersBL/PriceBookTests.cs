using Focus.CoreMasters.BL;
using Focus.CoreMasters.DataStructs;
using Xunit;

namespace Focus.Tests.CoreMastersBL
{
    // The price book's save with no server behind the company's database: the failure comes back
    // through the error pair, as its callers check it, and nothing is thrown.
    public class PriceBookTests
    {
        [Fact]
        public void SaveReportsAnUnreachableDatabaseThroughTheErrorPair()
        {
            int iErrorNo = 0;
            string strErrorMsg = string.Empty;
            PriceBookHeader objHeader = new PriceBookHeader { PriceBookName = "Retail", sAbbr = "", PBDetails = new[] { new PriceBookDetails { ProductId = 4, Val0 = 10m } } };
            new PriceBook().SavePriceBook(75, ref iErrorNo, ref strErrorMsg, objHeader, false);
            Assert.Equal(-1, iErrorNo);
            Assert.NotEqual(string.Empty, strErrorMsg);
            Assert.True(objHeader.PriceBookId <= 0);
        }
    }
}
