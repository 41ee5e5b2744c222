/*
 * Checks two query builders of COptionbase without a database. JoiningTables chains its tables
 * with LEFT JOINs on the shared master id. GetTableViewValues must return null for an option
 * request whose table, filter or extra filter carries a statement separator, a comment marker or a
 * subquery.
 */
using Focus.Common.BL;
using Focus.Common.DataStructs;
using Xunit;

namespace Focus.Tests.CommonBL
{
    // No SQL Server runs here: the option lists are followed up to their query text.
    public class OptionbaseTests
    {
        [Fact]
        public void JoiningTablesJoinsEachFurtherTableToTheFirstOnItsMasterId()
        {
            // The first table is the base, and each further table joins back to it on
            // pkn_iMasterId; the expected text keeps its doubled spaces and its trailing space
            // exactly.
            Assert.Equal("mCore_Product  LEFT JOIN mCore_Product_Props  ON  (mCore_Product_Props.pkn_iMasterId = mCore_Product.pkn_iMasterId) ",
                new COptionbase().JoiningTables(new[] { "mCore_Product", "mCore_Product_Props" }));
        }

        [Theory]
        [InlineData("vCore_Units; drop table mCore_Product", null, null)]
        [InlineData("vCore_Units", "iStatus <> 5 --", null)]
        [InlineData("vCore_Units", null, "and 1=1 /* x */")]
        [InlineData("vCore_Units", "iMasterId in (select 1); exec xp_cmdshell 'dir'", null)]
        [InlineData("vCore_Units", "iStatus = 0 or 1 = (delete from mCore_Product)", null)]
        public void TableViewListRefusesInjectedQueryPiecesBeforeReachingTheDatabase(string strTable, string strFilter, string strExtra)
        {
            // Each row puts one suspect piece into exactly one of the three fields and leaves the
            // others plain or null, so a null result can only come from that field.
            OptionValues optVals = new OptionValues { TableView = strTable, FilterCondition = strFilter, ExtraFilter = strExtra };
            // The refusal is a null result and not an exception, so callers of GetTableViewValues
            // must check for null.
            Assert.Null(new COptionbase().GetTableViewValues(optVals, 72));
        }
    }
}
