// Replacement for Enterprise Library Data's SqlDatabase: a Database over System.Data.SqlClient.
using System.Data.SqlClient;

namespace Microsoft.Practices.EnterpriseLibrary.Data.Sql
{
    public class SqlDatabase : Database
    {
        public SqlDatabase(string connectionString)
            : base(connectionString, SqlClientFactory.Instance)
        {
        }

        /// <summary>
        /// SQL Server parameters carry the '@' prefix; a name given without it gets it.
        /// </summary>
        public override string BuildParameterName(string name)
        {
            if (name != null && name.Length > 0 && name[0] != '@')
                return "@" + name;
            return name;
        }
    }
}
