using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;
using DradeVel.BL;
using Microsoft.Practices.EnterpriseLibrary.Data;
using Xunit;

namespace Focus.Tests.DradeVelBL
{
    /// <summary>
    /// The GST year-end over a database whose commands are only noted; its reads give the rows
    /// set for the start of their text.
    /// </summary>
    public class GSTYearendTests
    {
        // Year 2 to year 3: the e-invoice view of year 2 whose year 3 copy is missing is made under
        // the year 3 name; the copy that exists, the views of other years and the preferences view
        // are left as they are.
        [Fact]
        public void EInvoiceViewsStepMakesTheMissingNextYearViews()
        {
            var objDb = new NotedDb();
            objDb.Answer("select * from cGST_Preferences", "iYearId", 2);
            objDb.Answer("select name from sys.objects", "name", "vGST_EInvoicePreferences", "vGST_EInvoice3328_2", "vGST_EInvoice5_2", "vGST_EInvoice5_3");
            objDb.Answer("sp_helptext 'vGST_EInvoicePreferences'", "Text", "CREATE VIEW vGST_EInvoicePreferences AS SELECT 1 iPref");
            objDb.Answer("sp_helptext 'vGST_EInvoice3328_2'", "Text", "CREATE VIEW vGST_EInvoice3328_2 AS SELECT * FROM tCore_Header_2");
            objDb.Answer("sp_helptext 'vGST_EInvoice5_2'", "Text", "CREATE VIEW vGST_EInvoice5_2 AS SELECT * FROM tCore_Header_2");
            objDb.Answer("sp_helptext 'vGST_EInvoice5_3'", "Text", "CREATE VIEW vGST_EInvoice5_3 AS SELECT * FROM tCore_Header_3");

            Assert.Equal("", GSTYearendDBCreation.Einvoice_Views_YearWise(new GenericDatabase("", objDb), 3, "020", 75, 2));
            Assert.Equal(new[] { "CREATE VIEW vGST_EInvoice3328_3 AS SELECT * FROM tCore_Header_3" }, objDb.Executed);
        }

        private sealed class NotedDb : DbProviderFactory
        {
            public readonly List<string> Executed = new List<string>();
            private readonly List<KeyValuePair<string, DataTable>> m_lstAnswers = new List<KeyValuePair<string, DataTable>>();
            public void Answer(string strStart, string strColumn, params object[] arrValues)
            {
                var dt = new DataTable();
                dt.Columns.Add(strColumn, arrValues[0].GetType());
                foreach (object objValue in arrValues)
                    dt.Rows.Add(objValue);
                m_lstAnswers.Add(new KeyValuePair<string, DataTable>(strStart, dt));
            }
            public DataTable Rows(string strSql)
            {
                foreach (var objAnswer in m_lstAnswers)
                    if (strSql.StartsWith(objAnswer.Key, StringComparison.Ordinal))
                        return objAnswer.Value;
                return new DataTable();
            }
            public override DbCommand CreateCommand() { return new NotedCommand(this); }
            public override DbConnection CreateConnection() { return new NotedConnection(); }
            public override DbDataAdapter CreateDataAdapter() { return new NotedAdapter(); }
        }

        private sealed class NotedAdapter : DbDataAdapter { }

        private sealed class NotedCommand : DbCommand
        {
            private readonly NotedDb m_objDb;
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
            public override int ExecuteNonQuery() { m_objDb.Executed.Add(CommandText); return 1; }
            public override object ExecuteScalar() { return null; }
            protected override DbDataReader ExecuteDbDataReader(CommandBehavior eBehavior) { return m_objDb.Rows(CommandText).CreateDataReader(); }
        }

        private sealed class NotedConnection : DbConnection
        {
            private ConnectionState m_eState = ConnectionState.Closed;
            public override string ConnectionString { get; set; }
            public override string Database => "";
            public override string DataSource => "";
            public override string ServerVersion => "";
            public override ConnectionState State => m_eState;
            public override void ChangeDatabase(string strDatabase) { }
            public override void Open() { m_eState = ConnectionState.Open; }
            public override void Close() { m_eState = ConnectionState.Closed; }
            protected override DbTransaction BeginDbTransaction(IsolationLevel eLevel) { throw new NotSupportedException(); }
            protected override DbCommand CreateDbCommand() { return new NotedCommand(new NotedDb()); }
        }
    }
}
