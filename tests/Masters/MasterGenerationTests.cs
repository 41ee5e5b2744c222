using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;
using System.Linq;
using System.Reflection;
using Focus.Masters.BL;
using Focus.Masters.DataStructs;
using Microsoft.Practices.EnterpriseLibrary.Data;
using Xunit;

namespace Focus.Tests.Masters
{
    /// <summary>
    /// A master's external module hook (an add-in's "Class.Method" called on save): an add-in
    /// that can't be called makes the hook report false instead of failing the save. The quick
    /// create fields, the view conditions and the product modifiers, over a database whose
    /// commands are only noted (and whose reads give the rows set for them).
    /// </summary>
    public class MasterGenerationTests
    {
        [Fact]
        public void ExternalModuleThatCannotBeCalledReportsFalse()
        {
            var objMasterGeneration = new MasterGeneration();
            Assert.False(objMasterGeneration.DynamicDllFunctionInvoke("NoSuchAddIn.dll", "Hooks.OnSave", 2, 5));
            Assert.False(objMasterGeneration.DynamicDllFunctionInvoke("NoSuchAddIn.dll", "OnSaveWithoutClass", 2, 5));
        }

        [Fact]
        public void QuickCreateLoadsAFieldWhoseLimitsAreEmpty()
        {
            var objDb = new NotedDb();
            string[] arrColumns = { "sTableName", "sCaption", "sFieldName", "sDefaultValue", "sExternalTableName", "sExternalValueMember", "sExternalDisplayMember",
                "sMandatoryFields", "sToolTip", "sBannerText", "sRegularExpression", "sErrorMessage", "iFieldId", "iDisplayControlType", "iDataTypeId", "iLinkMasterId",
                "bAuditTrial", "bHidden", "bMandatory", "bMandatoryinRevision", "bMainTable", "dMinimumValue", "dMaximumValue", "iMaxSize", "bReadOnly", "iBehaviour", "iRowSpan" };
            foreach (string strColumn in arrColumns)
                objDb.Rows.Columns.Add(strColumn, strColumn[0] == 's' ? typeof(string) : strColumn[0] == 'b' ? typeof(bool) : strColumn[0] == 'd' ? typeof(double) : typeof(int));
            // the field's least and most value, size, read-only, behaviour and row span are NULL
            objDb.Rows.Rows.Add("mCore_Account", "Name", "sName", "", "", "", "", "", "", "", "", "", 5, 1, 1, 0, false, false, true, false, true);
            QuickCreate objQuickCreate = With(objDb).GetQuickCreate(new DefaultFields { iMasterTypeId = 1, iLanguageId = 0 }, 72);
            Assert.Equal("", objQuickCreate.ErrorMessege);
            FieldsDtls objField = Assert.Single(objQuickCreate.FieldsDtls);
            Assert.Equal(new object[] { "sName", 0.0, 0.0, 0, false, 0, 0 },
                new object[] { objField.FieldName, objField.MinVal, objField.MaxVal, objField.MaxSize, objField.ReadOnly, objField.Behaviour, objField.RowSpan });
        }

        [Fact]
        public void SavedViewConditionAndModifierKeepWhatTheyWereGiven()
        {
            var objDb = new NotedDb();
            MasterGeneration objMasterGeneration = With(objDb);
            typeof(MasterGeneration).GetField("m_Trans", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(objMasterGeneration, new NotedTransaction(new NotedConnection()));
            var objCondition = new RuleCondition { FieldId = 4, OperatorId = 1, CompareWith = CompareWith.Variable, VariableName = "CreditDays", Value = "" };
            Assert.True(objMasterGeneration.SaveViewCondition(new[] { objCondition }, 9).Saved);
            Assert.Contains("'3','CreditDays'", objDb.Sql.Last());

            string strError = "";
            var objModifier = new ProductModifierDetails { ModifierIndex = 1, MinChoice = 1, MaxChoice = 3, ProductModifiers = new ProductModifiers[0] };
            Assert.True(objMasterGeneration.SaveProductModifier(7, new[] { objModifier }, ref strError, 72), strError);
            // iNoofChoices takes the most choices, iMinChoice the least
            Assert.Contains("iNoofChoices,iMinChoice)", objDb.Sql[objDb.Sql.Count - 2]);
            Assert.Contains("Values ( 7,1,@sModifierName0,0,0,3,1)", objDb.Sql[objDb.Sql.Count - 2]);
        }

        private static MasterGeneration With(NotedDb objDb)
        {
            var objMasterGeneration = new MasterGeneration();
            typeof(MasterGeneration).GetField("m_db", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(objMasterGeneration, new GenericDatabase("", objDb));
            return objMasterGeneration;
        }

        internal sealed class NotedDb : DbProviderFactory
        {
            public readonly List<string> Sql = new List<string>();
            public readonly DataTable Rows = new DataTable();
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
            protected override DbDataReader ExecuteDbDataReader(CommandBehavior eBehavior) { m_objDb.Sql.Add(CommandText); return m_objDb.Rows.CreateDataReader(); }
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
            protected override DbTransaction BeginDbTransaction(IsolationLevel eLevel) { return new NotedTransaction(this); }
            protected override DbCommand CreateDbCommand() { return new NotedCommand(new NotedDb()); }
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
