using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;
using System.Linq;
using System.Reflection;
using Focus.CoreTransaction.BL;
using Focus.CoreTransaction.DataStructs;
using Microsoft.Practices.EnterpriseLibrary.Data;
using Xunit;

namespace Focus.Tests.CoreTransactionBL
{
    // The day-end's consolidated posting: the tag rows go onto the posting line they match (no server needed),
    // and the voucher types read for it, over a database whose commands are only noted (and whose reads give
    // the rows set for the table they name).
    public class DayInDayOutTests
    {
        [Fact]
        public void TagRowsAttachOnlyToTheLineOfTheSameProductAccountTagsAndBatch()
        {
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
            Assert.Same(lstLines, lstResult);
            Assert.Equal(new[] { 5, 7 }, new[] { lstResult[0].arrIdNamePair[0].ID, lstResult[0].arrIdNamePair[1].ID });
            Assert.Equal(3, (int)lstResult[0].arrIdNamePair[1].Tag);
            Assert.Null(lstResult[1].arrIdNamePair);
        }

        [Fact]
        public void TypesAddedAfterTheReadOnesAreConsolidatedToo()
        {
            var objDb = new NotedDb();
            DataTable tblTypes = objDb.Answer("fPos_PosPreferenceVoucherType", "iVoucherType", "iPosVoucherId", "iConsolidatedVooucherId");
            tblTypes.Rows.Add(0, 3329, 9);
            for (int i = 1; i < 15; i++)
                tblTypes.Rows.Add(i, 3329, 0);
            Assert.True(With(objDb).PostConsolidateData(72, 1, 100, 1));
            // the first type and the types 19 and 20 added after the 15 read ones each read their masters
            Assert.Equal(3, objDb.Sql.Count(strSql => strSql.Contains("cCore_VoucherMasters")));
        }

        [Fact]
        public void KittingJoinStaysOnTheKittingType()
        {
            var objDb = new NotedDb();
            DataTable tblTypes = objDb.Answer("fPos_PosPreferenceVoucherType", "iVoucherType", "iPosVoucherId", "iConsolidatedVooucherId");
            tblTypes.Rows.Add((int)Vouchers.Kitting, 3329, 9);
            tblTypes.Rows.Add((int)Vouchers.Sales, 3330, 9);
            objDb.Answer("cCore_VoucherMasters", "iMasterType", "MasterName").Rows.Add(5, "mCore_Region");
            With(objDb).PostConsolidateData(72, 1, 100, 1);
            string[] arrSalesSql = objDb.Sql.Where(strSql => strSql.Contains("H.iVoucherType = 3330")).ToArray();
            Assert.Equal(2, arrSalesSql.Length);
            Assert.DoesNotContain(arrSalesSql, strSql => strSql.Contains("mPos_KittingHeader"));
        }

        private static DayInDayOut With(NotedDb objDb)
        {
            var objDayInDayOut = new DayInDayOut();
            typeof(DayInDayOut).GetField("m_Db", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(objDayInDayOut, new GenericDatabase("", objDb));
            return objDayInDayOut;
        }

        private sealed class NotedDb : DbProviderFactory
        {
            public readonly List<string> Sql = new List<string>();
            private readonly Dictionary<string, DataTable> m_dicRows = new Dictionary<string, DataTable>();
            // the rows a read gets when its text names the table; other reads get none, scalars get null
            public DataTable Answer(string strTable, params string[] arrColumns)
            {
                DataTable tblRows = new DataTable();
                foreach (string strColumn in arrColumns)
                    tblRows.Columns.Add(strColumn, strColumn[0] == 'i' ? typeof(int) : typeof(string));
                return m_dicRows[strTable] = tblRows;
            }
            public DataTable RowsFor(string strSql) { return m_dicRows.Where(p => strSql.Contains(p.Key)).Select(p => p.Value).FirstOrDefault() ?? new DataTable(); }
            public override DbCommand CreateCommand() { return new NotedCommand(this); }
            public override DbConnection CreateConnection() { return new NotedConnection(); }
        }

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
            public override int ExecuteNonQuery() { m_objDb.Sql.Add(CommandText); return 1; }
            public override object ExecuteScalar() { m_objDb.Sql.Add(CommandText); return null; }
            protected override DbDataReader ExecuteDbDataReader(CommandBehavior eBehavior) { m_objDb.Sql.Add(CommandText); return m_objDb.RowsFor(CommandText).CreateDataReader(); }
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
            protected override DbTransaction BeginDbTransaction(IsolationLevel eLevel) { throw new System.NotSupportedException(); }
            protected override DbCommand CreateDbCommand() { return new NotedCommand(new NotedDb()); }
        }
    }
}
