using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;
using Focus.Masters.BL;
using Focus.Masters.DataStructs;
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
            // the field's least and most value, size, read-only, behaviour and row span are NULL
            objDb.Answer("", arrColumns).Rows.Add("mCore_Account", "Name", "sName", "", "", "", "", "", "", "", "", "", 5, 1, 1, 0, false, false, true, false, true);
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
            typeof(MasterGeneration).GetField("m_Trans", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(objMasterGeneration, objDb.Transaction());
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
            return objDb.Into(new MasterGeneration(), "m_db");
        }
    }
}
