/*
 * Lets code that works through an Enterprise Library GenericDatabase run with no server. Into
 * wraps this factory in a GenericDatabase and puts it into a private field, and the connections,
 * commands and transactions made through the factory lead back to this object. Each executed
 * command's text is added to Sql in order, so a test checks the last entries. Scalars are answered
 * by the Scalar delegate and reads by the tables registered with Answer, which must be set up
 * before the code under test reads.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;
using System.Linq;
using System.Reflection;
using Microsoft.Practices.EnterpriseLibrary.Data;

namespace Focus.Tests
{
    /// <summary>
    /// A database whose commands are only noted: a scalar gives what Scalar answers for the
    /// command's text and a read gives the rows set by Answer for a text it contains (none
    /// otherwise).
    /// </summary>
    internal sealed class NotedDb : DbProviderFactory
    {
        /// <summary>
        /// Nothing here clears this list, so a test that runs several statements counts back from
        /// the end, with Count - 2 for the statement before the last.
        /// </summary>
        public readonly List<string> Sql = new List<string>();
        /// <summary>
        /// By default every scalar gives null; a test replaces the delegate to answer chosen
        /// statements.
        /// </summary>
        public Func<string, object> Scalar = strSql => null;
        /// <summary>
        /// A list of pairs, not a dictionary, keeps the order of registration, and RowsFor relies
        /// on that order when several keys match.
        /// </summary>
        private readonly List<KeyValuePair<string, DataTable>> m_lstAnswers = new List<KeyValuePair<string, DataTable>>();

        /// <summary>The rows that a read whose text contains strText gets; columns i… are int, b… bool, d… double, others text.</summary>
        public DataTable Answer(string strText, params string[] arrColumns)
        {
            DataTable tblRows = new DataTable();
            foreach (string strColumn in arrColumns)
                tblRows.Columns.Add(strColumn, strColumn[0] == 'i' ? typeof(int) : strColumn[0] == 'b' ? typeof(bool) : strColumn[0] == 'd' ? typeof(double) : typeof(string));
            m_lstAnswers.Add(new KeyValuePair<string, DataTable>(strText, tblRows));
            return tblRows;
        }

        private DataTable RowsFor(string strSql)
        {
            // A key matches when it is a substring of the command text, and the earliest
            // registered match wins. With no match, an empty table with no columns comes back, so
            // the read yields no rows instead of failing.
            return m_lstAnswers.Where(p => strSql.Contains(p.Key)).Select(p => p.Value).FirstOrDefault() ?? new DataTable();
        }

        public override DbCommand CreateCommand() { return new NotedCommand(this); }
        public override DbConnection CreateConnection() { return new NotedConnection(this); }
        public override DbDataAdapter CreateDataAdapter() { return new NotedAdapter(); }

        /// <summary>Puts this database into the given private field of the object.</summary>
        public T Into<T>(T objTarget, string strField)
        {
            // GetField looks only at T's own declared fields, so the field must be declared on T
            // and not on a base class.
            typeof(T).GetField(strField, BindingFlags.NonPublic | BindingFlags.Instance).SetValue(objTarget, new GenericDatabase("", this));
            return objTarget;
        }

        /// <summary>
        /// For code whose transaction field a test sets directly, as with m_Trans; commands run
        /// under it are still noted in Sql.
        /// </summary>
        public DbTransaction Transaction() { return new NotedTransaction(new NotedConnection(this)); }

        private sealed class NotedAdapter : DbDataAdapter { }

        private sealed class NotedCommand : DbCommand
        {
            private readonly NotedDb m_objDb;
            /// <summary>
            /// Borrows a SqlCommand's parameter collection so that SqlParameter objects, which
            /// CreateDbParameter also returns, can be added.
            /// </summary>
            private readonly DbParameterCollection m_colParameters = new SqlCommand().Parameters;
            public NotedCommand(NotedDb objDb) { m_objDb = objDb; }
            public override string CommandText { get; set; }
            public override int CommandTimeout { get; set; }
            public override CommandType CommandType { get; set; }
            public override UpdateRowSource UpdatedRowSource { get; set; }
            public override bool DesignTimeVisible { get; set; }
            protected override DbConnection DbConnection { get; set; }
            protected override DbTransaction DbTransaction { get; set; }
            protected override DbParameterCollection DbParameterCollection => m_colParameters;
            public override void Cancel() { }
            public override void Prepare() { }
            protected override DbParameter CreateDbParameter() { return new SqlParameter(); }
            /// <summary>
            /// Reports one affected row, so code that checks the count sees a success.
            /// </summary>
            public override int ExecuteNonQuery() { m_objDb.Sql.Add(CommandText); return 1; }
            public override object ExecuteScalar() { m_objDb.Sql.Add(CommandText); return m_objDb.Scalar(CommandText); }
            protected override DbDataReader ExecuteDbDataReader(CommandBehavior eBehavior)
            {
                m_objDb.Sql.Add(CommandText);
                // Each read of a matching text gets a reader over the same registered table.
                return m_objDb.RowsFor(CommandText).CreateDataReader();
            }
        }

        private sealed class NotedConnection : DbConnection
        {
            private readonly NotedDb m_objDb;
            private ConnectionState m_eState = ConnectionState.Closed;
            public NotedConnection(NotedDb objDb) { m_objDb = objDb; }
            public override string ConnectionString { get; set; }
            public override string Database => "";
            public override string DataSource => "";
            public override string ServerVersion => "";
            public override ConnectionState State => m_eState;
            public override void ChangeDatabase(string strDatabase) { }
            /// <summary>
            /// Only the state changes; the connection string is never read.
            /// </summary>
            public override void Open() { m_eState = ConnectionState.Open; }
            public override void Close() { m_eState = ConnectionState.Closed; }
            /// <summary>
            /// Commit and Rollback do nothing, so statements stay in Sql even after a rollback.
            /// </summary>
            protected override DbTransaction BeginDbTransaction(IsolationLevel eLevel) { return new NotedTransaction(this); }
            protected override DbCommand CreateDbCommand() { return new NotedCommand(m_objDb); }
        }

        private sealed class NotedTransaction : DbTransaction
        {
            private readonly DbConnection m_objConnection;
            public NotedTransaction(DbConnection objConnection) { m_objConnection = objConnection; }
            protected override DbConnection DbConnection => m_objConnection;
            public override IsolationLevel IsolationLevel => IsolationLevel.ReadCommitted;
            public override void Commit() { }
            public override void Rollback() { }
        }
    }
}
