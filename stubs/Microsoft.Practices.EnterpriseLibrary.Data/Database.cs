// Replacement for Enterprise Library Data's Database: the members this program calls, over ADO.NET.
using System;
using System.Data;
using System.Data.Common;

namespace Microsoft.Practices.EnterpriseLibrary.Data
{
    /// <summary>
    /// A database reached through a provider factory and a connection string. A call without a
    /// transaction opens its own connection and closes it when done (a reader closes it when the
    /// reader is closed); a call with a transaction runs on the transaction's connection.
    /// </summary>
    public abstract class Database
    {
        private readonly string m_strConnectionString;
        private readonly DbProviderFactory m_objFactory;

        /// <summary>
        /// The arguments are not checked, unlike Enterprise Library, which throws on an empty
        /// connection string or a null factory; here a bad value fails only when a connection or
        /// command is made from it.
        /// </summary>
        protected Database(string connectionString, DbProviderFactory dbProviderFactory)
        {
            m_strConnectionString = connectionString;
            m_objFactory = dbProviderFactory;
        }

        public string ConnectionString
        {
            get { return m_strConnectionString; }
        }

        public DbProviderFactory DbProviderFactory
        {
            get { return m_objFactory; }
        }

        /// <summary>
        /// A new, closed connection to this database.
        /// </summary>
        public virtual DbConnection CreateConnection()
        {
            DbConnection objConnection = m_objFactory.CreateConnection();
            objConnection.ConnectionString = m_strConnectionString;
            return objConnection;
        }

        #region Commands
        /// <summary>
        /// Takes any text, unlike Enterprise Library, which throws ArgumentException for a null or
        /// empty query; the same holds for GetStoredProcCommand.
        /// </summary>
        public DbCommand GetSqlStringCommand(string query)
        {
            return CreateCommand(CommandType.Text, query);
        }

        public DbCommand GetStoredProcCommand(string storedProcedureName)
        {
            return CreateCommand(CommandType.StoredProcedure, storedProcedureName);
        }

        private DbCommand CreateCommand(CommandType commandType, string commandText)
        {
            DbCommand objCommand = m_objFactory.CreateCommand();
            objCommand.CommandType = commandType;
            objCommand.CommandText = commandText;
            return objCommand;
        }
        #endregion

        #region Parameters
        /// <summary>
        /// The name a parameter carries in a command. The generic database keeps it as given.
        /// </summary>
        public virtual string BuildParameterName(string name)
        {
            return name;
        }

        public void AddInParameter(DbCommand command, string name, DbType dbType)
        {
            AddParameter(command, name, dbType, ParameterDirection.Input, string.Empty, DataRowVersion.Default, null);
        }

        public void AddInParameter(DbCommand command, string name, DbType dbType, object value)
        {
            AddParameter(command, name, dbType, ParameterDirection.Input, string.Empty, DataRowVersion.Default, value);
        }

        public void AddOutParameter(DbCommand command, string name, DbType dbType, int size)
        {
            AddParameter(command, name, dbType, size, ParameterDirection.Output, true, 0, 0, string.Empty, DataRowVersion.Default, DBNull.Value);
        }

        public void AddParameter(DbCommand command, string name, DbType dbType, ParameterDirection direction, string sourceColumn, DataRowVersion sourceVersion, object value)
        {
            AddParameter(command, name, dbType, 0, direction, false, 0, 0, sourceColumn, sourceVersion, value);
        }

        public virtual void AddParameter(DbCommand command, string name, DbType dbType, int size, ParameterDirection direction, bool nullable, byte precision, byte scale, string sourceColumn, DataRowVersion sourceVersion, object value)
        {
            DbParameter objParameter = command.CreateParameter();
            objParameter.ParameterName = BuildParameterName(name);
            objParameter.DbType = dbType;
            objParameter.Size = size;
            objParameter.Direction = direction;
            objParameter.IsNullable = nullable;
            IDbDataParameter objDataParameter = objParameter;
            objDataParameter.Precision = precision;
            objDataParameter.Scale = scale;
            objParameter.SourceColumn = sourceColumn;
            objParameter.SourceVersion = sourceVersion;
            // A null value goes to the server as NULL.
            objParameter.Value = value ?? DBNull.Value;
            command.Parameters.Add(objParameter);
        }

        public object GetParameterValue(DbCommand command, string name)
        {
            return command.Parameters[BuildParameterName(name)].Value;
        }

        public void SetParameterValue(DbCommand command, string parameterName, object value)
        {
            command.Parameters[BuildParameterName(parameterName)].Value = value ?? DBNull.Value;
        }
        #endregion

        #region Execution
        public object ExecuteScalar(DbCommand command)
        {
            using (DbConnection objConnection = OpenConnection(command))
            {
                return command.ExecuteScalar();
            }
        }

