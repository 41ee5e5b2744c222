using Focus.DataLayer;
using MySqlSL;
using OracleSL;
using SqlServerSL;
using Xunit;

namespace Focus.Tests.DataLayer
{
    public class SyntaxLayerTests
    {
        [Fact]
        public void FDataLayerTranslatesThroughTheShippedSqlServerConfig()
        {
            Assert.IsType<SqlServerSyntax>(FDataLayer.GetSyntaxLayer());
            Assert.Equal("isnull(a,0)", FDataLayer.SQL_ISNULL("a", "0"));
            Assert.Equal("len(x)", FDataLayer.SQL_LEN("x"));
            Assert.Equal("SUBSTRING(x, 2, 3)", FDataLayer.SQL_SUBSTR("x", 2, 3));
        }

        [Fact]
        public void EachDatabaseHasItsOwnTranslation()
        {
            Assert.Equal("IFNULL(a,0)", MySqlSyntax.Instance.SQL_ISNULL("a", "0"));
            Assert.Equal("NVL(a,0)", OracleSyntax.Instance.SQL_ISNULL("a", "0"));
            Assert.Equal("LENGTH(x)", MySqlSyntax.Instance.SQL_LEN("x"));
            Assert.Equal("LENGTH(x)", OracleSyntax.Instance.SQL_LEN("x"));
            Assert.Equal("SUBSTR(x, 2, 3)", OracleSyntax.Instance.SQL_SUBSTR("x", 2, 3));
            Assert.Equal("SUBSTRING(x, 2, 3)", MySqlSyntax.Instance.SQL_SUBSTR("x", 2, 3));
            Assert.Equal("'a'+'b'", SqlServerSyntax.Instance.SQL_CONCAT("a", "b"));
        }
    }
}
