/*
 * Checks the SQL dialect translators. FDataLayer takes its syntax layer from configuration, which
 * is SQL Server in the shipped config, and passes each SQL_ helper on to that layer. The MySQL,
 * Oracle and SQL Server singletons each write the same function in their own database's syntax.
 */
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
            // The static FDataLayer helpers below depend on this choice, which is why their
            // expected text is SQL Server's.
            Assert.IsType<SqlServerSyntax>(FDataLayer.GetSyntaxLayer());
            Assert.Equal("isnull(a,0)", FDataLayer.SQL_ISNULL("a", "0"));
            Assert.Equal("len(x)", FDataLayer.SQL_LEN("x"));
            // The arguments are a start position of 2 and a length of 3, written as given.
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
            // SQL_CONCAT quotes both arguments as string literals and joins them with +.
            Assert.Equal("'a'+'b'", SqlServerSyntax.Instance.SQL_CONCAT("a", "b"));
        }

        [Fact]
        public void SpacesAreJoinedToTheExpression()
        {
            // SQL Server appends the spaces with + space(n).
            Assert.Equal("x+space(3)", FDataLayer.SQL_SPACE("x", "3"));
            // MySQL wraps both in CONCAT, and Oracle uses RPAD with a space as the padding
            // character.
            Assert.Equal("CONCAT(x, SPACE(3))", MySqlSyntax.Instance.SQL_SPACE("x", "3"));
            Assert.Equal("RPAD(x,3,' ')", OracleSyntax.Instance.SQL_SPACE("x", "3"));
        }

        [Fact]
        public void RowNumberWithoutPartitionOrdersOnly()
        {
            // A null partition leaves only the ORDER BY, with the space after "OVER (" kept in
            // every dialect.
            Assert.Equal("ROW_NUMBER() OVER ( ORDER BY x)", SqlServerSyntax.Instance.SQL_ROW_NUMBER("x", null));
            Assert.Equal("ROW_NUMBER() OVER ( ORDER BY x)", MySqlSyntax.Instance.SQL_ROW_NUMBER("x", null));
            Assert.Equal("ROW_NUMBER() OVER ( ORDER BY x)", OracleSyntax.Instance.SQL_ROW_NUMBER("x", null));
        }

        [Fact]
        public void OracleUsesFunctionsItHas()
        {
            // The argument is not used in Oracle's random expression.
            Assert.Equal("DBMS_RANDOM.VALUE", OracleSyntax.Instance.SQL_RAND(""));
            // ACOS(-1) is pi, so this is x × pi / 180, and the next line is its inverse.
            Assert.Equal("((x)*ACOS(-1)/180)", OracleSyntax.Instance.SQL_RADIANS("x"));
            Assert.Equal("((x)*180/ACOS(-1))", OracleSyntax.Instance.SQL_DEGREES("x"));
            // Bitwise OR is built from addition: a + b - (a AND b), so 5 OR 3 gives 5 + 3 - 1 = 7.
            Assert.Equal("((a) + (b) - BITAND(a, b))", OracleSyntax.Instance.SQL_BITOR("a", "b"));
        }
    }
}