        public object ExecuteScalar(DbCommand command, DbTransaction transaction)
        {
            PrepareCommand(command, transaction);
            return command.ExecuteScalar();
        }

        public object ExecuteScalar(CommandType commandType, string commandText)
        {
            using (DbCommand objCommand = CreateCommand(commandType, commandText))
            {
                return ExecuteScalar(objCommand);
            }
        }

        public object ExecuteScalar(DbTransaction transaction, CommandType commandType, string commandText)
        {
            using (DbCommand objCommand = CreateCommand(commandType, commandText))
            {
                return ExecuteScalar(objCommand, transaction);
            }
        }

        public int ExecuteNonQuery(DbCommand command)
        {
            using (DbConnection objConnection = OpenConnection(command))
            {
                return command.ExecuteNonQuery();
            }
        }

        public int ExecuteNonQuery(DbCommand command, DbTransaction transaction)
        {
            PrepareCommand(command, transaction);
            return command.ExecuteNonQuery();
        }

        public int ExecuteNonQuery(CommandType commandType, string commandText)
        {
            using (DbCommand objCommand = CreateCommand(commandType, commandText))
            {
                return ExecuteNonQuery(objCommand);
            }
        }

        public int ExecuteNonQuery(DbTransaction transaction, CommandType commandType, string commandText)
        {
            using (DbCommand objCommand = CreateCommand(commandType, commandText))
            {
                return ExecuteNonQuery(objCommand, transaction);
            }
        }

        /// <summary>
        /// The reader holds its own connection and closes it when the reader is closed.
        /// </summary>
        public IDataReader ExecuteReader(DbCommand command)
        {
            DbConnection objConnection = OpenConnection(command);
            try
            {
                return command.ExecuteReader(CommandBehavior.CloseConnection);
            }
            catch
            {
                objConnection.Close();
                throw;
            }
        }

        /// <summary>
        /// A command held as IDbCommand (one this database made): read as ExecuteReader(DbCommand).
        /// </summary>
        public IDataReader ExecuteReader(IDbCommand command)
        {
            return ExecuteReader((DbCommand)command);
        }

        public IDataReader ExecuteReader(DbCommand command, DbTransaction transaction)
        {
            PrepareCommand(command, transaction);
            return command.ExecuteReader();
        }

        public IDataReader ExecuteReader(CommandType commandType, string commandText)
        {
            return ExecuteReader(CreateCommand(commandType, commandText));
        }

        public IDataReader ExecuteReader(DbTransaction transaction, CommandType commandType, string commandText)
        {
            return ExecuteReader(CreateCommand(commandType, commandText), transaction);
        }

        public DataSet ExecuteDataSet(DbCommand command)
        {
            DataSet objDataSet = new DataSet();
            objDataSet.Locale = System.Globalization.CultureInfo.InvariantCulture;
            LoadDataSet(command, objDataSet, "Table");
            return objDataSet;
        }

        public DataSet ExecuteDataSet(CommandType commandType, string commandText)
        {
            using (DbCommand objCommand = CreateCommand(commandType, commandText))
            {
                return ExecuteDataSet(objCommand);
            }
        }

        public void LoadDataSet(DbCommand command, DataSet dataSet, string tableName)
        {
            LoadDataSet(command, dataSet, new string[] { tableName });
        }

        /// <summary>
        /// Fills one table of the data set per result set of the command, named in order by
        /// tableNames.
        /// </summary>
        public void LoadDataSet(DbCommand command, DataSet dataSet, string[] tableNames)
        {
            using (DbConnection objConnection = OpenConnection(command))
            using (DbDataAdapter objAdapter = m_objFactory.CreateDataAdapter())
            {
                objAdapter.SelectCommand = command;
                // tableNames is not checked: an empty array adds no mapping, so the results land
                // in tables named Table, Table1 and so on, and a null array throws
                // NullReferenceException, where Enterprise Library throws ArgumentException for a
                // null or empty array or name.
                for (int i = 0; i < tableNames.Length; i++)
                {
                    // The adapter names the result sets Table, Table1, Table2, ...
                    objAdapter.TableMappings.Add(i == 0 ? "Table" : "Table" + i, tableNames[i]);
                }
                objAdapter.Fill(dataSet);
            }
        }
        #endregion

        /// <summary>
        /// Opens a new connection and hands it to the command; the caller closes it.
        /// </summary>
        private DbConnection OpenConnection(DbCommand command)
        {
            // Always a fresh connection, even under an ambient TransactionScope, where Enterprise
            // Library shares one connection among the calls made in that transaction.
            DbConnection objConnection = CreateConnection();
            objConnection.Open();
            command.Connection = objConnection;
            return objConnection;
        }

        private static void PrepareCommand(DbCommand command, DbTransaction transaction)
        {
            command.Connection = transaction.Connection;
            command.Transaction = transaction;
        }
    }
}
