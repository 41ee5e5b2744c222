/*
 * Checks how company ids map to databases. Each test builds the connection for an id and reads
 * back its server and catalog: every year of a company shares one catalog, and negative ids open
 * fixed catalogs.
 */
using System.Data.SqlClient;
using Focus.DatabaseFactory;
using Xunit;

namespace Focus.Tests.DatabaseFactory
{
    public class DatabaseWrapperTests
    {
        /// <summary>
        /// Parses the connection string GetDatabase returns, so a test can compare DataSource and
        /// InitialCatalog separately; the other two arguments are always -1 and false here.
        /// </summary>
        private static SqlConnectionStringBuilder Connection(int iCompanyId)
        {
            return new SqlConnectionStringBuilder(DatabaseWrapper.GetDatabase(iCompanyId, -1, false).ConnectionString);
        }

        [Fact]
        public void EveryYearOfACompanyOpensTheCompanyDatabaseOnTheConfiguredServer()
        {
            // Company "020" (id 72) in year 3 is "023" (id 75).
            Assert.Equal("localhost", Connection(75).DataSource);
            Assert.Equal("Focus8020", Connection(75).InitialCatalog);
            // Expecting one catalog for both ids ties a year to its base company. GetDataBaseName
            // and GetCompanyCode must agree with the connection built for the year id.
            Assert.Equal("Focus8020", Connection(72).InitialCatalog);
            Assert.Equal("Focus8020", DatabaseWrapper.GetDataBaseName(75));
            Assert.Equal("020", DatabaseWrapper.GetCompanyCode(75));
        }

        [Theory]
        [InlineData(-2, "Focus8ERP")]
        [InlineData(-1, "master")]
        [InlineData(-1381, "Focus512D")]
        public void NegativeIdsOpenTheProgramServerAndOlderDatabases(int iCompanyId, string strDatabase)
        {
            Assert.Equal(strDatabase, Connection(iCompanyId).InitialCatalog);
        }
    }
}
